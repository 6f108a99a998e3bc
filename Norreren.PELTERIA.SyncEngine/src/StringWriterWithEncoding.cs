using System;
using System.IO;
using System.Text;

namespace Norreren.PELTERIA.SyncEngine
{
    /// <summary>
    /// Required to serialize 'Cyrillic' characters from 'Xml serialized string'
    /// </summary>
	[Serializable]
    public class StringWriterWithEncoding : StringWriter
    {
        private Encoding m_encoding;

        public StringWriterWithEncoding( StringBuilder sb, Encoding encoding ) 
            : base( sb)
        {
            m_encoding = encoding;
        }
        
        /// <summary>
        /// StringWriter reports UTF-16 by default; returning the given encoding lets an XmlWriter
        /// write that encoding in its declaration.
        /// </summary>
        public override Encoding Encoding
        {
            get { return m_encoding; }
        }
    }
}
