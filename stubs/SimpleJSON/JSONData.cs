// Fills SimpleJSON's missing part: the value node for strings, numbers and literals (own code, written from the scripts' calls).
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A string, a number or one of true, false and null, kept as its text. Only a string is
    /// written back in double quotes.
    /// </summary>
    public class JSONData : JSONNode
    {
        private readonly string m_Text;
        private readonly bool m_IsString;

        internal JSONData(string aText, bool aIsString)
        {
            m_Text = aText;
            m_IsString = aIsString;
        }

        public override int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(m_Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    return i;
                double d;
                if (double.TryParse(m_Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return (int)d;
                return 0;
            }
        }

        public override float AsFloat
        {
            get
            {
                float f;
                return float.TryParse(m_Text, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
        }

        internal override string Text
        {
            get { return m_Text; }
        }

        internal override void WriteTo(StringBuilder aSB)
        {
            if (m_IsString)
                WriteQuoted(aSB, m_Text);
            else
                aSB.Append(m_Text);
        }
    }
}
