/*
 * Drives the logging helpers of IfcSettings and IfcLog against log files in a fresh PMS folder
 * from TestSupport.Pms() and checks the lines they leave behind. Log lines have the form "stamp,
 * status, message". The status checks read those fields back. The RSuccessNoResDelLastLog methods
 * then fold a repeated status into one freshly stamped line. Other tests cover the monthly data
 * CSV, archiving the log on the first of the month, OTA result logging, line helpers and the
 * timestamp format.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Ifc;
using Xunit;

namespace HotelIfc.Tests
{
    public class LogTests
    {
        [Fact]
        public void RepeatedStatus_IfcSettings_FoldedIntoOneFreshLine()
        {
            string log = TestSupport.Pms() + "spider.Log";
            IfcSettings.WriteLog(log, "Error, Keine Verbindung");
            IfcSettings.WriteLog(log, "Success, Preiscodes wurden importiert.");
            // One matching Success line is not enough: the check fails until the same status and
            // message stand twice in a row. Here 1 and 2 pick the status and message fields of a
            // line.
            Assert.False(IfcSettings.isLogStatus("Success", 1, "Preiscodes wurden importiert.", 2, log));
            IfcSettings.WriteLog(log, "Success, Preiscodes wurden importiert.");
            Assert.True(IfcSettings.isLogStatus("Success", 1, "Preiscodes wurden importiert.", 2, log));
            // Error, Success, Success collapses to Error plus one Success line, so two lines are
            // left and the last still ends with the status.
            IfcSettings.RSuccessNoResDelLastLog("Success", "Preiscodes wurden importiert.", log, 2);
            string[] lines = File.ReadAllLines(log);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(", Success, Preiscodes wurden importiert.", lines[1]);

            // A status and message that don't match the last lines leave the file byte-for-byte as
            // it was.
            IfcSettings.RSuccessNoResDelLastLog("Error", "Keine Verbindung", log, 2);
            Assert.Equal(lines, File.ReadAllLines(log));
        }

        [Fact]
        public void RepeatedStatus_IfcLog_CheckLogStatusBothForms()
        {
            string log = TestSupport.Pms() + "spider.Log";
            File.WriteAllLines(log, new[] { "01.12.2026 10:00:00, Error, Keine Verbindung", "01.12.2026 11:00:00, Success, Reservierungen" });
            // The last argument counts lines back from the end: 2 reaches the Error line, which is
            // second to last, and 1 reaches the Success line, which is last.
            Assert.True(IfcLog.CheckLogStatus("Error", 1, "Keine Verbindung", 2, log, 2));
            Assert.True(IfcLog.CheckLogStatus("Success", 1, "Reservierungen", 2, log, 1));
            Assert.False(IfcLog.CheckLogStatus("Success", 1, "Keine Verbindung", 2, log, 1));
            // A log file that doesn't exist gives false rather than an exception.
            Assert.False(IfcLog.CheckLogStatus("Success", 1, "Reservierungen", 2, log + ".fehlt", 1));

            // The four-argument form also rewrites the matching last line into the " : status,
            // message" form without changing the line count.
            Assert.True(IfcLog.CheckLogStatus("Success", "Reservierungen", log, 1));
            string[] lines = File.ReadAllLines(log);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" : Success, Reservierungen", lines[1]);

            File.AppendAllText(log, "01.12.2026 12:00:00, Success, Keine Reservierungen" + Environment.NewLine);
            // Here the rewritten line joins status and message with a colon, and the three lines
            // stay three.
            IfcLog.RSuccessNoResDelLastLog("Success", "Keine Reservierungen", log, 1);
            Assert.EndsWith(" : Success: Keine Reservierungen", File.ReadAllLines(log).Last());
            Assert.Equal(3, File.ReadAllLines(log).Length);
        }

        [Fact]
        public void WriteDataLog_HeaderOnlyOnANewMonthFile()
        {
            DateTime today = DateTime.Now;
            // The CSV lands under the test binaries' log folder, not the PMS folder, in a per-year
            // directory, with the month written without a leading zero.
            string file = TestSupport.Bin + "log/Rooms_" + today.Year + "/Rooms_" + today.Year + "-" + today.Month + ".csv";
            // Deleting first makes this month's file new, so the header must appear exactly once
            // below.
            File.Delete(file);
            string log = TestSupport.Pms() + "data.log";
            Assert.True(IfcLog.WriteDataLog("2026-12-01,Room,DZ,5", "Rooms", log));
            Assert.True(IfcLog.WriteDataLog("2026-12-02,Room,EZ,3", "Rooms", log));
            // The header goes out with the first row of a new file only; the second call just
            // appends its row.
            Assert.Equal(new[] { "Timestamp,Typ,Typcode,Anzahl,Zähltyp,Verteilungstyp,von,bis", "2026-12-01,Room,DZ,5", "2026-12-02,Room,EZ,3" },
                File.ReadAllLines(file));
        }

        [Fact]
        public void CheckLogFile_ArchivesTheLogOnTheFirstOfTheMonth()
        {
            TestSupport.Pms();
            File.WriteAllText(IfcSettings.ifcPath + "spider.Log", "alt" + Environment.NewLine);
            // Cleared first; CheckLogFile must leave it holding the current month number.
            IfcSettings.logFileActualMonth = "";
            IfcLog.CheckLogFile("spider");

            DateTime lastMonth = DateTime.Now.AddMonths(-1);
            string archive = IfcSettings.ifcPath + "log/spider_" + lastMonth.Year + "/spider_" + lastMonth.Year + "-" + lastMonth.Month + ".Log";
            Assert.True(Directory.Exists(Path.GetDirectoryName(archive)));
            // The log is moved into last month's archive only when today is day 1; otherwise the
            // archive folder is created and the log stays in place.
            Assert.Equal(DateTime.Now.Day == 1, File.Exists(archive));
            Assert.Equal(DateTime.Now.Day != 1, File.Exists(IfcSettings.ifcPath + "spider.Log"));
            Assert.Equal(DateTime.Now.Month.ToString(), IfcSettings.logFileActualMonth);
        }

        [Fact]
        public void WriteOTALog_SuccessOrErrorText()
        {
            TestSupport.Pms();
            // The third argument isn't where results go: both results are read back from
            // IfcSettings.logFile.
            Assert.True(IfcLog.WriteOTALog("<RS><Success /></RS>", "Verfügbarkeiten", "unused.log"));
            Assert.False(IfcLog.WriteOTALog("<RS><Errors><Error>Hotel unbekannt</Error></Errors></RS>", "Preise", "unused.log"));
            // Null input counts as failure.
            Assert.False(IfcLog.WriteOTALog(null, "Preise", "unused.log"));
            string[] lines = File.ReadAllLines(IfcSettings.logFile);
            Assert.EndsWith(", Success, Verfügbarkeiten", lines[0]);
            Assert.EndsWith(", Error, Hotel unbekannt", lines[1]);
        }

        [Fact]
        public void LineHelpers_WriteDeleteReverseAndTimeStamp()
        {
            string log = TestSupport.Pms() + "a.log";
            IfcLog.WriteLog(log, "erste");
            // A real thrown exception is logged so the entry carries its source, which here is the
            // test assembly, followed by its message.
            try { throw new IOException("zweite"); }
            catch (IOException e) { IfcLog.WriteLog(log, e); }
            IfcLog.WriteLog(log, "dritte");
            Assert.EndsWith(" : HotelIfc.Tests; zweite", File.ReadAllLines(log)[1]);
            // Removes "dritte", leaving the first two entries.
            IfcLog.DeleteLastLine(log);
            Assert.Equal(2, File.ReadAllLines(log).Length);
            Assert.EndsWith("zweite", File.ReadAllLines(log)[1]);
            Assert.StartsWith(File.ReadAllLines(log)[1] + Environment.NewLine + File.ReadAllLines(log)[0], IfcLog.ReverseLines(log));

            // Both forms give local time as yyyy-MM-ddTHH:mm:ss, with no fractions or offset.
            foreach (string stamp in new[] { IfcLog.TimeStamp(), IfcSettings.TimeStamp() })
                Assert.True(DateTime.ParseExact(stamp, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) > DateTime.Now.AddMinutes(-1));
        }
    }
}
