/*
 * xUnit facts pin down the behaviour of static helpers in IfcSettings, IfcXML and IfcTools: XML
 * wrapping and deduplication, CSV headers turned into column lists, DataTable column reordering,
 * password and country-code mapping, text-line removal, decimal formatting and quote handling.
 * File-based tests write into the folder path returned by TestSupport.Pms(). They pass
 * IfcSettings.logFile as the log target and then read the logged text back through
 * TestSupport.Log().
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ifc;
using Xunit;

namespace HotelIfc.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void MakeXmlValid_BothForms_WrapTopLevelNodesInOneRoot()
        {
            // Two sibling top-level elements are not a well-formed document until wrapped; the
            // one-argument form supplies InternetData as root, while the IfcXML form takes the
            // root name as a parameter.
            XElement root = XDocument.Parse(IfcSettings.MakeXmlValid("<RS1 /><RS2 />")).Root;
            Assert.Equal("InternetData", root.Name.LocalName);
            Assert.Equal(2, root.Elements().Count());
            Assert.Equal("OnlineData", XDocument.Parse(IfcXML.MakeXmlValid("<RS1 />", "OnlineData")).Root.Name.LocalName);
        }

        [Fact]
        public void DeleteDoubleElements_KeepsTheFirstOfEqualElementsAndDropsTheDeclaration()
        {
            string file = TestSupport.Pms() + "rates_S.xml";
            // The first two Table elements carry identical content, so only the first should
            // survive; the third differs and must stay.
            File.WriteAllText(file, "<SpiderData><Table><ra_ratcode>BAR</ra_ratcode></Table><Table><ra_ratcode>BAR</ra_ratcode></Table>"
                + "<Table><ra_ratcode>BARFR</ra_ratcode></Table></SpiderData>");
            IfcSettings.DeleteDoubleElements(file);
            // StartsWith on the rewritten text confirms that no XML declaration precedes the root
            // element.
            Assert.StartsWith("<SpiderData>", File.ReadAllText(file));
            Assert.Equal(new[] { "BAR", "BARFR" }, XDocument.Load(file).Root.Elements().Select(e => (string)e));
        }

        [Fact]
        public void GetColumns_FromTheCsvHeader()
        {
            string pms = TestSupport.Pms();
            File.WriteAllText(pms + "reserv_S.csv", "ReceivedR,StatusR\n1,2\n");
            // Each header name becomes "name char(30)", joined by ", "; the data row plays no part
            // in the result.
            Assert.Equal("ReceivedR char(30), StatusR char(30)", IfcTools.GetColumns(pms + "reserv_S.csv", IfcSettings.logFile));
            // A missing file yields an empty string rather than an exception, and leaves a German
            // not-found message in the log.
            Assert.Equal("", IfcTools.GetColumns(pms + "fehlt.csv", IfcSettings.logFile));
            Assert.Contains("fehlt.csv wurde nicht gefunden", TestSupport.Log());
        }

        [Fact]
        public void ReorderTable_SetsTheColumnOrder_OrLogsACountMismatch()
        {
            TestSupport.Pms();
            DataTable table = new DataTable();
            foreach (string column in new[] { "A", "B", "C" })
                table.Columns.Add(column);
            IfcTools.ReorderTable(IfcSettings.logFile, ref table, "C", "A", "B");
            Assert.Equal(new[] { "C", "A", "B" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Only two names are given for three columns, so the previous order C, A, B must
            // remain.
            IfcTools.ReorderTable(IfcSettings.logFile, ref table, "A", "B");
            Assert.Equal(new[] { "C", "A", "B" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The logged mismatch reports the supplied count first and the table's column count
            // second.
            Assert.Contains("Spalten: 2 Tabelle: 3", TestSupport.Log());
        }

        [Fact]
        public void Password_YearLessMonth()
        {
            // The expected value is the current year minus the current month, as a plain integer
            // string.
            Assert.Equal((DateTime.Now.Year - DateTime.Now.Month).ToString(), IfcTools.Password());
        }

        [Fact]
        public void CountryCodes_BothWays()
        {
            // Lookups accept two- or three-letter codes in any case; ChangeCountryCode swaps
            // between the lengths, and an unknown code comes back uppercased.
            Assert.Equal("Deutschland", IfcTools.GetCountryNameFromCode("de"));
            Assert.Equal("Österreich", IfcTools.GetCountryNameFromCode("AUT"));
            Assert.Equal("DEU", IfcTools.ChangeCountryCode("DE"));
            Assert.Equal("AT", IfcTools.ChangeCountryCode("aut"));
            Assert.Equal("DE", IfcTools.CheckCountryCode("deu"));
            Assert.Equal("CH", IfcTools.CheckCountryCode("ch"));
            Assert.Equal("XYZQ", IfcTools.ChangeCountryCode("xyzq"));
        }

        [Fact]
        public void RemoveLineFromTxtFile_DropsTheNumberedLine()
        {
            string file = TestSupport.Pms() + "a.txt";
            File.WriteAllLines(file, new[] { "a", "b", "c" });
            // The line number is 1-based, so 2 removes "b".
            IfcTools.RemoveLineFromTxtFile(file, 2);
            Assert.Equal(new[] { "a", "c" }, File.ReadAllLines(file));
        }

        [Fact]
        public void DecimalWithoutPoint_ThreeCases()
        {
            // Values are padded to two decimals with the point removed: 12.5 gives 1250 and 7
            // gives 700; three decimals give an empty string.
            Assert.Equal("1250", IfcTools.DecimalWithoutPoint("12.5"));
            Assert.Equal("1299", IfcTools.DecimalWithoutPoint("12.99"));
            Assert.Equal("700", IfcTools.DecimalWithoutPoint("7"));
            Assert.Equal("", IfcTools.DecimalWithoutPoint("1.234"));
        }

        [Fact]
        public void ReplaceEscapeAndQuotes()
        {
            // A single quote is doubled, while ReplaceQuotes strips double quotes entirely.
            Assert.Equal("O''Hara", IfcSettings.ReplaceEscape("O'Hara"));
            Assert.Equal("Hotel am See", IfcSettings.ReplaceQuotes("\"Hotel\" am \"See\""));
        }
    }
}
