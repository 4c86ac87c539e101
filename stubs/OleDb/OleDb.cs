// STAND-IN for the OLE DB providers of the PMS's DBF tables (VFPOLEDB and Microsoft.Jet.OLEDB.4.0
// with "dBASE IV"). Those are Windows COM components, and Mono's System.Data.OleDb throws
// NotImplementedException, so HotelIfc.csproj compiles these types instead where the OS is not
// Windows; on Windows the real providers are used. Only the members the program calls. It is a
// small SQL front (CREATE TABLE, INSERT with '?' parameters, SELECT with WHERE column = literal and
// ORDER BY) over the DbfReader and DbfWriter of NetTopologySuite.IO.Esri, which write the files.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;

namespace System.Data.OleDb
{
    public class OleDbException : Exception
    {
        /// <summary>
        /// The real OleDbException has no public constructor, and it takes Source from the
        /// provider's error records. Here any code can construct one, and Source is always this
        /// fixed text.
        /// </summary>
        public OleDbException(string message) : base(message)
        {
            Source = "OleDb (DBF stand-in)";
        }
    }

    public class OleDbConnection : IDisposable
    {
        private readonly string connectionString;
        internal string Folder;

        public OleDbConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        // "Data Source" names the folder; Provider and Extended Properties are read past.
        public void Open()
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new InvalidOperationException("The ConnectionString property has not been initialized.");
            Match source = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
            string folder = source.Groups[1].Value.Trim().Replace('\\', '/');
            if (!source.Success || !Directory.Exists(folder))
                throw new OleDbException("Invalid path or file name: " + folder);
            Folder = folder;
        }

        public void Close()
        {
            Folder = null;
        }

        public void Dispose()
        {
            Close();
        }

        public OleDbCommand CreateCommand()
        {
            return new OleDbCommand(this);
        }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<object> Values = new List<object>();

        public void Clear()
        {
            Values.Clear();
        }

        /// <summary>
        /// The parameter name is ignored and the values count only by their order, as with the real
        /// provider's '?' markers. Unlike the real AddWithValue, which returns the new
        /// OleDbParameter, this returns nothing, so no parameter's type or size can be set.
        /// </summary>
        public void AddWithValue(string parameterName, object value)
        {
            Values.Add(value);
        }
    }

    public class OleDbCommand : IDisposable
    {
        private static readonly Encoding Ansi = Encoding.GetEncoding(1252);
        private readonly OleDbConnection connection;

        public string CommandText { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        internal OleDbCommand(OleDbConnection connection)
        {
            this.connection = connection;
        }

        public void Dispose()
        {
        }

        public int ExecuteNonQuery()
        {
            string sql = Sql();
            Match m = Regex.Match(sql, @"^CREATE\s+TABLE\s+(\w+)\s*\((.+)\)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success)
            {
                CreateTable(m.Groups[1].Value, m.Groups[2].Value);
                return 0;
            }
            m = Regex.Match(sql, @"^INSERT\s+INTO\s+(\w+)\s*\(([^)]*)\)\s*VALUES\s*\(([^)]*)\)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success)
            {
                Insert(m.Groups[1].Value, m.Groups[2].Value.Split(','), m.Groups[3].Value.Split(','));
                return 1;
            }
            // Anything that is not CREATE TABLE or INSERT is parsed as a SELECT. UPDATE, DELETE
            // and other statements therefore throw an OleDbException here, whereas the real
            // providers run them. A SELECT gives -1, as it does with the real ExecuteNonQuery.
            Select();
            return -1;
        }

        private string Sql()
        {
            if (connection.Folder == null)
                throw new InvalidOperationException("The connection is not open.");
            return (CommandText ?? "").Trim().TrimEnd(';').Trim();
        }

        // table X is the file X.dbf in the folder, whatever the case of its name; null when there is none
        private string FindTable(string table)
        {
            return Directory.GetFiles(connection.Folder)
                .FirstOrDefault(f => Path.GetFileName(f).Equals(table + ".dbf", StringComparison.OrdinalIgnoreCase));
        }

        private string TableFile(string table)
        {
            string file = FindTable(table);
            if (file == null)
                throw new OleDbException("File '" + table + ".dbf' does not exist.");
            return file;
        }

        // column types: char(n) or C(n), N(n,d), D, L
        private void CreateTable(string table, string columns)
        {
            if (FindTable(table) != null)
                throw new OleDbException("File '" + table + ".dbf' already exists.");
            List<DbfField> fields = new List<DbfField>();
            foreach (string column in Regex.Split(columns, @",(?![^(]*\))"))
            {
                Match c = Regex.Match(column.Trim(), @"^(\w+)\s+(char|c|n|numeric|d|date|l|logical)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?$", RegexOptions.IgnoreCase);
                if (!c.Success)
                    throw new OleDbException("Syntax error in field definition: " + column.Trim());
                string name = c.Groups[1].Value;
                if (name.Length > 10)
                    throw new OleDbException("Field name '" + name + "' is longer than 10 characters.");
                int length = c.Groups[3].Success ? int.Parse(c.Groups[3].Value) : 10;
                switch (char.ToUpperInvariant(c.Groups[2].Value[0]))
                {
                    case 'C': fields.AddCharacterField(name, length); break;
                    case 'N': fields.Add(new DbfNumericDecimalField(name, length, c.Groups[4].Success ? int.Parse(c.Groups[4].Value) : 0)); break;
                    case 'D': fields.AddDateField(name); break;
                    default: fields.AddLogicalField(name); break;
                }
            }
            new DbfWriter(Path.Combine(connection.Folder, table + ".dbf"), fields, Ansi).Dispose();
        }

        private static DbfField[] Read(string file, List<object[]> rows)
        {
            using (DbfReader reader = new DbfReader(file, Ansi))
            {
                bool deleted;
                while (reader.Read(out deleted))
                    if (!deleted)
                        rows.Add(reader.Fields.GetValues());
                return reader.Fields.ToArray();
            }
        }

        private static int Index(DbfField[] fields, string column)
        {
            int i = Array.FindIndex(fields, f => f.Name.Equals(column.Trim(), StringComparison.OrdinalIgnoreCase));
            if (i < 0)
                throw new OleDbException("Column '" + column.Trim() + "' is not found.");
            return i;
        }

        // The table is read whole and written again with the new row at its end.
        private void Insert(string table, string[] columns, string[] placeholders)
        {
            if (columns.Length != placeholders.Length || placeholders.Any(p => p.Trim() != "?") || Parameters.Values.Count != columns.Length)
                throw new OleDbException("The number of values does not match the number of columns.");
            string file = TableFile(table);
            List<object[]> rows = new List<object[]>();
            DbfField[] fields = Read(file, rows);
            object[] row = new object[fields.Length];
            for (int c = 0; c < columns.Length; c++)
            {
                int i = Index(fields, columns[c]);
                row[i] = FieldValue(fields[i], Parameters.Values[c]);
            }
            rows.Add(row);
            using (DbfWriter writer = new DbfWriter(file, fields, Ansi))
            {
                foreach (object[] values in rows)
                {
                    writer.Fields.SetValues(values);
                    writer.Write();
                }
            }
        }

        private static object FieldValue(DbfField field, object value)
        {
            string text = value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (field.FieldType == DbfType.Character)
                return text.Length > field.Length ? text.Substring(0, field.Length) : text;
            if (text.Trim() == "")
                return null;
            switch (field.FieldType)
            {
                case DbfType.Date:
                    return value is DateTime ? value : DateTime.Parse(text, CultureInfo.InvariantCulture);
                case DbfType.Logical:
                    return "TtYy".IndexOf(text.Trim('.', ' ')[0]) >= 0;
                default:
                    Type number = field.GetType().BaseType.GetGenericArguments()[0];
                    return Convert.ChangeType(decimal.Parse(text, CultureInfo.InvariantCulture), number, CultureInfo.InvariantCulture);
            }
        }

        // SELECT * or columns FROM table [WHERE column = literal [AND ...]] [ORDER BY columns]
        internal DataTable Select()
        {
            Match m = Regex.Match(Sql(), @"^SELECT\s+(.+?)\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?(?:\s+ORDER\s+BY\s+(.+?))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success)
                throw new OleDbException("Command contains unrecognized phrase/keyword: " + CommandText);
            List<object[]> rows = new List<object[]>();
            DbfField[] fields = Read(TableFile(m.Groups[2].Value), rows);
            int[] selected = m.Groups[1].Value.Trim() == "*"
                ? Enumerable.Range(0, fields.Length).ToArray()
                : m.Groups[1].Value.Split(',').Select(c => Index(fields, c)).ToArray();

            if (m.Groups[3].Success)
            {
                foreach (string condition in Regex.Split(m.Groups[3].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
                {
                    Match w = Regex.Match(condition.Trim(), @"^(\w+)\s*=\s*(?:'((?:[^']|'')*)'|""([^""]*)""|([-+]?[\d.]+)|(\.[TtFf]\.))$");
                    if (!w.Success)
                        throw new OleDbException("Command contains unrecognized phrase/keyword: " + condition.Trim());
                    int i = Index(fields, w.Groups[1].Value);
                    object literal = w.Groups[2].Success ? w.Groups[2].Value.Replace("''", "'")
                        : w.Groups[3].Success ? w.Groups[3].Value
                        : w.Groups[4].Success ? (object)decimal.Parse(w.Groups[4].Value, CultureInfo.InvariantCulture)
                        : w.Groups[5].Value.ToUpperInvariant() == ".T.";
                    rows = rows.Where(r => Equal(r[i], literal)).ToList();
                }
            }

            DataTable table = new DataTable("Table");
            foreach (int i in selected)
            {
                DbfField f = fields[i];
                table.Columns.Add(f.Name, f.FieldType == DbfType.Character ? typeof(string)
                    : f.FieldType == DbfType.Date ? typeof(DateTime)
                    : f.FieldType == DbfType.Logical ? typeof(bool) : typeof(decimal));
            }
            foreach (object[] r in rows)
                table.Rows.Add(selected.Select(i => r[i] == null ? DBNull.Value
                    : table.Columns[Array.IndexOf(selected, i)].DataType == typeof(decimal) ? Convert.ToDecimal(r[i]) : r[i]).ToArray());

            if (m.Groups[4].Success)
            {
                foreach (string column in m.Groups[4].Value.Split(','))
                    Index(fields, column.Trim().Split(' ')[0]);
                table.DefaultView.Sort = m.Groups[4].Value;
                table = table.DefaultView.ToTable("Table");
            }
            return table;
        }

        private static bool Equal(object value, object literal)
        {
            if (value == null)
                return false;
            if (literal is decimal)
                return Convert.ToDecimal(value) == (decimal)literal;
            if (literal is bool)
                return value.Equals(literal);
            return Convert.ToString(value, CultureInfo.InvariantCulture).TrimEnd() == ((string)literal).TrimEnd();
        }
    }

    public class OleDbDataAdapter : IDisposable
    {
        private readonly OleDbCommand command;

        public OleDbDataAdapter(OleDbCommand command)
        {
            this.command = command;
        }

        public int Fill(DataSet dataSet)
        {
            // The real DbDataAdapter.Fill opens a closed connection itself and closes it again.
            // Here Select throws InvalidOperationException unless Open was called first.
            DataTable table = command.Select();
            // The real Fill fills an existing table named "Table" in the DataSet. Here Tables.Add
            // throws DuplicateNameException when the DataSet already holds one.
            dataSet.Tables.Add(table);
            return table.Rows.Count;
        }

        public void Dispose()
        {
        }
    }
}
