/*
 * Holds the interface's settings as process-wide static fields and supplies helpers that exchange
 * rate-plan data with an OTA endpoint and store it in dBase or Visual FoxPro tables through OleDb.
 * setConfiguration overwrites the field defaults from spider.config, and the request builder, the
 * connection builders and the log helpers read those shared fields afterwards. OTA_HotelRatePlanRQ
 * builds a request body from the fields, and SendRQandGetRS posts a body and returns the reply as
 * text. RSSuccess and ParseRatePlanXML read such reply text, and ParseRatePlanXML emits rows whose
 * five field names match the columns CreateDBFTableOleDb creates and DataSetIntoDBF inserts.
 * Failures are reported in German message boxes, mostly followed by CloseApplication, and WriteLog
 * keeps a comma-separated log that two helpers inspect and trim.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Linq;

namespace Ifc
{
    /// <summary>
    /// Every member is static, so the settings are shared by the whole process and a call to
    /// setConfiguration changes them for all later callers. Flag settings are the strings "T" or
    /// "F", and the shown code tests only dBaseIV and vfp, each against an uppercase "T".
    /// </summary>
    public class IfcSettings
    {
        // Global Var:
        public static string localPath = @"C:\HoRes8\Hotel\"; // Hotelcode/Path
        /// <summary>
        /// Kept unless spider.config has a non-empty entry under the key "itfcPath", which is the
        /// spelling setConfiguration matches for this field.
        /// </summary>
        public static string ifcPath = @"C:\HoRes8\Hotel\ifc\internet\spider\"; // Path of ifc/internet/spider
        public static string oleDb = "F"; // oleDB-Connection
        public static string updates = "F";
        public static string rates = "F";
        public static string reservations = "F";
        /// <summary>
        /// When both dBaseIV and vfp are "T", the connection builders take the dBase IV branch.
        /// When neither is "T", they log, show a message and call CloseApplication.
        /// </summary>
        public static string dBaseIV = "F"; // oleDB-Conn., db Treiber
        public static string vfp = "T"; // oleDB-Conn, vfp Treiber
        public static string provider = "Microsoft.Jet.OLEDB.4.0"; // oleDB
        public static string extProperties = "dBASE IV;"; // oleDB
        public static string vfpProvider = "VFPOLEDB"; // oleDB
        /// <summary>
        /// Appended directly after the data source path in the VFP connection string, so a
        /// non-empty value needs its own leading semicolon, for example ";Key=Value".
        /// </summary>
        public static string extended = ""; // oleDB VPF driver
        public static string requestorID = "YOUR_REQUESTOR_ID";
        public static string messagePassword = "YOUR_MESSAGE_PASSWORD";
        public static string idContext = "HoRes";
        public static string companyName = "Lordalia Hotelsoftware";
        public static string hotelCode = "";
        public static string hotelName = "";
        public static string bookingChannel = "4";
        public static string dnsTestName = "www.google.com";
        public static string otaURL = "https://extranet.hotel-spider.com/shared/ota/2009A/"; // channel manager
        public static string roomsRes = "1"; // rooms per reservation
        public static string pricesRes = "1"; // prices per room
        public static string personsRes = "1"; // contact persons per reservation
        public static string confirmRes = "F"; // start ResCon.exe
        public static string logFile = "";
        public static string logFileActualMonth = "";
        public static string settingsFile = "spider.config";
        public static string ifcDLFolder = "";

        /// <summary>
        /// Reads spider.config from the application's startup folder line by line and overwrites
        /// the field whose key matches. Keys are compared case-sensitively and are not trimmed, so
        /// "OleDb = T" has the key "OleDb " and is ignored, like any unknown key. If a key appears
        /// twice, the later line wins. An empty value keeps the default for every key except
        /// companyName and DNSTest, which accept an empty string. A missing file makes the
        /// StreamReader constructor throw FileNotFoundException, which is not caught here.
        /// </summary>
        public static void setConfiguration()
        {
            string[] tmpString = null;
            string tmpLine = null;
            StreamReader readConfig = new StreamReader(Application.StartupPath + @"\spider.config");
            while ((tmpLine = readConfig.ReadLine()) != null)
            {
                // Splits at the first '=' only, so a value may contain '='. A line without '='
                // leaves tmpString[1] out of range and throws.
                tmpString = tmpLine.Split(new char[] { '=' }, 2);
                switch (tmpString[0])
                {
                    case "localPath":
                        if(!(tmpString[1].Equals("")))localPath = tmpString[1];
                        break;
                    case "itfcPath":
                        if(!tmpString[1].Equals("")) ifcPath = tmpString[1];
                        break;
                    case "OleDb":
                        if(!tmpString[1].Equals("")) oleDb = tmpString[1];
                        break;
                    case "Updates":
                        if(!tmpString[1].Equals("")) updates = tmpString[1];
                        break;
                    case "Rates":
                        if (!tmpString[1].Equals("")) rates = tmpString[1];
                        break;
                    case "Reservations":
                        if (!tmpString[1].Equals("")) reservations = tmpString[1];
                        break;
                    case "dBaseIV":
                        if(!tmpString[1].Equals("")) dBaseIV = tmpString[1];
                        break;
                    case "Visual Foxpro":
                        if(!tmpString[1].Equals("")) vfp = tmpString[1];
                        break;
                    case "Provider":
                        if(!tmpString[1].Equals("")) provider = tmpString[1];
                        break;
                    // Example: "Extended Properties=dBASE IV;" gives the key "Extended Properties"
                    // and the value "dBASE IV;". The value keeps its semicolon, which then ends
                    // that part of the connection string.
                    case "Extended Properties":
                        if(!tmpString[1].Equals(""))extProperties = tmpString[1];
                        break;
                    case "ProviderVFP":
                        if(!tmpString[1].Equals("")) vfpProvider = tmpString[1];
                        break;
                    case "Extended":
                        if(!tmpString[1].Equals("")) extended = tmpString[1];
                        break;
                    case "requestorID":
                        if(!tmpString[1].Equals("")) requestorID = tmpString[1];
                        break;
                    case "messagePassword":
                        if(!tmpString[1].Equals("")) messagePassword = tmpString[1];
                        break;
                    case "id_context":
                        if(!tmpString[1].Equals("")) idContext = tmpString[1];
                        break;
                    // No empty check here, so a line "companyName=" clears the default, and the
                    // rate-plan request then carries an empty CompanyName element.
                    case "companyName":
                        companyName = tmpString[1];
                        break;
                    case "hotelCode":
                        if(!tmpString[1].Equals("")) hotelCode = tmpString[1];
                        break;
                    case "hotelName":
                        if(!tmpString[1].Equals("")) hotelName = tmpString[1];
                        break;
                    case "bookingChannel":
                        if(!tmpString[1].Equals("")) bookingChannel = tmpString[1];
                        break;
                    // Like companyName, this key also takes an empty value.
                    case "DNSTest":
                        dnsTestName = tmpString[1];
                        break;
                    case "otaURL":
                        if(!tmpString[1].Equals("")) otaURL = tmpString[1];
                        break;
                    case "RoomsRes":
                        if(!tmpString[1].Equals("")) roomsRes = tmpString[1];
                        break;
                    case "PricesRes":
                        if(!tmpString[1].Equals("")) pricesRes = tmpString[1];
                        break;
                    case "PersonsRes":
                        if(!tmpString[1].Equals("")) personsRes = tmpString[1];
                        break;
                    case "ConfirmRes":
                        if(!tmpString[1].Equals("")) confirmRes = tmpString[1];
                        break;
                }
            }

            readConfig.Close();
        }

        /// <summary>
        /// Format "s" is the sortable pattern yyyy-MM-ddTHH:mm:ss in local time, with no offset and
        /// no fractions. For example, 2:05:09 PM gives the time part T14:05:09.
        /// </summary>
        public static string TimeStamp()
        { // construct current timestamp
            DateTime currentDateTime = DateTime.Now;
            return string.Format("{0:s}", currentDateTime);
        }

        /// <summary>
        /// Application.Exit only asks the message loops to end and then returns to its caller, so
        /// in a WinForms run the code after each CloseApplication call keeps executing. Without a
        /// message loop, Environment.Exit(1) ends the process at once with exit code 1.
        /// </summary>
        public static void CloseApplication()
        {
            if (Application.MessageLoop)
            {
                // WinForms app
                Application.Exit();
            }
            else
            {
                // Console app
                System.Environment.Exit(1);
            }
        }

        // locates file paths
        // return null if not found
        public static string getPath(string configPath, string kindOfPath)
        {
            // Reads CONFIG.FPW in configPath. The file name is joined without a separator, so
            // configPath must end in a backslash. The value is taken from each line whose text
            // before the first '=' is exactly "Default", and with several such lines the last one
            // wins. kindOfPath is matched only as DBF, dbf or Dbf and LOG, log or Log. Any other
            // kind, or a file with no Default line, returns null.
            string filePath = null;
            string[] fPathSplitted = null;
            string tmpString = null;
            string configVBHoRes = configPath + @"CONFIG.FPW";
            if (File.Exists(configVBHoRes))
            {
                StreamReader readConfig = new StreamReader(configVBHoRes);
                while ((tmpString = readConfig.ReadLine()) != null)
                {
                    fPathSplitted = tmpString.Split(new char[] { '=' }, 2);
                    if (fPathSplitted[0] == "Default")
                    {
                        if (kindOfPath.Equals("DBF") || kindOfPath.Equals("dbf") || kindOfPath.Equals("Dbf"))
                        {
                            // Example: "Default=D:\Data" gives D:\Data\dbf\ for DBF and
                            // D:\Data\ifc\internet\spider\ for LOG. A value that already ends in a
                            // backslash gives a doubled one.
                            filePath = fPathSplitted[1] + "\\dbf\\";
                        }
                        else if (kindOfPath.Equals("LOG") || kindOfPath.Equals("log") || kindOfPath.Equals("Log"))
                        {
                            filePath = fPathSplitted[1] + @"\ifc\internet\spider\";
                        }
                    }
                }
                readConfig.Close();
            }
            else
            {
                // When the file is missing, a WinForms run returns null after CloseApplication. A
                // caller that appends a file name to the result then gets just that name, since C#
                // treats the null as empty in concatenation.
                MessageBox.Show("Die Datei: "+configVBHoRes+" wurde nicht gefunden. Wenden sie sich bitte an den Support.", "Hotel-Spider - Fehlermeldung!");
                CloseApplication();
            }
            return filePath;
        }

        /// <summary>
        /// Appends one line "&lt;DateTime.Now&gt;, &lt;message&gt;", creating the file if it does
        /// not exist; the time uses the current culture's default DateTime text.
        /// RSuccessNoResDelLastLog and isLogStatus split on this comma layout, with column 0 the
        /// time. A message written as "status, message" therefore lands in columns 1 and 2. Only
        /// IOException is caught; UnauthorizedAccessException, for example, passes to the caller.
        /// </summary>
        public static void WriteLog(string filePathWithName, string message)
        {
            try
            {
                using (StreamWriter w = File.AppendText(filePathWithName))
                {
                    w.WriteLine(DateTime.Now + ", " + message);
                }
            }
            catch (IOException)
            {
                MessageBox.Show("Ein Problem beim Schreiben in die Log-Datei ist aufgetreten. Bitte wenden sie sich an den Support.", "Hotel-Schnittstelle - Fehlermeldung!");            
                CloseApplication();
            }
        }

        /// <summary>
        /// Collapses a repeated log entry. If the trimmed columns 1 and 2 of the last line equal
        /// status and message, the file is rewritten without its last minusLastLines lines, and the
        /// entry is appended again with a fresh time. Example: a last line "…, Success, NoRes",
        /// checked with "Success", "NoRes" and 1, is replaced by the same entry with the current
        /// time. A message containing a comma never matches, because only its first part is in
        /// column 2. An existing but empty file makes Last() throw InvalidOperationException.
        /// </summary>
        public static void RSuccessNoResDelLastLog(string status, string message, string logFile, byte minusLastLines)
        {
            if (File.Exists(logFile))
            {
                string LastLine = File.ReadLines(logFile).Last();
                string[] lastLSplitted = LastLine.Split(new char[] { ',' });
                if (lastLSplitted.Length > 2 && lastLSplitted[1].Trim().Equals(status) & lastLSplitted[2].Trim().Equals(message))
                {
                    string[] lines = File.ReadAllLines(logFile);
                    // If minusLastLines exceeds the line count, Take gets a negative count and
                    // returns nothing. In that case only the re-added entry is left in the file.
                    File.WriteAllLines(logFile, lines.Take(lines.Length - minusLastLines).ToArray());
                    WriteLog(logFile, status + ", " + message);
                }
            }

        }

        /// <summary>
        /// Inspects the line before the last one, not the last. It splits that line at commas and
        /// compares the trimmed columns statusColumn and messageColumn with status and message. A
        /// missing file, a line without a comma, or fewer than three columns give false. A file
        /// with fewer than two lines throws IndexOutOfRangeException, and so does a column number
        /// beyond the line's columns.
        /// </summary>
        public static bool isLogStatus(string status, byte statusColumn, string message, byte messageColumn, string logFile)
        {
            if (File.Exists(logFile))
            {
                string[] allLines = File.ReadAllLines(logFile);
                string LastLine = allLines[allLines.Length - 2];
                if (LastLine.Contains(','))
                {
                    string[] lastLSplitted = LastLine.Split(new char[] { ',' });
                    if (lastLSplitted.Length > 2)
                    {
                        if (lastLSplitted[statusColumn].Trim().Equals(status) & lastLSplitted[messageColumn].Trim().Equals(message)) return true;
                        else return false;
                    }
                    else return false;
                }
                else return false;
            }
            else
                return false;
        }

        // filters out all the duplicated XML elements
        /// <summary>
        /// returns only unique elements 
        /// </summary>
        private static IEnumerable<XNode> FilterDuplicates(IEnumerable<XNode> nodes)
        {
            // Keeps a node only when no earlier sibling is deep-equal to it. Kept elements are
            // rebuilt with their attributes and their recursively filtered children, so duplicates
            // are judged per parent and on the unfiltered subtrees. Example: the siblings
            // <a><b/><b/></a> and <a><b/></a> differ before filtering, so both stay, and each
            // becomes <a><b/></a>. Node types outside the five cases, such as a document type, are
            // dropped. Each node is compared with all its earlier siblings, so the work grows
            // quadratically with the sibling count.
            foreach (XNode node in nodes.Where(n => !n.NodesBeforeSelf().Any(s => XNode.DeepEquals(n, s))))
            {
                switch (node.NodeType)
                {
                    case XmlNodeType.Element:
                        XElement elNode = node as XElement;
                        yield return new XElement(elNode.Name, elNode.Attributes(), FilterDuplicates(elNode.Nodes()));
                        break;
                    case XmlNodeType.Text:
                        yield return new XText(node as XText);
                        break;
                    case XmlNodeType.CDATA:
                        yield return new XCData(node as XCData);
                        break;
                    case XmlNodeType.Comment:
                        yield return new XComment(node as XComment);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        yield return new XProcessingInstruction(node as XProcessingInstruction);
                        break;
                }
            }
        }

        /// <summary>
        /// deletes double XML elements and saves the file
        /// </summary>
        public static void DeleteDoubleElements(string file)
        {
            // Rewrites the file in place. doc.Nodes() leaves out the XML declaration,
            // XDocument.Save writes a declaration line again, and prepaireXMLforString then
            // deletes the first line, so the saved file ends up without a declaration.
            XDocument doc = XDocument.Load(file);
            XDocument filteredDoc = new XDocument(FilterDuplicates(doc.Nodes()));
            filteredDoc.Save(file);
            prepaireXMLforString(file);
        }

        /// <summary>
        /// Posts soap to uri as the request body and returns the reply's markup as text. The
        /// writer's using block disposes the request stream, which completes the body before
        /// GetResponse is called. A WebException while connecting or writing shows the error text
        /// and calls CloseApplication.
        /// </summary>
        public static string SendRQandGetRS(string soap, string uri)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.ContentType = "application/soap+xml;";
            request.Method = "POST";
            try
            {
                using (Stream requestStream = request.GetRequestStream())
                {
                    using (StreamWriter sw = new StreamWriter(requestStream))
                    {
                        sw.Write(soap);
                    }
                }
            }
            catch (WebException e)
            {
                MessageBox.Show("Eine Verbindung mit dem Internet konnte nicht aufgebaut werden. Fehler: " + e, "Hotel-Spider - Fehlermeldung!");
                CloseApplication();
            }

            // A non-success HTTP status makes GetResponse throw WebException, which is not caught
            // in this method.
            WebResponse response = request.GetResponse();
            Stream responseStream = response.GetResponseStream();
            XmlTextReader xmlReader = new XmlTextReader(responseStream);
            StringBuilder soapResponse = new StringBuilder();

            try
            {
                // Each Read moves to a node. For an element, ReadOuterXml returns the whole
                // subtree and moves past it; for other node types, such as the declaration or
                // whitespace, it returns an empty string. The result is therefore mainly the
                // document element's markup, surrounded by blank lines.
                while (xmlReader.Read())
                {
                    soapResponse.AppendLine(xmlReader.ReadOuterXml());
                }
            }
            catch (XmlException e)
            {
                MessageBox.Show("Beim Empfang der Preiscodes von Hotel-Spider ist ein Fehler aufgetreten. Bitte versuchen sie es später erneut. Wenn das Problem weiterhin auftritt, dann wenden sie sich bitte an den Support. RuntimeError: " + e, "Hotel-Spider - Fehlermeldung!");
                CloseApplication();
            }
            finally
            {
                // The finally block closes the reader and the response even after an XmlException,
                // so the connection is released before CloseApplication's effects.
                xmlReader.Close();
                response.Close();
            }
            return soapResponse.ToString();
        }

        /// <summary>
        /// Checks if the given host can be resolved
        /// </summary>
        public static bool DnsTestSuc(string checkSite)
        {
            // Any exception from the lookup, not only a socket error, becomes false. A lookup that
            // succeeds returns true without looking at the returned addresses.
            try
            {
                Dns.GetHostEntry(checkSite);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Scans the reply and stops with "Success" at the first Success element. Otherwise the
        /// value left over comes from the last Error element or text node seen. An Error element
        /// stores "Error", and a text node stores its text, because a text node's Name is empty.
        /// Example: &lt;Errors&gt;&lt;Error&gt;Bad code&lt;/Error&gt;&lt;/Errors&gt; gives "Bad
        /// code", and null input gives "". The &amp; in the loop test calls reader.Read() once more
        /// after Success is found.
        /// </summary>
        public static string RSSuccess(string xmlString)
        {
            bool isRunning = true;
            string value = "";
            if (xmlString != null)
            {
                using (XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xmlString)))
                {
                    try
                    {
                        while (reader.Read() & isRunning)
                        {

                            if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("Success"))

                            {
                                value = reader.Name;
                                isRunning = false;
                            }
                            else
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("Error"))
                                {
                                    value = reader.Name;
                                }
                                if (reader.NodeType == XmlNodeType.Text)
                                {

                                    value = reader.Name + reader.Value;
                                }
                            }
                        }
                    }
                    catch (XmlException e)
                    {
                        MessageBox.Show("Aktueller Preiscode wurde nicht aktuallisiert. Bitte versuchen sie es später erneut. Wenn das Problem weiterhin auftritt, dann wenden sie sich bitte an den Support. RuntimeError: " + e + "SpiderRates-Meldung: " + value, "Hotel-Spider - Fehlermeldung!");
                        CloseApplication();
                    }
                }
            }
            return value;
        }

        // removes the first line of the file
        public static void prepaireXMLforString(string path)
        {
            // Drops the whole first line, whatever it holds, and writes the remaining lines back.
            // An empty file stays empty.
            var text = File.ReadAllLines(path);
            File.WriteAllLines(path, text.Skip(1).ToArray());
        }

        public static string MakeXmlValid(string xmlString)
        {
            // Wraps the text in a declaration and an InternetData root, so several sibling
            // fragments parse as one document. For example, "<a/><b/>" becomes "<?xml
            // version="1.0"?> <InternetData> <a/><b/> </InternetData>". A declaration inside
            // xmlString would leave the result invalid, since a declaration may only start a
            // document.
            return "<?xml version=\"1.0\"?> <InternetData> " + xmlString + " </InternetData>";
        }

        // writes given dataset in dbf using oleDB
        public static void DataSetIntoDBF(string path, string fileName, DataSet dataSet)
        {
            // Requires path + fileName + ".dbf" to exist, so path must end in a separator, and
            // fileName then names the table in the INSERT. Only the first table of dataSet is
            // written, with one INSERT per row.
            if (File.Exists(path + fileName + ".dbf"))
            {
                string connectionString = "";
                // dBaseIV is tested before vfp, so when both are "T" the configured dBase provider
                // is used. The VFP string uses the literal VFPOLEDB and appends extended right
                // after the path.
                if (dBaseIV.Equals("T"))
                {
                    connectionString = "Provider=" + provider + ";Data Source=" + path + ";Extended Properties=" + extProperties;
                }
                else if (vfp.Equals("T"))
                {
                    connectionString = "Provider=VFPOLEDB;Data Source=" + path + extended;
                }
                else
                {
                    WriteLog(getPath(localPath, "LOG") + "spider.Log", "Wählen sie in der Datei spider.config einen Datenbanktreiber aus (=T).");
                    MessageBox.Show("Bitte wenden sie sich an den Support.", "Hotel-Spider - Fehlermeldung!");
                    CloseApplication();
                }

                using (OleDbConnection cn = new OleDbConnection(connectionString))
                {
                    using (OleDbCommand cmd = cn.CreateCommand())
                    {
                        try
                        {
                            cn.Open();
                            // for each row of the dt
                            foreach (DataRow dtr in dataSet.Tables[0].Rows)
                            {
                                // build insert string
                                string insertStr = "INSERT INTO " + fileName + " (ra_ratcode,ra_priced,ra_curency,ra_ratier,ra_ratierd) VALUES (";
                                // The same command object serves every row, so the previous row's
                                // parameters must be removed before the new ones are added.
                                cmd.Parameters.Clear();
                                for (int cols = 0; cols < dataSet.Tables[0].Columns.Count; cols++)
                                {
                                    insertStr = insertStr + "?,";
                                    // OleDb binds ? placeholders by position, so the "@p" names
                                    // have no effect. One placeholder is added per DataTable
                                    // column, so the table needs exactly five columns in the order
                                    // of the column list above. Each value is sent as its
                                    // ToString() text, so DBNull becomes an empty string.
                                    cmd.Parameters.AddWithValue("@p" + cols, dtr[dataSet.Tables[0].Columns[cols].ToString()].ToString());
                                }
                                // Replaces the trailing comma with the closing parenthesis; for
                                // five columns, "?,?,?,?,?," becomes "?,?,?,?,?)".
                                insertStr = insertStr.Substring(0, insertStr.Length - 1) + ")";
                                cmd.CommandText = insertStr;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch (OleDbException e)
                        {
                            // An OleDbException is only shown and does not end the process. Rows
                            // inserted before the failing one stay in the table, because no
                            // transaction wraps the loop.
                            MessageBox.Show("Fehler beim Schreiben in die rates_S.dbf Datei: " + e, "Hotel-Spider");
                        }
                        finally
                        {
                            cn.Close();
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Die Datei " + fileName + " fehlt. Bitte wenden sie sich an den Support.", "Hotel-Spider - Fehlermeldung!");
                CloseApplication();
            }
        }

        // test debug of datatable/dataset
        public static void DataTableToCsv(DataTable dataTable, string filePath)
        {
            // First we will write the headers.
            StringBuilder sb = new StringBuilder();
            // Writes the column names unquoted and every value in double quotes, and each line
            // ends in Environment.NewLine. The line break replaces the last character of each
            // line, which is its trailing comma. With no columns, sb is empty, the start index is
            // -1, and Replace throws ArgumentOutOfRangeException. Example: columns A and B with
            // one row 1, 2 give the line A,B followed by the line "1","2".
            foreach (DataColumn dc in dataTable.Columns)
            {
                sb.Append(dc.ToString()+",");
            }
            sb.Replace(",", Environment.NewLine, sb.Length - 1, 1);

            //write file and take data from the datatable
            foreach (DataRow dr in dataTable.Rows)
            {
                foreach (var item in dr.ItemArray)
                {
                    sb.Append("\"" + item.ToString() + "\",");
                }
                //replace last comma with a line break
                sb.Replace(",", Environment.NewLine, sb.Length - 1, 1);

            }

            //it will produce the complete text which will be written into your file.
            File.WriteAllText(filePath, sb.ToString());
        }

        // creates a table 'rates_S' with 5 fields
        public static void CreateDBFTableOleDb(string path)
        {
            // Chooses the provider the same way DataSetIntoDBF does and creates rates_S in the
            // folder path, with five char fields of widths 8, 30, 4, 8 and 30. These field names
            // are the ones DataSetIntoDBF lists and ParseRatePlanXML emits. Any OleDbException,
            // such as from a failed CREATE TABLE, is only shown in a message box, and the method
            // then returns normally.
            string connectionString = "";
            if (dBaseIV.Equals("T"))
            {
                connectionString = "Provider=" + provider + ";Data Source=" + path + ";Extended Properties=" + extProperties;
            }
            else if (vfp.Equals("T"))
            {
                connectionString = "Provider=VFPOLEDB;Data Source=" + path + extended;
            }
            else
            {
                WriteLog(getPath(localPath, "LOG") + "spider.Log", "Wählen sie in der Datei spider.config einen Datenbanktreiber aus (=T).");
                MessageBox.Show("Bitte wenden sie sich an den Support.", "Hotel-Spider - Fehlermeldung!");
                CloseApplication();
            }

            using (OleDbConnection cn = new OleDbConnection(connectionString))
            {
                using (OleDbCommand cmd = cn.CreateCommand())
                {
                    try
                    {
                        cn.Open();
                        cmd.CommandText = "CREATE TABLE rates_S (Ra_ratcode char(8), Ra_priced char(30), Ra_curency char(4), Ra_ratier char(8), Ra_ratierd char(30))";
                        cmd.ExecuteNonQuery();
                    }
                    catch (OleDbException e)
                    {
                        MessageBox.Show("Fehler beim Erzeugen der rates_S.dbf Datei: " + e, "Hotel-Spider");
                    }
                    finally
                    {
                        cn.Close();
                    }
                }
            }
        }

        // builds the dBase connection string
        private static string GetConnection(string path)
        {
           // Produces the same string as the dBase IV branch of the two connection builders,
           // whatever dBaseIV and vfp hold.
           return "Provider=" + provider + ";Data Source=" + path + ";Extended Properties=" + extProperties;
        }

        // doubles single quotes
        public static string ReplaceEscape(string str)
        {
            // Example: "it's" becomes "it''s", the form a quote takes inside a single-quoted SQL
            // literal.
            str = str.Replace("'", "''");
            return str;
        }

        // removes double quotes
        public static string ReplaceQuotes(string str)
        {
            // Removes every double quote rather than escaping it, so the text say "hi" becomes say
            // hi.
            str = str.Replace("\"", "");
            return str;
        }
        
        // creates the rate plan request xml
        public static string OTA_HotelRatePlanRQ()
        {
            // Values are XML-escaped, so a quote, & or < in the settings stays part of the value.
            string otaRatePlanRQ = "<OTA_HotelRatePlanRQ PrimaryLangID=\"en\" TimeStamp=\""+ TimeStamp() + "\"\r\n"
                                   + "    Target=\"Production\" Version=\"1.000\"\r\n" 
                                   + "    xmlns=\"http://www.opentravel.org/OTA/2003/05\"\r\n"
                                   + "    xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n" 
                                   + "    xsi:schemaLocation=\"http://www.opentravel.org/OTA/2003/05 OTA_HotelDescriptiveInfoRQ.xsd\">\r\n"
                                   + "    <POS>\r\n"
                                   + "        <Source>\r\n"
                                   + "            <RequestorID ID=\"" + SecurityElement.Escape(requestorID) + "\" MessagePassword=\"" + SecurityElement.Escape(messagePassword) + "\" ID_Context=\"" + SecurityElement.Escape(idContext) + "\">\r\n" 
                                   + "                <CompanyName>"+ SecurityElement.Escape(companyName) +"</CompanyName>\r\n"
                                   + "            </RequestorID>\r\n" 
                                   + "            <BookingChannel Type=\"" + SecurityElement.Escape(bookingChannel) + "\" />\r\n"
                                   + "        </Source>\r\n"
                                   + "    </POS>\r\n"
                                   + "    <RatePlans>\r\n"
                                   + "        <RatePlan>\r\n"
                                   + "            <HotelRef HotelCode=\"" + SecurityElement.Escape(hotelCode) + "\" HotelName=\"" + SecurityElement.Escape(hotelName) + "\" />\r\n" 
                                   + "        </RatePlan>\r\n"
                                   + "    </RatePlans>\r\n"
                                   + "</OTA_HotelRatePlanRQ>";
            // The request asks for the rate plans of hotelCode and hotelName and carries the POS
            // credentials, so it holds real values only once setConfiguration has run. Its lines
            // are joined with CRLF, and TimeStamp() supplies local time without an offset.
            return otaRatePlanRQ;
        }

        // replaces bulky xml code with simple xml which contains the rate codes
        public static string ParseRatePlanXML(string xmlString)
        {
            // Reads the reply once and writes a SpiderData root holding one Table element per
            // SellableProduct. RatePlanCode, CurrencyCode and RateTier attribute values are
            // remembered. Each InvCode attribute writes the five ra_ fields from whatever is
            // remembered at that moment, so those attributes must come earlier in document order,
            // or before InvCode on the same element. Remembered values are never reset, so a
            // product that lacks one reuses the previous product's value.
            StringBuilder createXmlString = new StringBuilder();
            // swRPText means the next text node is the rate tier name, read after RateDescription.
            // swRatePlanText means it is the rate plan text, read after a Description outside a
            // GuestRoom. swGuestRoom means a GuestRoom was seen while its Table is still open.
            bool swRPText = false;
            bool swRatePlanText = false;
            bool swGuestRoom = false;
            string ratePlanCode = "";
            string currencyCode = "";
            string rateTier = "";
            string rateTierName = "";
            string ratePlanText = "";

            using (XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xmlString)))
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(createXmlString, settings))
                {
                    try
                    {
                        writer.WriteStartElement("SpiderData");
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (reader.Name == "SellableProduct")
                                {
                                    // The Table opened here is not closed at the end of
                                    // SellableProduct. It is closed by the first text node read
                                    // after a GuestRoom element.
                                    writer.WriteStartElement("Table");
                                }
                                switch (reader.Name)
                                {
                                    case "RateDescription":
                                        swRPText = true;
                                        break;
                                    case "GuestRoom":
                                        swGuestRoom = true;
                                        break;
                                    case "Description":
                                        // A Description after GuestRoom leaves swRatePlanText
                                        // false, so its text is not taken as rate plan text. When
                                        // it is the first text after GuestRoom, that text closes
                                        // the Table instead.
                                        if (swGuestRoom)
                                        {
                                            swRatePlanText = false;
                                        }
                                        else { swRatePlanText = true; }
                                        break;
                                }
                                if (reader.HasAttributes)
                                {
                                    for (int i = 0; i < reader.AttributeCount; i++)
                                    {
                                        reader.MoveToAttribute(i);
                                        switch (reader.Name)
                                        {
                                            case "RatePlanCode":
                                                ratePlanCode = reader.Value;
                                                break;
                                            case "CurrencyCode":
                                                currencyCode = reader.Value;
                                                break;
                                            case "RateTier":
                                                rateTier = reader.Value;
                                                break;
                                            case "InvCode":
                                                writer.WriteStartElement("ra_ratcode");
                                                writer.WriteString(ratePlanCode);
                                                writer.WriteEndElement();
                                                writer.WriteStartElement("ra_priced");
                                                writer.WriteString(ratePlanText);
                                                writer.WriteEndElement();
                                                writer.WriteStartElement("ra_curency");
                                                writer.WriteString(currencyCode);
                                                writer.WriteEndElement();
                                                writer.WriteStartElement("ra_ratier");
                                                writer.WriteString(rateTier);
                                                writer.WriteEndElement();
                                                writer.WriteStartElement("ra_ratierd");
                                                writer.WriteString(rateTierName);
                                                writer.WriteEndElement();
                                                break;
                                        }
                                    }
                                    // Moves back from the last attribute to the element itself, so
                                    // the next Read continues from the element.
                                    reader.MoveToElement();
                                }
                            }
                            if (reader.NodeType == XmlNodeType.Text)
                            {
                                if (swGuestRoom)
                                {
                                    swGuestRoom = false;
                                    writer.WriteEndElement();
                                }
                                // The tier name is checked first. When both flags are set, one
                                // text node fills rateTierName, and the rate plan text waits for a
                                // later text node.
                                if (swRPText) // rate_tier_desc
                                {
                                    rateTierName = reader.Value;
                                    swRPText = false;
                                }
                                else if (swRatePlanText)
                                {
                                    ratePlanText = reader.Value;
                                    swRatePlanText = false;
                                }
                            }
                        }
                        // Closes the innermost element still open, which is SpiderData when a
                        // GuestRoom text has closed every Table.
                        writer.WriteEndElement();
                    }
                    catch (XmlException e)
                    {
                        MessageBox.Show("Beim Bearbeiten der Preiscodes von Hotel-Spider ist ein Fehler aufgetreten. Bitte versuchen sie es später erneut. Wenn das Problem weiterhin auftritt, dann wenden sie sich bitte an den Support. RuntimeError: " + e, "Hotel-Spider - Fehlermeldung!");
                        CloseApplication();
                    }
                }
            }
            return createXmlString.ToString();
        }
    }
}
