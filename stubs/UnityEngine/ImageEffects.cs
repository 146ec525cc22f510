// Stand-in for the Unity engine (not rebuilt): the Standard Assets Grayscale image effect (the CCTV camera look),
// a component that is only switched on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : MonoBehaviour { }
}
