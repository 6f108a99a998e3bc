using System;
using System.IO;
using System.Text;

namespace Norreren.Logging
{
    /// <summary>
    /// Appends log lines to a file. When the file reaches maxSize megabytes it is renamed to
    /// file.1 (file.1 to file.2 and so on, keeping MaxBackups old files) and a new file is started.
    /// </summary>
    public class RollingFileAppender : ILogAppender
    {
        public const int MaxBackups = 5;

        private string m_name;
        private string m_filePath;
        private long m_maxBytes;
        private object m_lock = new object();

        /// <param name="appenderName">The name of the appender.</param>
        /// <param name="filePath">The log file; '\' separators are accepted.</param>
        /// <param name="maxSize">The size in megabytes at which the file rolls over.</param>
        public RollingFileAppender(string appenderName, string filePath, int maxSize)
        {
            m_name = appenderName;
            m_filePath = filePath.Replace('\\', Path.DirectorySeparatorChar);
            m_maxBytes = (long)maxSize * 1024 * 1024;
        }

        public string Name
        {
            get { return m_name; }
        }

        public string FilePath
        {
            get { return m_filePath; }
        }

        /// <summary>Creates the log file (and its directory) when it does not exist yet.</summary>
        public void Activate()
        {
            lock (m_lock)
            {
                string dir = Path.GetDirectoryName(m_filePath);
                if (dir != null && dir.Length > 0 && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (!File.Exists(m_filePath))
                {
                    File.WriteAllText(m_filePath, "");
                }
            }
        }

        public void Append(string line)
        {
            lock (m_lock)
            {
                Activate();
                FileInfo file = new FileInfo(m_filePath);
                if (m_maxBytes > 0 && file.Exists && file.Length >= m_maxBytes)
                {
                    Roll();
                }
                // shared for writing, so a handle left open by an aborted thread does not shut the file
                using (FileStream stream = new FileStream(m_filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    byte[] bytes = new UTF8Encoding(false).GetBytes(line + Environment.NewLine);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        private void Roll()
        {
            string oldest = m_filePath + "." + MaxBackups;
            if (File.Exists(oldest))
            {
                File.Delete(oldest);
            }
            for (int i = MaxBackups - 1; i >= 1; i--)
            {
                string from = m_filePath + "." + i;
                if (File.Exists(from))
                {
                    File.Move(from, m_filePath + "." + (i + 1));
                }
            }
            File.Move(m_filePath, m_filePath + ".1");
        }
    }
}
