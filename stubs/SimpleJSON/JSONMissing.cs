// Fills SimpleJSON's missing part: the node given for a missing key (own code, written from the scripts' calls).
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Stands for a key that is not there: AsInt and AsFloat are 0, AsObject and AsArray null,
    /// ToString() and the cast to string give "", and its indexer gives itself.
    /// </summary>
    internal sealed class JSONMissing : JSONNode
    {
        internal static readonly JSONMissing Instance = new JSONMissing();

        private JSONMissing()
        {
        }

        internal override void WriteTo(StringBuilder aSB)
        {
        }
    }
}
