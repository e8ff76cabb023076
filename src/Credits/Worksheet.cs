/*
 * Maps a Worksheet element for XmlSerializer: its one Table child element and its Name attribute,
 * which must carry the spreadsheet namespace prefix.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

[XmlRoot(ElementName = "Worksheet", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Worksheet
{
    [XmlElement(ElementName = "Table", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public Table Table { get; set; }
    [XmlAttribute(AttributeName = "Name", Namespace = "urn:schemas-microsoft-com:office:spreadsheet", Form = XmlSchemaForm.Qualified)]
    public string Name { get; set; }
}
