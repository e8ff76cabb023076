/*
 * Maps a SpreadsheetML 2003 workbook onto plain classes that XmlSerializer can fill, one class per
 * XML element, with the attribute and namespace names given in each mapping. The Workbook.Load
 * method reads the sheet from a Unity text asset and deserializes it into this tree of Workbook,
 * Worksheet, Row, Cell and Data. All attribute values stay strings, and nothing here parses them
 * into numbers or enums.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Holds an html-namespace Font element found inside rich-text cell content, with its Color
/// attribute and its inner text.
/// </summary>
[XmlRoot(ElementName = "Font", Namespace = "http://www.w3.org/TR/REC-html40")]
public class Font2
{
    [XmlAttribute(AttributeName = "Color", Namespace = "http://www.w3.org/TR/REC-html40")]
    public string Color { get; set; }
    [XmlText]
    public string Text { get; set; }
}

[XmlRoot(ElementName = "B", Namespace = "http://www.w3.org/TR/REC-html40")]
public class B
{
    [XmlElement(ElementName = "Font", Namespace = "http://www.w3.org/TR/REC-html40")]
    public Font2 Font2 { get; set; }
}

/// <summary>
/// Holds a cell's value. Type is the spreadsheet data type attribute, and Text is the plain
/// character content.
/// </summary>
[XmlRoot(ElementName = "Data", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Data
{
    [XmlAttribute(AttributeName = "Type", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public string Type { get; set; }
    /// <summary>
    /// Credits reads only this property. Formatted runs inside a cell are deserialized into B or
    /// Font2 instead.
    /// </summary>
    [XmlText]
    public string Text { get; set; }
    [XmlElement(ElementName = "B", Namespace = "http://www.w3.org/TR/REC-html40")]
    public B B { get; set; }
    /// <summary>
    /// Cells can hold several Font runs in a row, so they are gathered into a list in document
    /// order.
    /// </summary>
    [XmlElement(ElementName = "Font", Namespace = "http://www.w3.org/TR/REC-html40")]
    public List<Font2> Font2 { get; set; }
    [XmlAttribute(AttributeName = "xmlns")]
    public string Xmlns { get; set; }
}

/// <summary>
/// Holds one Cell entry per Cell element, in sheet order. Height stays the raw attribute string.
/// </summary>
[XmlRoot(ElementName = "Row", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Row
{
    [XmlElement(ElementName = "Cell", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public List<Cell> Cell { get; set; }
    [XmlAttribute(AttributeName = "Height", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public string Height { get; set; }
}

[XmlRoot(ElementName = "Alignment", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Alignment
{
    [XmlAttribute(AttributeName = "Vertical", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public string Vertical { get; set; }
    [XmlAttribute(AttributeName = "WrapText", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public string WrapText { get; set; }
}

[XmlRoot(ElementName = "Borders", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Borders
{
    [XmlElement(ElementName = "Border", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public List<Border> Border { get; set; }
}

[XmlRoot(ElementName = "Styles", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Styles
{
    [XmlElement(ElementName = "Style", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public List<Style> Style { get; set; }
}

[XmlRoot(ElementName = "Column", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Column
{
    [XmlAttribute(AttributeName = "AutoFitWidth", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public string AutoFitWidth { get; set; }
    [XmlAttribute(AttributeName = "Width", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public string Width { get; set; }
    [XmlAttribute(AttributeName = "Span", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public string Span { get; set; }
}

// Root of the credits sheet (SpreadsheetML 2003, the XML form of an Excel workbook); the other types of the
// sheet are above and in the files beside this one.
[XmlRoot(ElementName = "Workbook", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
public class Workbook
{
    /// <summary>
    /// Path relative to a Resources folder, without a file extension, as Resources.Load expects.
    /// </summary>
    private const string c_creditsPath = "Data/Credits";

    [XmlElement(ElementName = "Styles", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public Styles Styles { get; set; }
    [XmlElement(ElementName = "Worksheet", Namespace = "urn:schemas-microsoft-com:office:spreadsheet")]
    public Worksheet Worksheet { get; set; }

    // reads the credits sheet shipped as the text asset Resources/Data/Credits
    public static Workbook Load()
    {
        // If no TextAsset exists at this path, Resources.Load returns null, and reading sheet.text
        // then throws a NullReferenceException.
        TextAsset sheet = Resources.Load<TextAsset>(c_creditsPath);
        XmlSerializer serializer = new XmlSerializer(typeof(Workbook));
        using (StringReader reader = new StringReader(sheet.text))
        {
            // Deserialize throws an InvalidOperationException when the XML is malformed or its
            // root is not a Workbook element in the spreadsheet namespace.
            return (Workbook)serializer.Deserialize(reader);
        }
    }
}
