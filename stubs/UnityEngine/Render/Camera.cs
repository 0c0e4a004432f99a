// Stand-in for the engine's Camera, Screen and QualitySettings: a perspective projection from the camera's transform, and a fixed screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static Camera cachedMain;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera of an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                if (cachedMain != null && cachedMain.isActiveAndEnabled && cachedMain.tag == "MainCamera") return cachedMain;
                cachedMain = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.tag == "MainCamera") return cachedMain = c;
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // Height of the view at distance 1 along forward.
        float ViewHeight { get { return 2f * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary>(0,0) is bottom-left, (1,1) top-right; z is the distance along the camera's forward.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = ViewHeight * p.z;
            return new Vector3(0.5f + p.x / (h * aspect), 0.5f + p.y / h, p.z);
        }

        /// <summary>A ray from the near plane through the given pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float h = ViewHeight;
            Vector3 d = new Vector3((position.x / Screen.width - 0.5f) * h * aspect, (position.y / Screen.height - 0.5f) * h, 1f);
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * (d * nearClipPlane), (rot * d).normalized);
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
