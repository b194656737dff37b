// Stand-in for UnityEngine (Unity engine): Camera. Not the engine; real projection maths from the camera's transform, no drawing.

namespace UnityEngine
{
    /// <summary>
    /// Maps points between world, viewport and screen space from the transform's position and
    /// rotation, the vertical field of view or the orthographic size, and an aspect that comes from
    /// pixelRect unless one has been set. Screen conversions go through viewport space, with
    /// pixelRect scaling rect by the screen size. No projection matrix is kept and nothing is
    /// drawn.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;          // vertical, degrees
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);   // normalized viewport rect on the screen

        float _aspect = -1f;
        public float aspect
        {
            get
            {
                if (_aspect > 0f) return _aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { _aspect = value; }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c != null && c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Half extents of the view at distance z along the forward axis.
        void HalfExtents(float z, out float halfW, out float halfH)
        {
            if (orthographic) halfH = orthographicSize;
            else halfH = z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            halfW = halfH * aspect;
        }

        Vector3 ToCameraSpace(Vector3 world)
        {
            return Quaternion.Inverse(transform.rotation) * (world - transform.position);
        }

        Vector3 FromCameraSpace(Vector3 local)
        {
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = ToCameraSpace(position);
            float hw, hh;
            HalfExtents(c.z, out hw, out hh);
            float vx = hw != 0f ? 0.5f + 0.5f * c.x / hw : 0.5f;
            float vy = hh != 0f ? 0.5f + 0.5f * c.y / hh : 0.5f;
            return new Vector3(vx, vy, c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hw, hh;
            HalfExtents(position.z, out hw, out hh);
            return FromCameraSpace(new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        // The ray starts on the near plane and goes through the point.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : (origin - transform.position);
            return new Ray(origin, dir.normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }
}
