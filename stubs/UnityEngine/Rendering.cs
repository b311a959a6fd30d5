// Stand-in for the Unity engine's renderer: sprites, the orthographic main camera, the Animator
// (it keeps its parameters), editor Gizmos (they draw nothing), and Show, which prints what the
// screen shows as text.
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    /// <summary>
    /// Looks straight down from its position: 108 pixels a world unit (an orthographic size of 5 over
    /// 1080 pixels), the screen centre over the camera, screen x along world x, screen y along world z.
    /// </summary>
    public class Camera : Behaviour
    {
        const float PixelsPerUnit = 108f;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in PlayerLoop.Live<Camera>())
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                        return camera;
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 offset = new Vector3(position.x - Screen.width / 2f, 0f, position.y - Screen.height / 2f) / PixelsPerUnit;
            return new Ray(transform.position + offset, new Vector3(0f, -1f, 0f));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(Screen.width / 2f + offset.x * PixelsPerUnit, Screen.height / 2f + offset.z * PixelsPerUnit, -offset.y);
        }
    }

    public class Animator : Behaviour
    {
        readonly SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();

        public void SetBool(string name, bool value) => parameters[name] = value.ToString();

        /// <summary>
        /// With no controller to consume it, a trigger stays set.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = "set";

        internal string Parameters()
        {
            var text = new StringBuilder();
            foreach (KeyValuePair<string, string> parameter in parameters)
                text.Append($" {parameter.Key}={parameter.Value}");
            return text.ToString();
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Renderer
    {
        /// <summary>
        /// One line for each active object that draws, in drawing order: its path, position, and what
        /// it draws. UI positions are screen pixels.
        /// </summary>
        public static List<string> Show()
        {
            var lines = new List<string>();
            foreach (GameObject go in PlayerLoop.Objects())
            {
                if (!go.activeInHierarchy)
                    continue;
                var text = new StringBuilder();
                foreach (Component component in go.components)
                {
                    if (component is SpriteRenderer sprite)
                        text.Append($" sprite={sprite.sprite?.name} color={sprite.color}" + (sprite.flipX ? " flipX" : ""));
                    else if (component is Image image && image.enabled)
                        text.Append($" image={image.sprite?.name} color={image.color}");
                    else if (component is TextMeshProUGUI label && label.enabled)
                        text.Append($" text=\"{label.text}\" color={label.color}");
                    else if (component is CanvasGroup group)
                        text.Append($" alpha={group.alpha:F2}");
                    else if (component is Animator animator && animator.enabled)
                        text.Append(animator.Parameters());
                }
                Vector3 scale = go.transform.lossyScale;
                if (text.Length > 0)
                    lines.Add(Path(go.transform) + " " + go.transform.position + (scale.x == 1f ? "" : $" scale={scale.x:F2}") + text);
            }
            return lines;
        }

        static string Path(Transform transform) => transform.parent == null ? transform.gameObject.name : Path(transform.parent) + "/" + transform.gameObject.name;
    }
}
