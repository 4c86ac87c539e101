/*
 * Static helpers for CSV headers, DataTable column order, country codes, line removal in text
 * files and decimal formatting. Each method stands alone with no shared state. Methods that can't
 * find a file write a message through IfcLog.WriteLog into the given log file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;

namespace Ifc
{
    public class IfcTools
    {
        /// <summary>
        /// Turns the first line of a comma-separated file into a column list where every column is
        /// char(30); for a header "id,name" it returns "id char(30), name char(30)". A missing file
        /// is logged and gives ""; an empty file makes First() throw.
        /// </summary>
        public static string GetColumns(string fileName, string logFile)
        {
            string columns = "";
            string[] splitString = null;
            if (File.Exists(fileName))
            {
                string header = File.ReadLines(fileName).First();
                splitString = header.Split(',');
                foreach (var spalte in splitString)
                {
                    columns = columns + spalte + " char(30), ";
                }

                // The loop leaves a trailing ", ", so the last two characters are cut.
                columns = columns.Remove(columns.Length - 2); //Letztes Komma abschneiden.
            }
            else
            {
                IfcLog.WriteLog(logFile, @"Die Datei: " + fileName + " wurde nicht gefunden.");
                return "";
            }
            return columns;
        }

        /// <summary>
        /// Column names must be given in the wanted order, and their count must equal the table's
        /// column count; otherwise the mismatch is logged and the table is not touched.
        /// </summary>
        public static DataTable ReorderTable(string logFile, ref DataTable table, params string[] columns)
        {
            var newTable = new DataTable();
            if (columns.Length != table.Columns.Count)
                IfcLog.WriteLog(logFile, @"RuntimeError: Probleme mit der Spaltenanzahl der Tabelle! Spalten: " + columns.Length + @" Tabelle: " + table.Columns.Count);
            else
            {
                // SetOrdinal moves each named column to position i in the table passed by ref. A
                // name not in the table gives a null column, so the call throws.
                for (var i = 0; i < columns.Length; i++)
                    table.Columns[columns[i]].SetOrdinal(i);

            }
            return newTable;
        }

        /// <summary>
        /// The result is the current year minus the current month, taken from the local clock, so
        /// it changes each month and each year.
        /// </summary>
        public static string Password()
        {
            var date = DateTime.Now;
            var year = date.Year;
            var month = date.Month;
            var password = year - month;
            return password.ToString();
        }

        /// <summary>
        /// Matches a two- or three-letter ISO region code case-insensitively and returns that
        /// region's native name. Any other length, or a code with no match, comes back uppercased.
        /// </summary>
        public static string GetCountryNameFromCode(string name)
        {
            if (name.Length == 2)
            {
                var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);

                foreach (CultureInfo culture in cultures)
                {
                    // RegionInfo is built from each specific culture's name, so a region is found
                    // only if some installed culture maps to it.
                    var region = new RegionInfo(culture.Name);
                    if (region.TwoLetterISORegionName.ToUpper() == name.ToUpper())
                        return region.NativeName;
                }
            }
            else if (name.Length == 3)
            {
                var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);

                foreach (CultureInfo culture in cultures)
                {
                    var region = new RegionInfo(culture.Name);
                    if (region.ThreeLetterISORegionName.ToUpper() == name.ToUpper())
                        return region.NativeName;
                }
            }
            return name.ToUpper();
        }

        /// <summary>
        /// Swaps between ISO forms: "de" gives "DEU" and "deu" gives "DE". An unmatched code is
        /// returned uppercased.
        /// </summary>
        public static string ChangeCountryCode(string name)
        {
            if (name.Length == 2)
            {
                var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);

                foreach (CultureInfo culture in cultures)
                {
                    var region = new RegionInfo(culture.Name);
                    if (region.TwoLetterISORegionName.ToUpper() == name.ToUpper())
                        return region.ThreeLetterISORegionName;
                }
            }
            else if (name.Length == 3)
            {
                var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);

                foreach (CultureInfo culture in cultures)
                {
                    var region = new RegionInfo(culture.Name);
                    if (region.ThreeLetterISORegionName.ToUpper() == name.ToUpper())
                        return region.TwoLetterISORegionName;
                }
            }
            return name.ToUpper();
        }

        /// <summary>
        /// Converts only three-letter codes to two letters, so "aut" gives "AT". Every other input,
        /// and any unmatched code, is just uppercased.
        /// </summary>
        public static string CheckCountryCode(string name)
        {
            if (name.Length != 3) return name.ToUpper();

            name = name.ToUpper();
            var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);

            foreach (CultureInfo culture in cultures)
            {
                var region = new RegionInfo(culture.Name);
                if (region.ThreeLetterISORegionName.ToUpper() == name)
                    return region.TwoLetterISORegionName;
            }
            return name.ToUpper();
        }


        /// <summary>
        /// Line numbers count from 1. With 0 or a number past the end, no line is removed, but the
        /// file is still rewritten.
        /// </summary>
        public static void RemoveLineFromTxtFile(string fileName, int lineNumber)
        {
            int lineCounter = 0;
            string line;
            var file = new StreamReader(fileName);
            string fileContent = null;

            // The whole file is read and the reader closed before writing, because the writer
            // opens the same path.
            while ((line = file.ReadLine()) != null)
            {

                //If the current line number is equal to the line to remove, skip the line.
                if ((++lineCounter).Equals(lineNumber))
                    continue;
                // Lines are rejoined with Environment.NewLine, so the original line endings are
                // not kept. For an empty file, fileContent stays null and the file is rewritten
                // empty.
                fileContent = fileContent + line + Environment.NewLine;
            }
            file.Close();

            if (File.Exists(fileName))
            {
                var output = new StreamWriter(fileName);
                // The content already ends in a newline.
                output.Write(fileContent);
                output.Close();
            }

        }

        /// <summary>
        /// Expresses a value in hundredths without the point: "12.5" gives "1250", "12.34" gives
        /// "1234" and "12" gives "1200".
        /// </summary>
        public static string DecimalWithoutPoint(string inputValue)
        {
            string returnValue = "";

            if (inputValue.Contains('.'))
            {
                string[] decimalValue = inputValue.Split('.');
                // Only one or two digits after the point are handled; three or more leave the
                // result "". Text after a second point is ignored.
                if (decimalValue[1].Length == 1)
                    returnValue = decimalValue[0] + decimalValue[1] + "0";
                else if (decimalValue[1].Length == 2)
                    returnValue = decimalValue[0] + decimalValue[1];
            }
            else
                returnValue = inputValue + "00";

            return returnValue;
        }

    }
}
