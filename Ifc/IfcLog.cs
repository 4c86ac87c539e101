/*
 * Writes timestamped lines to log files, scans SOAP answers for Success and Error elements,
 * appends CSV data to monthly files, moves last month's log into an archive folder, and checks or
 * rewrites the last lines of a log. WriteLog is the common sink, and the other methods send their
 * failures to it. CheckLogFile keeps shared state in IfcSettings.logFileActualMonth, so that it
 * archives at most once per change of month. The status checks split lines on commas, so they
 * depend on the comma layout that WriteOTALog and the CSV writers produce.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;

namespace Ifc
{
    /// <summary>
    /// Methoden zum "schreiben" der ex-/ importierten OTA-Daten.
    /// </summary>
    public class IfcLog
    {
        /// <summary>
        /// The line reads "timestamp : source; message" and is appended, and the file is created if
        /// it is missing. Every exception inside the try is swallowed, so writing a log entry
        /// cannot fail the caller.
        /// </summary>
        public static void WriteLog(string logFile, Exception exception)
        {
            StreamWriter strWr = null;

            try
            {
                strWr = new StreamWriter(logFile, true);
                // DateTime.Now.ToString() uses the current culture's format, so timestamps can
                // differ between machines.
                strWr.WriteLine(DateTime.Now.ToString() + " : " + exception.Source.Trim() + "; " + exception.Message.Trim());
                strWr.Flush();
                strWr.Close();
            }
            catch
            { }
        }
        /// <summary>
        /// Schreibt in die angebenene Dateipfad den erhaltenen Wert null oder etwas anderes.
        /// </summary>
        /// <param name="LogFile">Wohin in den Dateiverzeichnis geschrieben werden soll.</param>
        /// <param name="message">Wert, der reingeschrieben wird.</param>
        public static void WriteLog(string LogFile, string message)
        {
            StreamWriter strWr = null;

            try
            {
                strWr = new StreamWriter(LogFile, true);
                strWr.WriteLine(DateTime.Now.ToString() + " : " + message);
                strWr.Flush();
                strWr.Close();
            }
            catch
            { }
        }
        /// <summary>
        /// Diese Methode versucht zu ermitteln, ob der gesendete soap-Nachricht erfolgreich abgearbeitet worden ist.
        /// </summary>
        /// <param name="xmlString">Antwortstring aus dem Studio One.</param>
        /// <param name="message">Die Stelle, wann die "WriteOTALog"-Methode aufgerufen.</param>
        /// <param name="logFile">Pfad + Dateiname, wohin die Fehlermeldung geschrieben werden soll</param>
        /// <returns>True oder false</returns>
        public static bool WriteOTALog(string xmlString, string message, string logFile)
        {
            // cont is both the loop guard and the result: it turns false only when a Success
            // element is reached.
            bool cont = true;
            if (!(xmlString == null))
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
                {
                    // Entries go to IfcSettings.logFile. The logFile parameter only receives XML
                    // parse errors.
                    using (StreamWriter strWr = File.AppendText(IfcSettings.logFile))
                    {
                        try
                        {
                            // The loop stops right after the first Success element, so anything
                            // after it is ignored.
                            while (reader.Read() && cont)
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("Success"))
                                {
                                    strWr.WriteLine(DateTime.Now + ", " + reader.Name + ", " + message);
                                    cont = false;
                                }
                                else
                                {
                                    // An Error element writes its timestamp and name without a
                                    // line break, and the next text node finishes that line. For
                                    // example, <Error>Bad</Error> gives "timestamp, Error, Bad".
                                    // Text nodes outside Error also write a ", value" line.
                                    if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("Error"))
                                        strWr.Write(DateTime.Now + ", " + reader.Name);
                                    if (reader.NodeType == XmlNodeType.Text)
                                        strWr.WriteLine(", " + reader.Value);
                                }
                            }
                        }
                        catch (XmlException ex)
                        {
                            // Returning from inside the using blocks still disposes the writer and
                            // the reader.
                            WriteLog(logFile, ex);
                            return false;
                        }
                    }
                }
            }
            else
                return false;
            // Returns true only when a Success element was found.
            return !cont;
        }

        public static bool WriteDataLog(string csvString, string fileName, string logFile)
        {
            // Output goes to log\<fileName>_<year>\<fileName>_<year>-<month>.csv under the
            // application base directory.
            string basePath = AppDomain.CurrentDomain.BaseDirectory + "\\log\\";
            DateTime today = DateTime.Now;

            if (!System.IO.Directory.Exists(basePath))
                System.IO.Directory.CreateDirectory(basePath);

            string yearFolder = basePath + fileName + "_" + today.Year + "\\";
            if (!System.IO.Directory.Exists(yearFolder))
                System.IO.Directory.CreateDirectory(yearFolder);

            // The month is not zero-padded. For example, Rates in March 2024 gives
            // Rates_2024-3.csv.
            string monthFile = fileName + "_" + today.Year + "-" + today.Month;

            // A header row is prepended only when the month's file does not exist yet. File names
            // other than the four cases get no header.
            if (!File.Exists(yearFolder + monthFile + ".csv"))
            {
                switch (fileName)
                {
                    case "Rooms":
                        csvString = "Timestamp,Typ,Typcode,Anzahl,Zähltyp,Verteilungstyp,von,bis" + Environment.NewLine + csvString;
                        break;
                    case "Rates":
                        csvString = "Timestamp,Typ,Invcode,Typcode,Preiscode,Preisschicht,Status,Gaeste,Alterscode,Preis,Dezimalstellen,Waehrung,von,bis" + Environment.NewLine + csvString;
                        break;
                    case "Restrictions":
                        csvString = "Timestamp,Typ,Typcode,Preiscode,LengthOfStay,Days,Restriction,Status,von,bis" + Environment.NewLine + csvString;
                        break;
                    case "ReservS":
                        // The ReservS header is the first line of reserv_S.csv in the log folder,
                        // which must already exist.
                        csvString = File.ReadLines(basePath + "reserv_S.csv").First() + Environment.NewLine + csvString;
                        break;
                }
            }
            // Only the append is guarded, and only IOException is caught. Creating the folders
            // above can still throw to the caller.
            try
            {
                using (StreamWriter strWr = File.AppendText(yearFolder + monthFile + ".csv"))
                {
                    strWr.WriteLine(csvString);
                }
            }
            catch (IOException ex)
            {
                WriteLog(logFile, ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Überprüft, ob es eine LogDatei gibt, 
        /// in welche alle Fehlerstati gesammelt werden.
        /// </summary>
        /// <param name="fileName">Muster-Fehlerstati-Datei</param>
        public static void CheckLogFile(string fileName)
        {
            string ifcFolder = IfcSettings.ifcPath;

            if (File.Exists(ifcFolder + fileName + ".Log"))
            {
                DateTime today = DateTime.Now;
                // The stored month is compared as a string, such as "5", to detect the first call
                // after a change of month.
                if (!IfcSettings.logFileActualMonth.Equals(today.Month.ToString()))
                {
                    int archiveYear = today.Year;
                    int archiveMonth = today.Month;

                    IfcSettings.logFileActualMonth = today.Month.ToString();
                    // January archives into December of the year before. For example, 2024-01-01
                    // gives log\<fileName>_2023\<fileName>_2023-12.Log.
                    if (archiveMonth == 1)
                    {
                        archiveMonth = 12;
                        archiveYear--;
                    }
                    else
                        archiveMonth--;

                    if (!System.IO.Directory.Exists(ifcFolder + "log\\"))
                        System.IO.Directory.CreateDirectory(ifcFolder + "log\\");

                    string yearFolder = ifcFolder + "log\\" + fileName + "_" + archiveYear + "\\";
                    if (!System.IO.Directory.Exists(yearFolder))
                        System.IO.Directory.CreateDirectory(yearFolder);

                    string backupLogFile = yearFolder + fileName + "_" + archiveYear + "-" + archiveMonth + ".Log";
                    // The log is copied and deleted only on day 1, and only if the archive does
                    // not exist yet. Because the month marker is updated either way, a first check
                    // on a later day of the month moves nothing.
                    if (!File.Exists(backupLogFile))
                        if (today.Day.ToString().Equals("1"))
                        {
                            File.Copy(ifcFolder + fileName + ".Log", backupLogFile, true);
                            File.Delete(ifcFolder + fileName + ".Log");
                        }
                    IfcSettings.logFileActualMonth = today.Month.ToString();
                }
            }
        }
        /// <summary>
        /// Holt sich aus einer bestimmte Zeile, der angegeben Fehlerdatei seinen Status und seine Meldung,
        /// um sein nächstes Verhalten festzulegen. 
        /// </summary>
        /// <param name="status">Status,wie dann regiert werden soll,</param>
        /// <param name="statusColumn">In welcher Spalte der Status steht.</param>
        /// <param name="message">Meldung des sein Status</param>
        /// <param name="messageColumn">In welche Spalte der Nachricht zu finden ist.</param>
        /// <param name="logFile">Die Datei, aus der der Status und die Nachricht kommen.</param>
        /// <param name="minusLastLines">Anzahl, wie viele aktuellen Zeilen man geht.</param>
        /// <returns>True oder False</returns>
        public static bool CheckLogStatus(string status, byte statusColumn, string message,
            byte messageColumn, string logFile, byte minusLastLines)
        {
            if (File.Exists(logFile))
            {
                string[] lines = File.ReadAllLines(logFile);
                // minusLastLines counts from the end: 1 selects the last line and 2 the one before
                // it. Zero, or a value larger than the line count, is out of range.
                string str = lines[lines.Length - minusLastLines];
                if (str.Contains(","))
                {
                    string[] words = str.Split(new char[] { ',' });
                    if (words.Length > 2)
                    {
                        // Both column indexes must be below the word count. The check only ensures
                        // more than two words. The non-short-circuit & evaluates both comparisons.
                        if (words[statusColumn].Trim().Equals(status) & words[messageColumn].Trim().Equals(message))
                            return true;
                        else
                            return false;
                    }
                    else return false;
                }
                else return false;
            }
            else return false;
        }

        public static bool CheckLogStatus(string status, string message, string logFile, byte minusLastLines)
        {
            if (File.Exists(logFile))
            {
                // The status is column 1 and the message column 2 of the last line. For example,
                // "timestamp, Success, Rates" matches status "Success" and message "Rates".
                string lastLine = File.ReadLines(logFile).Last();
                string[] words = lastLine.Split(new char[] { ',' });
                if (words[1].Trim().Equals(status) & words[2].Trim().Equals(message))
                {
                    string[] lines = File.ReadAllLines(logFile);
                    // On a match, the last minusLastLines lines are dropped. A fresh "status,
                    // message" entry with a new timestamp is then appended, which moves the status
                    // line to the current time.
                    File.WriteAllLines(logFile, lines.Take(lines.Length - minusLastLines).ToArray());
                    WriteLog(logFile, status + ", " + message);
                }
            }
            else
                return false;
            // True is returned whenever the file exists, whether or not the last line matched.
            return true;
        }
        public static void RSuccessNoResDelLastLog(string status, string message, string logFile, byte minusLastLines)
        {
            if (File.Exists(logFile))
            {
                string lastLine = File.ReadLines(logFile).Last();
                string[] words = lastLine.Split(new char[] { ',' });
                if (words[1].Trim().Equals(status) & words[2].Trim().Equals(message))
                {
                    string[] lines = File.ReadAllLines(logFile);
                    File.WriteAllLines(logFile, lines.Take(lines.Length - minusLastLines).ToArray());
                    // This works like the overload above, but the new entry is written as "status:
                    // message" and nothing is returned.
                    WriteLog(logFile, status + ": " + message);
                }
            }
        }
        /// <summary>
        /// Diese Methode löscht die letzte Zeile der angebenen Datei und schreibt die bereinigte Datei wieder rein.
        /// </summary>
        /// <param name="filepath">Datei, aus der die letze Zeile gelöscht werden soll.</param>
        public static void DeleteLastLine(string filepath)
        {
            var lines = File.ReadAllLines(filepath).ToList();
            // An empty file makes GetRange(0, -1) throw.
            System.IO.File.WriteAllLines(filepath, lines.GetRange(0, lines.Count - 1).ToArray());
        }

        public static string ReverseLines(string inputFile)
        {
            string reversed = "";
            string[] lines = File.ReadAllLines(inputFile);
            foreach (var line in lines)
            {
                // Each line is put in front of the text gathered so far. For example, lines A and
                // B give "B\nA\n", and the result ends with a line break.
                reversed = line + Environment.NewLine + reversed;
            }
            return reversed;
        }

        public static string TimeStamp()
        {
            DateTime timestamp = DateTime.Now;
            // The "s" format gives a sortable local time without an offset, such as
            // 2024-05-01T10:00:00.
            string timeStamp = String.Format("{0:s}", timestamp);

            return timeStamp;
        }
    }
}
