/*
 * Wraps one IPv4 TCP client connection and reports its progress through events. After
 * construction, Connect starts an asynchronous connect, and its callback either sets the connected
 * flag, starts a background polling thread and raises OnConnected, or raises OnFaildConnect. The
 * polling thread checks for readable data and begins an asynchronous receive into a fresh
 * SocketInfo. The receive callback trims that buffer to the bytes read, stores it in the
 * socketInfo property and raises OnReceiveMsg, so handlers read the data from that property. The
 * isConnected flag is shared by all these paths and ends the loop once it is cleared.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using log4net;

namespace veldaza.DallaVel.SocketBase
{
    public class SocketClientManager
    {
        public delegate void OnConnectedHandler();
        public event OnConnectedHandler OnConnected;

        public event OnConnectedHandler OnFaildConnect;

        public delegate void OnReceiveMsgHandler();
        public event OnReceiveMsgHandler OnReceiveMsg;

        public class SocketInfo
        {
            public Socket socket;
            public byte[] buffer;

            public SocketInfo()
            {
                // Each receive gets its own 512-byte buffer, so one read yields at most 512 bytes
                // and longer data arrives over several OnReceiveMsg calls.
                this.buffer = new byte[512];
            }
        }

        public Socket socket { get; set; }

        public EndPoint endPoint { get; set; }

        public SocketInfo socketInfo { get; set; }

        bool _isConnected = false;
        public bool isConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {
                _isConnected = value;
            }
        }

        public SocketClientManager(string ip, int port)
        {
            // Parse throws FormatException on a malformed address string.
            var ipAddress = System.Net.IPAddress.Parse(ip);
            endPoint = new System.Net.IPEndPoint(ipAddress, port);
            socket = new System.Net.Sockets.Socket(
                System.Net.Sockets.AddressFamily.InterNetwork,
                System.Net.Sockets.SocketType.Stream,
                System.Net.Sockets.ProtocolType.Tcp);
        }

        public void Connect()
        {
            // Returns at once; the result is handled later in ConnectedCallback on another thread.
            socket.BeginConnect(endPoint, new AsyncCallback(ConnectedCallback), socket);
        }

        private void ConnectedCallback(IAsyncResult ar)
        {
            // The socket was passed as the state object in Connect.
            var socket = ar.AsyncState as System.Net.Sockets.Socket;
            if (socket.Connected)
            {
                // The receive thread is started whether or not an OnConnected listener exists.
                var receive = new Thread(SocketClientReceive);
                receive.IsBackground = true;
                // Set before Start so the loop's first check of the flag sees true.
                isConnected = true;
                receive.Start();
                if (OnConnected != null)
                {
                    OnConnected();
                }
            }
            else
            {
                isConnected = false;
                if (OnFaildConnect != null)
                {
                    OnFaildConnect();
                }
            }
        }

        public void SocketClientReceive()
        {
            while (isConnected)
            {
                try
                {
                    // The timeout is 100 microseconds; the poll is true when data is waiting or
                    // the peer has closed, and zero Available bytes then marks the close.
                    if (socket.Poll(100, SelectMode.SelectRead))
                    {
                        if (socket.Available == 0)
                        {
                            isConnected = false;
                        }
                        var info = new SocketInfo();
                        socket.BeginReceive(info.buffer, 0, info.buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), info);
                    }

                }
                catch (SocketException ex)
                {
                    isConnected = false;
                    var logger = log4net.LogManager.GetLogger("Error");
                    logger.Error(ex.Message, ex);
                }
                catch (ObjectDisposedException)
                {
                    isConnected = false;
                }
                // Sleeping between polls keeps the loop to about ten checks per second.
                Thread.Sleep(100);
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Overwrites the shared property on every read, so handlers should copy the buffer
                // during the event.
                socketInfo = ar.AsyncState as SocketInfo;
                int readBytes = socket.EndReceive(ar);
                if (readBytes > 0)
                {
                    // Example: if 20 bytes arrive, buffer becomes a new 20-byte array holding the
                    // first 20 bytes of the 512-byte one.
                    byte[] buf = new byte[readBytes];
                    Array.Copy(socketInfo.buffer, 0, buf, 0, readBytes);
                    socketInfo.buffer = buf;
                    if (OnReceiveMsg != null)
                    {
                        OnReceiveMsg();
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing the flag stops the polling loop.
                isConnected = false;
                var logger = log4net.LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
                logger.Error("socket.Connected=" + socket.Connected);
            }
        }

        public void SendMsg(string msg)
        {
            try
            {
                if (socket.Connected)
                {
                    // ASCII encoding turns each non-ASCII character into a question mark.
                    var buf = Encoding.ASCII.GetBytes(msg);
                    socket.Send(buf);
                }

            }
            catch (System.Exception e)
            {
                // Errors go to the console rather than log4net and are not rethrown.
                System.Console.WriteLine(e.ToString());
            }
        }

        public void Close()
        {
            // If the socket never connected, nothing is shut down and the flag is left unchanged.
            if (socket.Connected)
            {
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
                isConnected = false;
            }
        }
    }
}
