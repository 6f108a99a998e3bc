using System.Xml.Serialization;

namespace Norreren.PELTERIA.ConfigurationManager.MUP
{
    /// <summary>
    /// HTTP version used through the proxy. Version10 is another name of v1_0; the XML name is the
    /// one ToString() prints, so ProfileLoader's v1_0.ToString() check matches a saved value.
    /// </summary>
    public enum HttpProtocolVersion
    {
        [XmlEnum("Version10")]
        v1_0,
        v1_1,
        Version10 = v1_0
    }
}
