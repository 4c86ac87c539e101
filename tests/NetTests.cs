/*
 * Checks IfcNet's HTTP and HTTPS readers, file downloads, request posting and DNS checks. Each
 * test starts a ChannelManagerStandIn process on a loopback port, or picks a port nobody listens
 * on. Failures must be logged and must give an empty string, or no file, instead of an exception.
 */
using System.IO;
using System.Linq;
using Ifc;
using Xunit;

namespace HotelIfc.Tests
{
    public class NetTests
    {
        [Fact]
        public void Readers_GetAFileOfTheChannelManager()
        {
            string pms = TestSupport.Pms();
            using (ChannelManagerStandIn manager = new ChannelManagerStandIn())
            {
                // Both readers accept a plain http URL and return the body text.
                Assert.Contains("<RatePlans HotelCode=\"HOTEL1\">", IfcNet.RequestHTTPData(manager.Url + "HOTEL1.xml", IfcSettings.logFile));
                Assert.Contains("<RatePlans HotelCode=\"HOTEL1\">", IfcNet.RequestHTTPSData(manager.Url + "HOTEL1.xml", IfcSettings.logFile));
                IfcNet.HTTPDataToFile(pms + "http.xml", manager.Url + "HOTEL1.xml", IfcSettings.logFile);
                IfcNet.HTTPSDataToFile(pms + "https.xml", manager.Url + "HOTEL1.xml", IfcSettings.logFile);
                Assert.Contains("HotelReservation", File.ReadAllText(pms + "http.xml"));
                Assert.Contains("HotelReservation", File.ReadAllText(pms + "https.xml"));
                // A missing file gives an empty string; the 404 status is checked in the log once
                // the manager has been stopped.
                Assert.Equal("", IfcNet.RequestHTTPData(manager.Url + "missing.xml", IfcSettings.logFile));
            }
            Assert.Contains("404", TestSupport.Log());
        }

        [Fact]
        public void SendRQandGetRS_BothForms_PostTheRequestAndReadTheAnswer()
        {
            TestSupport.Pms();
            // The request builders read the account and hotel code from these static settings, so
            // they must be set before any request is built.
            IfcSettings.requestorID = "spider-demo";
            IfcSettings.messagePassword = "demo-pass";
            IfcSettings.hotelCode = "HOTEL1";
            using (ChannelManagerStandIn manager = new ChannelManagerStandIn())
            {
                string answer = IfcNet.SendRQandGetRS(IfcSettings.OTA_HotelRatePlanRQ(), manager.Url + "OTA_HotelRatePlan.php", IfcSettings.logFile);
                Assert.Equal("Success", IfcOTA.RSSuccess(answer, IfcSettings.logFile));
                Assert.Contains("RatePlanCode=\"BARFR\"", answer);
                // The IfcSettings form takes no log path.
                answer = IfcSettings.SendRQandGetRS(IfcOTAMessage.OTA_ReadRQ(), manager.Url + "OTA_HotelResNotif.php");
                Assert.True(IfcOTA.NewReservationsReceived(answer, IfcSettings.logFile));
            }
        }

        [Fact]
        public void Readers_NothingListening_LogAndGiveEmpty()
        {
            string pms = TestSupport.Pms();
            // FreePort releases its probe listener, so nothing answers on this port.
            string url = "http://127.0.0.1:" + TestSupport.FreePort() + "/HOTEL1.xml";
            Assert.Equal("", IfcNet.RequestHTTPData(url, IfcSettings.logFile));
            Assert.Equal("", IfcNet.RequestHTTPSData(url, IfcSettings.logFile));
            IfcNet.HTTPDataToFile(pms + "http.xml", url, IfcSettings.logFile);
            IfcNet.HTTPSDataToFile(pms + "https.xml", url, IfcSettings.logFile);
            Assert.Equal("", IfcNet.SendRQandGetRS(IfcOTAMessage.OTA_ReadRQ(), url, IfcSettings.logFile));
            // A failed download must not leave an empty or partial file behind.
            Assert.False(File.Exists(pms + "http.xml") || File.Exists(pms + "https.xml"));
            // Five calls above each fail once, so each adds exactly one log line.
            Assert.Equal(5, File.ReadAllLines(IfcSettings.logFile).Length);
        }

        [Fact]
        public void DnsTest_BothForms()
        {
            // Both DNS forms resolve localhost and reject a name under the reserved .invalid
            // domain.
            Assert.True(IfcNet.DnsTestOK("localhost"));
            Assert.True(IfcSettings.DnsTestSuc("localhost"));
            Assert.False(IfcNet.DnsTestOK("nohost.invalid"));
            Assert.False(IfcSettings.DnsTestSuc("nohost.invalid"));
        }
    }
}
