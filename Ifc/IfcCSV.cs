/*
 * Turns the hotel interface's CSV exchange files into DataTables and XML message strings, and
 * checks incoming booking files before they are confirmed. Both CsvToXML overloads follow one
 * path: ConvertCSVtoDataTableWithoutDate parses a CSV, the table is written to a fixed temp XML
 * file under IfcSettings.ifcPath, an XSLT stylesheet chosen by element name transforms it, and the
 * result is read back into a DataSet and serialized to a string. For availability messages,
 * CheckCSVAvailS has to run first, because it writes the filtered avail_S_checked.csv that the
 * five-argument overload reads. All methods are static and share only the configured paths and
 * fixed file names, so calls that use the same files overwrite each other's output.
 * CheckBookingNumbers validates booking files by field position, renames the confirmed ones and
 * hands incomplete ones to IncompleteDAT.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Xml.Xsl;
using System.Diagnostics;

namespace Ifc
{
    public class IfcCSV
    {
        #region Delete Last Character of each Line of File
        /// <summary>
        /// Strips one trailing character from every line that ends with the given text and rewrites
        /// the file in place; lines that do not end with it are left unchanged.
        /// </summary>
        public static void DeleteLastCharInEachLineOfFile(string fileName, string charakter)
        {
            // ReadAllLines drops the line endings, so the check below sees the real last character
            // of each line's content.
            string[] lines = System.IO.File.ReadAllLines(fileName);
            for (int i = 0; i < lines.Length; i++)
            {
                // Only one character is cut from the end, so "a;b;" with ";" becomes "a;b".
                if (lines[i].EndsWith(charakter))
                    lines[i] = lines[i].Substring(0, lines[i].Length - 1);
            }
            // The result goes to a side file first and is then copied over the original with
            // overwrite, so the original is replaced only after the full text has been written;
            // the output is UTF-8 and every line, including the last, ends with a newline.
            System.IO.File.WriteAllLines(fileName + "_buffer.dat", lines, Encoding.UTF8);

            System.IO.File.Copy(fileName + "_buffer.dat", fileName, true);
            // Deleting the side file leaves only the rewritten original behind.
            System.IO.File.Delete(fileName + "_buffer.dat");
        }
        #endregion

        #region Remove Double Space Characters
        /// <summary>
        /// Collapses each run of one or more spaces into a single space, so "a   b  c" becomes "a b
        /// c"; the pattern does not match tabs or other whitespace.
        /// </summary>
        private static string RemoveDoubleSpaceCharacters(string text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, @"[ ]+", " ");
        }
        #endregion

        #region Change Date Format From DD.MM.YYYY to YYYY-MM-DD
        /// <summary>
        /// Reorders the three dot-separated parts without parsing them, so "1.2.3" yields "3-2-1";
        /// there is no zero padding or range check, and input with fewer than two dots throws
        /// IndexOutOfRangeException at items[2].
        /// </summary>
        private static string ChangeDateFormat(string date)
        {
            string[] items = date.Split(new char[] { '.' });
            return items[2] + "-" + items[1] + "-" + items[0];
        }
        #endregion               

        #region Convert CSV to Datasaet but change the value of a date that presents in the given column
        /// <summary>
        /// Parses a comma-separated file whose first line holds the column names and stores every
        /// value as a string; the column at index dateColumn (0 to 255, since it is a byte) is
        /// rewritten from day.month.year order to year-month-day.
        /// </summary>
        public static DataTable ConvertCSVtoDataTableWithDate(string csvFile, byte dateColumn)
        {
            DataTable csvData = new DataTable();
            using (System.IO.StreamReader sr = new System.IO.StreamReader(csvFile))
            {
                // Splitting on every comma cuts quoted fields that contain commas into separate
                // values; on an empty file ReadLine returns null and the Split call throws.
                string[] headers = sr.ReadLine().Split(',');
                foreach (string header in headers) { csvData.Columns.Add(header); }
                while (!sr.EndOfStream)
                {
                    string[] rows = sr.ReadLine().Split(',');
                    DataRow dr = csvData.NewRow();
                    // The loop runs over the header count, so extra fields on a row are dropped,
                    // and a row with fewer fields throws IndexOutOfRangeException, which is not
                    // caught here.
                    for (int i = 0; i < headers.Length; i++)
                    {
                        // A dateColumn past the last header never matches, and then no value is
                        // converted.
                        if (i == dateColumn)
                        {
                            rows[i] = ChangeDateFormat(rows[i]);
                        }
                        dr[i] = rows[i];
                    }
                    csvData.Rows.Add(dr);
                }
            }
            return csvData;
        }
        #endregion       

        #region Convert CSV to Datasaet without date
        /// <summary>
        /// Uses the same header and row parsing as ConvertCSVtoDataTableWithDate, without the date
        /// conversion; a short row is logged to logFile instead of being thrown.
        /// </summary>
        public static DataTable ConvertCSVtoDataTableWithoutDate(string csvFile, string logFile)
        {
            DataTable csvData = new DataTable();
            using (StreamReader sr = new StreamReader(csvFile))
            {
                string[] headers = sr.ReadLine().Split(',');
                foreach (string header in headers) { csvData.Columns.Add(header); }
                // The try surrounds the whole loop, not a single row: the first row with fewer
                // fields than headers ends the reading, rows already added stay in the table, and
                // every later line is skipped. With headers a,b,c and a second data row "1,2", the
                // table holds only the first data row.
                try
                {
                    while (!sr.EndOfStream)
                    {
                        string[] rows = sr.ReadLine().Split(',');
                        DataRow dr = csvData.NewRow();
                        for (int i = 0; i < headers.Length; i++)
                        {
                            dr[i] = rows[i];
                        }
                        csvData.Rows.Add(dr);
                    }
                }
                catch (IndexOutOfRangeException ex)
                {
                    // After logging, the method still returns the partial table, so callers see
                    // fewer rows rather than an exception; a file with only a header gives zero
                    // rows, which both CsvToXML overloads treat as no data.
                    IfcLog.WriteLog(logFile, ex);
                }
            }            
            return csvData;
        }
        #endregion         

        #region Save a Datatable as CSV file
        /// <summary>
        /// Writes the column names unquoted and every field wrapped in double quotes, separated by
        /// commas, one line per row.
        /// </summary>
        public static void DataTableToCsv(DataTable dataTable, string filePath)
        {
            StringBuilder sBuilder = new StringBuilder();

            // Each column adds its ToString text followed by a comma.
            foreach (object column in dataTable.Columns)
            {
                sBuilder.Append(column.ToString() + ",");
            }
            // The replace is limited to the last character, so only the trailing comma becomes a
            // line break: columns A and B give "A,B," and then "A,B" plus a newline. With no
            // columns the start index is -1 and Replace throws ArgumentOutOfRangeException.
            sBuilder.Replace(",", System.Environment.NewLine,
                             sBuilder.Length - 1, 1);

            foreach (DataRow row in dataTable.Rows)
            {
                foreach (object fields in row.ItemArray)
                {
                    // A DBNull value becomes an empty quoted field, because its ToString is empty;
                    // a row of 1 and DBNull gives "1","".
                    sBuilder.Append("\"" + fields.ToString() + "\",");
                }
                // Applies the same trailing-comma swap as the header; a table with no rows writes
                // only the header line.
                sBuilder.Replace(",", System.Environment.NewLine,
                                 sBuilder.Length - 1, 1);
            }

            // Any existing file at filePath is overwritten, and WriteAllText writes UTF-8 without
            // a byte order mark.
            File.WriteAllText(filePath, sBuilder.ToString());
        }
        #endregion

        #region Reservations Information
        /// <summary>
        /// Reads reserv_S.csv from the xml folder and returns the first table of the transformed
        /// result as XML text. It returns an empty string when the CSV has no data rows, or when
        /// the stylesheet is missing or fails.
        /// </summary>
        public static string CsvToXML(string elementName, string logFile)
        {
            // Stays empty unless a transformed table is produced below.
            string messageXML = "";
            //save *.CSV as _TEMP.xml
            string tempXML = IfcSettings.ifcPath + "\\xml\\reserv_S.xml";
            // The DataSet wraps the parsed table so it can be named and serialized; the parsed
            // table always becomes Tables[0].
            DataSet dsTemp = new DataSet();

            //Load CSV => Datatable
            dsTemp.Tables.Add(ConvertCSVtoDataTableWithoutDate(IfcSettings.ifcPath + "\\xml\\reserv_S.csv", logFile));

            // Zero rows also happens when the first data row is short, because
            // ConvertCSVtoDataTableWithoutDate stops reading at that row.
            if (dsTemp.Tables[0].Rows.Count == 0)
            {
                IfcLog.WriteLog(logFile, "Die Hotel-Schnittstelle hat keine CSV-Daten erhalten.");
                messageXML = "";
            }
            else
            {
                //Set table name                      
                dsTemp.DataSetName = elementName + "s";
                // The table name becomes the element name of each row in the temp XML, so "ResCon"
                // gives one ResCon element per CSV row.
                dsTemp.Tables[0].TableName = elementName;

                //From Dataset to XML
                dsTemp.Tables[0].WriteXml(tempXML);

                // Only the element name "ResCon" has a stylesheet branch here; Transform then
                // reads the temp XML and writes its result next to it as reserv_S.xml_TEMP.xml.
                XslCompiledTransform xslt = new XslCompiledTransform();
                try
                {
                    if (elementName.Equals("ResCon"))
                    {
                        if (System.IO.File.Exists(IfcSettings.ifcPath + "xslt\\CsvResCon.xslt"))
                        {
                            xslt.Load(IfcSettings.ifcPath + "xslt\\CsvResCon.xslt");
                        }
                        else
                        {
                            IfcLog.WriteLog(logFile, "Folgende Datei fehlt: " + IfcSettings.ifcPath + "xslt\\CsvResCon.xslt");
                            // Returning here leaves the reserv_S.xml written above on disk.
                            return "";
                        }
                    }

                    //Transform
                    xslt.Transform(tempXML, tempXML + "_TEMP.xml");
                }
                catch (XsltException e)
                {
                    // Only XsltException is caught; the error is logged, and the empty string
                    // tells the caller the step failed, the same result as for an empty CSV.
                    IfcLog.WriteLog(logFile, e);
                    return "";
                }

                //Prepare for rename root element               
                DataSet dsFromXml = new DataSet();
                // The transformed file is read into a new DataSet, which infers its tables from
                // the XML structure; only the first inferred table is serialized, so any other
                // tables in the transform output are left out of the message.
                dsFromXml.ReadXml(tempXML + "_TEMP.xml");
                // The StringWriter keeps the XML in memory, so the result is returned as text
                // rather than as a file.
                System.IO.StringWriter sWriter = new System.IO.StringWriter();
                dsFromXml.Tables[0].WriteXml(sWriter);
                messageXML = sWriter.ToString();
            }

            return messageXML;
        }
        #endregion

        #region Availability Information (Availability message, Rate message, Restriction message)
        /// <summary>
        /// Differs from the reservation overload in its input file, in the stylesheet chosen per
        /// element name, and in a post-processing step before serialization.
        /// </summary>
        public static string CsvToXML(string elementName, string chooseA, string chooseB, string chooseC, string logFile)
        {
            string messageXML = "";
            string tempXML = IfcSettings.ifcPath + "xml\\avail_S.xml"; //temp xml to transform avail_S_checked.csv

            DataSet dsTemp = new DataSet();

            // Reads the output of CheckCSVAvailS, which holds the header plus only the rows whose
            // flag field matched.
            dsTemp.Tables.Add(ConvertCSVtoDataTableWithoutDate(IfcSettings.ifcPath + "xml\\avail_S_checked.csv", logFile));

            // Unlike the reservation overload, this returns at once, so no temp XML is written for
            // an empty file.
            if (dsTemp.Tables[0].Rows.Count == 0)
            {
                IfcLog.WriteLog(logFile, "Die Hotel-Schnittstelle hat keine Daten erhalten.");
                return "";
            }

            //Set table name                      
            dsTemp.DataSetName = elementName + "s";
            dsTemp.Tables[0].TableName = elementName;

            //From Dataset to XML            
            dsTemp.Tables[0].WriteXml(tempXML);

            XslCompiledTransform xslt = new XslCompiledTransform();
            try
            {
                // The element name picks one of three stylesheets: "Room" uses CsvInv.xslt, "Rate"
                // uses CsvRate.xslt and "Restriction" uses CsvRest.xslt. A missing file is logged
                // with its full path and ends the method with an empty string.
                if (elementName.Equals("Room"))
                {
                    if (System.IO.File.Exists(IfcSettings.ifcPath + "xslt\\CsvInv.xslt"))
                    {
                        xslt.Load(IfcSettings.ifcPath + "xslt\\CsvInv.xslt");
                    }
                    else
                    {
                        IfcLog.WriteLog(logFile, "Folgende Datei fehlt: " + IfcSettings.ifcPath + "xslt\\CsvInv.xslt");
                        return "";
                    }
                }
                else if (elementName.Equals("Rate"))
                {
                    if (System.IO.File.Exists(IfcSettings.ifcPath + "xslt\\CsvRate.xslt"))
                    {
                        xslt.Load(IfcSettings.ifcPath + "xslt\\CsvRate.xslt");
                    }
                    else
                    {
                        IfcLog.WriteLog(logFile, "Folgende Datei fehlt: " + IfcSettings.ifcPath + "xslt\\CsvRate.xslt");
                        return "";
                    }
                }
                else if (elementName.Equals("Restriction"))
                {
                    if (System.IO.File.Exists(IfcSettings.ifcPath + "xslt\\CsvRest.xslt"))
                    {
                        xslt.Load(IfcSettings.ifcPath + "xslt\\CsvRest.xslt");
                    }
                    else
                    {
                        IfcLog.WriteLog(logFile, "Folgende Datei fehlt: " + IfcSettings.ifcPath + "xslt\\CsvRest.xslt");
                        return "";
                    }
                }

                //Transform              
                xslt.Transform(tempXML, tempXML + "_TEMP.xml");
            }
            catch (XsltException e)
            {
                // Follows the same failure contract as the other overload: log the XsltException
                // and return an empty string.
                IfcLog.WriteLog(logFile, e);
                return "";
            }

            //Prepare for rename root element               
            DataSet dsFromXml = new DataSet();
            // The transform output is read back from avail_S.xml_TEMP.xml, and its first table
            // goes on to the update step.
            dsFromXml.ReadXml(tempXML + "_TEMP.xml");
            // The transformed table is handed to UpdateAvailSData together with the three choose
            // values, and the whole returned table is serialized.
            DataTable availS = IfcDBF.UpdateAvailSData(dsFromXml.Tables[0], chooseA, chooseB, chooseC);
            System.IO.StringWriter sWriter = new System.IO.StringWriter();
            availS.WriteXml(sWriter);
            // The caller receives the serialized result of UpdateAvailSData, not the transform
            // output directly.
            messageXML = sWriter.ToString();
            return messageXML;
        }
        #endregion

        #region Check if the Avail_S.CSV is completed
        /// <summary>
        /// Filters avail_S.csv down to the header plus the rows whose flag field is set for the
        /// given selection, and writes them to xml\avail_S_checked.csv.
        /// </summary>
        public static void CheckCSVAvailS(string selection)
        {
            string ifcPath = IfcSettings.ifcPath;
            int ndsatz = 0;
            string saveHead = "";
            string[] rsatz = null;
            string lsatz = null;

            // last counts from the end of the row: Room checks the third-last field, Rate the
            // second-last, Restriction the last, and both RoomLock and RoomUnlock the fifth-last.
            int last = 0;
            switch (selection)
            {
                case "Room":
                    last = 3;
                    break;
                case "Rate":
                    last = 2;
                    break;
                case "Restriction":
                    last = 1;
                    break;
                case "RoomLock":
                    last = 5;
                    break;
                case "RoomUnlock":
                    last = 5;
                    break;                
            }

            // The reader is closed only after the output has been written.
            StreamReader reader = new StreamReader(ifcPath + "avail_S.csv");            
            while ((lsatz = reader.ReadLine()) != null)    // loop hoch
            {
                // The first line is always kept as the header, whatever its fields contain.
                if (ndsatz == 0) saveHead = lsatz;
                rsatz = lsatz.Split(new char[] { ',' });                                

                // The comparison is exact and case-sensitive with no trimming, so only the listed
                // spellings count. For Room and the row "1,2,3,T,5,6", length 6 minus 3 gives
                // index 3, which holds "T", so the row is kept; " T" or "Yes" would drop it.
                if (rsatz[rsatz.Length - last].Equals("T") ||
                    rsatz[rsatz.Length - last].Equals("True") ||
                    rsatz[rsatz.Length - last].Equals(".T.") ||
                    rsatz[rsatz.Length - last].Equals("TRUE") ||
                    rsatz[rsatz.Length - last].Equals("true") ||
                    rsatz[rsatz.Length - last].Equals("t") ||
                    rsatz[rsatz.Length - last].Equals("WAHR") ||
                    rsatz[rsatz.Length - last].Equals("GESPERRT") ||
                    rsatz[rsatz.Length - last].Equals("gesperrt") ||
                    rsatz[rsatz.Length - last].Equals("LOCKED") ||
                    rsatz[rsatz.Length - last].Equals("locked") ||
                    rsatz[rsatz.Length - last].Equals("ENTSPERR") ||
                    rsatz[rsatz.Length - last].Equals("entsperr") ||
                    rsatz[rsatz.Length - last].Equals("UNLOCKED") ||
                    rsatz[rsatz.Length - last].Equals("unlocked"))
                {
                    // Each kept row is prefixed with a line break, so the result has no trailing
                    // newline.
                    saveHead = saveHead + Environment.NewLine + lsatz;
                }
                ndsatz++;
            }
            // Any existing output file is replaced, so a run that keeps no rows still leaves a
            // file with just the header, which CsvToXML then treats as empty.
            System.IO.File.WriteAllText(ifcPath + "\\xml\\avail_S_checked.csv", saveHead);
            reader.Close();
        }
        #endregion

        #region Change from Txt format to Csv format
        /// <summary>
        /// Converts a semicolon-separated line to the comma form the parsers above expect: every
        /// double quote is removed, every semicolon becomes a comma and outer whitespace is
        /// trimmed, so "a";"b" followed by a space becomes a,b. A semicolon inside a value also
        /// turns into a separator.
        /// </summary>
        public static string TxtToCsvFormat(string str)
        {            
            str = str.Replace("\"", ""); //remove "
            str = str.Replace(";", ","); //replace ; with ,
            str = str.Trim();
            return str;
        }
        #endregion

        #region Check the bookingNumbers
        /// <summary>
        /// Returns an array of 400 slots, or of one slot a booking number when more are given,
        /// each starting as a single space. The booking numbers confirmed in this run fill it from
        /// the front, in input order. Numbers with no matching file are skipped silently.
        /// </summary>
        public static string[] CheckBookingNumbers(string directory, string[] bookingNumbersArr)
        {            
            // Sized to hold every input number, so countNoZeros, which rises by at most one per
            // number, never runs past the end.
            string[] stringList = new string[Math.Max(400, bookingNumbersArr.Length)];
            // Counts confirmed numbers and marks the next free slot.
            int countNoZeros = 0;

            for (int i = 0; i < stringList.Length; i++)
            {
                // Unused slots stay " ", so callers can tell them apart from confirmed numbers.
                stringList[i] = " ";
            }

            foreach (string bkn in bookingNumbersArr)
            {
                // Four locations are checked in a fixed priority: the .RIN file directly under
                // IFC\internet, then the .CAN, .MOD and .NOS files in the Cancelled, Modified and
                // NoShow subfolders of directory. The first one found is the file read, validated
                // and renamed below.
                if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + bkn + ".RIN") ||
                    System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Cancelled\\" + bkn + ".CAN") ||
                    System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Modified\\" + bkn + ".MOD") ||
                    System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\NoShow\\" + bkn + ".NOS") )
                {
                    string text = "";
                    if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + bkn + ".RIN"))
                        text = System.IO.File.ReadAllText(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + bkn + ".RIN");
                    else if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Cancelled\\" + bkn + ".CAN"))
                        text = System.IO.File.ReadAllText(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Cancelled\\" + bkn + ".CAN");
                    else if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Modified\\" + bkn + ".MOD"))
                        text = System.IO.File.ReadAllText(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Modified\\" + bkn + ".MOD");
                    else if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\NoShow\\" + bkn + ".NOS"))
                        text = System.IO.File.ReadAllText(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\NoShow\\" + bkn + ".NOS");

                    // Fields are split on every comma with no quote handling, so the positions
                    // below hold only when no field value contains a comma.
                    string[] resArray = text.Split(new char[] { ',' });
                    // More than 70 fields are required, because IncompleteDAT reads index 70. A
                    // shorter file is only logged and left in place, so a later call finds it
                    // again.
                    if (resArray.Length > 70)
                    {                       
                        // The checks run in this order and stop at the first gap: fields 20 and 22
                        // both empty, then 21 and 23 both empty, then 26 and 27 both empty, then
                        // either 29 or 30 empty, then 31 and 33 both empty. An incomplete booking
                        // is never added to the returned list.
                        if (resArray[20].Equals("") && resArray[22].Equals(""))
                        {
                            IfcLog.WriteLog(IfcSettings.logFile, "Zimmeranzahl für die Reservierung: " + bkn + " fehlt!");
                            // IncompleteDAT moves only a .RIN file, so an incomplete .CAN, .MOD or
                            // .NOS file stays where it is.
                            IncompleteDAT(resArray, "Zimmeranzahl", directory);                            
                        }
                        else if (resArray[21].Equals("") && resArray[23].Equals(""))
                        {
                            IfcLog.WriteLog(IfcSettings.logFile, "Zimmertyp für die Reservierung: " + bkn + " fehlt!");
                            IncompleteDAT(resArray, "Zimmertyp", directory);                            
                        }
                        else if (resArray[26].Equals("") && resArray[27].Equals(""))
                        {
                            IfcLog.WriteLog(IfcSettings.logFile, "Preis für die Reservierung: " + bkn + " fehlt!");
                            IncompleteDAT(resArray, "Preis", directory);
                        }

                        else if (resArray[29].Equals("") || resArray[30].Equals(""))
                        {
                            IfcLog.WriteLog(IfcSettings.logFile, "Ankunftsdatum und/oder Übernachtungen für die Reservierung: " + bkn + " fehlen!");
                            IncompleteDAT(resArray, "Ankunftsdatum und/oder Übernachtungen", directory);
                        }

                        else if (resArray[31].Equals("") && resArray[33].Equals(""))
                        {
                            IfcLog.WriteLog(IfcSettings.logFile, "Name des Bestellers für die Reservierung: " + bkn + " fehlt!");
                            IncompleteDAT(resArray, "Name des Bestellers", directory);                            
                        }

                        else
                        {                            
                            // The log line uses the same priority order as the read above, so it
                            // names the kind of file that was actually checked.
                            if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + bkn + ".RIN"))
                                IfcLog.WriteLog(IfcSettings.logFile, "Der Eingang der Reservierung: " + bkn + " wurde erfolgreich bestätigt.");
                            else if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Cancelled\\" + bkn + ".CAN"))
                                IfcLog.WriteLog(IfcSettings.logFile, "Der Eingang der Stornierung: " + bkn + " wurde erfolgreich bestätigt.");
                            else if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Modified\\" + bkn + ".MOD"))
                                IfcLog.WriteLog(IfcSettings.logFile, "Der Eingang der Modifizierung: " + bkn + " wurde erfolgreich bestätigt.");
                            else if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\NoShow\\" + bkn + ".NOS"))
                                IfcLog.WriteLog(IfcSettings.logFile, "Der Eingang des No Shows: " + bkn + " wurde erfolgreich bestätigt.");


                            // Confirmed numbers fill the slots from index 0 in input order.
                            stringList[countNoZeros] = bkn;
                            countNoZeros++;

                            // Renaming is a copy with overwrite followed by a delete: .RIN becomes
                            // .DAT, and .CAN, .MOD and .NOS gain a trailing C. Because the
                            // original extension is gone, a number passed twice in one call is
                            // confirmed only once; the second pass finds no file.
                            if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + bkn + ".RIN"))
                            {
                                System.IO.File.Copy(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + bkn + ".RIN", IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + bkn + ".DAT", true);
                                System.IO.File.Delete(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + bkn + ".RIN");
                            }
                            else if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Cancelled\\" + bkn + ".CAN"))
                            {
                                System.IO.File.Copy(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Cancelled\\" + bkn + ".CAN", IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Cancelled\\" + bkn + ".CANC", true);
                                System.IO.File.Delete(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Cancelled\\" + bkn + ".CAN");
                            }
                            else if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Modified\\" + bkn + ".MOD"))
                            {
                                System.IO.File.Copy(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Modified\\" + bkn + ".MOD", IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Modified\\" + bkn + ".MODC", true);
                                System.IO.File.Delete(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\Modified\\" + bkn + ".MOD");
                            }
                            else if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\NoShow\\" + bkn + ".NOS"))
                            {
                                System.IO.File.Copy(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\NoShow\\" + bkn + ".NOS", IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\NoShow\\" + bkn + ".NOSC", true);
                                System.IO.File.Delete(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\NoShow\\" + bkn + ".NOS");
                            }
                        }
                    }
                    else
                    {
                        // This log message does not include the booking number.
                        IfcLog.WriteLog(IfcSettings.logFile, "Bei der Bearbeitung/Bestätigung der Reservierungen ist ein Problem aufgetreten. Die Größe der CSV-Dat-Datei ist falsch!");
                    }
                }
            }
            return stringList;
        }

        /// <summary>
        /// Handles a booking that failed validation: it parks the .RIN file as .ERR in
        /// directory\IncomplRes, writes a notice to Message.txt and starts IfcMessage.exe if that
        /// file exists.
        /// </summary>
        private static void IncompleteDAT(string[] resArray, string gap, string directory)
        {
            // The file name comes from field 70 of the content, not from the number the caller
            // looked up, so the move happens only when that field names an existing .RIN file.
            if (System.IO.File.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + resArray[70] + ".RIN"))
            {
                // The subfolder is created on first use so the copy below has a target.
                if (!System.IO.Directory.Exists(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\IncomplRes\\"))
                    System.IO.Directory.CreateDirectory(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\IncomplRes\\");
                // An existing .ERR file of the same name is overwritten, and the .RIN file is
                // deleted only after the copy succeeds.
                System.IO.File.Copy(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + resArray[70] + ".RIN", IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + directory + "\\IncomplRes\\" + resArray[70] + ".ERR", true);
                System.IO.File.Delete(IfcDBF.DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + resArray[70] + ".RIN");
            }
            // Message.txt is overwritten on each call, so it holds only the latest incomplete
            // booking. ElementAtOrDefault returns null when the array has 72 or fewer elements,
            // and null concatenates as empty text; the other indexes lie within the more than 70
            // fields the caller requires.
            System.IO.File.WriteAllText(IfcSettings.ifcPath + "Message.txt", "ACHTUNG! Folgende Reservierung ist nicht vollständig: " + Environment.NewLine + "Buchungsnummer: " + resArray[70] + " " + resArray[42] + Environment.NewLine + "Firma: " + resArray[31] + Environment.NewLine + "Name: " + resArray.ElementAtOrDefault(72) + " " + resArray[33] + Environment.NewLine + "Ankunft: " + resArray[29] + Environment.NewLine + Environment.NewLine + gap + " nicht forhanden!" + Environment.NewLine + Environment.NewLine + "Bitte überprüfen sie ihre Emails.");


            // Without IfcMessage.exe, the notice is only written to the file.
            if (System.IO.File.Exists(IfcSettings.ifcPath + "IfcMessage.exe"))
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = IfcSettings.ifcPath + "IfcMessage.exe";
                    p.Start();
                    // Waits two seconds while holding the Process object; disposing it afterwards
                    // releases the handle but does not stop the started program.
                    System.Threading.Thread.Sleep(2000);
                }
            }
        }

        #endregion
    }
}
