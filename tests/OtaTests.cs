/*
 * Checks how IfcOTAMessage, IfcSettings and IfcOTA build OTA requests and turn OTA answers into
 * XML tables. TestSupport.Table reads the results back through DataSet.ReadXml inference. Requests
 * are parsed with XElement and looked up in the OTA namespace, so escaping errors would fail the
 * parse. Parse failures must give an empty string and write to the given log. The reservation
 * tests set the static RoomsRes, PricesRes and PersonsRes counts, which shape the padded columns.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ifc;
using Xunit;

namespace HotelIfc.Tests
{
    public class OtaTests
    {
        /// <summary>
        /// The built requests put their elements in this namespace, so lookups without it would
        /// find nothing.
        /// </summary>
        static readonly XNamespace Ota = "http://www.opentravel.org/OTA/2003/05";

        const string RatePlans = "<RatePlans><RatePlan RatePlanCode=\"BAR\" CurrencyCode=\"CHF\" RateTier=\"1\">"
            + "<Description><Text>Tagespreis</Text></Description><RateDescription><Text>Standard</Text></RateDescription>"
            + "<SellableProducts><SellableProduct InvCode=\"DZ\" ID=\"7\"><GuestRoom><Description><Text>Doppelzimmer</Text></Description></GuestRoom></SellableProduct></SellableProducts>"
            + "</RatePlan></RatePlans>";

        [Fact]
        public void Requests_CarryAccountAndHotelCode()
        {
            IfcSettings.requestorID = "user1";
            // The quote, angle bracket and ampersand prove the password is escaped into the
            // attribute and comes back unchanged.
            IfcSettings.messagePassword = "pw\"<&1";
            IfcSettings.hotelCode = "H42";
            IfcSettings.companyName = "Müller & Söhne";
            IfcSettings.hotelName = "Hotel \"See\"";
            XElement read = XElement.Parse(IfcOTAMessage.OTA_ReadRQ());
            Assert.Equal("OTA_ReadRQ", read.Name.LocalName);
            Assert.Equal("user1", (string)read.Descendants(Ota + "RequestorID").Single().Attribute("ID"));
            Assert.Equal("pw\"<&1", (string)read.Descendants(Ota + "RequestorID").Single().Attribute("MessagePassword"));
            Assert.Equal("Müller & Söhne", (string)read.Descendants(Ota + "CompanyName").Single());
            Assert.Equal("H42", (string)read.Descendants(Ota + "HotelReadRequest").Single().Attribute("HotelCode"));

            XElement rates = XElement.Parse(IfcSettings.OTA_HotelRatePlanRQ());
            Assert.Equal("user1", (string)rates.Descendants(Ota + "RequestorID").Single().Attribute("ID"));
            Assert.Equal("H42", (string)rates.Descendants(Ota + "HotelRef").Single().Attribute("HotelCode"));
            Assert.Equal("Hotel \"See\"", (string)rates.Descendants(Ota + "HotelRef").Single().Attribute("HotelName"));
            Assert.Equal("Müller & Söhne", (string)rates.Descendants(Ota + "CompanyName").Single());
        }

        [Fact]
        public void ParseRatePlanXML_BothForms_OneRowPerSellableProduct()
        {
            // The IfcSettings form yields five columns in this order: code, description, currency,
            // tier and rate description.
            DataRow row = TestSupport.Table(IfcSettings.ParseRatePlanXML(RatePlans)).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "BAR", "Tagespreis", "CHF", "1", "Standard" }, row.ItemArray);

            string log = TestSupport.Pms() + "ota.log";
            // The IfcOTA form fills its own ra_ column set; the asserted values, including the
            // room InvCode and the SellableProduct ID, fix what each column takes.
            row = TestSupport.Table(IfcOTA.ParseRatePlanXML(RatePlans, log)).Rows.Cast<DataRow>().Single();
            Assert.Equal("BAR", row["ra_ratcode"]);
            Assert.Equal("EUR", row["ra_curency"]);
            Assert.Equal("7", row["ra_ratier"]);
            Assert.Equal("DZ", row["ra_roomID"]);
            // Unclosed XML gives an empty string and logs a RuntimeError entry to the given file.
            Assert.Equal("", IfcOTA.ParseRatePlanXML("<RatePlans>", log));
            Assert.Contains("RuntimeError", File.ReadAllText(log));
        }

        [Fact]
        public void ParseRatePlanDetailsXML_WritesTheRowAtIsRoom()
        {
            string xml = "<RatePlan RatePlanCode=\"BAR\" Start=\"2027-01-01\" End=\"2027-12-31\" CurrencyCode=\"EUR\">"
                + "<RateDescription><Text>Standard</Text></RateDescription><Description><Text>Tagespreis</Text></Description>"
                + "<SellableProduct InvCode=\"DZ\" InvType=\"ROOM\" IsRoom=\"true\"><GuestRoom><Description><Text>Doppelzimmer</Text></Description></GuestRoom></SellableProduct></RatePlan>";
            // The IsRoom attribute ends up as the text "true" in Ist_Zimmer, alongside the end
            // date and the three description texts.
            DataRow row = TestSupport.Table(IfcOTA.ParseRatePlanDetailsXML(xml, "unused.log")).Rows[0];
            Assert.Equal("true", row["Ist_Zimmer"]);
            Assert.Equal("DZ", row["ZimmerID"]);
            Assert.Equal("2027-12-31", row["bis"]);
            Assert.Equal("Standard", row["Preisschichtbeschreibung"]);
            Assert.Equal("Tagespreis", row["Preisbeschreibung"]);
            Assert.Equal("Doppelzimmer", row["Zimmerbeschreibung"]);
        }

        [Fact]
        public void ParseRoomsXML_OneRowPerGuestRoom()
        {
            string xml = "<GuestRooms><GuestRoom ID=\"DZ\" Quantity=\"12\" RoomTypeName=\"Doppel\" MaxOccupancy=\"3\" StandardOccupancy=\"2\" /></GuestRooms>";
            DataRow row = TestSupport.Table(IfcOTA.ParseRoomsXML(xml, "unused.log")).Rows[0];
            // Each GuestRoom's five attributes become one row, in attribute order.
            Assert.Equal(new object[] { "DZ", "12", "Doppel", "3", "2" }, row.ItemArray);
        }

        /// <summary>
        /// Builds one booking with a single guest and the same RoomStay repeated the given number
        /// of times, so the room count can be pushed past the supported limit.
        /// </summary>
        static string Reservation(int rooms)
        {
            string stay = "<RoomStay IndexNumber=\"1\"><RoomTypes><RoomType RoomTypeCode=\"DZ\" /></RoomTypes>"
                + "<RoomRates><RoomRate EffectiveDate=\"2027-01-10\" ExpireDate=\"2027-01-12\" RatePlanCode=\"BAR\" /></RoomRates>"
                + "<GuestCounts><GuestCount Count=\"2\" /></GuestCounts></RoomStay>";
            return "<OTA_ResRetrieveRS TimeStamp=\"2027-01-01T10:00:00\"><HotelReservations><HotelReservation ResStatus=\"Book\"><RoomStays>"
                + string.Concat(Enumerable.Repeat(stay, rooms)) + "</RoomStays>"
                + "<ResGuests><ResGuest><Profiles><ProfileInfo><Profile><Customer><PersonName><Surname>Weber</Surname></PersonName></Customer></Profile></ProfileInfo></Profiles></ResGuest></ResGuests>"
                + "</HotelReservation></HotelReservations></OTA_ResRetrieveRS>";
        }

        [Fact]
        public void ParseReservationXML_PadsRoomsPricesAndPersons()
        {
            // Each count set to 2 makes the parser emit columns for a second room, price and
            // person, even though the booking has one of each.
            IfcSettings.roomsRes = "2";
            IfcSettings.pricesRes = "2";
            IfcSettings.personsRes = "2";
            DataTable table = TestSupport.Table(IfcOTA.ParseReservationXML(Reservation(1), "unused.log"));
            // Reset before asserting, so a failing assert can't leave other tests running with
            // counts of 2.
            IfcSettings.roomsRes = IfcSettings.pricesRes = IfcSettings.personsRes = "1";
            DataRow row = table.Rows[0];
            Assert.Equal("2027-01-01T10:00:00", row["ReceivedR"]);
            Assert.Equal("Book", row["StatusR"]);
            Assert.Equal("2027-01-10", row["I_I_vZ"]);
            Assert.Equal("BAR", row["I_I_PZ"]);
            Assert.Equal("Weber", row["I_suP"]);
            // Columns for the second room, price and person exist but stay empty; "II" marks the
            // second slot, as "I" marks the first.
            foreach (string padded in new[] { "I_II_vZ", "I_II_DZ", "II_IndxZ", "II_II_PZ", "II_HotNZ", "II_naP", "II_laP" })
                Assert.Equal("", row[padded]);
        }

        [Fact]
        public void ParseReservationXML_MoreRoomsThanNumerals_LogsAndGivesEmpty()
        {
            string log = TestSupport.Pms() + "ota.log";
            // 32 rooms is more than the parser can number, so it logs the German "more entries"
            // text and returns an empty string rather than a partial table.
            Assert.Equal("", IfcOTA.ParseReservationXML(Reservation(32), log));
            Assert.Contains("mehr Eintraege als unterstuetzt", File.ReadAllText(log));
        }

        [Fact]
        public void RSSuccess_BothForms_SuccessOrErrorText()
        {
            string success = "<RS><Success /><RatePlans /></RS>";
            string error = "<RS><Errors><Error Type=\"4\">Authentication failed</Error></Errors></RS>";
            // Both forms give "Success" for a Success element, or the text of the first Error
            // element.
            Assert.Equal("Success", IfcOTA.RSSuccess(success, "unused.log"));
            Assert.Equal("Success", IfcSettings.RSSuccess(success));
            Assert.Equal("Authentication failed", IfcOTA.RSSuccess(error, "unused.log"));
            Assert.Equal("Authentication failed", IfcSettings.RSSuccess(error));

            string log = TestSupport.Pms() + "ota.log";
            // Unclosed XML gives an empty string and creates the log.
            Assert.Equal("", IfcOTA.RSSuccess("<RS><Success>", log));
            Assert.True(File.Exists(log));
        }

        [Fact]
        public void NewReservationsReceived_OnlyWithHotelReservations()
        {
            string log = TestSupport.Pms() + "ota.log";
            // True only when a HotelReservations element is present; a plain Success, null or
            // unclosed XML all give false.
            Assert.True(IfcOTA.NewReservationsReceived("<RS><Success /><HotelReservations /></RS>", log));
            Assert.False(IfcOTA.NewReservationsReceived("<RS><Success /></RS>", log));
            Assert.False(IfcOTA.NewReservationsReceived(null, log));
            Assert.False(IfcOTA.NewReservationsReceived("<RS>", log));
            Assert.True(File.Exists(log));
        }
    }
}
