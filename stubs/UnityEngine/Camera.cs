// Part of the Unity engine stand-in: an orthographic Camera that maps viewport and world points (nothing is drawn).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        public RenderTexture targetTexture;
        Matrix4x4? customProjection;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main =>
            FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>Orthographic from orthographicSize and the pixel aspect, until a matrix is set.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection is Matrix4x4 m) return m;
                float h = orthographicSize, w = h * pixelWidth / pixelHeight;
                return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
            }
            set => customProjection = value;
        }

        // Camera space looks down -z, the camera's transform down +z; scale is not applied.
        Matrix4x4 cameraToWorld => Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1, 1, -1));

        /// <summary>Viewport (0..1, 0..1) point at z world units in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Matrix4x4 projection = projectionMatrix;
            float ndcZ = projection.MultiplyPoint(new Vector3(0, 0, -position.z)).z;
            Vector3 view = projection.inverse.MultiplyPoint(new Vector3(position.x * 2 - 1, position.y * 2 - 1, ndcZ));
            return cameraToWorld.MultiplyPoint(view);
        }

        /// <summary>The ray from the near plane toward the far plane through a viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }
    }
}
