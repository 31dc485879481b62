// Stand-in for the Unity engine: the UI and TextMeshPro components the game writes to, kept as data.
namespace UnityEngine.UI
{
    public class Slider : Component { public float value; }
    public class Image : Component { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component { public string text = ""; }
}
