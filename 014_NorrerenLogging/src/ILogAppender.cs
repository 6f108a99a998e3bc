namespace Norreren.Logging
{
    /// <summary>
    /// A destination of log lines.
    /// </summary>
    public interface ILogAppender
    {
        string Name { get; }
        void Append(string line);
    }
}
