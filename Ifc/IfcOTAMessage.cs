/*
 * Builds, as one string, the OTA_ReadRQ that asks the channel manager for a hotel's reservations.
 * The timestamp comes from IfcSettings.TimeStamp. The requestor ID, message password, ID context,
 * company name, booking channel type and hotel code are read from IfcSettings. Each of those six
 * goes through SecurityElement.Escape, which turns &, <, >, quotes and apostrophes into entity
 * references so that a value cannot end an attribute or element early.
 */
using System.Security;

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
            // As in OTA_HotelRatePlanRQ, the values are XML-escaped.
            string otaReadRQ = "<OTA_ReadRQ PrimaryLangID=\"en\" TimeStamp=\"" + IfcSettings.TimeStamp() + "\"\r\n"
                               + "    Target=\"Production\" Version=\"1.000\"\r\n"
                               + "    xmlns=\"http://www.opentravel.org/OTA/2003/05\"\r\n"
                               + "    xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n"
                               + "    xsi:schemaLocation=\"http://www.opentravel.org/OTA/2003/05 OTA_ReadRQ.xsd\">\r\n"
                               + "    <POS>\r\n"
                               + "        <Source>\r\n"
                               + "            <RequestorID ID=\"" + SecurityElement.Escape(IfcSettings.requestorID) + "\" MessagePassword=\"" + SecurityElement.Escape(IfcSettings.messagePassword) + "\" ID_Context=\"" + SecurityElement.Escape(IfcSettings.idContext) + "\">\r\n"
                               + "                <CompanyName>" + SecurityElement.Escape(IfcSettings.companyName) + "</CompanyName>\r\n"
                               + "            </RequestorID>\r\n"
                               + "            <BookingChannel Type=\"" + SecurityElement.Escape(IfcSettings.bookingChannel) + "\" />\r\n"
                               + "        </Source>\r\n"
                               + "    </POS>\r\n"
                               + "    <ReadRequests>\r\n"
                               + "        <HotelReadRequest HotelCode=\"" + SecurityElement.Escape(IfcSettings.hotelCode) + "\" />\r\n"
                               + "    </ReadRequests>\r\n"
                               + "</OTA_ReadRQ>";
            // The result begins at the root element with no XML declaration, and its lines end in
            // CRLF. A setting that is null gives an empty attribute or element, because Escape
            // returns null for null and string concatenation writes null as nothing.
            return otaReadRQ;
        }
    }
}
