/*
 * Maps a spreadsheet Table for XmlSerializer; each repeated Column or Row child, unwrapped, is
 * added to its list in document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(ElementName = "Table", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Table
{
    [XmlElement(ElementName = "Column", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public List<Column> Column { get; set; }
    [XmlElement(ElementName = "Row", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public List<Row> Row { get; set; }
}
