/*
 * Runs one import pass. It reads the configuration, then sets the log file and the download
 * folder, and returns with a log line if IfcNet.DnsTestOK fails for the configured test name.
 * Otherwise it posts the rate plan request, saves the reshaped response as rates_S.xml, copies it
 * into the rates_S DBF table when enabled, and then fetches the reservations.
 */
using System;
using System.Data;
using System.IO;

namespace Ifc
{
    static class Program
    {
        // imports the rate codes, then the reservations
        [STAThread]
        static void Main()
        {
            IfcSettings.setConfiguration();
            IfcSettings.logFile = IfcSettings.getPath(IfcSettings.localPath, "LOG") + "spider.Log";
            IfcSettings.ifcDLFolder = IfcDBF.DLPath(IfcSettings.localPath);
            IfcLog.CheckLogFile("spider");

            if (!IfcNet.DnsTestOK(IfcSettings.dnsTestName))
            {
                IfcSettings.WriteLog(IfcSettings.logFile, "Error, Keine Verbindung zu " + IfcSettings.dnsTestName);
                return;
            }

            string response = IfcNet.SendRQandGetRS(IfcSettings.OTA_HotelRatePlanRQ(), IfcSettings.otaURL + "OTA_HotelRatePlan.php", IfcSettings.logFile);
            string status = IfcOTA.RSSuccess(response, IfcSettings.logFile);
            // Only the exact status "Success" imports rates. Any other text is logged as an error,
            // but the reservation step at the end still runs.
            if (status.Equals("Success"))
            {
                string xmlFile = IfcSettings.ifcPath + "rates_S.xml";
                File.WriteAllText(xmlFile, IfcSettings.ParseRatePlanXML(IfcSettings.MakeXmlValid(response)));
                // Duplicates are removed from the file on disk before ReadXml, so the DataSet only
                // sees the cleaned elements.
                IfcSettings.DeleteDoubleElements(xmlFile);
                DataSet dataSet = new DataSet();
                dataSet.ReadXml(xmlFile);
                if (IfcSettings.oleDb.Equals("T") && IfcSettings.rates.Equals("T") && dataSet.Tables.Count > 0)
                {
                    string dbfPath = IfcSettings.getPath(IfcSettings.localPath, "DBF");
                    // The table is created only when rates_S.dbf is missing. An existing table is
                    // filled as it stands.
                    if (!File.Exists(dbfPath + "rates_S.dbf"))
                        IfcSettings.CreateDBFTableOleDb(dbfPath);
                    IfcSettings.DataSetIntoDBF(dbfPath, "rates_S", dataSet);
                }
                IfcSettings.WriteLog(IfcSettings.logFile, "Success, Preiscodes wurden importiert.");
            }
            else
                IfcSettings.WriteLog(IfcSettings.logFile, "Error, " + status);

            IfcOTA.ReceiveReservations("", IfcSettings.logFile);
        }
    }
}
