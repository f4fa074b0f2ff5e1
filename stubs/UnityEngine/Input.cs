// Stand-in for Unity's UnityEngine.Input, Touch, KeyCode, Camera and Screen (see README); the host sets the input state.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>
    /// Both properties are get-only and nothing else is declared, so every Touch here has a zero
    /// position and the Began phase, whereas Unity's Touch has setters and more members such as
    /// fingerId.
    /// </summary>
    public struct Touch
    {
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>Input read by the game; the host's part sets it with the stand-in-only Set* methods.
    /// Down/Up states set between frames hold for exactly the next frame step.</summary>
    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static readonly bool[] held = new bool[3];
        static readonly bool[] down = new bool[3];
        static readonly bool[] up = new bool[3];
        static readonly bool[] nextDown = new bool[3];
        static readonly bool[] nextUp = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> nextKeysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Nothing assigns touches, so touchCount stays 0 and GetTouch throws for any index,
        /// whereas Unity reports the touches on the device.
        /// </summary>
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Stand-in only: moves the mouse; a change of the pressed state gives Down or Up for the next frame.</summary>
        public static void SetMouse(Vector3 position, bool pressed, int button = 0)
        {
            mousePosition = position;
            if (pressed != held[button])
            {
                held[button] = pressed;
                (pressed ? nextDown : nextUp)[button] = true;
            }
        }

        /// <summary>Stand-in only: presses or releases a key; the change is seen in the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed == keys.Contains(key))
            {
                return;
            }
            if (pressed)
            {
                keys.Add(key);
                nextKeysDown.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        internal static void NextFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                down[i] = nextDown[i];
                up[i] = nextUp[i];
                nextDown[i] = nextUp[i] = false;
            }
            Swap(keysDown, nextKeysDown);
        }

        static void Swap(HashSet<KeyCode> now, HashSet<KeyCode> next)
        {
            now.Clear();
            now.UnionWith(next);
            next.Clear();
        }

        internal static void ResetState()
        {
            for (int i = 0; i < 3; i++)
            {
                held[i] = down[i] = up[i] = nextDown[i] = nextUp[i] = false;
            }
            keys.Clear();
            keysDown.Clear();
            nextKeysDown.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here with fixed defaults of 1080 by 1920, whereas Unity's Screen.width and
        /// Screen.height are read-only and give the current window size.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    /// <summary>A camera at its transform: perspective (fieldOfView, vertical) or orthographic (orthographicSize).</summary>
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        /// <summary>
        /// Always the full screen size, whereas Unity's pixelWidth and pixelHeight follow the
        /// camera's viewport rect or target texture.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        public static Camera main
        {
            get
            {
                foreach (Object o in Host.FindAll(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);

        public Ray ViewportPointToRay(Vector3 v)
        {
            float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
            Transform t = transform;
            if (orthographic)
            {
                Vector3 origin = t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize) + t.forward * nearClipPlane;
                return new Ray(origin, t.forward);
            }
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = t.forward + t.right * (nx * h * aspect) + t.up * (ny * h);
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = t.InverseTransformPoint(position);
            if (orthographic)
            {
                return new Vector3(local.x / (orthographicSize * aspect) * 0.5f + 0.5f, local.y / orthographicSize * 0.5f + 0.5f, local.z);
            }
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(local.x / (local.z * h * aspect) * 0.5f + 0.5f, local.y / (local.z * h) * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
    }
}
