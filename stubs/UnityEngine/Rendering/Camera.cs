// Stand-in for UnityEngine.Camera (Unity engine): a camera that keeps its projection settings and
// maps points between world, viewport and screen space with a real perspective or orthographic
// projection from its transform's position and rotation, the field of view or orthographic size,
// and a pixel rect covering the Screen. Nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private const string k_mainCameraTag = "MainCamera";

        private float m_fieldOfView = 60f;
        private bool m_orthographic;
        private float m_orthographicSize = 5f;
        private DepthTextureMode m_depthTextureMode = DepthTextureMode.None;

        /// <summary>The first enabled camera (on an active object) tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object found in FindObjectsOfType(typeof(Camera)))
                {
                    Camera camera = (Camera)found;
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == k_mainCameraTag)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>The vertical field of view in degrees (perspective projection).</summary>
        public float fieldOfView
        {
            get { return m_fieldOfView; }
            set { m_fieldOfView = value; }
        }

        /// <summary>Half the height of the view in world units (orthographic projection).</summary>
        public float orthographicSize
        {
            get { return m_orthographicSize; }
            set { m_orthographicSize = value; }
        }

        public DepthTextureMode depthTextureMode
        {
            get { return m_depthTextureMode; }
            set { m_depthTextureMode = value; }
        }

        /// <summary>The part of the screen the camera draws to, in pixels: the whole Screen.</summary>
        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        /// <summary>Width over height of the pixel rect.</summary>
        public float aspect
        {
            get
            {
                Rect rect = pixelRect;
                return rect.height > 0f ? rect.width / rect.height : 1f;
            }
        }

        /// <summary>
        /// From camera space (the engine's convention: x right, y up, looking down -z) to world
        /// space: the transform's position and rotation, without its scale, with z flipped.
        /// </summary>
        public Matrix4x4 cameraToWorldMatrix
        {
            get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f)); }
        }

        /// <summary>
        /// In the engine this drops an aspect set by script and goes back to the pixel rect's; the
        /// stand-in's aspect always follows the pixel rect, so there is nothing to drop.
        /// </summary>
        public void ResetAspect()
        {
        }

        /// <summary>x and y from 0 to 1 across the view; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 a_position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (a_position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        /// <summary>x and y in pixels within the pixel rect; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 a_position)
        {
            Vector3 viewport = WorldToViewportPoint(a_position);
            Rect rect = pixelRect;
            return new Vector3(rect.x + viewport.x * rect.width, rect.y + viewport.y * rect.height, viewport.z);
        }

        /// <summary>The world point under pixel (x, y) at z world units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 a_position)
        {
            Rect rect = pixelRect;
            float viewportX = (a_position.x - rect.x) / rect.width;
            float viewportY = (a_position.y - rect.y) / rect.height;
            float halfHeight = HalfHeightAt(a_position.z);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((viewportX * 2f - 1f) * halfWidth, (viewportY * 2f - 1f) * halfHeight, a_position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>Half the height of the view at a distance in front of the camera.</summary>
        private float HalfHeightAt(float a_distance)
        {
            if (m_orthographic)
            {
                return m_orthographicSize;
            }
            return a_distance * Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
        }
    }
}
