namespace Norreren.Logging
{
    /// <summary>
    /// A destination of log lines.
    /// </summary>
    public interface ILogAppender
    {
        string Name { get; }

        /// <summary>Makes the destination ready (called when a logger is given the appender).</summary>
        void Activate();

        void Append(string line);
    }
}
