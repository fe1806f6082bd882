// Stand-in for Unity's UI (UnityEngine.UI), event system (UnityEngine.EventSystems) and scene manager
// (UnityEngine.SceneManagement), only as far as src/ calls them.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public int fontSize;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene replaces the old one at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
    }
}
