/*
 * Accumulates generated text in a single StringBuilder and tracks an indent level that Indent and
 * Outdent move up and down. AppendLine writes that many tab characters before its text; Append and
 * NewLine do not, so callers can build one line from several pieces. Content returns a string
 * copy, while Source hands out the live builder.
 */
using System.Text;

namespace LanviRa.Utils 
{
    public class SourceBase
    {
        int m_indent;
        int m_tabstop;
        readonly char m_tabchar;
        StringBuilder m_source;

        public SourceBase()
        {
            // Global initializations
            m_source = new StringBuilder();
            m_indent = 0;
            m_tabstop = 1;
            m_tabchar = '\t';
        }

        public void Append(string Code)
        {
            m_source.Append(Code);
        }

        public void AppendLine(string Code)
        {
            Tabs();
            m_source.AppendLine(Code);
        }

        public void Clear()
        {
            // Only the text is removed; the indent level stays as it was.
            m_source.Remove(0, m_source.Length);
        }

        public virtual void NewLine()
        {
            // This writes a bare '\n', while AppendLine ends lines with Environment.NewLine.
            m_source.Append('\n');
        }

        public void Tabs()
        {
            // With a tabstop of 1, two Indent calls give two tabs here.
            m_source.Append(m_tabchar, m_indent);
        }

        public void Indent()
        {
            m_indent += m_tabstop;
        }

        public void Outdent()
        {
            m_indent -= m_tabstop;
            // Extra Outdent calls stop at zero rather than going negative.
            if (m_indent < 0)
            {
                m_indent = 0;
            }
        }

        public string Content
        {
            get
            {
                return m_source.ToString();
            }
        }

        public StringBuilder Source
        {
            get
            {
                return m_source;
            }
        }
    }
}
