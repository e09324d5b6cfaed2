// Stand-in for the engine's UI library (UnityEngine.UI): plain widgets that hold what they show; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color;
    }

    public class Text : Component
    {
        public string text;
        public Font font;
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
