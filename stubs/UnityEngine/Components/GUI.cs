// Stand-in for the Unity engine (immediate-mode GUI: GUI, GUIStyle, GUIStyleState). Nothing is
// drawn; the tint and styles are kept.
namespace UnityEngine
{
    public class GUIStyleState
    {
        Color m_TextColor = Color.black;

        public Color textColor
        {
            get { return m_TextColor; }
            set { m_TextColor = value; }
        }
    }

    public class GUIStyle
    {
        int m_FontSize;
        GUIStyleState m_Normal = new GUIStyleState();

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public GUIStyleState normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }
    }

    public class GUI
    {
        static Color s_Color = Color.white;

        public static Color color
        {
            get { return s_Color; }
            set { s_Color = value; }
        }

        /// <summary>
        /// Callable anywhere in this stub, unlike Unity, which throws when a GUI function runs
        /// outside OnGUI.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }
}
