using System;
using System.Collections.Generic;

namespace MessageObject
{
    /// <summary>
    /// The object that AppRun's IPC server publishes: a message sent by another instance is
    /// queued in qMessage, which the server side reads.
    /// </summary>
    public class RemoteObject : MarshalByRefObject
    {
        public static Queue<string> qMessage = new Queue<string>();

        public void SendMessage(string message)
        {
            lock (qMessage)
            {
                qMessage.Enqueue(message);
            }
        }
    }
}
