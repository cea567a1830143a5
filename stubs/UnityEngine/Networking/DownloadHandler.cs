// Stand-in for Unity's UnityEngine.Networking.DownloadHandler, DownloadHandlerBuffer and DownloadHandlerFile: where a response body goes.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        public virtual byte[] data => null;

        /// <summary>
        /// This is always decoded as UTF-8, whereas Unity's text uses the charset named in the
        /// response's Content-Type header and falls back to UTF-8.
        /// </summary>
        public virtual string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal abstract bool Receive(byte[] bytes, out string failure);

        public void Dispose()
        {
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        private byte[] received;

        public override byte[] data => received;

        internal override bool Receive(byte[] bytes, out string failure)
        {
            received = bytes;
            failure = null;
            return true;
        }
    }

    public class DownloadHandlerFile : DownloadHandler
    {
        private readonly string path;

        public DownloadHandlerFile(string path)
        {
            this.path = path;
        }

        internal override bool Receive(byte[] bytes, out string failure)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllBytes(path, bytes);
                failure = null;
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                failure = e.Message;
                return false;
            }
        }
    }
}
