// Stand-in for Unity's UI package (UnityEngine.UI): only the members the project's files call.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(1, 1, 1);
    }

    public class Image : Behaviour
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
        }
    }

    public class Outline : Behaviour
    {
        public Color effectColor;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }
}
