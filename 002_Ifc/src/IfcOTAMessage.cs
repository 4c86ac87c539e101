namespace Ifc
{
    /// <summary>
    /// Baut die OTA-Anfragen an den Channel-Manager.
    /// </summary>
    public class IfcOTAMessage
    {
        // creates the read request xml for new reservations
        public static string OTA_ReadRQ()
        {
            // As in OTA_HotelRatePlanRQ, the values are inserted without XML escaping.
            string otaReadRQ = "<OTA_ReadRQ PrimaryLangID=\"en\" TimeStamp=\"" + IfcSettings.TimeStamp() + "\"\r\n"
                               + "    Target=\"Production\" Version=\"1.000\"\r\n"
                               + "    xmlns=\"http://www.opentravel.org/OTA/2003/05\"\r\n"
                               + "    xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n"
                               + "    xsi:schemaLocation=\"http://www.opentravel.org/OTA/2003/05 OTA_ReadRQ.xsd\">\r\n"
                               + "    <POS>\r\n"
                               + "        <Source>\r\n"
                               + "            <RequestorID ID=\"" + IfcSettings.requestorID + "\" MessagePassword=\"" + IfcSettings.messagePassword + "\" ID_Context=\"" + IfcSettings.idContext + "\">\r\n"
                               + "                <CompanyName>" + IfcSettings.companyName + "</CompanyName>\r\n"
                               + "            </RequestorID>\r\n"
                               + "            <BookingChannel Type=\"" + IfcSettings.bookingChannel + "\" />\r\n"
                               + "        </Source>\r\n"
                               + "    </POS>\r\n"
                               + "    <ReadRequests>\r\n"
                               + "        <HotelReadRequest HotelCode=\"" + IfcSettings.hotelCode + "\" />\r\n"
                               + "    </ReadRequests>\r\n"
                               + "</OTA_ReadRQ>";
            return otaReadRQ;
        }
    }
}
