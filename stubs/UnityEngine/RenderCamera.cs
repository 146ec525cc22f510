// Stand-in for the Unity engine (not rebuilt): Camera, with no drawing. Screen points come from a simple pinhole
// (or orthographic) projection of the camera's transform over Screen.width x Screen.height.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float[] layerCullDistances = new float[32];

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Screen pixels per world unit at unit depth (perspective) or per world unit (orthographic).
        float Scale { get { return Screen.height * 0.5f / (orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0)); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float k = orthographic ? Scale : Scale / p.z;
            return new Vector3(Screen.width * 0.5f + p.x * k, Screen.height * 0.5f + p.y * k, p.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var p = new Vector3((position.x - Screen.width * 0.5f) / Scale, (position.y - Screen.height * 0.5f) / Scale, 1f);
            if (orthographic) return new Ray(transform.position + transform.rotation * new Vector3(p.x, p.y, nearClipPlane), transform.forward);
            return new Ray(transform.position + transform.rotation * (p * nearClipPlane), transform.rotation * p);
        }

        public void RemoveAllCommandBuffers() { }
    }
}
