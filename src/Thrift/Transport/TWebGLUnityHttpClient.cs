using System.Collections;
using System.IO;
using UnityEngine.Networking;

namespace Thrift.Transport
{
    /// <summary>
    /// Thrift over HTTP for platforms without sockets: writes are buffered, SendData posts them with a
    /// UnityWebRequest from a coroutine, and the reply is read back once that coroutine ends.
    /// </summary>
    public class TWebGLUnityHttpClient : TTransport
    {
        private readonly string _url;
        private MemoryStream _outputStream = new MemoryStream();
        private MemoryStream _inputStream;
        private bool _isOpen;

        public TWebGLUnityHttpClient(string url)
        {
            _url = url;
        }

        /// <summary>
        /// Null or empty after a successful send.
        /// </summary>
        public string Error { get; private set; }

        public override bool IsOpen
        {
            get { return _isOpen; }
        }

        public override void Open()
        {
            _isOpen = true;
        }

        public override void Close()
        {
            _isOpen = false;
            _inputStream = null;
            _outputStream = new MemoryStream();
        }

        public override int Read(byte[] buf, int off, int len)
        {
            if (_inputStream == null)
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "No reply has been received");
            return _inputStream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            _outputStream.Write(buf, off, len);
        }

        public IEnumerator SendData()
        {
            byte[] data = _outputStream.ToArray();
            _outputStream = new MemoryStream();
            _inputStream = null;
            Error = null;

            UnityWebRequest request = new UnityWebRequest(_url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(data));
            yield return request.SendWebRequest();

            Error = request.error;
            if (string.IsNullOrEmpty(Error))
                _inputStream = new MemoryStream(request.downloadHandler.data ?? new byte[0]);
        }
    }
}
