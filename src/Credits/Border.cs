/*
 * Maps a Border element of the spreadsheet XML for XmlSerializer, keeping its three attributes as
 * raw strings.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

[XmlRoot(ElementName = "Border", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Border
{
    /// <summary>
    /// Qualified form: only namespace-prefixed attributes are matched; an unprefixed one leaves its
    /// property null.
    /// </summary>
    [XmlAttribute(AttributeName = "Position", Namespace = "urn:schemas-microsoft-com:office:spreadsheet", Form = XmlSchemaForm.Qualified)]
    public string Position { get; set; }
    [XmlAttribute(AttributeName = "LineStyle", Namespace = "urn:schemas-microsoft-com:office:spreadsheet", Form = XmlSchemaForm.Qualified)]
    public string LineStyle { get; set; }
    [XmlAttribute(AttributeName = "Weight", Namespace = "urn:schemas-microsoft-com:office:spreadsheet", Form = XmlSchemaForm.Qualified)]
    public string Weight { get; set; }
}
