/*
 * Turns OTA XML responses into flat, tabular XML and moves new reservations into CSV and DBF
 * files. Each of the four Parse methods reads its input once with a forward-only XmlReader. It
 * keeps per-call state in local flags and holder strings: an element start sets them, and a later
 * attribute, text node or end element uses them. It writes one Table element per row under a
 * single root into a StringBuilder. ReceiveReservations requests reservations and continues only
 * when RSSuccess returns "Success" and NewReservationsReceived finds a HotelReservations element;
 * it then converts, stores and hands on the result. The methods share no fields; paths, switches
 * and limits come from IfcSettings.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Diagnostics;

namespace Ifc
{
    /// <summary>
    /// Stellt Funktionen zur Verfügung, um einige OTA Nachrichten zu behandeln.
    /// </summary>
    public class IfcOTA
    {
        /// <summary>
        /// Prueft ob neue Reservierungen Empfang.
        /// Gibt True oder False, bzw. Error zurueck.
        /// </summary>
        /// <param name="xmlString">Enthaelt die zu untersuchende XML.</param>
        /// <param name="logFile">Pfad der Fehlerlogdatei.</param>
        /// <returns>Gibt true oder false, bzw. Error zurueck.</returns>
        public static bool NewReservationsReceived(string xmlString, string logFile)
        {
            // A null response gives false without parsing. The else branch below makes that
            // explicit, so ReceiveReservations can pass a failed network response straight in.
            if (xmlString != null)
            {
                // XmlReader.Create over a StringReader does not check the content yet; malformed
                // markup only shows up as an XmlException from Read, which is why the try sits
                // inside the using. The using disposes the reader even when the loop returns
                // early.
                using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
                {
                    try
                    {
                        // Scans node by node at any depth and stops at the first match. For
                        // example, a response holding a Success element followed by
                        // HotelReservations returns true as soon as HotelReservations starts,
                        // while a response with only Success runs to the end and falls through to
                        // the final return false.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // reader.Name is the qualified name and Equals compares ordinally,
                                // so only an unprefixed, exactly cased HotelReservations element
                                // counts.
                                if (reader.Name.Equals("HotelReservations"))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    catch (XmlException e)
                    {
                        // Malformed XML is logged with the full exception and counts as "no new
                        // reservations", so the caller treats it like an empty answer.
                        IfcLog.WriteLog(logFile, e);
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }



            // Reached when the whole document was read without meeting a HotelReservations
            // element.
            return false;
        }
        /// <summary>
        /// Die Funktion wandelt die per OTA_HotelRatePlan.asmx erhaltene XML Datei für die weitere Verarbeitung mit IFC um.
        /// </summary>
        /// <param name="xmlString">Enthaelt die zu parsende XML.</param>
        /// <param name="logFile">Pfad der Fehlerlogdatei.</param>
        /// <returns>Gibt die umgewandelte XML als String zurück, bei einem Fehler einen leeren String.</returns>
        public static string ParseRatePlanXML(string xmlString, string logFile)
        {
            // Collects the writer's output; it is read only after the writer's using block has
            // ended, when everything has been flushed into it.
            StringBuilder sb = new StringBuilder();
            // The two flags tell the text branch where text goes: text after a RatePlan start
            // fills the description, text after a SellableProducts start fills the amount. Each
            // case in the switch below sets one flag and clears the other, so at most one is true.
            Boolean isDescription = false;
            Boolean isCategory = false;
            // The holder strings are never reset between products, so a SellableProduct without,
            // for example, an InvCode attribute is written with the RoomID of the product before
            // it.
            string ratPlanCode = string.Empty;
            // The currency is fixed and is not read from the input; every row gets this value in
            // ra_curency.
            string currency = "EUR";
            string RateTier = string.Empty;
            string RateTierDescription = string.Empty;
            string Amount = string.Empty;
            string RoomID = string.Empty;

            // There is no null check here. A null xmlString makes the StringReader constructor
            // throw ArgumentNullException outside the try block, so the exception goes to the
            // caller instead of the log.
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
            {
                // Indent makes each element start on its own line. OmitXmlDeclaration leaves out
                // the XML header, so the returned string begins directly with the OnlineData root
                // element.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true;
                // The writer writes into sb. Leaving this using block flushes and closes it, which
                // is why sb.ToString() is called only after the block.
                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    try
                    {

                        // The single root element that all Table rows below are written into; it
                        // is closed after the read loop.
                        writer.WriteStartElement("OnlineData");

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // Each SellableProduct start opens one Table row. The matching end
                                // element below writes the row's fields and closes it, so the
                                // row's child elements are written only at the product's end, in a
                                // fixed order.
                                if (reader.Name == "SellableProduct")
                                {
                                    writer.WriteStartElement("Table");
                                }
                                // Sets the context flags before the attributes are read, so text
                                // that follows RatePlan or SellableProducts goes to the right
                                // holder.
                                switch (reader.Name)
                                {
                                    case "RatePlan":
                                        isDescription = true;
                                        isCategory = false;
                                        break;
                                    case "SellableProducts":
                                        isCategory = true;
                                        isDescription = false;
                                        break;
                                    default:
                                        break;
                                }
                                // Attributes are visited in document order; RatePlanCode, InvCode
                                // and ID are copied into holders, all others are ignored.
                                if (reader.HasAttributes)
                                {
                                    for (int i = 0; i < reader.AttributeCount; i++)
                                    {
                                        // After MoveToAttribute, reader.Name and reader.Value
                                        // describe the attribute, not the element, which is why
                                        // the inner switch uses reader.Name again.
                                        reader.MoveToAttribute(i);
                                        switch (reader.Name)
                                        {
                                            case "RatePlanCode":
                                                ratPlanCode = reader.Value;
                                                break;
                                            case "InvCode":
                                                RoomID = reader.Value;
                                                break;

                                            // An ID attribute on any element overwrites RateTier,
                                            // so the last ID seen before the SellableProduct end
                                            // is the one written.
                                            case "ID":
                                                RateTier = reader.Value;
                                                break;
                                            default:
                                                break;

                                        }
                                    }
                                    reader.MoveToElement(); // Moves the reader back to the element node.
                                }
                            }
                            // Every text node overwrites its holder, so the last text read in a
                            // context wins. Example: text "Standard" after a RatePlan start sets
                            // RateTierDescription to "Standard"; text "95.00" after a
                            // SellableProducts start sets Amount to "95.00".
                            if (reader.NodeType == XmlNodeType.Text)
                            {
                                if (isDescription == true)
                                {
                                    RateTierDescription = reader.Value;
                                }
                                else if (isCategory == true)
                                {
                                    Amount = reader.Value;
                                }
                            }
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // The row is completed here and not at the element start, because
                                // the attribute and text values inside the product must have been
                                // read first.
                                if (reader.Name.Equals("SellableProduct"))
                                {
                                    // The six child element names become the column names of the
                                    // row; their spelling and order are part of the output format.
                                    writer.WriteStartElement("ra_ratcode");
                                    writer.WriteString(ratPlanCode);
                                    writer.WriteEndElement();

                                    writer.WriteStartElement("ra_priced");
                                    writer.WriteString(RateTierDescription);
                                    writer.WriteEndElement();

                                    writer.WriteStartElement("ra_curency");
                                    writer.WriteString(currency);
                                    writer.WriteEndElement();

                                    writer.WriteStartElement("ra_ratier");
                                    writer.WriteString(RateTier);
                                    writer.WriteEndElement();

                                    writer.WriteStartElement("ra_ratierd");
                                    writer.WriteString(Amount);
                                    writer.WriteEndElement();

                                    writer.WriteStartElement("ra_roomID");
                                    writer.WriteString(RoomID);
                                    writer.WriteEndElement();

                                    // Closes the Table opened at the SellableProduct start.
                                    writer.WriteEndElement();
                                }
                            }
                        }
                        // Closes OnlineData. If the input has no SellableProduct, the output is
                        // just an empty root element.
                        writer.WriteEndElement();
                    }
                    catch (XmlException e)
                    {
                        // Malformed input writes a fixed message with the exception text to the
                        // log and returns an empty string, so none of the partial output reaches
                        // the caller.
                        IfcLog.WriteLog(logFile, "Beim Bearbeiten der Preiscodes von Hotel-Spider ist ein Fehler aufgetreten. Bitte versuchen sie es später erneut. Wenn das Problem weiterhin auftritt, dann wenden sie sich bitte an den Support. RuntimeError: " + e.Message);
                        return "";
                    }
                }
            }
            // The writer has been disposed at this point, so sb holds the complete document.
            return sb.ToString();
        }
        /// <summary>
        /// Die Funktion wandelt die per OTA_HotelRatePlan.asmx erhaltene XML Datei für die weitere Verarbeitung mit IFC um.
        /// </summary>
        /// <param name="xmlString">Enthaelt die zu parsende XML.</param>
        /// <param name="logFile">Pfad der Fehlerlogdatei.</param>
        /// <returns>Gibt die umgewandelte XML als String zurück.</returns>
        public static string ParseRatePlanDetailsXML(string xmlString, string logFile)
        {
            // Follows the same read-and-write scheme as ParseRatePlanXML with a SpiderData root. A
            // row's fields are written when an IsRoom attribute is met, and its Table is closed by
            // the first text read inside a GuestRoom.
            StringBuilder sb = new StringBuilder();
            // isCategory is set by RateDescription, isRoomDescription by GuestRoom and
            // isDescription by a Description that is not inside a GuestRoom. The text branch
            // clears whichever flag it uses, so each flag takes exactly one text node.
            Boolean isDescription = false;
            Boolean isCategory = false;
            Boolean isRoomDescription = false;
            // The holders keep their values across products and are overwritten only when an
            // attribute of the same name appears. A row therefore shows the latest value read
            // before its IsRoom attribute.
            string ratPlanCode = string.Empty;
            string start = string.Empty;
            string end = string.Empty;
            // Unlike ParseRatePlanXML, the currency comes from the CurrencyCode attribute and
            // stays empty until one is read.
            string currency = string.Empty;
            string RateTier = string.Empty;
            string invType = string.Empty;
            string roomID = string.Empty;
            string baseRatPlanCode = string.Empty;
            string amount = string.Empty;
            string adjustUpIndicator = string.Empty;
            string percent = string.Empty;
            string RateTierDescription = string.Empty;
            string RateDescription = string.Empty;

            // No null check here either; a null xmlString throws from the StringReader constructor
            // before the try block.
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    try
                    {

                        writer.WriteStartElement("SpiderData");

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // Opens a row per SellableProduct. There is no end-element
                                // handling in this method: the row is closed in the text branch
                                // after the room description is written.
                                if (reader.Name == "SellableProduct")
                                {
                                    writer.WriteStartElement("Table");
                                }
                                switch (reader.Name)
                                {
                                    case "RateDescription":
                                        isCategory = true;
                                        break;
                                    case "GuestRoom":
                                        isRoomDescription = true;
                                        break;
                                    case "Description":
                                        // A Description inside a GuestRoom clears isDescription,
                                        // so its text is taken by the room-description branch and
                                        // does not overwrite RateDescription.
                                        if (isRoomDescription) { isDescription = false; }
                                        else { isDescription = true; }
                                        break;
                                    default:
                                        break;
                                }
                                if (reader.HasAttributes)
                                {
                                    // Attributes are handled in document order, which matters for
                                    // IsRoom: it writes the holders as they are at that moment. If
                                    // InvCode comes before IsRoom on the same element, ZimmerID
                                    // gets the new value; if it comes after, ZimmerID gets the
                                    // previous one.
                                    for (int i = 0; i < reader.AttributeCount; i++)
                                    {
                                        reader.MoveToAttribute(i);
                                        switch (reader.Name)
                                        {
                                            case "RatePlanCode":
                                                ratPlanCode = reader.Value;
                                                break;
                                            case "Start":
                                                start = reader.Value;
                                                break;
                                            case "End":
                                                end = reader.Value;
                                                break;
                                            case "CurrencyCode":
                                                currency = reader.Value;
                                                break;
                                            case "RateTier":
                                                RateTier = reader.Value;
                                                break;
                                            case "InvType":
                                                invType = reader.Value;
                                                break;
                                            case "InvCode":
                                                roomID = reader.Value;
                                                break;
                                            case "BaseRatePlanCode":
                                                baseRatPlanCode = reader.Value;
                                                break;
                                            case "AdjustedAmount":
                                                amount = reader.Value;
                                                break;
                                            case "AdjustUpIndicator":
                                                adjustUpIndicator = reader.Value;
                                                break;
                                            case "AdjustedPercentage":
                                                percent = reader.Value;
                                                break;
                                            // IsRoom triggers the output of the whole row. Its own
                                            // value goes to Ist_Zimmer, followed by thirteen
                                            // fields copied from the holders in a fixed order.
                                            case "IsRoom":
                                                writer.WriteStartElement("Ist_Zimmer");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("ZimmerID");
                                                writer.WriteString(roomID);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("PreisplanID");
                                                writer.WriteString(ratPlanCode);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("von");
                                                writer.WriteString(start);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("bis");
                                                writer.WriteString(end);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("Waehrung");
                                                writer.WriteString(currency);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("PreisschichtID");
                                                writer.WriteString(RateTier);
                                                writer.WriteEndElement();

                                                // Both descriptions come from text nodes read before
                                                // the IsRoom attribute; text read later only appears
                                                // in the next row.
                                                writer.WriteStartElement("Preisschichtbeschreibung");
                                                writer.WriteString(RateTierDescription);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("Preisbeschreibung");
                                                writer.WriteString(RateDescription);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("Typ");
                                                writer.WriteString(invType);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("Grund_Preisplancode");
                                                writer.WriteString(baseRatPlanCode);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("Verrechnungswert");
                                                writer.WriteString(amount);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("Eingest_Up_Indikator");
                                                writer.WriteString(adjustUpIndicator);
                                                writer.WriteEndElement();

                                                writer.WriteStartElement("Prozent_Einstellung");
                                                writer.WriteString(percent);
                                                writer.WriteEndElement();
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    reader.MoveToElement(); // Moves the reader back to the element node.
                                }
                            }
                            // The branches are checked in priority order and at most one runs per
                            // text node. The room description wins over the two rate descriptions.
                            if (reader.NodeType == XmlNodeType.Text)
                            {
                                // Writes the room description, clears the flag and closes the
                                // Table opened at SellableProduct. A product whose GuestRoom
                                // contains no text keeps its row open until the next
                                // room-description text.
                                if (isRoomDescription)
                                {
                                    writer.WriteStartElement("Zimmerbeschreibung");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isRoomDescription = false;
                                    writer.WriteEndElement();
                                }
                                else if (isCategory == true)
                                {
                                    // Text after a RateDescription start is stored as
                                    // RateTierDescription and is written as
                                    // Preisschichtbeschreibung.
                                    RateTierDescription = reader.Value;
                                    isCategory = false;
                                }
                                else if (isDescription == true)
                                {
                                    // Text after a Description outside a GuestRoom is stored as
                                    // RateDescription and is written as Preisbeschreibung.
                                    RateDescription = reader.Value;
                                    isDescription = false;
                                }
                            }
                        }
                        // Closes SpiderData.
                        writer.WriteEndElement();
                    }
                    catch (XmlException e)
                    {
                        // Only logs. Execution goes on to the return below, so the caller receives
                        // whatever was written before the error.
                        IfcLog.WriteLog(logFile, e);
                    }
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Die Funktion wandelt die per OTA_HotelResNotif.asmx erhaltene Reservierungen XML Datei in eine tabellarische XML für die PMS kompatible CSV Datei um.
        /// </summary>
        /// <param name="xmlString">Enthaelt die zu parsende XML.</param>
        /// <param name="logFile">Pfad der Fehlerlogdatei.</param>
        /// <returns>Gibt die umgewandelte XML als String zurück, bei zu vielen Eintraegen einen leeren String.</returns>
        public static string ParseReservationXML(string xmlString, string logFile)
        {
            // Builds one Table per HotelReservation with column names formed from Roman numerals.
            // For example, I_II_PZ is the rate plan code of room I, rate slot II. After rooms and
            // contact persons it adds empty columns up to the configured limits, so that rows have
            // a fixed column set.
            StringBuilder sb = new StringBuilder();
            // Rate slot within the current room, used as the second numeral in _vZ, _bZ, _PZ and
            // _DZ names. Byte is enough because any value above 31 already fails at the table
            // lookup.
            byte indexRoomStaysPartial = 0;
            // Number of the current Profile, used as the prefix of the contact columns (naP, suP,
            // teP, emP, stP, ziP, ciP, laP).
            byte indexContactPerson = 0;
            // Number of the current RoomStay, used as the prefix of all room columns.
            byte IndexRoomID = 0;
            // Number of HotelReservationID elements seen in the current reservation; only numbers
            // 1 and 2 are written.
            byte indexGuestPartial = 0;
            // Holds the last TimeStamp attribute read. It is written when the next
            // HotelReservation starts and, before any TimeStamp is read, stays empty. Because the
            // attributes of HotelReservation are read after ReceivedR has been written, a
            // TimeStamp has to appear on an earlier element to land in that reservation's row.
            string timestamp = string.Empty;
            // The table keeps "Null" at index 0 so a counter that is incremented before use gives
            // "I" for the first room, rate, guest ID or contact person. The highest usable index
            // is 31. Any counter or configured limit above 31 throws an IndexOutOfRangeException,
            // which is caught below and ends the conversion with an empty string.
            string[] romanNumbers = new string[] { "Null", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI", "XII", "XIII", "XIV", "XV", "XVI", "XVII", "XVIII", "XIX", "XX", "XXI", "XXII", "XXIII", "XXIV", "XXV", "XXVI", "XXVII", "XXVIII", "XXIX", "XXX", "XXXI" };
            // Most of these flags are set by their element's start and cleared by the first text
            // node that uses them. isRoomRate, isCreditCard, isRoomStay, isResGlobalInfo and
            // isGuestCount instead route later attributes, so attributes with the same name can
            // end up in different columns.
            bool isGuestCount = false;
            bool isRoomDescription = false;
            bool isComment = false;
            bool isSpecialRequest = false;
            bool isRoomRate = false;
            bool isCreditCard = false;
            bool isCardHolderName = false;
            bool isRoomStay = false;
            bool isResGlobalInfo = false;
            bool isHotelReservationID = false;
            bool isGivenName = false;
            bool isSurname = false;
            bool isEmail = false;
            bool isAdress = false;
            bool isCity = false;
            bool isPostalCode = false;
            bool isCountry = false;
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    try
                    {

                        writer.WriteStartElement("SpiderData");

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (reader.Name == "HotelReservation")
                                {
                                    writer.WriteStartElement("Table");
                                    IndexRoomID = 0;
                                    indexRoomStaysPartial = 0;
                                    indexGuestPartial = 0;
                                    indexContactPerson = 0;

                                    // ReceivedR is always the first column of a row.
                                    writer.WriteStartElement("ReceivedR");
                                    writer.WriteString(timestamp); //timestamp
                                    writer.WriteEndElement();
                                }
                                switch (reader.Name)
                                {
                                    case "RoomDescription":
                                        isRoomDescription = true;
                                        break;
                                    case "Comments":
                                        isComment = true;
                                        break;
                                    case "SpecialRequest":
                                        isSpecialRequest = true;
                                        break;
                                    case "RoomRates":
                                        isRoomRate = true;
                                        isCreditCard = false;
                                        break;
                                    // The switch runs before the element's attributes are read, so
                                    // the slot is already increased when EffectiveDate,
                                    // RatePlanCode and the rest arrive. Example: first RoomStay
                                    // (room 1), first RoomRate (slot 1), EffectiveDate goes to
                                    // I_I_vZ.
                                    case "RoomRate":
                                        indexRoomStaysPartial++;
                                        break;
                                    // GuestCounts ends the rate list of a room. It adds empty slot
                                    // columns from the slot after the last RoomRate up to
                                    // pricesRes, then resets the slot for the next room. Example:
                                    // pricesRes 3, two RoomRates read, slot becomes 3, and empty
                                    // I_III_vZ, I_III_bZ, I_III_PZ and I_III_DZ are written.
                                    case "GuestCounts":
                                        indexRoomStaysPartial++;
                                        // Convert.ToInt16 can throw on an unusable setting. Only
                                        // XmlException and IndexOutOfRangeException are caught
                                        // below, so such an exception leaves the method.
                                        short prices = Convert.ToInt16(IfcSettings.pricesRes);
                                        short y;
                                        // If the room already has as many rates as pricesRes or
                                        // more, the start value is above the limit and nothing is
                                        // added.
                                        for (y = indexRoomStaysPartial; y <= prices; y++)
                                        {
                                            writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + romanNumbers[y] + "_vZ");
                                            writer.WriteString("");
                                            writer.WriteEndElement();

                                            writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + romanNumbers[y] + "_bZ");
                                            writer.WriteString("");
                                            writer.WriteEndElement();

                                            writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + romanNumbers[y] + "_PZ");
                                            writer.WriteString("");
                                            writer.WriteEndElement();

                                            writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + romanNumbers[y] + "_DZ");
                                            writer.WriteString("");
                                            writer.WriteEndElement();
                                        }
                                        indexRoomStaysPartial = 0;
                                        break;
                                    // From here on, ExpireDate belongs to the card and not to a
                                    // rate.
                                    case "PaymentCard":
                                        isRoomRate = false;
                                        isCreditCard = true;
                                        break;
                                    case "CardHolderName":
                                        isCardHolderName = true;
                                        break;
                                    case "RoomStays":
                                        isRoomStay = true;
                                        break;
                                    // Increased before the attributes are read, so the first
                                    // RoomStay's attributes go to I_ columns.
                                    case "RoomStay":
                                        IndexRoomID++;
                                        break;
                                    // Ends room-stay routing: Duration, Start and End now fill the
                                    // reservation-level columns OvnStR, vonR and bisR.
                                    case "ResGlobalInfo":
                                        isResGlobalInfo = true;
                                        isRoomStay = false;
                                        break;
                                    // Counts the IDs and sets the flag, so the element's text
                                    // becomes the RIDCoR column of this ID.
                                    case "HotelReservationID":
                                        indexGuestPartial++;
                                        isHotelReservationID = true;
                                        break;
                                    // Clears a flag that was still set, for example when the third
                                    // or later HotelReservationID had its text skipped, so no
                                    // profile text is taken as an ID.
                                    case "Profiles":
                                        isHotelReservationID = false;
                                        break;
                                    // The first Profile gives contact number 1, so its columns
                                    // start with I_.
                                    case "Profile":
                                        indexContactPerson++;
                                        break;
                                    case "GivenName":
                                        isGivenName = true;
                                        break;
                                    case "Surname":
                                        isSurname = true;
                                        break;
                                    case "Email":
                                        isEmail = true;
                                        break;
                                    case "AddressLine":
                                        isAdress = true;
                                        break;
                                    case "CityName":
                                        isCity = true;
                                        break;
                                    case "PostalCode":
                                        isPostalCode = true;
                                        break;
                                    case "CountryName":
                                        isCountry = true;
                                        break;
                                    default:
                                        break;
                                }
                                if (reader.HasAttributes)
                                {
                                    for (int i = 0; i < reader.AttributeCount; i++)
                                    {
                                        reader.MoveToAttribute(i);
                                        switch (reader.Name)
                                        {
                                            // Only stored; the value is written at the next
                                            // HotelReservation start.
                                            case "TimeStamp":
                                                timestamp = reader.Value;
                                                break;
                                            // Written wherever the attribute appears, without a
                                            // room or person prefix.
                                            case "ResStatus":
                                                writer.WriteStartElement("StatusR");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            // The room-level attributes below use the current room
                                            // number. Before the first RoomStay the number is 0,
                                            // which yields a "Null_" prefix, for example
                                            // Null_HotCZ.
                                            case "IndexNumber":
                                                writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "IndxZ");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "RoomStayStatus":
                                                writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "StatZ");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "RoomTypeCode":
                                                writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "ID_Z");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            // Any Name attribute becomes the current room's TypZ,
                                            // whatever element carries it.
                                            case "Name":
                                                writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "TypZ");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "EffectiveDate":
                                                writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + romanNumbers[indexRoomStaysPartial] + "_vZ");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            // ExpireDate goes to the rate slot inside RoomRates
                                            // and to ValidToC after PaymentCard. When neither flag
                                            // is set, it is dropped.
                                            case "ExpireDate":
                                                if (isRoomRate)
                                                {
                                                    writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + romanNumbers[indexRoomStaysPartial] + "_bZ");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                else if (isCreditCard)
                                                {
                                                    writer.WriteStartElement("ValidToC");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                break;
                                            case "RatePlanCode":
                                                writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + romanNumbers[indexRoomStaysPartial] + "_PZ");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            // AmountAfterTax is routed by context. Directly after
                                            // a GuestCount "Count" attribute (isGuestCount) it is the
                                            // room total _TAZ. Inside ResGlobalInfo it is the
                                            // reservation total. Otherwise it is the amount of the
                                            // current rate slot _DZ.
                                            case "AmountAfterTax":
                                                if (isGuestCount)
                                                {
                                                    writer.WriteStartElement(romanNumbers[IndexRoomID] + "_TAZ");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                    // Clearing isGuestCount makes only the first AmountAfterTax
                                                    // after the guest count the room total. Clearing
                                                    // isRoomStay sends later Duration, Start and End
                                                    // attributes to the ResGlobalInfo branches or drops
                                                    // them.
                                                    isRoomStay = false;
                                                    isGuestCount = false;
                                                }
                                                else if (isResGlobalInfo)
                                                {
                                                    writer.WriteStartElement("TotalAmntR");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                else
                                                {
                                                    writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + romanNumbers[indexRoomStaysPartial] + "_DZ");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                    break;
                                                }
                                                break;
                                            // Only the first CurrencyCode after ResGlobalInfo
                                            // starts is written, because it clears
                                            // isResGlobalInfo. Later attributes no longer reach
                                            // the reservation-level columns. Example: on one
                                            // element, CurrencyCode before AmountAfterTax sends
                                            // the amount to the _DZ slot column and not to
                                            // TotalAmntR.
                                            case "CurrencyCode":
                                                if (isResGlobalInfo)
                                                {
                                                    writer.WriteStartElement("Curency");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                    isResGlobalInfo = false;
                                                }
                                                break;
                                            // Besides writing the guest count, arms isGuestCount,
                                            // so the next AmountAfterTax becomes the room total.
                                            case "Count":
                                                writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "GAnzZ");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                isGuestCount = true;
                                                break;
                                            // Duration, Start and End share the same routing: room
                                            // columns while isRoomStay is set, reservation columns
                                            // inside ResGlobalInfo, and dropped otherwise.
                                            case "Duration":
                                                if (isRoomStay)
                                                {
                                                    writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "OvStZ");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                else if (isResGlobalInfo)
                                                {
                                                    writer.WriteStartElement("OvnStR");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                break;
                                            case "Start":
                                                if (isRoomStay)
                                                {
                                                    writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "vonZ");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                else if (isResGlobalInfo)
                                                {
                                                    writer.WriteStartElement("vonR");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                break;
                                            case "End":
                                                if (isRoomStay)
                                                {
                                                    writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "bisZ");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                else if (isResGlobalInfo)
                                                {
                                                    writer.WriteStartElement("bisR");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                break;
                                            case "HotelCode":
                                                writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "HotCZ");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "HotelName":
                                                writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "HotNZ");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            // Card code and number are written as they are read,
                                            // with no masking or reformatting.
                                            case "CardCode":
                                                writer.WriteStartElement("CrdCR");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "CardNumber":
                                                writer.WriteStartElement("CrdNR");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            // Only the first two reservation IDs get ResID columns
                                            // (I_ and II_). A third or later one is skipped
                                            // instead of overflowing the fixed column set.
                                            case "ResID_Value":
                                                if (indexGuestPartial < 3)
                                                {
                                                    writer.WriteStartElement(romanNumbers[indexGuestPartial] + "_ResNumR");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                break;
                                            case "ResID_Type":
                                                if (indexGuestPartial < 3)
                                                {
                                                    writer.WriteStartElement(romanNumbers[indexGuestPartial] + "_RIDTypR");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                break;
                                            case "ResID_Date":
                                                if (indexGuestPartial < 3)
                                                {
                                                    writer.WriteStartElement(romanNumbers[indexGuestPartial] + "_RIDdatR");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                break;
                                            case "ResID_Source":
                                                if (indexGuestPartial < 3)
                                                {
                                                    writer.WriteStartElement(romanNumbers[indexGuestPartial] + "_RIDSrcR");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                break;
                                            case "ResID_SourceContext":
                                                if (indexGuestPartial < 3)
                                                {
                                                    writer.WriteStartElement(romanNumbers[indexGuestPartial] + "_RIDbyR");
                                                    writer.WriteString(reader.Value);
                                                    writer.WriteEndElement();
                                                }
                                                break;
                                            // The phone number goes to the current contact person;
                                            // before the first Profile the prefix is "Null_".
                                            case "PhoneNumber":
                                                writer.WriteStartElement(romanNumbers[indexContactPerson] + "_" + "teP");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            default:
                                                break;

                                        }
                                    }
                                    reader.MoveToElement(); // Moves the reader back to the element node.
                                }
                            }
                            // One text node is taken by at most one flag, checked in this order. A
                            // flag whose element had no text stays set and takes the next text
                            // node that reaches it.
                            if (reader.NodeType == XmlNodeType.Text)
                            {
                                if (isRoomDescription == true)
                                {
                                    writer.WriteStartElement(romanNumbers[IndexRoomID] + "_" + "DscrZ");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isRoomDescription = false;
                                }
                                else if (isComment == true)
                                {
                                    writer.WriteStartElement("CommentR");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isComment = false;
                                }
                                else if (isSpecialRequest == true)
                                {
                                    writer.WriteStartElement("SpclRqstR");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isSpecialRequest = false;
                                }
                                else if (isCardHolderName == true)
                                {
                                    writer.WriteStartElement("CrdOR");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isCardHolderName = false;
                                }
                                else if (isHotelReservationID == true)
                                {
                                    // When the limit is exceeded, the flag is not cleared here; it
                                    // stays set until Profiles starts.
                                    if (indexGuestPartial < 3)
                                    {
                                        writer.WriteStartElement(romanNumbers[indexGuestPartial] + "_" + "RIDCoR");
                                        writer.WriteString(reader.Value);
                                        writer.WriteEndElement();
                                        isHotelReservationID = false;
                                    }
                                }
                                else if (isGivenName == true)
                                {
                                    writer.WriteStartElement(romanNumbers[indexContactPerson] + "_" + "naP");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isGivenName = false;
                                }
                                else if (isSurname == true)
                                {
                                    writer.WriteStartElement(romanNumbers[indexContactPerson] + "_" + "suP");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isSurname = false;
                                }
                                else if (isEmail == true)
                                {
                                    writer.WriteStartElement(romanNumbers[indexContactPerson] + "_" + "emP");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isEmail = false;
                                }
                                else if (isAdress == true)
                                {
                                    writer.WriteStartElement(romanNumbers[indexContactPerson] + "_" + "stP");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isAdress = false;
                                }
                                else if (isPostalCode == true)
                                {
                                    // The postal code is checked before the city, so if both flags
                                    // are set, the first text goes to ziP.
                                    writer.WriteStartElement(romanNumbers[indexContactPerson] + "_" + "ziP");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isPostalCode = false;
                                }
                                else if (isCity == true)
                                {
                                    writer.WriteStartElement(romanNumbers[indexContactPerson] + "_" + "ciP");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isCity = false;
                                }
                                else if (isCountry == true)
                                {
                                    writer.WriteStartElement(romanNumbers[indexContactPerson] + "_" + "laP");
                                    writer.WriteString(reader.Value);
                                    writer.WriteEndElement();
                                    isCountry = false;
                                }
                            }
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // At the end of Profiles, adds empty contact columns from the
                                // person after the last filled one up to personsRes. Example:
                                // personsRes 3 and two Profiles, the index becomes 3, and eight
                                // empty III_ columns are written. With two profiles and personsRes
                                // 2, nothing is added.
                                if (reader.Name == "Profiles")
                                {
                                    indexContactPerson++;
                                    short persons = Convert.ToInt16(IfcSettings.personsRes);
                                    short j;
                                    for (j = indexContactPerson; j <= persons; j++)
                                    {
                                        writer.WriteStartElement(romanNumbers[j] + "_" + "naP");
                                        writer.WriteString("");
                                        writer.WriteEndElement();

                                        writer.WriteStartElement(romanNumbers[j] + "_" + "suP");
                                        writer.WriteString("");
                                        writer.WriteEndElement();

                                        writer.WriteStartElement(romanNumbers[j] + "_" + "teP");
                                        writer.WriteString("");
                                        writer.WriteEndElement();

                                        writer.WriteStartElement(romanNumbers[j] + "_" + "emP");
                                        writer.WriteString("");
                                        writer.WriteEndElement();

                                        writer.WriteStartElement(romanNumbers[j] + "_" + "stP");
                                        writer.WriteString("");
                                        writer.WriteEndElement();

                                        writer.WriteStartElement(romanNumbers[j] + "_" + "ziP");
                                        writer.WriteString("");
                                        writer.WriteEndElement();

                                        writer.WriteStartElement(romanNumbers[j] + "_" + "ciP");
                                        writer.WriteString("");
                                        writer.WriteEndElement();

                                        writer.WriteStartElement(romanNumbers[j] + "_" + "laP");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                    }
                                    indexContactPerson = 0;
                                }
                                // Closes the row opened at the HotelReservation start.
                                if (reader.Name == "HotelReservation")
                                {
                                    writer.WriteEndElement();
                                }
                                // At the end of RoomStays, adds empty columns for the rooms after
                                // the last filled one up to roomsRes, each with pricesRes rate
                                // slots. Example: roomsRes 2, pricesRes 2 and one RoomStay, so
                                // room II gets its room columns plus II_I_ and II_II_ slot
                                // columns.
                                if (reader.Name == "RoomStays")
                                {
                                    IndexRoomID++;

                                    short j = Convert.ToInt16(IfcSettings.roomsRes);
                                    short y = Convert.ToInt16(IfcSettings.pricesRes);
                                    short i;
                                    for (i = IndexRoomID; i <= j; i++)
                                    {
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "IndxZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "StatZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "ID_Z");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "TypZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "DscrZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        short k;
                                        // The rate slots of a padded room always start at I,
                                        // because none of them was filled.
                                        for (k = 1; k <= y; k++)
                                        {
                                            writer.WriteStartElement(romanNumbers[i] + "_" + romanNumbers[k] + "_vZ");
                                            writer.WriteString("");
                                            writer.WriteEndElement();

                                            writer.WriteStartElement(romanNumbers[i] + "_" + romanNumbers[k] + "_bZ");
                                            writer.WriteString("");
                                            writer.WriteEndElement();

                                            writer.WriteStartElement(romanNumbers[i] + "_" + romanNumbers[k] + "_PZ");
                                            writer.WriteString("");
                                            writer.WriteEndElement();

                                            writer.WriteStartElement(romanNumbers[i] + "_" + romanNumbers[k] + "_DZ");
                                            writer.WriteString("");
                                            writer.WriteEndElement();
                                        }
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "GAnzZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "OvStZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "bisZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "vonZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "TAZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "HotCZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                        writer.WriteStartElement(romanNumbers[i] + "_" + "HotNZ");
                                        writer.WriteString("");
                                        writer.WriteEndElement();
                                    }
                                    // Resetting both counters makes room numbers and slots restart
                                    // from zero for any later RoomStays in the same reservation.
                                    IndexRoomID = 0;
                                    indexRoomStaysPartial = 0;
                                }
                            }
                        }
                        // Closes SpiderData.
                        writer.WriteEndElement();
                    }
                    catch (XmlException e)
                    {
                        // Only logs. The method then returns what was written before the error.
                        IfcLog.WriteLog(logFile, e);
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        // An IndexOutOfRangeException here means a counter or configured limit
                        // passed the last entry of romanNumbers. The partial XML is dropped, so no
                        // truncated reservation reaches the caller.
                        IfcLog.WriteLog(logFile, "Die Reservierung enthaelt mehr Eintraege als unterstuetzt werden. RuntimeError: " + e.Message);
                        return "";
                    }
                }
            }
            // sb is read after the writer's using block, so all output has been flushed.
            return sb.ToString();
        }
        /// <summary>
        /// Die Funktion wandelt eine per OTA_HotelDescription.asmx erhaltene XML Datei in die Zimmerinformationen um.
        /// </summary>
        /// <param name="xmlString">Enthaelt die zu parsende XML.</param>
        /// <param name="logFile">Pfad der Fehlerlogdatei.</param>
        /// <returns>Gibt die umgewandelte XML als String zurück, bei einem Fehler einen leeren String.</returns>
        public static string ParseRoomsXML(string xmlString, string logFile)
        {
            // Builds one Table per GuestRoom with an OnlineData root, and maps the room's
            // attributes to German column names.
            StringBuilder sb = new StringBuilder();
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    try
                    {

                        writer.WriteStartElement("OnlineData");

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // The row is closed by the StandardOccupancy attribute and not by
                                // an end element. Attributes after StandardOccupancy, or on later
                                // elements before the next GuestRoom, are therefore written
                                // outside any row.
                                if (reader.Name == "GuestRoom")
                                {
                                    writer.WriteStartElement("Table");
                                }
                                if (reader.HasAttributes)
                                {
                                    for (int i = 0; i < reader.AttributeCount; i++)
                                    {
                                        reader.MoveToAttribute(i);
                                        // Has no default case; attributes not listed are ignored.
                                        switch (reader.Name)
                                        {
                                            // An ID attribute on any element, not only on
                                            // GuestRoom, is written as ZimmerID into the current
                                            // row.
                                            case "ID":
                                                writer.WriteStartElement("ZimmerID");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "Quantity":
                                                writer.WriteStartElement("Anzahl");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "RoomTypeName":
                                                writer.WriteStartElement("Beschreibung");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "MaxChildOccupancy":
                                                writer.WriteStartElement("Max_Kinder");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "MaxAdultOccupancy":
                                                writer.WriteStartElement("Max_Erwachsene");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "MaxOccupancy":
                                                writer.WriteStartElement("Maximalbelegung");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "Name":
                                                writer.WriteStartElement("Zimmertyp");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                break;
                                            case "StandardOccupancy":
                                                writer.WriteStartElement("Standardbelegung");
                                                writer.WriteString(reader.Value);
                                                writer.WriteEndElement();
                                                // Closes the Table opened at GuestRoom, so each room
                                                // needs a StandardOccupancy attribute to finish its
                                                // row.
                                                writer.WriteEndElement();
                                                break;
                                        }
                                    }
                                    reader.MoveToElement(); // Moves the reader back to the element node.
                                }
                            }
                        }
                        // Closes OnlineData.
                        writer.WriteEndElement();
                    }
                    catch (System.Xml.XmlException e)
                    {
                        // Logs the whole exception text, not just its message, and returns an
                        // empty string, so no partial room list reaches the caller.
                        IfcLog.WriteLog(logFile, "Fehler beim Erstellen von ZimmerInfo.xml. RuntimeError: " + e);
                        return "";
                    }
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Fragt neue Reservierungen ab und verarbeitet sie.
        /// Gibt True oder False zurueck.
        /// </summary>
        /// <param name="tableColumns">Die Spaltennamen aus dem reserv_d.csv</param>
        /// <param name="logFile">Pfad der Fehlerlogdatei.</param>
        /// <returns>Gibt true oder false zurueck.</returns>
        public static bool ReceiveReservations(string tableColumns, string logFile)
        {
            // dlPath is the target folder of the CSV and database files, while ifcPath holds the
            // temporary files.
            string dlPath = IfcDBF.DLPath(IfcSettings.localPath);
            // The response may be null or empty when the request fails. RSSuccess then returns a
            // value other than "Success", and the method returns false.
            string response = IfcNet.SendRQandGetRS(IfcOTAMessage.OTA_ReadRQ(), IfcSettings.otaURL + "OTA_HotelResNotif.php", logFile);
            IfcLog.WriteLog(logFile, "Reservierungen abfragen.");
            // The && stops early: NewReservationsReceived only runs after RSSuccess has returned
            // exactly "Success". Both must hold for processing to start.
            if (RSSuccess(response, logFile).Equals("Success") && NewReservationsReceived(response, logFile))
            {
                //Es liegen neue Reservierungen vor, weiter zu der CSV Datei.
                response = IfcXML.MakeXmlValid(response, "OnlineData");
                // Reservations.xml is written first because the CSV conversion and the DataSet
                // below both read it back from disk. A reservation that could not be converted
                // whole writes nothing.
                string reservationsXML = ParseReservationXML(response, logFile);
                // An empty string from ParseReservationXML means the reservation had more entries
                // than the column scheme supports. Nothing is written in that case.
                if (reservationsXML.Equals(""))
                    return false;
                File.WriteAllText(IfcSettings.ifcPath + "Reservations.xml", reservationsXML);
                // When reserv_S.csv already exists, new rows are appended without a second header
                // line. Otherwise the file is created with its header, and the rows without the
                // header are copied to reserv_B.csv only so they can be logged.
                if (File.Exists(dlPath + "reserv_S.csv"))
                {
                    // The comma replacement works on the whole XML text, values included. For
                    // example, an address "Main St, 5" goes into the CSV as "Main St; 5".
                    IfcXML.XmlToCSV(File.ReadAllText(IfcSettings.ifcPath + "Reservations.xml").Replace(',', ';'), IfcSettings.ifcPath + "reserv_B.csv", false);
                    // File.ReadAllLines reads the whole file into an array before WriteAllLines
                    // overwrites the same file, so dropping the header line in place works.
                    var lines = File.ReadAllLines(IfcSettings.ifcPath + "reserv_B.csv").Skip(1);
                    File.WriteAllLines(IfcSettings.ifcPath + "reserv_B.csv", lines);
                    // TrimEnd removes the trailing line break, so WriteLine below adds exactly one
                    // break after the new rows.
                    string newReservations = File.ReadAllText(IfcSettings.ifcPath + "reserv_B.csv").TrimEnd();
                    IfcLog.WriteDataLog(newReservations, "Reservations", logFile);
                    IfcLog.WriteLog(logFile, "Es sind folgende Reservierungen eingetroffen:" + Environment.NewLine + newReservations);
                    IfcLog.WriteLog(logFile, "Eingetroffene Reservierungen wurden bearbeitet.");
                    // AppendText keeps the existing rows, and the using block closes the file
                    // before it is read again below.
                    using (StreamWriter sw = File.AppendText(dlPath + "reserv_S.csv"))
                    {
                        sw.WriteLine(newReservations);
                    }
                    // reserv_B.csv is only a temporary file and is deleted in both branches once
                    // the rows have been logged.
                    File.Delete(IfcSettings.ifcPath + "reserv_B.csv");
                }
                else
                {
                    IfcXML.XmlToCSV(File.ReadAllText(IfcSettings.ifcPath + "Reservations.xml").Replace(',', ';'), dlPath + "reserv_S.csv", false);
                    var lines = File.ReadAllLines(dlPath + "reserv_S.csv").Skip(1);
                    File.WriteAllLines(IfcSettings.ifcPath + "reserv_B.csv", lines);
                    string newReservations = File.ReadAllText(IfcSettings.ifcPath + "reserv_B.csv").TrimEnd();
                    IfcLog.WriteDataLog(newReservations, "Reservations", logFile);
                    IfcLog.WriteLog(logFile, "Es sind folgende Reservierungen eingetroffen:" + Environment.NewLine + newReservations);
                    IfcLog.WriteLog(logFile, "Eingetroffene Reservierungen wurden bearbeitet.");
                    File.Delete(IfcSettings.ifcPath + "reserv_B.csv");
                }
                // ReadXml infers the schema from the file: the repeated Table elements under the
                // root become rows of a table named Table, and their child elements become
                // columns.
                DataSet ds = new DataSet();
                ds.ReadXml(IfcSettings.ifcPath + "Reservations.xml");

                // Writing to DBF happens only when both settings are "T". Otherwise the CSV is the
                // only stored result.
                if (IfcSettings.oleDb.Equals("T") && IfcSettings.reservations.Equals("T"))
                {

                    // A missing reserv_S.dbf is created with the columns from the CSV header line,
                    // so the DBF and CSV column sets match.
                    if (!File.Exists(dlPath + "reserv_S.dbf"))
                    {
                        //Checken ob schon Reservierungen vorliegen.
                        if (File.Exists(dlPath + "reserv_S.csv"))
                        {
                            string line = IfcTools.GetColumns(dlPath + "reserv_S.csv", logFile);
                            IfcDBF.CreateDBFTableOleDb(dlPath, "reserv_S", line, logFile);
                        }
                        else
                        {
                            IfcLog.WriteLog(logFile, "Die Datei reserv_S.csv wurde nicht gefunden.");
                            return false;
                        }
                    }
                    //Write DataSet (ds) into reserv_S.dbf
                    if (File.Exists(dlPath + "reserv_S.csv"))
                    {
                        // File.ReadLines is lazy, and First reads only the header line. An empty
                        // file makes First throw InvalidOperationException.
                        String line = File.ReadLines(dlPath + "reserv_S.csv").First();
                        IfcDBF.DataSetIntoDBF(dlPath, "reserv_S", ds, line, logFile);
                    }
                    else
                    {
                        IfcLog.WriteLog(logFile, "Die Datei reserv_S.csv wurde nicht gefunden.");
                        return false;
                    }
                }
                //ResCon starten
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\ResCon.exe") && IfcSettings.confirmRes.Equals("T"))
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\ResCon.exe");
                }
            }
            else
            {
                // Covers a failed request, an error response and a response without reservations
                // alike.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Prüft ob eine OTA Nachricht Fehler enthält.
        /// Gibt Success oder Error zurueck.
        /// </summary>
        /// <param name="xmlString">Enthaelt die zu untersuchende Nachricht als OTA XML.</param>
        /// <param name="logFile">Pfad der Fehlerlogdatei.</param>
        /// <returns>Gibt "success" oder "error" zurueck.</returns>
        public static string RSSuccess(string xmlString, String logFile)
        {
            // isRunning ends the loop once a Success element has been seen.
            bool isRunning = true;
            string value = "";
            if (xmlString != null)
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
                {
                    try
                    {
                        // reader.Read() is evaluated before isRunning, so one more node is read
                        // after Success. It does not change the result, because the loop ends
                        // before that node is checked.
                        while (reader.Read() && isRunning)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // Success ends the scan. Text nodes after it are not read, so
                                // value stays "Success".
                                if (reader.Name.Equals("Success"))
                                {
                                    value = reader.Name;
                                    isRunning = false;
                                }
                                else if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("Error"))
                                {
                                    value = reader.Name;
                                }
                            }
                            if (reader.NodeType == XmlNodeType.Text)
                            {
                                // reader.Name is empty for a text node, so value becomes the plain
                                // text. This also happens for any text node before a Success
                                // element, and Success then overwrites it.
                                value = reader.Name + reader.Value;
                            }
                        }
                    }
                    catch (XmlException e)
                    {
                        IfcLog.WriteLog(logFile, e);
                        // Malformed XML gives an empty string, which callers treat like any result
                        // other than "Success".
                        return "";
                    }
                }
            }
            // Returns "Success", "Error", the last text read, or an empty string for null input or
            // input without any of these nodes.
            return value;
        }
    }
}
