using System;

namespace Norreren.Logging
{
    /// <summary>
    /// A named logger. Debug messages are written only while extensive logging is on.
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message, Exception exception);
        void Fatal(string message);
        void Fatal(string message, Exception exception);
    }
}
