// Stand-in for the Unity engine (not the real engine; no rendering/audio/physics): the UI components Graphic, Text, Image, InputField.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { set { } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            text = ((Text)src).text;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { set { } }
    }

    public class InputField : Behaviour
    {
        public string text { set { } }
    }
}
