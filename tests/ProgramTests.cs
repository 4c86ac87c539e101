/*
 * Runs the built HotelIfc.exe end to end under mono, in a per-test PMS folder and against a
 * ChannelManagerStandIn process. Run copies the exe and its DLLs into the folder, writes
 * spider.config and returns the resulting spider.Log. Column reads the written DBF tables back
 * through IfcDBF. HotelData saves an altered copy of the sample hotel so single tests can remove
 * reservations or rate plans or change the password.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ifc;
using Xunit;

namespace HotelIfc.Tests
{
    // HotelIfc.exe as its users run it: spider.config beside the exe, a PMS folder, the channel manager
    public class ProgramTests
    {
        /// <summary>
        /// Optional settings lines are appended at the end of the config, and an exit code other
        /// than 0, or a run over 60 seconds, fails the test.
        /// </summary>
        static string Run(string pms, string otaURL, string password = "demo-pass", string dnsTest = "localhost", string settings = "")
        {
            string exe = pms + "exe/";
            Directory.CreateDirectory(exe);
            foreach (string file in Directory.GetFiles(TestSupport.Bin).Where(f => f.EndsWith(".dll") || f.EndsWith("HotelIfc.exe")))
                File.Copy(file, exe + Path.GetFileName(file), true);
            File.WriteAllText(exe + "spider.config", "localPath=" + pms + "\nitfcPath=" + pms + "ifc/internet/spider/\nOleDb=T\nRates=T\nReservations=T\n"
                + "requestorID=spider-demo\nmessagePassword=" + password + "\nhotelCode=HOTEL1\nDNSTest=" + dnsTest + "\notaURL=" + otaURL + "\n" + settings);
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "HotelIfc.exe\"") { UseShellExecute = false };
            // MONO_IOMAP=all lets the program's mixed-case paths resolve on a case-sensitive file
            // system.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
            }
            return File.ReadAllText(pms + "ifc/internet/spider/spider.Log");
        }

        static string[] Column(string dbfFolder, string sql, string column)
        {
            // Read as Visual FoxPro tables, not dBase IV; these static settings stay changed for
            // later code in the same process.
            IfcSettings.dBaseIV = "F";
            IfcSettings.vfp = "T";
            return IfcDBF.ReadOleDbTable(dbfFolder, sql, dbfFolder + "read.log").Tables[0].Rows
                .Cast<System.Data.DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        // a data folder for the channel-manager stand-in: its sample hotel, changed
        static string HotelData(string pms, System.Action<XElement> change)
        {
            // The sample hotel is loaded from the test binaries, changed by the callback and saved
            // under this run's own data folder, so the shared copy stays untouched.
            Directory.CreateDirectory(pms + "data");
            XDocument hotel = XDocument.Load(TestSupport.Bin + "data/HOTEL1.xml");
            change(hotel.Root);
            hotel.Save(pms + "data/HOTEL1.xml");
            return pms + "data";
        }

        [Fact]
        public void Run_ImportsRateCodesAndReservations_SecondRunAppends()
        {
            string pms = TestSupport.Pms();
            using (ChannelManagerStandIn manager = new ChannelManagerStandIn())
            {
                string log = Run(pms, manager.Url);
                Assert.Contains("Success, Preiscodes wurden importiert.", log);
                // Rate codes go to dbf/rates_S, while reservations go to reserv_S.csv and reserv_S
                // in the PMS root.
                Assert.Equal(new[] { "BAR", "BARFR" }, Column(pms + "dbf/", "SELECT * FROM rates_S", "ra_ratcode"));
                Assert.Equal(new[] { "Bester Tagespreis", "Tagespreis mit Frühstück" }, Column(pms + "dbf/", "SELECT * FROM rates_S", "ra_priced"));
                string[] csv = File.ReadAllLines(pms + "reserv_S.csv");
                Assert.StartsWith("ReceivedR,StatusR,", csv[0]);
                // Header plus one line for each of the two bookings.
                Assert.Equal(3, csv.Length);
                Assert.Contains("R1002", csv[2]);
                Assert.Equal(new[] { "Müller", "Weber" }, Column(pms, "SELECT * FROM reserv_S", "I_suP"));
                // Each run also keeps one copy of the reservations under the exe's log folder.
                Assert.Single(Directory.GetFiles(pms + "exe/log", "Reservations_*.csv", SearchOption.AllDirectories));

                Run(pms, manager.Url);
                csv = File.ReadAllLines(pms + "reserv_S.csv");
                // The second run appends the same two bookings without repeating the header: 1 + 2
                // + 2 = 5 lines, and the DBF holds both numbers twice.
                Assert.Equal(5, csv.Length);
                Assert.Single(csv, l => l.StartsWith("ReceivedR"));
                Assert.Equal(new[] { "R1001", "R1002", "R1001", "R1002" }, Column(pms, "SELECT * FROM reserv_S", "I_ResNumR"));
            }
        }

        [Fact]
        public void Run_NoNewReservations_ImportsRateCodesOnly()
        {
            string pms = TestSupport.Pms();
            // With every HotelReservation removed, the rate codes are still imported but no
            // reservation CSV is created.
            using (ChannelManagerStandIn manager = new ChannelManagerStandIn(HotelData(pms, hotel => hotel.Elements().Where(e => e.Name.LocalName == "HotelReservation").Remove())))
                Assert.Contains("Success, Preiscodes wurden importiert.", Run(pms, manager.Url));
            Assert.True(File.Exists(pms + "dbf/rates_S.dbf"));
            Assert.False(File.Exists(pms + "reserv_S.csv"));
        }

        [Fact]
        public void Run_NoRatePlans_StillImportsReservations()
        {
            string pms = TestSupport.Pms();
            // Emptying RatePlans still logs the rate-code success line and still imports both
            // bookings.
            using (ChannelManagerStandIn manager = new ChannelManagerStandIn(HotelData(pms, hotel => hotel.Elements().Single(e => e.Name.LocalName == "RatePlans").RemoveNodes())))
                Assert.Contains("Success, Preiscodes wurden importiert.", Run(pms, manager.Url));
            Assert.Equal(3, File.ReadAllLines(pms + "reserv_S.csv").Length);
            Assert.Equal(new[] { "Müller", "Weber" }, Column(pms, "SELECT * FROM reserv_S", "I_suP"));
        }

        [Fact]
        public void Run_PasswordWithEqualSigns_IsSentWhole()
        {
            string pms = TestSupport.Pms();
            XNamespace ota = "http://www.opentravel.org/OTA/2003/05";
            // The config line "messagePassword=demo=pass==" has to keep everything after the first
            // equals sign, or the channel manager would refuse the account.
            using (ChannelManagerStandIn manager = new ChannelManagerStandIn(HotelData(pms, hotel => hotel.Element(ota + "RequestorID").SetAttributeValue("MessagePassword", "demo=pass=="))))
                Assert.Contains("Success, Preiscodes wurden importiert.", Run(pms, manager.Url, "demo=pass=="));
            Assert.Equal(3, File.ReadAllLines(pms + "reserv_S.csv").Length);
        }

        [Fact]
        public void Run_MoreRoomsThanSupported_LogsAndWritesNoReservations()
        {
            string pms = TestSupport.Pms();
            using (ChannelManagerStandIn manager = new ChannelManagerStandIn())
                Assert.Contains("mehr Eintraege als unterstuetzt", Run(pms, manager.Url, settings: "RoomsRes=32\n"));
            Assert.False(File.Exists(pms + "reserv_S.csv"));
            Assert.False(File.Exists(pms + "reserv_S.dbf"));
        }

        [Fact]
        public void Run_RefusedAccount_LogsErrorAndWritesNoTable()
        {
            string pms = TestSupport.Pms();
            using (ChannelManagerStandIn manager = new ChannelManagerStandIn())
            {
                // A wrong password gets "Authentication failed" back, which is logged as the error
                // text, and no table is written.
                string log = Run(pms, manager.Url, "wrong");
                Assert.Contains("Error, Authentication failed", log);
            }
            Assert.False(File.Exists(pms + "dbf/rates_S.dbf"));
            Assert.False(File.Exists(pms + "reserv_S.csv"));
            Assert.False(File.Exists(pms + "reserv_S.dbf"));
        }

        [Fact]
        public void Run_FailingConnectionCheck_LogsAndSendsNothing()
        {
            string pms = TestSupport.Pms();
            // nothing listens at this address
            string log = Run(pms, "http://127.0.0.1:" + TestSupport.FreePort() + "/", dnsTest: "nohost.invalid");
            // A failed DNS check stops the run before any request: the log holds that single line
            // and no rates XML is written.
            Assert.Contains("Error, Keine Verbindung zu nohost.invalid", log);
            Assert.Single(log.Trim().Split('\n'));
            Assert.False(File.Exists(pms + "ifc/internet/spider/rates_S.xml"));
        }
    }
}
