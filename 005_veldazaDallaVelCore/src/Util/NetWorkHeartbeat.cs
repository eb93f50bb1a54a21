/*
 * Checks connectivity on one background thread started when Instance first builds the singleton,
 * storing each result in NetConnected. Each round waits up to IntervalSeconds for PingUrl to
 * answer, then waits IntervalSeconds on the closed event; ThreadClose sets that event, ending the
 * loop after the check under way.
 */
using System.Threading;

namespace veldaza.DallaVel.Core.Util
{
    /// <summary>
    /// 网络心跳: checks every few seconds on a background thread whether the PingUrl setting
    /// answers, until ThreadClose.
    /// </summary>
    public class NetWorkHeartbeat
    {
        private const int IntervalSeconds = 5;
        private static readonly object locker = new object();
        private static readonly ManualResetEvent closed = new ManualResetEvent(false);
        private static NetWorkHeartbeat instance;

        public static NetWorkHeartbeat Instance
        {
            get
            {
                lock (locker)
                {
                    if (instance == null)
                        instance = new NetWorkHeartbeat();
                }
                return instance;
            }
        }

        private NetWorkHeartbeat()
        {
            new Thread(() =>
            {
                do
                {
                    // A round takes about 5 to 10 seconds: up to a 5-second request, then the
                    // 5-second wait.
                    NetConnected = NetWorkCheck.CheckUrlVisit(Globals.PingUrl, IntervalSeconds);
                } while (!closed.WaitOne(IntervalSeconds * 1000));
            }) { IsBackground = true }.Start();
        }

        /// <summary>Whether the last check reached the server.</summary>
        public bool NetConnected { get; private set; }

        public static void ThreadClose()
        {
            // WaitOne then returns true at once, which ends the do-while.
            closed.Set();
        }
    }
}
