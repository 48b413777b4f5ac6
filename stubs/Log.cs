// Stand-in for the host program's plug-in framework: its log, written to standard output.
using System;

namespace Common.Log
{
    public enum ErrLevel
    {
        Debug
    }

    /// <summary>
    /// One log message.
    /// </summary>
    public class MsgInfo
    {
        public string Caption { get; set; }
        public string Content { get; set; }
        public ErrLevel ErrLevel { get; set; }
    }

    public static class LogHelper
    {
        /// <summary>
        /// Writes the message as one line: level, caption and content.
        /// </summary>
        public static void WriteLog(MsgInfo msg)
        {
            Console.WriteLine("[{0}] {1}: {2}", msg.ErrLevel, msg.Caption, msg.Content);
        }
    }
}
