using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Xml;
using System.Text;

namespace Ifc
{
    /// <summary>
    /// Klasse, welche das Request nasch HTTP bzw. HTTPS herstellt bzw. was als Answer zurückkommt, verarbeitet. 
    /// </summary>
    /// <remarks>
    /// Mit Hilfe von "System.Net.HttpWebRequest" und "System.Net.HttpWebResponse" wird das Senden und Erhalten 
    /// von Daten per HTTPS bzw. HTTP durch das Internet von unsere Daten in Form eines XML-Strings aufbaut. Ob auf die eine bzw. 
    /// auf die andere Datei zugegriffen wird, übergibt der aufrufende Methode, anhand des Zwischengespeicherten Parameters. 
    /// In der Klasse "IfcSettings" ist das Zwischenspeicherung vorbereitent und wird in der Klasse "IfcSettingStructure" einmalig abgebildet.
    /// </remarks>
    public class IfcNet
    {
        /// <summary>
        /// Methode mit HTTPS-Anfrage zum Empfangen von ein Datensatz und der automatischen Speichern in die übergebene Datei.
        /// </summary>
        /// <remarks>
        /// Programm-Beispiel zur Verwendung der Methode HTTPSDataToFile
        /// 
        /// IfcNet.HTTPSDataToFile(IfcSettings.ifcPath + IfcSettings.fileName, openText, IfcSettings.internetLog);
        /// </remarks>
        /// <param name="file">Pfad + Dateiname, die in die der erhaltende String geschrieben werden soll.</param>
        /// <param name="url">Pfad + Dateiname, aus dem der String erhalten wird.</param>
        /// <param name="logFile">Pfad + Dateiname, wohin etwaige Fehler geschrieben werden sollen.</param>
        public static void HTTPSDataToFile(string file, string url, string logFile)
        {
            try
            {
                WebRequest request = WebRequest.Create(url);
                // Sends the credentials of the current Windows user to the server.
                request.Credentials = CredentialCache.DefaultCredentials;
                // Only WebException is caught. File errors from WriteAllText reach the caller, and
                // the response is not closed on an exception.
                WebResponse response = request.GetResponse();
                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromUri = reader.ReadToEnd();
                // Overwrites the target file with the response text as UTF-8.
                File.WriteAllText(file, responseFromUri);

                reader.Close();
                response.Close();
            }
            catch (WebException ex)
            {
                IfcLog.WriteLog(logFile, ex);
            }
        }

        /// <summary>
        /// Methode mit HTTPS-Anfrage zum Empfangen vom Daten.
        /// </summary>
        /// <param name="url">Pfad + Dateiname, aus dem der String erhalten wird.</param>
        /// <param name="logFile">Pfad + Dateiname, wohin etwaige Fehler geschrieben werden sollen.</param>
        /// <returns>Einen String mit den Daten der URL-Adresse.</returns>
        public static string RequestHTTPSData(string url, string logFile)
        {
            string strXML = "";

            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Credentials = CredentialCache.DefaultCredentials;
                WebResponse response = request.GetResponse();
                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                strXML = reader.ReadToEnd();

                reader.Close();
                response.Close();
            }
            catch (WebException ex)
            {
                // On failure "" is returned; an empty but successful response gives the same
                // result.
                IfcLog.WriteLog(logFile, ex);
            }
            return strXML;
        }

        /// <summary>
        /// Methode mit HTTP-Anfrage zum Empfangen von ein Datensatz und der automatischen Speichern in die übergebene Datei.
        /// </summary>
        /// <remarks>
        /// Programm-Beispiel zur Verwendung der Methode HTTPSDataToFile
        /// 
        /// IfcNet.HTTPSDataToFile(IfcSettings.ifcPath + IfcSettings.fileName, openText, IfcSettings.internetLog);
        /// </remarks>
        /// <param name="file">Pfad + Dateiname, die in die der erhaltende String geschrieben werden soll.</param>
        /// <param name="url">Pfad + Dateiname, aus dem der String erhalten wird.</param>
        /// <param name="logFile">Pfad + Dateiname, wohin etwaige Fehler geschrieben werden sollen.</param>
        public static void HTTPDataToFile(string file, string url, string logFile)
        {
            try
            {
                // Sets TLS 1.2 process-wide for all later connections, not just this request.
                // Other protocols are switched off from then on.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Unlike the HTTPS variants, no credentials are sent.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromUri = reader.ReadToEnd();
                // here's the responseFromUri string that holds the webpage's
                // source that you can do whatever you want with!

                File.WriteAllText(file, responseFromUri);

                reader.Close();
                response.Close();
            }
            catch (WebException ex)
            {
                IfcLog.WriteLog(logFile, ex);
            }
        }

        /// <summary>
        /// Methode mit HTTP-Anfrage zum Empfangen vom Daten.
        /// </summary>
        /// <param name="url">Pfad + Dateiname, aus dem der String erhalten wird.</param>
        /// <param name="logFile">Pfad + Dateiname, wohin etwaige Fehler geschrieben werden sollen.</param>
        /// <returns>Einen String mit den Daten der URL-Adresse.</returns>
        public static string RequestHTTPData(string url, string logFile)
        {
            string strXML = "";
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                strXML = reader.ReadToEnd();
                reader.Close();
                response.Close();
            }
            catch (WebException ex)
            {
                IfcLog.WriteLog(logFile, ex);
            }
            return strXML;
        }
        /// <summary>
        /// Senden von ein String an der gewünschten Ziel-URL.
        /// </summary>
        /// <param name="soap">SOAP-Message, die an der ZIEL-URL geschickt werden soll.</param>
        /// <param name="uri">Ziel-URL, wo die SOAP-Message hingelangen soll.</param>
        /// <param name="logFile">Pfad + Dateiname, wohin etwaige Fehler geschrieben werden sollen.</param>
        /// <returns>Der rückgaben String in Form eines XML-Dokumentes.</returns>
        ///     
        public static string SendRQandGetRS(string soap, string uri, string logFile)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Nothing in this method is caught except as shown. A server that cannot be reached
            // is logged and gives ""; GetResponse can throw WebException to the caller.
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
            // SOAP 1.2 content type, given without a charset or action parameter.
            request.ContentType = "application/soap+xml;";
            request.Method = "POST";

            try
            {
                using (Stream requestStream = request.GetRequestStream())
                {
                    using (StreamWriter stOut = new StreamWriter(requestStream))
                    {
                        stOut.Write(soap);
                    }
                }
            }
            catch (WebException ex)
            {
                IfcLog.WriteLog(logFile, ex);
                return "";
            }

            WebResponse response = request.GetResponse();
            Stream responseStream = response.GetResponseStream();

            XmlTextReader reader = new XmlTextReader(responseStream);
            // A DTD in the response is skipped instead of rejected or processed.
            reader.DtdProcessing = DtdProcessing.Ignore;
            
            StringBuilder builder = new StringBuilder();

            try
            {
                while (reader.Read())
                {
                    // ReadOuterXml already moves to the next node. The following Read then skips a
                    // node, so sibling elements can be lost.
                    builder.AppendLine(reader.ReadOuterXml());
                }
            }
            catch (XmlException ex)
            {
                IfcLog.WriteLog(logFile, ex);
                return "";
            }
            finally
            {
                reader.Close();
                response.Close();
            }

            return builder.ToString();
        }
        /// <summary>
        /// Testet, ob die Webseite zur Verfügung steht.
        /// </summary>
        /// <param name="checkSite">Die gewünschte Webseite.</param>
        /// <returns>true oder false</returns>
        public static bool DnsTestOK(string checkSite)
        {
            try
            {
                // Only checks that the name resolves. checkSite must be a host name, not a URL,
                // and reachability of the site is not tested.
                Dns.GetHostEntry(checkSite);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
