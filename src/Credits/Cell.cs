/*
 * Maps a spreadsheet Cell element for XmlSerializer: its Data child element and its StyleID
 * attribute, both left null when absent.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

[XmlRoot(ElementName = "Cell", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Cell
{
    [XmlElement(ElementName = "Data", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public Data Data { get; set; }
    [XmlAttribute(AttributeName = "StyleID", Namespace = "urn:schemas-microsoft-com:office:spreadsheet", Form = XmlSchemaForm.Qualified)]
    public string StyleID { get; set; }
}
