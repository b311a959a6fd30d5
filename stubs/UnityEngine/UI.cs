// Stand-in for Unity's UI, EventSystems and TextMeshPro: screen-space images, texts and canvas
// groups, a horizontal layout, and the pointer events (sent by PlayerLoop each frame).
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool raycastTarget = true;

        /// <summary>
        /// Whether the rect, scaled with the object and not rotated, holds the screen point.
        /// </summary>
        internal bool Contains(Vector3 point)
        {
            Vector3 position = transform.position, scale = transform.lossyScale;
            Rect rect = ((RectTransform)transform).rect;
            return point.x >= position.x + rect.x * scale.x && point.x <= position.x + (rect.x + rect.width) * scale.x
                && point.y >= position.y + rect.y * scale.y && point.y <= position.y + (rect.y + rect.height) * scale.y;
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    /// <summary>
    /// Lines up the active children left to right, centred on this rect, with spacing between them.
    /// </summary>
    public class HorizontalLayoutGroup : Behaviour
    {
        public float spacing;

        internal void Arrange()
        {
            float width = 0f;
            int count = 0;
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeSelf && child is RectTransform rect)
                {
                    width += rect.sizeDelta.x + (count++ > 0 ? spacing : 0f);
                }
            }
            float x = -width / 2f;
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeSelf && child is RectTransform rect)
                {
                    rect.anchoredPosition = new Vector2(x + rect.sizeDelta.x / 2f, 0f);
                    x += rect.sizeDelta.x + spacing;
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.Events
{
    // The scripts only name this namespace.
    internal static class Namespace { }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
}
