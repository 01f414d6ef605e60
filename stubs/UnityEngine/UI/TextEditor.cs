// Stand-in for the game engine's IMGUI TextEditor, the members the project calls: text, SelectAll() and Copy(),
// which puts the selected part of the text on the clipboard. The clipboard is a buffer kept in this process;
// no system clipboard is touched.
namespace UnityEngine
{
    public class TextEditor
    {
        internal static string s_CopyBuffer = "";

        string m_Text = "";
        int m_SelectStart, m_SelectEnd;

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                m_SelectStart = System.Math.Min(m_SelectStart, m_Text.Length);
                m_SelectEnd = System.Math.Min(m_SelectEnd, m_Text.Length);
            }
        }

        public void SelectAll()
        {
            m_SelectStart = 0;
            m_SelectEnd = m_Text.Length;
        }

        public void Copy()
        {
            if (m_SelectStart == m_SelectEnd) return;
            int start = System.Math.Min(m_SelectStart, m_SelectEnd);
            s_CopyBuffer = m_Text.Substring(start, System.Math.Abs(m_SelectEnd - m_SelectStart));
        }
    }
}
