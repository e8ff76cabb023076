/*
 * Maps a spreadsheet Style element for XmlSerializer: its Alignment and Borders child elements and
 * its namespace-qualified ID attribute.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

[XmlRoot(ElementName = "Style", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Style
{
    [XmlElement(ElementName = "Alignment", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public Alignment Alignment { get; set; }
    /// <summary>
    /// A style with no Borders element leaves this null, so readers must check it before use.
    /// </summary>
    [XmlElement(ElementName = "Borders", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public Borders Borders { get; set; }
    [XmlAttribute(AttributeName = "ID", Namespace = "urn:schemas-microsoft-com:office:spreadsheet", Form = XmlSchemaForm.Qualified)]
    public string ID { get; set; }
}
