/*
 * Holds a message with an optional numeric code, shown as a prefixed four-digit string, and a
 * format text whose parameters are applied only when Text is read. The copying constructors take
 * another message's code and raw text but not its parameters.
 */
namespace LanviRa.Utils
{
    public class Message
    {
        private string m_CodeString;

        public string Code
        {
            get { return m_CodeString; }
            private set { m_CodeString = value; }
        }

        public string FormattedCode
        {
            get { return Code == string.Empty ? string.Empty : Code + ": "; }
        }

        private string m_Text;

        private object[] m_Parameters;

        public string Text
        {
            get
            {
                if (m_Parameters == null) return m_Text;
                // If formatting throws, for instance when the text has more placeholders than
                // parameters, the raw text is returned.
                try
                {
                    return string.Format(m_Text, m_Parameters);
                }
                catch { return m_Text; }
            }
        }

        private int m_Code;
        public Message() : this(0, "{0}") { }
        public Message(Message msg) : this(msg.m_Code, msg.m_Text) { }
        public Message(string text, params object[] parameters) : this(0, text) { Parameters(parameters); }
        public Message(Message msg, params object[] parameters) : this(msg.m_Code, msg.m_Text) { Parameters(parameters); }
        public Message(int code, string text)
        {
            m_Code = code;

            // Code 0 means no code and leaves FormattedCode empty; 42 becomes "K2BE0042" and
            // FormattedCode "K2BE0042: ".
            if (m_Code == 0) { Code = string.Empty; }
            else { Code = string.Format("K2BE{0,4:D4}", m_Code); }

            m_Text = text;
        }

        public void Parameters(params object[] parameters)
        {
            m_Parameters = parameters;
        }
    }
}
