// Fills SimpleJSON's missing part: the array node (own code, written from the scripts' calls).
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>A JSON array; foreach gives its elements in order.</summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public int Count
        {
            get { return m_List.Count; }
        }

        internal void Add(JSONNode aNode)
        {
            m_List.Add(aNode);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(StringBuilder aSB)
        {
            aSB.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                    aSB.Append(',');
                m_List[i].WriteTo(aSB);
            }
            aSB.Append(']');
        }
    }
}
