// Stand-in for UnityEngine's Camera: an orthographic view around the camera's position, nothing drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float depth;

        // The enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindWithTag("MainCamera");
                Camera c = go == null ? null : go.GetComponent<Camera>();
                return c != null && c.enabled ? c : null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        Vector2 WorldSize { get { return new Vector2(2f * orthographicSize * aspect, 2f * orthographicSize); } }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            Vector2 s = WorldSize;
            // Rotation is ignored and the view is always orthographic here, while Unity also
            // applies the camera's rotation and handles perspective cameras.
            return new Vector3(c.x + (v.x - 0.5f) * s.x, c.y + (v.y - 0.5f) * s.y, c.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            Vector2 s = WorldSize;
            return new Vector3((w.x - c.x) / s.x + 0.5f, (w.y - c.y) / s.y + 0.5f, w.z - c.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
    }
}
