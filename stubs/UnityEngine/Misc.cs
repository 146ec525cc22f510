// Stand-in for the Unity engine (not rebuilt): namespaces that scripts import without using any of their types.
namespace UnityEngine.UI { }
namespace UnityEngine.EventSystems { }
namespace UnityEngine.SceneManagement { }
