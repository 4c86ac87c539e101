using System;
using System.Data;
using System.IO;
using System.Linq;
using Ifc;
using Xunit;

namespace HotelIfc.Tests
{
    public class DbfTests
    {
        /// <summary>
        /// Builds a one-table DataSet of string columns. The columns are named from the comma list,
        /// and each array is added as one row.
        /// </summary>
        static DataSet Rows(string columns, params string[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string column in columns.Split(','))
                table.Columns.Add(column);
            foreach (string[] row in rows)
                table.Rows.Add(row);
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        static string[] Values(DataSet ds, string column)
        {
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        [Fact]
        public void CreateFillInsertAndRead_GiveTheRowsBack()
        {
            string dbf = TestSupport.Pms() + "dbf/";
            string log = IfcSettings.logFile;
            // The definition mixes the accepted type forms: C(n), N(length,decimals) and char(n).
            Assert.True(IfcDBF.CreateDBFTableOleDb(dbf, "gaeste", "name C(20), preis N(8,2), land char(3)", log));
            Assert.True(IfcDBF.DataSetIntoDBF(dbf, "gaeste", Rows("name,preis,land",
                new[] { "Weber", "120.5", "DE" }, new[] { "Müller-Lüdenscheidt-Überlang", "99", "AT" }), "name,preis,land", log));
            // Only name is set, so preis and land stay empty in this row. ë must survive the ANSI
            // code page the files use.
            Assert.True(IfcDBF.InsertSingleValueIntoDBF(dbf, "gaeste", "Zoë", "name", log));

            IfcSettings.dBaseIV = "T"; // the other driver's connection reads the same files
            DataSet read = IfcDBF.ReadOleDbTable(dbf, "SELECT name, preis FROM gaeste ORDER BY name", log);
            // The 28-character name comes back cut to the 20 characters of the name column. ORDER
            // BY puts M before W before Z.
            Assert.Equal(new[] { "Müller-Lüdenscheidt-", "Weber", "Zoë" }, Values(read, "name"));
            // After sorting, Weber is row 1. N(8,2) comes back as decimal, so the value equals
            // 120.5m.
            Assert.Equal(120.5m, read.Tables[0].Rows[1]["preis"]);
            // A quoted string literal and a bare number joined by AND match only the Müller row:
            // AT, 99.
            Assert.Equal(new[] { "AT" }, Values(IfcDBF.ReadOleDbTable(dbf, "SELECT * FROM gaeste WHERE land = 'AT' AND preis = 99", log), "land"));
            Assert.Contains("<name>Weber</name>", IfcDBF.ReadOleDbAsXML("SELECT * FROM gaeste", dbf, "Gast", log));
            Assert.Equal("", TestSupport.Log());
        }

        [Fact]
        public void RateCodes_IfcSettings_CreateAndFillRatesS()
        {
            string dbf = TestSupport.Pms() + "dbf/";
            IfcSettings.CreateDBFTableOleDb(dbf);
            IfcSettings.DataSetIntoDBF(dbf, "rates_S", Rows("ra_ratcode,ra_priced,ra_curency,ra_ratier,ra_ratierd",
                new[] { "BAR", "Tagespreis", "EUR", "1", "Standard" }, new[] { "BARFR", "mit Frühstück", "EUR", "2", "Frühstück" }));
            DataSet read = IfcDBF.ReadOleDbTable(dbf, "SELECT * FROM rates_S", IfcSettings.logFile);
            // A DataTable falls back to a case-insensitive name match, so these lookups find the
            // columns whatever case the table gives them.
            Assert.Equal(new[] { "BAR", "BARFR" }, Values(read, "Ra_ratcode"));
            Assert.Equal(new[] { "Standard", "Frühstück" }, Values(read, "Ra_ratierd"));
        }

        [Fact]
        public void CheckLicense_HotelNameFromParam()
        {
            string dbf = TestSupport.Pms() + "dbf/";
            IfcDBF.CreateDBFTableOleDb(dbf, "param", "Pa_hotel C(40)", IfcSettings.logFile);
            IfcDBF.InsertSingleValueIntoDBF(dbf, "param", "Hotel am See", "Pa_hotel", IfcSettings.logFile);
            Assert.Equal("Hotel am See", IfcDBF.CheckLicense(dbf, IfcSettings.logFile));
        }

        [Fact]
        public void ErrorPaths_MissingFileNoDriverAndRefusedStatements_AreLogged()
        {
            string dbf = TestSupport.Pms() + "dbf/";
            string log = IfcSettings.logFile;
            DataSet ds = Rows("name", new[] { "Weber" });
            Assert.False(IfcDBF.DataSetIntoDBF(dbf, "fehlt", ds, "name", log));
            Assert.False(IfcDBF.InsertSingleValueIntoDBF(dbf, "fehlt", "Weber", "name", log));
            Assert.Contains("Die Datei " + dbf + "fehlt.dbf fehlt.", TestSupport.Log());

            Assert.True(IfcDBF.CreateDBFTableOleDb(dbf, "gaeste", "name C(20)", log));
            Assert.False(IfcDBF.CreateDBFTableOleDb(dbf, "gaeste", "name C(20)", log));
            Assert.False(IfcDBF.CreateDBFTableOleDb(dbf, "lang", "nachname_lang C(20)", log));
            Assert.False(IfcDBF.InsertSingleValueIntoDBF(dbf, "gaeste", "Weber", "vorname", log));
            Assert.Null(IfcDBF.ReadOleDbTable(dbf, "SELECT * FROM fehlt", log));
            // Six failing calls since the log was set up (two missing files, a duplicate table, a
            // field name of 13 characters, an unknown column vorname, and a SELECT on a missing
            // table) leave exactly six lines: one each.
            Assert.Equal(6, File.ReadAllLines(log).Length);

            IfcSettings.vfp = "F";
            // With vfp at "F", each of the three calls below fails, and each logs the
            // missing-driver line once. No file is created.
            Assert.False(IfcDBF.CreateDBFTableOleDb(dbf, "neu", "name C(20)", log));
            Assert.False(IfcDBF.DataSetIntoDBF(dbf, "gaeste", ds, "name", log));
            Assert.Null(IfcDBF.ReadOleDbTable(dbf, "SELECT * FROM gaeste", log));
            Assert.Equal(3, File.ReadAllLines(log).Count(l => l.Contains("spider.config einen Datenbanktreiber")));
            Assert.False(File.Exists(dbf + "neu.dbf"));
        }

        [Fact]
        public void ReadOleDbAsXML_ThreeForms()
        {
            string root = TestSupport.Pms();
            string log = IfcSettings.logFile;
            IfcDBF.CreateDBFTableOleDb(root, "avail_s", "ra_pl_code C(10), ro_typ_cod C(10), ra_ct_code C(10), datum D", log);
            // The DataSet's columns a to d are written positionally into the four listed columns.
            IfcDBF.DataSetIntoDBF(root, "avail_s", Rows("a,b,c,d", new[] { "BAR", "DZ", "1", "2026-03-30" },
                new[] { "BAR", "DZ", "1", "2026-03-31" }, new[] { "BAR", "DZ", "1", "2026-04-01" }, new[] { "BAR", "EZ", "1", "2026-04-02" }),
                "ra_pl_code,ro_typ_cod,ra_ct_code,datum", log);
            DataSet avail = new DataSet();
            avail.ReadXml(new StringReader(IfcDBF.ReadOleDbAsXML("SELECT * FROM avail_s ORDER BY ro_typ_cod, datum", "Room", log, "ra_pl_code", "ro_typ_cod", "ra_ct_code")));
            // DZ covers 30.03, 31.03 and 01.04, consecutive across the month end, so it merges
            // into one von/bis span. EZ 02.04 stands alone.
            Assert.Equal(new[] { "2026-03-30 2026-04-01", "2026-04-02 2026-04-02" },
                avail.Tables[0].Rows.Cast<DataRow>().Select(r => r["von"] + " " + r["bis"]));

            Assert.Contains("<ro_typ_cod>EZ</ro_typ_cod>", IfcDBF.ReadOleDbAsXML("SELECT * FROM avail_s", root, "Room", log));
            // A query with no rows and a query on a missing table both give "", and the empty
            // result is logged as "keine DBF-Daten".
            Assert.Equal("", IfcDBF.ReadOleDbAsXML("SELECT * FROM avail_s WHERE ro_typ_cod = 'SU'", root, "Room", log));
            Assert.Equal("", IfcDBF.ReadOleDbAsXML("SELECT * FROM fehlt", root, "Room", log));
            Assert.Contains("keine DBF-Daten", TestSupport.Log());

            // the short form reads the tables beside the program
            string probe = "probe" + DateTime.Now.Ticks % 100000;
            IfcDBF.CreateDBFTableOleDb(TestSupport.Bin, probe, "name C(10)", log);
            IfcDBF.InsertSingleValueIntoDBF(TestSupport.Bin, probe, "Weber", "name", log);
            try
            {
                Assert.Contains("<name>Weber</name>", IfcDBF.ReadOleDbAsXML("SELECT * FROM " + probe, "Gast", log));
            }
            finally
            {
                foreach (string file in Directory.GetFiles(TestSupport.Bin, probe + ".*"))
                    File.Delete(file);
            }
        }

        [Fact]
        public void TrimDataSet_TrimsEveryStringValue()
        {
            DataSet ds = Rows("a,b", new[] { " Weber  ", "DZ " });
            Assert.Equal(new object[] { "Weber", "DZ" }, IfcDBF.TrimDataSet(ds).Tables[0].Rows[0].ItemArray);
        }

        [Fact]
        public void GetRoomType_FromTheRoomTypeFile()
        {
            string internet = TestSupport.UpperCaseIfcFolder();
            Directory.CreateDirectory(internet + "res");
            File.WriteAllLines(internet + "res/HoResRoomtype.txt", new[]
            {
                "\"1\";\"EZ\";2;3;4;5;6;7;8;9;10;11;\"5\";\"Einzelzimmer\"",
                "\"2\";\"DZ\";2;3;4;5;6;7;8;9;10;11;\"7\";\"Doppelzimmer\""
            });
            // Lines are split on ';' with the quotes removed. The code in field 12 is matched, and
            // fields 1 and 13 are returned joined by a comma.
            Assert.Equal("DZ,Doppelzimmer", IfcDBF.GetRoomType("7", "res"));
            Assert.Equal("", IfcDBF.GetRoomType("9", "res"));
            // A folder without HoResRoomtype.txt gives "" and logs the missing file.
            Assert.Equal("", IfcDBF.GetRoomType("7", "fehlt"));
            Assert.Contains("HoResRoomtype.txt fehlt!", TestSupport.Log());
        }

        [Fact]
        public void ConfigFpw_PathsFromTheDefaultLine()
        {
            string root = TestSupport.Pms();
            File.WriteAllText(root + "CONFIG.FPW", "RESOURCE=OFF\r\nDefault=C:\\alt\r\nDefault=C:\\HoRes\r\n");
            // The last Default= line wins, so C:\HoRes is the base. DBF maps to dbf\, log to
            // ifc\internet\spider\, and an unknown kind such as xml gives null.
            Assert.Equal("C:\\HoRes\\dbf\\", IfcSettings.getPath(root, "DBF"));
            Assert.Equal("C:\\HoRes\\ifc\\internet\\spider\\", IfcSettings.getPath(root, "log"));
            Assert.Null(IfcSettings.getPath(root, "xml"));
            Assert.Equal("C:\\HoRes\\", IfcDBF.DLPath(root));
            Assert.Equal("C:\\HoRes\\dbf\\", IfcDBF.DBFPath(root));
        }
    }
}
