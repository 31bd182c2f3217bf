using System.Net;
using System.Net.Sockets;
using System.Text;

namespace PrideZa.Firefox
{
    /// <summary>
    /// One connection from the browser add-on: its socket and the request read from it so far.
    /// </summary>
    public class RequestContext
    {
        public Socket Socket { get; private set; }
        public IPAddress RemoteIP { get; private set; }
        public RequestBuffer RequestBuffer { get; private set; }

        public RequestContext(Socket socket)
        {
            Socket = socket;
            var endPoint = socket.RemoteEndPoint as IPEndPoint;
            RemoteIP = endPoint == null ? null : endPoint.Address;
            RequestBuffer = new RequestBuffer();
        }
    }

    /// <summary>
    /// Bytes received from the add-on, and the text built from them until the request's end mark
    /// (0x17) arrives.
    /// </summary>
    public class RequestBuffer
    {
        public byte[] Buffer { get; set; }
        public StringBuilder RequestBuilder { get; set; }
        public int Position { get; set; }
        public bool ReceiveFinished { get; set; }

        public RequestBuffer()
        {
            Buffer = new byte[4096];
            RequestBuilder = new StringBuilder();
        }
    }
}
