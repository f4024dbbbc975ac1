// Fills SimpleJSON's missing part: the object node (own code, written from the scripts' calls).
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON object. Keys keep the order they came in; a repeated key keeps its first place and
    /// its last value.
    /// </summary>
    public class JSONClass : JSONNode
    {
        private readonly List<string> m_Keys = new List<string>();
        private readonly Dictionary<string, JSONNode> m_Values = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && m_Values.TryGetValue(aKey, out node))
                    return node;
                return JSONMissing.Instance;
            }
        }

        internal void Set(string aKey, JSONNode aNode)
        {
            if (!m_Values.ContainsKey(aKey))
                m_Keys.Add(aKey);
            m_Values[aKey] = aNode;
        }

        internal override void WriteTo(StringBuilder aSB)
        {
            aSB.Append('{');
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (i > 0)
                    aSB.Append(',');
                WriteQuoted(aSB, m_Keys[i]);
                aSB.Append(':');
                m_Values[m_Keys[i]].WriteTo(aSB);
            }
            aSB.Append('}');
        }
    }
}
