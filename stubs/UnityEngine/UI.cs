// Stand-in for the Unity engine: the UnityEngine.UI namespace (files import it; they draw with TextMesh and sprites).
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
    }
}
