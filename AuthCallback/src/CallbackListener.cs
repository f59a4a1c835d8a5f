/*
 * Runs a local HTTP listener on a randomly chosen port so that a single incoming callback request
 * can be captured. StartListening picks the port, registers the prefix and starts the listener.
 * GetOneRequestAsync then waits for one request, answers it with a fixed UTF-8 message and returns
 * the request. StopListening closes the listener and resets the port to zero. CallbackUri builds
 * the same string the listener registers, so it reflects the real port only between StartListening
 * and StopListening.
 */
using System.Text;
using BrireBex.Core.Utils;
using System.Net;
using System.Net.Sockets;

namespace AuthCallback
{

    public class CallbackListener : ICallbackManager
    {
        HttpListener? httpListener;

        int port;

        public string CallbackUri
        {
            get { return Constants.Networking.Localhost + port.ToString() + Constants.Url.Separator; }
        }

        public CallbackListener()
        {
            port = 0;
        }
        /// <summary>
        /// A port counts as free when a TCP connect to Constants.Networking.Ip on it throws
        /// SocketException. A successful connect means something already answers there, so another
        /// random port from 1024 to 65534 is tried.
        /// </summary>
        public void FindFreePort()
        {
            var rd = new Random();
            var isPortAvailable = false;
            var attemptedPort = 0;
            while (!isPortAvailable)
            {
                attemptedPort = rd.Next(1024, 65535);
                try
                {
                    using TcpClient tcpListener = new TcpClient(Constants.Networking.Ip, attemptedPort);
                    isPortAvailable = false;
                }
                catch (SocketException)
                {
                    isPortAvailable = true;
                }
            }
            port = attemptedPort;
        }
        public void StartListening()
        {
            this.FindFreePort();
            httpListener = new HttpListener();
            httpListener.Prefixes.Add(Constants.Networking.Localhost + port + Constants.Url.Separator);
            httpListener.Start();
        }

        public void StopListening()
        {
            // Close is called only on a running listener, but the port is reset either way.
            if( httpListener?.IsListening == true )
            httpListener?.Close();
            port=0;
        }

        public async Task<HttpListenerRequest> GetOneRequestAsync()
        {
            // Throws only when a listener exists and is not listening.
            if(httpListener?.IsListening == false){
                throw new Exception(Constants.Networking.ListenerErrMsg);
            }
            HttpListenerContext context = await httpListener.GetContextAsync();
            byte[] _responseArray = Encoding.UTF8.GetBytes(Constants.Networking.RequestTreatedMsg);
            // Keep-alive is turned off before the body write sends the headers.
            context.Response.KeepAlive = false;
            context.Response.OutputStream.Write(_responseArray, 0, _responseArray.Length);
            context.Response.Close();
            return context.Request;
        }
    }
}
