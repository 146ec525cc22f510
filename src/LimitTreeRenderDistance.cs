/*
 * Stops the attached camera drawing the named layer beyond RenderDistance, set once on wake.
 */
using UnityEngine;

public class LimitTreeRenderDistance : MonoBehaviour
{
    private Camera SelfCamera;
    public string TreeLayerName = "Trees";
    public float RenderDistance = 200.0f;
    
    void Awake()
    {
        SelfCamera = GetComponent<Camera>();
        
        if (SelfCamera != null)
        {
            // One entry per layer; zeros use the far clip plane.
            float[] distances = new float[32];
            
            distances[LayerMask.NameToLayer(TreeLayerName)] = RenderDistance;
            
            SelfCamera.layerCullDistances = distances;
        }
    }
}
