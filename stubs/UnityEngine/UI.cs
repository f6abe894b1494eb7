// Stand-in for the Unity engine's UI (UnityEngine.UI): plain holders of their state. A stand-in, not the engine.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class Image : Graphic
    {
        public Sprite sprite;
    }
    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }
    public class Scrollbar : MonoBehaviour
    {
        float v;
        public float value { get => v; set => v = Mathf.Clamp01(value); }
    }
    /// <summary>Keeps its content, velocity and normalized position; it lays nothing out.</summary>
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public Vector2 velocity;
        public float horizontalNormalizedPosition;
    }
}
