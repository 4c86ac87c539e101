using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Ifc
{
    /// <summary>
    /// Methoden zum Umwandeln der empfangenen OTA-Daten.
    /// </summary>
    public class IfcXML
    {
        /// <summary>
        /// As IfcSettings.MakeXmlValid, but the given name becomes the root element.
        /// </summary>
        public static string MakeXmlValid(string xmlString, string rootName)
        {
            return "<?xml version=\"1.0\"?> <" + rootName + "> " + xmlString + " </" + rootName + ">";
        }

        /// <summary>
        /// Writes the first table of the XML, as DataSet.ReadXml infers it, to csvFile: the column
        /// names in the DataSet's order, then one line a row, each value in double quotes when
        /// quoted is true.
        /// </summary>
        public static void XmlToCSV(string xmlString, string csvFile, bool quoted)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(new StringReader(xmlString));
            DataTable table = ds.Tables[0];
            if (quoted)
            {
                IfcCSV.DataTableToCsv(table, csvFile);
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join(",", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in table.Rows)
                sb.AppendLine(string.Join(",", row.ItemArray));
            File.WriteAllText(csvFile, sb.ToString());
        }
    }
}
