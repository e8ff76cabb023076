using UnityEngine;
using System.IO;
using System.Xml.Serialization;

// Root of the credits sheet (SpreadsheetML 2003, the XML form of an Excel workbook); the other types of the
// sheet are in src/Credits/.
[XmlRoot(ElementName = "Workbook", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Workbook
{
    private const string c_creditsPath = "Data/Credits";

    [XmlElement(ElementName = "Styles", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public Styles Styles { get; set; }
    [XmlElement(ElementName = "Worksheet", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public Worksheet Worksheet { get; set; }

    // reads the credits sheet shipped as the text asset Resources/Data/Credits
    public static Workbook Load()
    {
        TextAsset sheet = Resources.Load<TextAsset>(c_creditsPath);
        XmlSerializer serializer = new XmlSerializer(typeof(Workbook));
        using (StringReader reader = new StringReader(sheet.text))
        {
            return (Workbook)serializer.Deserialize(reader);
        }
    }
}
