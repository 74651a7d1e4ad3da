// Stand-in for Unity's UI module (UnityEngine.UI): the widgets hold their state; nothing is drawn.
// Not Unity.
namespace UnityEngine.UI
{
    /// <summary>A button; the host clicks it only while it is interactable.</summary>
    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>An image, shown while enabled.</summary>
    public class Image : Behaviour
    {
    }

    /// <summary>An image drawn from a texture, with its own rect transform.</summary>
    public class RawImage : Behaviour
    {
        public RectTransform rectTransform { get; } = new RectTransform();
    }
}
