// Stand-in for UnityEngine.WWW (Unity engine): fetches the contents of a URL. A file:// URL is
// read from disk for real. An S3 address (https://s3[-region].amazonaws.com/<bucket>/<key>) is
// answered from where the AWS stand-in stores posted objects, <persistentDataPath>/<bucket>/<key>,
// with S3's 404 when there is no such object. There is no network, so any other URL ends with an
// error. The fetch is done when the object is made, so a coroutine yielding it waits only for the
// next frame.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private readonly byte[] m_bytes = new byte[0];
        private readonly string m_error;

        public WWW(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Host.StartsWith("s3", StringComparison.Ordinal) && uri.Host.EndsWith(".amazonaws.com", StringComparison.Ordinal))
            {
                string path = Path.Combine(Application.persistentDataPath, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
                if (!File.Exists(path))
                {
                    m_error = "404 Not Found";
                    return;
                }
                m_bytes = File.ReadAllBytes(path);
                return;
            }
            if (uri == null || !uri.IsFile)
            {
                m_error = "Cannot connect to destination host: no network in the engine stand-in";
                return;
            }
            try
            {
                m_bytes = File.ReadAllBytes(uri.LocalPath);
            }
            catch (Exception e)
            {
                m_error = "Couldn't open file " + uri.LocalPath + ": " + e.Message;
            }
        }

        public bool isDone
        {
            get { return true; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        /// <summary>
        /// Null on success, else what went wrong.
        /// </summary>
        public string error
        {
            get { return m_error; }
        }

        public string text
        {
            get { return DecodeText(m_bytes); }
        }

        /// <summary>
        /// UTF-8 text of the bytes, without a leading byte-order mark.
        /// </summary>
        internal static string DecodeText(byte[] a_bytes)
        {
            string text = System.Text.Encoding.UTF8.GetString(a_bytes);
            return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
        }
    }
}
