using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads a spreadsheet saved as XML (Workbook / Worksheet / Table / Row / Cell / Data) into rows of
/// cell texts. A cell's ss:Index (1-based) skips empty cells before it; they read as "".
/// </summary>
public static class Xml2Table {
    public class XmlData {
        public List<List<string>> data = new List<List<string>>();
    }

    const string SpreadsheetNs = "urn:schemas-microsoft-com:office:spreadsheet";

    public static XmlData LoadXmlFromAsset(TextAsset asset) {
        return LoadXmlFromString(asset.text);
    }

    public static XmlData LoadXmlFromString(string content) {
        var doc = new XmlDocument();
        doc.LoadXml(content);
        var result = new XmlData();
        foreach (XmlNode row in doc.SelectNodes("//*[local-name()='Row']")) {
            var cells = new List<string>();
            foreach (XmlNode cell in row.ChildNodes) {
                if (cell.LocalName != "Cell") {
                    continue;
                }
                var index = ((XmlElement)cell).GetAttribute("Index", SpreadsheetNs);
                if (index != "") {
                    while (cells.Count < int.Parse(index) - 1) {
                        cells.Add("");
                    }
                }
                cells.Add(cell.InnerText);
            }
            result.data.Add(cells);
        }
        return result;
    }
}
