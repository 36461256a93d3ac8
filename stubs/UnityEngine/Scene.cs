// Stand-in for UnityEngine's camera, input, 2D physics and renderers. Nothing is drawn: the
// components keep what they would show, and the host prints it.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An orthographic camera on a fixed screen of 1600 x 900 pixels.</summary>
    public class Camera : Behaviour
    {
        const float screenWidth = 1600, screenHeight = 900;
        public float orthographicSize = 5f;

        public static Camera main => FindObjectOfType<Camera>();

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2 * orthographicSize * screenWidth / screenHeight,
                p.y + (v.y - 0.5f) * 2 * orthographicSize, p.z + v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / screenWidth, s.y / screenHeight, s.z));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3(((w.x - p.x) / (2 * orthographicSize * screenWidth / screenHeight) + 0.5f) * screenWidth,
                ((w.y - p.y) / (2 * orthographicSize) + 0.5f) * screenHeight, w.z - p.z);
        }
    }

    public static class Input
    {
        static KeyCode? keyUp;
        static bool mouseDown;
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyUp(KeyCode key) => keyUp == key;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        /// <summary>The stand-in's own: the key is released during the next frame.</summary>
        public static void ReleaseKey(KeyCode key) { keyUp = key; }

        /// <summary>The stand-in's own: the left button goes down at this screen point for the next frame.</summary>
        public static void Click(Vector3 screenPosition)
        {
            mousePosition = screenPosition;
            mouseDown = true;
        }

        internal static void Clear()
        {
            keyUp = null;
            mouseDown = false;
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal bool Holds(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 centre = transform.position + Vector3.Scale(offset, scale);
            return System.Math.Abs(point.x - centre.x) < size.x * System.Math.Abs(scale.x) / 2
                && System.Math.Abs(point.y - centre.y) < size.y * System.Math.Abs(scale.y) / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>With a zero direction: the first active box collider that holds the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            foreach (GameObject go in Engine.objects)
            {
                var box = go.GetComponent<BoxCollider2D>();
                if (box != null && box.enabled && go.activeInHierarchy && box.Holds(origin))
                    return new RaycastHit2D { collider = box };
            }
            return new RaycastHit2D();
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Rect textureRect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { textureRect = rect, pixelsPerUnit = pixelsPerUnit };
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    /// <summary>Plays no animation: a trigger calls the animation event the host gave it.</summary>
    public class Animator : Behaviour
    {
        /// <summary>The stand-in's own: per trigger, the method its animation's event calls.</summary>
        public Dictionary<string, string> animationEvents = new Dictionary<string, string>();

        public void SetTrigger(string name)
        {
            if (animationEvents.TryGetValue(name, out string method))
                gameObject.SendMessage(method);
        }
    }
}
