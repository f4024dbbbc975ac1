// Fills SimpleJSON's missing part: the base node and the parser behind JSON.Parse (own code, written from the scripts' calls).
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A parsed JSON value. Asking a node for something it is not gives a harmless answer (the
    /// missing node, 0 or null) instead of throwing, so the scripts can read answers field by field.
    /// </summary>
    public abstract class JSONNode
    {
        /// <summary>The child under aKey; the missing node when there is none or this is no object.</summary>
        public virtual JSONNode this[string aKey]
        {
            get { return JSONMissing.Instance; }
        }

        /// <summary>The value's text as an int; 0 when it is not a number.</summary>
        public virtual int AsInt
        {
            get { return 0; }
        }

        /// <summary>The value's text as a float; 0 when it is not a number.</summary>
        public virtual float AsFloat
        {
            get { return 0f; }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        /// <summary>What the cast to string gives: a value's text without quotes, else the JSON.</summary>
        internal virtual string Text
        {
            get { return ToString(); }
        }

        internal abstract void WriteTo(StringBuilder aSB);

        /// <summary>The node as JSON; string values keep their double quotes.</summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        public static implicit operator string(JSONNode aNode)
        {
            return aNode == null ? null : aNode.Text;
        }

        internal static void WriteQuoted(StringBuilder aSB, string aText)
        {
            aSB.Append('"');
            foreach (char c in aText)
            {
                switch (c)
                {
                    case '"': aSB.Append("\\\""); break;
                    case '\\': aSB.Append("\\\\"); break;
                    case '\b': aSB.Append("\\b"); break;
                    case '\f': aSB.Append("\\f"); break;
                    case '\n': aSB.Append("\\n"); break;
                    case '\r': aSB.Append("\\r"); break;
                    case '\t': aSB.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            aSB.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            aSB.Append(c);
                        break;
                }
            }
            aSB.Append('"');
        }

        /// <summary>
        /// Parses one JSON value (with nothing but whitespace after it). Numbers and the literals
        /// true, false and null are kept as their text. Throws FormatException on malformed input.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null)
                throw new ArgumentNullException("aJSON");
            int pos = 0;
            if (aJSON.Length > 0 && aJSON[0] == '\uFEFF')
                pos = 1;
            JSONNode result = ParseValue(aJSON, ref pos);
            SkipSpace(aJSON, ref pos);
            if (pos < aJSON.Length)
                throw Error(pos, "unexpected text after the value");
            return result;
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
                throw Error(pos, "a value was expected");
            char c = s[pos];
            if (c == '{')
            {
                JSONClass obj = new JSONClass();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != '"')
                        throw Error(pos, "a key in double quotes was expected");
                    string key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    Expect(s, ref pos, ':');
                    obj.Set(key, ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                        pos++;
                    else
                    {
                        Expect(s, ref pos, '}');
                        return obj;
                    }
                }
            }
            if (c == '[')
            {
                JSONArray arr = new JSONArray();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return arr;
                }
                while (true)
                {
                    arr.Add(ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                        pos++;
                    else
                    {
                        Expect(s, ref pos, ']');
                        return arr;
                    }
                }
            }
            if (c == '"')
                return new JSONData(ParseString(s, ref pos), true);

            int start = pos;
            while (pos < s.Length && ",:]}\" \t\r\n".IndexOf(s[pos]) < 0)
                pos++;
            string token = s.Substring(start, pos - start);
            double number;
            bool isNumber = token.Length > 0 && (token[0] == '-' || char.IsDigit(token[0]))
                && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            if (!isNumber && token != "true" && token != "false" && token != "null")
                throw Error(start, "a value was expected");
            return new JSONData(token, false);
        }

        /// <summary>Reads a string starting at its opening quote and leaves pos after the closing one.</summary>
        private static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            pos++;
            while (true)
            {
                if (pos >= s.Length)
                    throw Error(pos, "unterminated string");
                char c = s[pos++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                    throw Error(pos, "unterminated string");
                char e = s[pos++];
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.AllowHexSpecifier,
                                CultureInfo.InvariantCulture, out code))
                            throw Error(pos, "bad \\u escape");
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default:
                        throw Error(pos - 1, "bad escape");
                }
            }
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\n' || s[pos] == '\r'))
                pos++;
        }

        private static void Expect(string s, ref int pos, char c)
        {
            if (pos >= s.Length || s[pos] != c)
                throw Error(pos, "'" + c + "' was expected");
            pos++;
        }

        private static FormatException Error(int pos, string what)
        {
            return new FormatException("JSON: " + what + " at position " + pos);
        }
    }
}
