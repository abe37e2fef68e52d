// Stand-in for the outside VShell interface library: the reader contract that the demo uses.
using System;

namespace CryptoGateway.FileSystem.VShell.Interfaces
{
    /// <summary>
    /// Answers whether the message with the given id belongs to a thread, and its starting message.
    /// </summary>
    public delegate bool QueryMessageThreadHanlder(string MsgID, out ThreadedMessage StartMsg);

    /// <summary>
    /// A message of a thread.
    /// </summary>
    public class ThreadedMessage
    {
    }

    /// <summary>
    /// An e-mail reader plug-in.
    /// </summary>
    public interface IEMailReader
    {
        Uri SourceUri { get; set; }

        QueryMessageThreadHanlder QueryThread { get; set; }
    }
}
