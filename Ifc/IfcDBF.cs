using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Xml.Schema;
using System.IO;


namespace Ifc
{
    /// <summary>
    /// Methoden zum Auslesen und Schreiben einer FoxPro- bzw. DBF-Datenbank
    /// </summary>
    /// <remarks>
    /// Mit Hilfe von "System.Data.OleDb" wird eine Verbindung auf das HoRes Verzeichniss aufgebaut, 
    /// um per SQL-Befehl auf die HoRes-Datenbank zu zugreifen 
    /// Die Methoden von diese Klasse, können die HoRes FoxPro-/ bzw. Access-Datenbank auslesen von schreiben.
    /// 
    /// </remarks>
    public class IfcDBF
    {
        /// <summary>
        /// Liefert den Daten-Pfad, der in der Datei: "Config.fpw" angegeben ist.
        /// </summary>
        /// <param name="hoResConfigPath">Verzeichnis-Pfad an dem ich die Datei: "Config.fpw" gebe</param>
        /// <returns></returns>
        /// <remarks>
        /// Diese Methode wurde <see cref="DLPath(string)" /> umbenannt.
        /// </remarks>
        /// <example>
        /// <code>
        /// string conf = IfcDBF.DLPath(@"c:\programme\Hores\");
        /// </code>
        /// </example>
        public static string DLPath(string hoResConfigPath)
        {
            string zielVerzeichnis = null;
            string[] teile = null;

            string dsZeile = null;

            // Reads the whole file line by line. Only the last line whose key is exactly "Default"
            // counts, and the key is compared case-sensitively with no trimming. Lines without '='
            // give a one-element array that never matches.
            StreamReader meinStreamReader = new StreamReader(hoResConfigPath + "CONFIG.FPW");
            while ((dsZeile = meinStreamReader.ReadLine()) != null)

            {
                teile = dsZeile.Split(new char[] { '=' }, 2);

                if (teile[0] == "Default")
                {
                    // The rest of the line is taken as-is after the first '=', and spaces around
                    // '=' are kept.
                    zielVerzeichnis = teile[1] + "\\";
                }
            }
            // Close the file
            meinStreamReader.Close();

            // Returns null when CONFIG.FPW has no "Default" line. Callers that append to the
            // result then build paths starting with an empty string.
            return zielVerzeichnis;
        }
        /// <summary>
        /// Liefert den Datenbank-Pfad, der in der Datei: "Config.fpw" angegeben ist.
        /// </summary>
        /// <param name="hoResConfigPath">Verzeichnis-Pfad an dem ich die Datei: "Config.fpw" gebe</param>
        /// <returns>DBF-Pfad</returns>
        /// <example>
        /// <code>
        /// string conf = IfcDBF.DBFPath(@"c:\programme\Hores\");
        /// </code>
        /// </example>
        public static string DBFPath(string hoResConfigPath)
        {
            string zielVerzeichnis = null;
            string[] teile = null;

            string dsZeile = null;

            // Same parsing as DLPath. The only difference is the "\dbf\" suffix, so both methods
            // must keep the same key rules to point at the same data folder.
            StreamReader meinStreamReader = new StreamReader(hoResConfigPath + "CONFIG.FPW");
            while ((dsZeile = meinStreamReader.ReadLine()) != null)

            {
                teile = dsZeile.Split(new char[] { '=' }, 2);

                if (teile[0] == "Default")
                {
                    zielVerzeichnis = teile[1] + "\\dbf\\";
                }
            }
            // Close the file
            meinStreamReader.Close();

            return zielVerzeichnis;
        }

        /// <summary>
        /// Liefert die erste Hotel-Bezeichnung aus, die in der Datei "param.dbf" steht.
        /// </summary>
        /// <param name="dbfPath">Datenbank-Pfad, der in in der Datei "Config.fpw" gegeben ist.</param>
        /// <param name="logFile">Pfad + Dateiname, wohin ggf. ein Fehler geschrieben werden soll.</param>
        /// <returns>Hotelbezeichnung</returns>
        public static string CheckLicense(string dbfPath, string logFile)
        {
            String qStrSQL = "SELECT Pa_hotel FROM Param";
            String strConn = "";

            DataSet dData = new DataSet();
            
            // Always uses the VFPOLEDB provider and ignores the dBaseIV and vfp switches in
            // IfcSettings that the other methods use.
            strConn = "Provider=VFPOLEDB;Data Source=" + dbfPath;

            using (OleDbConnection connect = new OleDbConnection(strConn))
            {
                using (OleDbCommand cmd = connect.CreateCommand())
                {
                    using (OleDbDataAdapter da = new OleDbDataAdapter(cmd))
                    {
                        try
                        {
                            connect.Open();
                            cmd.CommandText = qStrSQL;
                            // The SELECT is run once here and a second time by Fill. Only the Fill
                            // result is used.
                            cmd.ExecuteNonQuery();
                            da.Fill(dData);
                        }
                        catch (OleDbException ex)
                        {
                            IfcLog.WriteLog(logFile, ex);
                            // On an OLE DB error dData becomes null, and the indexing below then
                            // throws a NullReferenceException instead of returning.
                            dData = null;
                        }
                        finally
                        {
                            da.Dispose();
                            cmd.Dispose();
                            connect.Close();
                        }
                    }
                }
            }

            // Only the first row of Param is read. An empty table throws IndexOutOfRangeException.
            DataRow dr = dData.Tables[0].Rows[0];
            return dr["pa_hotel"].ToString().Trim();
        }

        /// <summary>
        /// Used when the current row starts on day "01" of a month. If the previous range ended on
        /// the last day of the month just before it, the end day is returned as "00". The caller
        /// can then test "day + 1 == 1" across a month change. Example: from 2024-03-01, to
        /// 2024-02-29 gives "00"; with to 2023-02-28 in a non-leap year it also gives "00".
        /// </summary>
        private static string CheckEndOfMonth(string[] vonStr, string[] bisStr)
        {
            bool endOfMonth = false;
            // Both arrays are the caller's split "yyyy-MM-dd" values: [0] the year, [1] the month,
            // [2] the day. The end date is read below as day, month, year, so it is reordered.
            bisStr = new string[] { bisStr[2], bisStr[1], bisStr[0] };
            string setBacktoFirst = bisStr[0];

            if (bisStr[0] == "31")
                endOfMonth = true;
            else
            {
                if (bisStr[0] == "30")
                    if (
                        bisStr[1] == "04" || bisStr[1] == "06" || 
                        bisStr[1] == "09" || bisStr[1] == "11"
                       )
                        endOfMonth = true;
                if (bisStr[0] == "29" && bisStr[1] == "02")
                    endOfMonth = true;
                if (bisStr[0] == "28" && bisStr[1] == "02")
                    if (!DateTime.IsLeapYear(Convert.ToInt32(bisStr[2])))
                        endOfMonth = true;
            }
            if (endOfMonth)
                // Ende des Monats: Format und Tag überpüfen
                if (Convert.ToInt16(vonStr[1]) == Convert.ToInt16(bisStr[1]) + 1)
                    setBacktoFirst = "00";
            return setBacktoFirst;
        }

        /// <summary>
        /// Mach aus allen Zeilen, in denen in der Tabelle avail_s die gleichen RatesplanCode-, RoomTypeCode- und RatePlanCategoryCode-Werte stehen,
        /// eine einzige Zeile. In der Spalte "von" ensteht damit der Beginn und unter "bis" das Ende. 
        /// </summary>
        /// <param name="dt">DBF-Daten aus der Table avail_s, aus der Table Reserv_s oder das DataTable des DrahReader-Result-Sets.</param>
        /// <param name="chooseA">Erste Spalte, deren Werte gleich sein müssen.</param>
        /// <param name="chooseB">Zweite Spalte, deren Werte gleich sein müssen.</param>
        /// <param name="chooseC">Dritte Spalte, deren Werte gleich sein müssen.</param>
        /// <returns>Bereinigtes DataTable</returns>
        public static System.Data.DataTable UpdateAvailSData(System.Data.DataTable dt,
            string chooseA, string chooseB, string chooseC)
        {
            // Counts how many rows have been merged into the current range. The range is cut once
            // it exceeds 5. After a break the counter restarts at 0, while the first range starts
            // at 1, so the first group holds one merge less than later ones.
            byte counter = 1;
            string[] vonAZeit = null;
            string[] vonPZeit = null;
            // "von" is added as a string column so that dates are stored as "yyyy-MM-dd" text. The
            // day is then element [2] after splitting on '-'.
            dt.Columns.Add("von", typeof(System.String));
            // Columns coming from the provider may be read-only, so they are unlocked before
            // trimming and overwriting, and locked again at the end.
            foreach (DataColumn dc in dt.Columns)
                dc.ReadOnly = false;

            foreach (DataRow r in dt.Rows)
            {
                foreach (DataColumn col in dt.Columns)
                {
                    if (col.DataType == typeof(string))
                    {
                        r[col] = r[col].ToString().Trim();
                    }
                }
                // Every row must have a parseable "datum"; a DBNull or empty value throws. Parsing
                // follows the current culture.
                DateTime vonDatum = DateTime.Parse(r["datum"].ToString());
                r["von"] = vonDatum.ToString("yyyy-MM-dd");
            }
            // Spalte: Datum aus DataTable entfernen
            dt.Columns.Remove("datum");

            dt.Columns.Add("bis", typeof(System.String));

            // dtNew is the same object as dt, not a copy. All merges and deletes change the
            // caller's table.
            System.Data.DataTable dtNew = dt;

            // Throws IndexOutOfRangeException on an empty table. The first row starts its own
            // range.
            dtNew.Rows[0]["bis"] = dtNew.Rows[0]["von"];
            // Rows must already be sorted by the three key columns and then by date, because only
            // neighbouring rows are compared. The loop bound is re-read each pass because rows are
            // deleted.
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                vonAZeit = dtNew.Rows[i]["von"].ToString().Split(new char[] { '-' });
                // Compares with the previous row's "bis", which may already have been extended by
                // earlier merges, not with its "von".
                vonPZeit = dtNew.Rows[i - 1]["bis"].ToString().Split(new char[] { '-' });
                // Wenn die Spalte "ra_pl_code" den gleichen wert hat und die "bis" + 1 tag = von des akutellen Datums
                if (vonAZeit[2] == "01")
                    // Ende des Monats: Format und Tag überpüfen
                    vonPZeit[2] = CheckEndOfMonth(vonAZeit, vonPZeit);
                // Merges only when all three key columns are equal, fewer than six merges have
                // been made, the year is the same, the month is the same unless the previous end
                // was a month end, and the day is exactly one more than the previous end day.
                // Example: previous bis 2024-05-10 and von 2024-05-11 merge. 2024-05-12 after
                // 2024-05-10 does not, nor does 2024-06-11.
                if (
                        dtNew.Rows[i][chooseA].Equals(dtNew.Rows[i - 1][chooseA]) &&
                        dtNew.Rows[i][chooseB].Equals(dtNew.Rows[i - 1][chooseB]) &&
                        dtNew.Rows[i][chooseC].Equals(dtNew.Rows[i - 1][chooseC]) &&
                        counter <= 5 &&
                        vonAZeit[0] == vonPZeit[0] && (vonAZeit[1] == vonPZeit[1] || vonPZeit[2] == "00") &&
                        (Convert.ToInt16(vonAZeit[2]) == Convert.ToInt16(vonPZeit[2]) + 1)
                   )
                {
                    // Die eine bis Spalte mit den zweiten von überschreiben:
                    dtNew.Rows[i - 1]["bis"] = dtNew.Rows[i]["von"];
                    dtNew.Rows[i].Delete();
                    // AcceptChanges physically removes the deleted row so that the indexes shift.
                    // The i-- then makes the loop compare the next row with the extended range
                    // again.
                    dtNew.AcceptChanges();
                    i--;
                    counter++;
                }
                else
                {
                    dtNew.Rows[i]["bis"] = dtNew.Rows[i]["von"];
                    counter = 0;
                }
                // Variablen vor dem nächsten
                vonAZeit = null;
                vonPZeit = null;
            }
            // All columns end up read-only, including in the caller's table, because dt and dtNew
            // are the same object.
            foreach (DataColumn dc in dtNew.Columns)
                dc.ReadOnly = true;

            return dtNew;
        }

        /// <summary>
        /// Daten aus einer DataSet in der angegebene Datenbank schreiben / aktualisieren
        /// </summary>
        /// <param name="dbfPath">Pfad der Datenbankdatei</param>
        /// <param name="dataSet">DataSet, deren Daten in die angegebene Datenbank eingefügt werden</param>
        /// <param name="columnNames">Spaltennamen, deren Daten eingefügt werden, von der DataSet</param>
        /// <param name="logFile">Dateityp der Hotelschnittstelle</param>
        /// <param name="dbfFileName">Datenbankdatei-Namen</param>
        /// <returns></returns>
        public static bool DataSetIntoDBF(string dbfPath, string dbfFileName, DataSet dataSet, string columnNames, string logFile)
        {
            // The table file must exist as "<dbfPath><dbfFileName>.dbf". dbfPath must therefore
            // end with a separator.
            if (File.Exists(dbfPath + dbfFileName + ".dbf"))
            {
                string strConn = "";

                // The dBaseIV switch wins over vfp when both are "T". If neither is "T" nothing is
                // written and false is returned.
                if (IfcSettings.dBaseIV.Equals("T"))
                {
                    strConn = "Provider=" + IfcSettings.provider +
                        ";Data Source=" + dbfPath + ";Extended Properties=" + IfcSettings.extProperties;
                }
                else if (IfcSettings.vfp.Equals("T"))
                {
                    strConn = "Provider=" + IfcSettings.vfpProvider + ";Data Source=" + dbfPath + IfcSettings.extended;
                }
                else
                {
                    IfcLog.WriteLog(logFile, "Wählen sie in der Konfigurationsdatei " + IfcSettings.settingsFile + " einen Datenbanktreiber aus (=T).");
                    return false;
                }

                using (OleDbConnection connect = new OleDbConnection(strConn))
                {
                    using (OleDbCommand cmd = connect.CreateCommand())
                    {
                        try
                        {
                            connect.Open();
                            // Only the first table of the DataSet is written. Rows inserted before
                            // a failing row stay in the file, because there is no transaction.
                            foreach (DataRow dr in dataSet.Tables[0].Rows)
                            {
                                // The table and column names are put into the SQL text as given.
                                // columnNames must list as many columns, in the same order, as the
                                // DataSet table has, because one placeholder is made per DataSet
                                // column.
                                string qStrSQL = "INSERT INTO " + dbfFileName + " (" +
                                    columnNames + ") VALUES (";
                                cmd.Parameters.Clear();
                                for (int i = 0; i < dataSet.Tables[0].Columns.Count; i++)
                                {
                                    qStrSQL += "?,";
                                    // OLE DB uses positional '?' placeholders, so the "@p" names
                                    // do not matter; only the order of AddWithValue does. Every
                                    // value is passed as a string, DBNull included, which becomes
                                    // "".
                                    cmd.Parameters.AddWithValue("@p" + i, dr[dataSet.Tables[0].Columns[i].ToString()].ToString());
                                }
                                // Drops the trailing comma. Example: with 3 columns "?,?,?,"
                                // becomes "?,?,?)".
                                qStrSQL = qStrSQL.Substring(0, qStrSQL.Length - 1) + ")";

                                cmd.CommandText = qStrSQL;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch (OleDbException ex)
                        {
                            IfcLog.WriteLog(logFile, ex);
                            // Only OleDbException is caught. Other exceptions, e.g. from a missing
                            // column in the DataSet, reach the caller.
                            return false;
                        }
                        finally
                        {
                            connect.Close();
                        }
                    }
                }
            }
            else
            {
                IfcLog.WriteLog(logFile, "Die Datei " + dbfPath + dbfFileName + ".dbf fehlt.");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Daten aus einem Wert in der angegebene Datenbank schreiben / aktualisieren
        /// </summary>
        /// <param name="dbfPath">Pfad der Datenbankdatei</param>
        /// <param name="value">Wert, der in die angegebene Datenbank eingefügt wird</param>
        /// <param name="columnName">Spaltenname, in der der Wert eingefügt wird</param>
        /// <param name="logFile">Dateityp der Hotelschnittstelle</param>
        /// <param name="dbfFileName">Datenbankdatei-Namen</param>
        /// <returns></returns>
        public static bool InsertSingleValueIntoDBF(string dbfPath, string dbfFileName, string value, string columnName, string logFile)
        {
            if (File.Exists(dbfPath + dbfFileName + ".dbf"))
            {
                string strConn;

                if (IfcSettings.dBaseIV.Equals("T"))
                {
                    strConn = "Provider=" + IfcSettings.provider +
                        ";Data Source=" + dbfPath + ";Extended Properties=" + IfcSettings.extProperties;
                }
                else if (IfcSettings.vfp.Equals("T"))
                {
                    strConn = "Provider=" + IfcSettings.vfpProvider + ";Data Source=" + dbfPath + IfcSettings.extended;
                }
                else
                {
                    IfcLog.WriteLog(logFile, "Wählen sie in der Konfigurationsdatei " + IfcSettings.settingsFile + " einen Datenbanktreiber aus (=T).");
                    return false;
                }

                using (OleDbConnection connect = new OleDbConnection(strConn))
                {
                    using (OleDbCommand cmd = connect.CreateCommand())
                    {
                        try
                        {
                            connect.Open();

                            string qStrSQL = "INSERT INTO " + dbfFileName + " (" +
                                columnName + ") VALUES (?)";

                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@p0", value);
                            cmd.CommandText = qStrSQL;
                            cmd.ExecuteNonQuery();
                        }
                        catch (OleDbException ex)
                        {
                            // Only the message text is logged here, without the exception source
                            // that the other writers log.
                            IfcLog.WriteLog(logFile, ex.Message);
                            return false;
                        }
                        finally
                        {
                            connect.Close();
                        }
                    }
                }
            }
            else
            {
                IfcLog.WriteLog(logFile, "Die Datei " + dbfPath + dbfFileName + ".dbf fehlt.");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Legt in der angegebene Datenbank, eine Tabelle mit den angegebenenen Spalten an.
        /// </summary>
        /// <param name="dbfPath">Datenbank-Pfad, welcher benutzt werden soll.</param>
        /// <param name="tableName">Tabellenname, welcher angelegt werden soll.</param>
        /// <param name="tableColumns">Spaltenname mit Typ, welcher in der neuen Tabelle sein sollen.</param>
        /// <param name="logFile">Dateityp der Hotelschnittstelle</param>
        /// <returns></returns>
        public static bool CreateDBFTableOleDb(string dbfPath, string tableName, string tableColumns, string logFile)
        {
            String strConn;

            if (IfcSettings.dBaseIV.Equals("T"))
            {
                strConn = "Provider=" + IfcSettings.provider +
                    ";Data Source=" + dbfPath + ";Extended Properties=" + IfcSettings.extProperties;
            }
            else if (IfcSettings.vfp.Equals("T"))
            {
                strConn = "Provider=" + IfcSettings.vfpProvider + ";Data Source=" + dbfPath + IfcSettings.extended;
            }
            else
            {
                IfcLog.WriteLog(logFile, "Wählen sie in der Konfigurationsdatei " + IfcSettings.settingsFile + " einen Datenbanktreiber aus (=T).");
                return false;
            }

            using (OleDbConnection connect = new OleDbConnection(strConn))
            {
                using (OleDbCommand cmd = connect.CreateCommand())
                {
                    try
                    {
                        connect.Open();
                        // tableColumns is put in as-is, e.g. "name C(20), price N(10,2)", using
                        // the provider's DDL type syntax.
                        cmd.CommandText = "CREATE TABLE " + tableName + " (" + tableColumns + ")";
                        cmd.ExecuteNonQuery();
                    }
                    catch (OleDbException ex)
                    {
                        IfcLog.WriteLog(logFile, ex);
                        return false;
                    }
                    finally
                    {
                        connect.Close();
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Liest die angebene Daten aus der angebenene Datenbank, welche "Provider" steht hinter "OleDb", aus.
        /// </summary>
        /// <param name="dbfPath">Datenbank-Pfad, welcher benutzt werden soll.</param>
        /// <param name="qStrSQL">SQL-String, der die Daten aus der Datenbankdatei liefert.</param>
        /// <param name="logFile">Dateityp der Hotelschnittstelle.</param>
        /// <returns>Die Daten, die man in Form eines einer DataSet bekommt.</returns>
        public static DataSet ReadOleDbTable(string dbfPath, string qStrSQL, string logFile)
        {
            String strConn = "";
            DataSet dData = new DataSet();

            if (IfcSettings.dBaseIV.Equals("T"))
            {
                strConn = "Provider=" + IfcSettings.provider +
                    ";Data Source=" + dbfPath + ";Extended Properties=" + IfcSettings.extProperties;
            }
            else if (IfcSettings.vfp.Equals("T"))
            {
                strConn = "Provider=" + IfcSettings.vfpProvider + ";Data Source=" + dbfPath + IfcSettings.extended;
            }
            else
            {
                IfcLog.WriteLog(logFile, "Wählen sie in der Konfigurationsdatei " + IfcSettings.settingsFile + " einen Datenbanktreiber aus (=T).");
                // With no driver selected there is no connection to open; callers get null.
                return null;
            }

            using (OleDbConnection connect = new OleDbConnection(strConn))
            {
                using (OleDbCommand cmd = connect.CreateCommand())
                {
                    using (OleDbDataAdapter da = new OleDbDataAdapter(cmd))
                    {
                        try
                        {
                            connect.Open();
                            cmd.CommandText = qStrSQL;
                            cmd.ExecuteNonQuery();
                            // Fill runs the query again after ExecuteNonQuery, so each call runs
                            // the SQL twice.
                            da.Fill(dData);
                        }
                        catch (OleDbException ex)
                        {
                            IfcLog.WriteLog(logFile, ex);
                            // Callers get null on any OLE DB error.
                            dData = null;
                        }
                        finally
                        {
                            da.Dispose();
                            cmd.Dispose();
                            connect.Close();
                        }
                    }
                }
            }
            return dData;
        }
        /// <summary>
        /// Löscht doppelten der Spalten: ra_pl_code, ro_typ_code und ra_ct_code aus der avail_s.dbf-Datei raus gefiltert.
        /// </summary>
        /// <param name="qStrAvail">Der MUSTER SQL-String</param>
        /// <param name="elementName">Name der XML-Dokument-Elementen</param>
        /// <param name="logFile">State der Fehlerdatei</param>
        /// <returns></returns>
        public static string ReadOleDbAsXML(string qStrAvail, string elementName, string logFile, string chooseA, string chooseB, string chooseC)
        {
            string strXML = "";
            // Always reads from IfcSettings.ifcDLFolder, whatever folder the query was built for.
            System.Data.DataSet ds = ReadOleDbTable(IfcSettings.ifcDLFolder, qStrAvail, logFile);

            // A failed query or an empty result is logged and returns "" rather than an empty XML
            // document.
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                IfcLog.WriteLog(logFile, "Die Hotel-Schnittstelle hat keine DBF-Daten erhalten.");
                strXML = "";
            }
            else
            {
                // Change the DataSet-Name
                ds.DataSetName = elementName + "s";
                // Sets the element names in the XML: the table name per row, and the DataSet name
                // plus "s" as the root.
                ds.Tables[0].TableName = elementName;

                // Daten aus der Table: avail_s mit Datensätze, die in der Spalte: datum, den gleichen ra_pl_code-, ra_ct_code-, ro_typ_cod- haben, werden zu ein Datensatz
                // Das Erste von und das Letzte bis
                DataTable cleanData = UpdateAvailSData(ds.Tables[0], chooseA, chooseB, chooseC);

                StringWriter sw = new StringWriter();
                // Only the table is written, so the root element is the DataSet name set above.
                cleanData.WriteXml(sw);
                strXML = sw.ToString();
            }
            return strXML;
        }
        /// <summary>
        /// Liefert das Ergebenis in Form eines XML-Dokument.
        /// </summary>
        /// <param name="qStr">SQL-String, welcher die Daten aus einem der Datenbank liefern soll.</param>
        /// <param name="elementName">Name der XML-Dokument-Elementen</param>
        /// <param name="logFile">Dateipfad mit Dateinamen, wohin etwaige Fehler geschrieben werden sollen.</param>
        /// <returns></returns>
        public static string ReadOleDbAsXML(string qStr, string elementName, string logFile)
        {
            string strXML = "";
            // Reads from the program's base folder. The query must name tables found there.
            DataSet ds = ReadOleDbTable(AppDomain.CurrentDomain.BaseDirectory, qStr, logFile);

            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                IfcLog.WriteLog(logFile, "Die Hotel-Schnittstelle hat keine DBF-Daten erhalten.");
                strXML = "";
            }
            else
            {
                ds.DataSetName = elementName + "s";
                ds.Tables[0].TableName = elementName;

                TrimDataSet(ds);

                StringWriter sw = new StringWriter();
                ds.Tables[0].WriteXml(sw);
                strXML = sw.ToString();
            }
            return strXML;
        }
        public static string ReadOleDbAsXML(string qStr, string dbfDirectory, string elementName, string logFile)
        {
            string strXML = "";
            DataSet ds = ReadOleDbTable(dbfDirectory, qStr, logFile);

            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                IfcLog.WriteLog(logFile, "Die Hotel-Schnittstelle hat keine DBF-Daten erhalten.");
                strXML = "";
            }
            else
            {
                ds.DataSetName = elementName + "s";
                ds.Tables[0].TableName = elementName;

                TrimDataSet(ds);

                StringWriter sw = new StringWriter();
                ds.Tables[0].WriteXml(sw);
                strXML = sw.ToString();
            }
            return strXML;
        }
        /// <summary>
        /// Changes the DataSet in place and returns the same instance. This fails on read-only
        /// string columns.
        /// </summary>
        public static DataSet TrimDataSet(DataSet ds) 
        {
            foreach (System.Data.DataTable dt in ds.Tables)

            {
                foreach (System.Data.DataRow r in dt.Rows)
                {
                    foreach (System.Data.DataColumn col in dt.Columns)
                    {
                        if (col.DataType == typeof(string))
                        {
                            r[col] = r[col].ToString().Trim();
                        }
                    }
                }
            }
            return ds;
        }
        /// <summary>
        /// Holt sich aus der Datei HoResRoomtype.txt, welche der Fidelio-Application Server gelegt hat
        /// alle Daten der RoomTypen, speichert diese in ein Array und holt sich den entsprechenden Roomtyp,
        /// welcher dann in Form des Types String ausgeben wird.
        /// </summary>
        /// <param name="roomTypeID"></param>
        /// <returns></returns>
        public static string GetRoomType(string roomTypeID, string ifcFolder)
        {
            // The file lies under "<Default>\\IFC\\internet\\<ifcFolder>\\". DLPath already ends
            // in "\", so the path contains a double separator, which Windows accepts.
            if (File.Exists(DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + ifcFolder + "\\HoResRoomtype.txt"))
            {
                // CONFIG.FPW is read again on every call through DLPath.
                string[] lines = File.ReadAllLines(DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + ifcFolder + "\\HoResRoomtype.txt");
                for (int i = 0; i < lines.Length; i++)
                {
                    // Quotes are removed before splitting. A ';' inside a quoted field therefore
                    // also splits it.
                    lines[i] = lines[i].Replace("\"", "").Trim();
                    string[] words = lines[i].Split(new char[] { ';' });

                    // Every line needs at least 14 ';'-separated fields, or an
                    // IndexOutOfRangeException is thrown. Field 12 is the key, and field 1 plus
                    // field 13 are returned as "a,b".
                    if (words[12].Equals(roomTypeID))
                    {
                        return words[1] + "," + words[13];
                    }
                }
            }
            else
                IfcLog.WriteLog(IfcSettings.logFile, "Die Datei " + DLPath(IfcSettings.localPath) + "\\IFC\\internet\\" + ifcFolder + "\\HoResRoomtype.txt fehlt!");
            // Returns "" both when the file is missing and when no line matches.
            return "";
        }
    }
}
