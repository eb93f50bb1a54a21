using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NLog;

namespace veldaza.DallaVel.Core.Util
{
    /// <summary>
    /// The local TCP server the Unity training programs connect to. Each connection is kept in
    /// Globals.WorkerSocketList; the UTF-8 text each one sends is handed to Received, and Send
    /// writes a text to every connection.
    /// </summary>
    public class SocketHelper
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IPEndPoint endPoint;
        private Socket listener;

        public SocketHelper(string ip, int port)
        {
            endPoint = new IPEndPoint(IPAddress.Parse(ip), port);
        }

        /// <summary>A text from a connection.</summary>
        public event Action<Socket, string> Received;

        /// <summary>Listens and accepts connections on a background thread; throws when the address can't be bound.</summary>
        public void StartServer()
        {
            listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(endPoint);
            listener.Listen(10);
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    Socket worker = listener.Accept();
                    Globals.WorkerSocketList.Add(worker);
                    new Thread(() => Receive(worker)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // QuitServer closed the listener.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Receive(Socket worker)
        {
            var buffer = new byte[64 * 1024];
            try
            {
                int count;
                while ((count = worker.Receive(buffer)) > 0)
                    Received?.Invoke(worker, Encoding.UTF8.GetString(buffer, 0, count));
            }
            catch (Exception e)
            {
                logger.Info("Unity连接断开：" + e.Message);
            }
            Globals.WorkerSocketList.Remove(worker);
            worker.Close();
        }

        public void Send(string message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message);
            foreach (Socket worker in Globals.WorkerSocketList.ToArray())
                worker.Send(bytes);
        }

        /// <summary>Stops listening and closes every connection.</summary>
        public void QuitServer()
        {
            listener?.Close();
            foreach (Socket worker in Globals.WorkerSocketList.ToArray())
                worker.Close();
            Globals.WorkerSocketList.Clear();
        }
    }
}
