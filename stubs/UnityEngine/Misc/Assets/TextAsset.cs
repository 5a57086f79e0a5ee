// Stand-in for UnityEngine.TextAsset (Unity engine): a text or binary file asset. It holds the
// file's bytes; text reads them as UTF-8 (without a byte-order mark).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        internal TextAsset(byte[] a_bytes)
        {
            m_bytes = a_bytes;
        }

        public string text
        {
            get { return WWW.DecodeText(m_bytes); }
        }
    }
}
