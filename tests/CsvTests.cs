/*
 * Checks the CSV helpers of IfcCSV, IfcSettings and IfcXML. Each test writes input files into the
 * folders set up by TestSupport, runs one helper, and checks the files, return values and log
 * lines it leaves. Tests that transform through XSLT copy the shipped stylesheets first. XML
 * results are read back into a DataTable with TestSupport.Table.
 */
using System.Data;
using System.IO;
using System.Linq;
using Ifc;
using Xunit;

namespace HotelIfc.Tests
{
    public class CsvTests
    {
        /// <summary>
        /// File.Copy without the overwrite flag throws when the target exists, so this is called at
        /// most once per prepared folder, right after TestSupport.Pms().
        /// </summary>
        static void Stylesheets()
        {
            Directory.CreateDirectory(IfcSettings.ifcPath + "xslt");
            foreach (string file in Directory.GetFiles(TestSupport.Bin + "xslt"))
                File.Copy(file, IfcSettings.ifcPath + "xslt/" + Path.GetFileName(file));
        }

        [Fact]
        public void AvailabilityExport_KeepsFlaggedRowsAndMergesDaysAcrossMonthEnd()
        {
            TestSupport.Pms();
            Stylesheets();
            // Flags written as T, True and .T. must all count as set. The 2026-03-05 row has
            // f_room F and only f_rate T, and it is the one row missing from the result below.
            File.WriteAllText(IfcSettings.ifcPath + "avail_S.csv", string.Join("\n",
                "ra_pl_code,ro_typ_cod,ra_ct_code,datum,anzahl,f_room,f_rate,f_rest",
                "BAR,DZ,1,2026-02-27,5,T,F,F",
                "BAR,DZ,1,2026-02-28,5,True,F,F",
                "BAR,DZ,1,2026-03-01,5,.T.,F,F",
                "BAR,EZ,1,2026-03-02,3,T,F,F",
                "BAR,EZ,1,2026-03-05,3,F,T,F",
                "BAR,EZ,1,2026-04-03,3,T,F,F"));
            IfcCSV.CheckCSVAvailS("Room");
            string[] checkedRows = File.ReadAllLines(IfcSettings.ifcPath + "xml/avail_S_checked.csv");
            // One header line plus five of the six data rows: the row whose f_room is F is dropped
            // for "Room".
            Assert.Equal(6, checkedRows.Length);
            Assert.StartsWith("ra_pl_code", checkedRows[0]);

            DataTable rooms = TestSupport.Table(IfcCSV.CsvToXML("Room", "ra_pl_code", "ro_typ_cod", "ra_ct_code", IfcSettings.logFile));
            // 27.02, 28.02 and 01.03 are consecutive days, so they merge into one span across the
            // month end. The EZ days 02.03 and 03.04 are not consecutive, so each stays a one-day
            // span.
            Assert.Equal(new[] { "DZ 2026-02-27 2026-03-01", "EZ 2026-03-02 2026-03-02", "EZ 2026-04-03 2026-04-03" },
                rooms.Rows.Cast<DataRow>().Select(r => r["ro_typ_cod"] + " " + r["von"] + " " + r["bis"]));
        }

        [Fact]
        public void CsvToXML_ResCon_OneElementPerReservation()
        {
            TestSupport.Pms();
            Stylesheets();
            File.WriteAllText(IfcSettings.ifcPath + "xml/reserv_S.csv", "resnr,name\nR1,Weber\nR2,Müller\n");
            DataTable resCon = TestSupport.Table(IfcCSV.CsvToXML("ResCon", IfcSettings.logFile));
            Assert.Equal("ResCon", resCon.TableName);
            Assert.Equal(new[] { "R1 Weber", "R2 Müller" }, resCon.Rows.Cast<DataRow>().Select(r => r["resnr"] + " " + r["name"]));

            // a failing stylesheet gives "", not the output of the run before
            File.WriteAllText(IfcSettings.ifcPath + "xslt/CsvResCon.xslt", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">"
                + "<xsl:template match=\"/\"><xsl:unbekannt /></xsl:template></xsl:stylesheet>");
            Assert.Equal("", IfcCSV.CsvToXML("ResCon", IfcSettings.logFile));
            File.Delete(IfcSettings.ifcPath + "xslt/CsvResCon.xslt");
            // With the stylesheet deleted, the missing-file case also gives "", and its log line
            // names the stylesheet with a backslash path.
            Assert.Equal("", IfcCSV.CsvToXML("ResCon", IfcSettings.logFile));
            Assert.Contains("xslt\\CsvResCon.xslt", TestSupport.Log());
        }

        [Fact]
        public void CsvToXML_MissingStylesheet_LoggedAndEmpty()
        {
            TestSupport.Pms();
            // The checked CSV is written directly and no stylesheets are copied, so CsvRate.xslt
            // is absent and only the missing-file path runs.
            File.WriteAllText(IfcSettings.ifcPath + "xml/avail_S_checked.csv", "ra_pl_code,ro_typ_cod,ra_ct_code,datum\nBAR,DZ,1,2026-02-27");
            Assert.Equal("", IfcCSV.CsvToXML("Rate", "ra_pl_code", "ro_typ_cod", "ra_ct_code", IfcSettings.logFile));
            Assert.Contains("Folgende Datei fehlt: " + IfcSettings.ifcPath + "xslt\\CsvRate.xslt", TestSupport.Log());
        }

        static string Booking(string number, bool complete)
        {
            // 75 fields named x0 to x74, with the booking number at index 70. An incomplete
            // booking clears indexes 20 and 22, which the check reports as a missing room count.
            string[] fields = Enumerable.Range(0, 75).Select(i => "x" + i).ToArray();
            fields[70] = number;
            if (!complete)
                fields[20] = fields[22] = "";
            return string.Join(",", fields);
        }

        [Fact]
        public void CheckBookingNumbers_ConfirmsCompleteFilesAndMovesAnIncompleteOne()
        {
            string internet = TestSupport.UpperCaseIfcFolder();
            foreach (string folder in new[] { "Cancelled", "Modified", "NoShow" })
                Directory.CreateDirectory(internet + "res/" + folder);
            File.WriteAllText(internet + "B1.RIN", Booking("B1", true));
            File.WriteAllText(internet + "res/Cancelled/B2.CAN", Booking("B2", true));
            File.WriteAllText(internet + "res/Modified/B3.MOD", Booking("B3", true));
            File.WriteAllText(internet + "res/NoShow/B4.NOS", Booking("B4", true));
            File.WriteAllText(internet + "B5.RIN", Booking("B5", false));

            string[] confirmed = IfcCSV.CheckBookingNumbers("res", new[] { "B1", "B2", "B3", "B4", "B5", "B6" });
            // B1 to B4 are confirmed, and the incomplete B5 takes the place " ". B6 has no file,
            // and its entry is not checked.
            Assert.Equal(new[] { "B1", "B2", "B3", "B4", " " }, confirmed.Take(5));
            // A confirmed file is renamed by extension: .RIN becomes .DAT, while .CAN, .MOD and
            // .NOS gain a trailing C in their subfolders. An incomplete file moves to
            // res/IncomplRes as .ERR.
            Assert.True(File.Exists(internet + "B1.DAT") && !File.Exists(internet + "B1.RIN"));
            Assert.True(File.Exists(internet + "res/Cancelled/B2.CANC"));
            Assert.True(File.Exists(internet + "res/Modified/B3.MODC"));
            Assert.True(File.Exists(internet + "res/NoShow/B4.NOSC"));
            Assert.True(File.Exists(internet + "res/IncomplRes/B5.ERR") && !File.Exists(internet + "B5.RIN"));
            Assert.Contains("Buchungsnummer: B5", File.ReadAllText(IfcSettings.ifcPath + "Message.txt"));
            Assert.Contains("Zimmeranzahl für die Reservierung: B5 fehlt!", TestSupport.Log());
        }

        [Fact]
        public void ConvertCSVtoDataTable_WithDateAndWithout()
        {
            string pms = TestSupport.Pms();
            File.WriteAllText(pms + "a.csv", "name,datum\nWeber,14.12.2026\n");
            // Column index 1 holds the date. The day.month.year text 14.12.2026 comes back as the
            // string 2026-12-14.
            Assert.Equal("2026-12-14", IfcCSV.ConvertCSVtoDataTableWithDate(pms + "a.csv", 1).Rows[0]["datum"]);

            // a row with fewer fields than the header ends the reading; the rows before it stay
            File.WriteAllText(pms + "b.csv", "a,b\n1,2\n3\n5,6\n");
            DataTable table = IfcCSV.ConvertCSVtoDataTableWithoutDate(pms + "b.csv", IfcSettings.logFile);
            Assert.Equal(new object[] { "1", "2" }, table.Rows.Cast<DataRow>().Single().ItemArray);
            // The text of the IndexOutOfRangeException, raised by the one-field row "3", is what
            // reaches the log.
            Assert.Contains("Index was outside the bounds", TestSupport.Log());
        }

        [Fact]
        public void DataTableToCsv_BothForms_HeaderPlainValuesQuoted()
        {
            string pms = TestSupport.Pms();
            DataTable table = new DataTable();
            table.Columns.Add("A");
            table.Columns.Add("B");
            table.Rows.Add("1", "Müller");
            IfcCSV.DataTableToCsv(table, pms + "a.csv");
            IfcSettings.DataTableToCsv(table, pms + "b.csv");
            Assert.Equal(new[] { "A,B", "\"1\",\"Müller\"" }, File.ReadAllLines(pms + "a.csv"));
            // Both helpers must give byte-identical files: an unquoted header, then every value in
            // double quotes.
            Assert.Equal(File.ReadAllText(pms + "a.csv"), File.ReadAllText(pms + "b.csv"));
        }

        [Fact]
        public void XmlToCSV_HeaderInDataSetOrder_PlainAndQuoted()
        {
            string pms = TestSupport.Pms();
            string xml = "<SpiderData><Table><ResNr>R1</ResNr><Name>Weber</Name></Table>"
                + "<Table><ResNr>R2</ResNr><Zimmer>DZ</Zimmer><Name>Müller</Name></Table></SpiderData>";
            IfcXML.XmlToCSV(xml, pms + "plain.csv", false);
            IfcXML.XmlToCSV(xml, pms + "quoted.csv", true);
            string header = string.Join(",", TestSupport.Table(xml).Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // ReadXml places Zimmer, which only the second row has, between ResNr and Name, so R1
            // gets an empty field there: nothing in the plain form and "" in the quoted one.
            Assert.Equal("ResNr,Zimmer,Name", header);
            Assert.Equal(new[] { header, "R1,,Weber", "R2,DZ,Müller" }, File.ReadAllLines(pms + "plain.csv"));
            Assert.Equal(new[] { header, "\"R1\",\"\",\"Weber\"", "\"R2\",\"DZ\",\"Müller\"" }, File.ReadAllLines(pms + "quoted.csv"));
        }

        [Fact]
        public void TextHelpers_TrailingCharAndTxtToCsv()
        {
            string pms = TestSupport.Pms();
            File.WriteAllText(pms + "a.txt", "a;;\nb\nc;\n");
            IfcCSV.DeleteLastCharInEachLineOfFile(pms + "a.txt", ";");
            // One trailing ';' is removed only where a line ends in one: "a;;" becomes "a;", "b"
            // stays, and "c;" becomes "c".
            Assert.Equal(new[] { "a;", "b", "c" }, File.ReadAllLines(pms + "a.txt"));
            // The outer spaces and the double quotes go, and each ';' becomes ','.
            Assert.Equal("a,b,3", IfcCSV.TxtToCsvFormat(" \"a\";\"b\";3 "));
        }
    }
}
