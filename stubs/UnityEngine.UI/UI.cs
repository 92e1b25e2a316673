// Stand-in for the Unity engine (not the real engine; no rendering/audio/physics): the UI components Graphic, Text, Image, InputField.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            color = ((Graphic)src).color;
        }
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
        public Sprite sprite { get; set; }

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            sprite = ((Image)src).sprite;
        }
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = "";

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            text = ((InputField)src).text;
        }
    }
}
