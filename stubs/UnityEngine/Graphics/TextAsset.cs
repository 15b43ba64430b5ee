// Stand-in for UnityEngine.TextAsset: a file's bytes, and its text decoded as Unity does (UTF-8 unless a byte order mark says otherwise).
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        TextAsset() : this("") { }

        public TextAsset(string text) => data = Encoding.UTF8.GetBytes(text ?? "");

        internal TextAsset(byte[] bytes) => data = bytes;

        public byte[] bytes => (byte[])data.Clone();

        public string text
        {
            get
            {
                using var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true);
                return reader.ReadToEnd();
            }
        }
    }
}
