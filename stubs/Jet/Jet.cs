// Stand-in for the Microsoft Jet OLE DB engine (Provider=Microsoft.Jet.OLEDB.4.0), which Mono lacks.
// A .mdb data source is kept in a SQLite file (Mono.Data.Sqlite), the Jet SQL the project sends being
// rewritten for SQLite; an Excel data source (Extended Properties=Excel 8.0) is an .xls read and
// written with NPOI, for CREATE TABLE, INSERT INTO ... VALUES (?, ...) and DROP TABLE.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Jet
{
    public sealed class JetProviderFactory : DbProviderFactory
    {
        public static readonly JetProviderFactory Instance = new JetProviderFactory();

        public override DbConnection CreateConnection() { return new JetConnection(); }
        public override DbCommand CreateCommand() { return new JetCommand(); }
        public override DbParameter CreateParameter() { return new SqliteParameter(); }

        /// <summary>
        /// New empty database file, as ADOX Catalog.Create does
        /// </summary>
        public static void CreateDatabase(string path)
        {
            path = JetConnection.LocalPath(path);
            if (File.Exists(path)) { throw new IOException("Database already exists."); }
            // Like ADOX Catalog.Create, this refuses a file that already exists, but the file it
            // makes is an empty SQLite database rather than a Jet .mdb.
            SqliteConnection.CreateFile(path);
        }
    }

    public sealed class JetConnection : DbConnection
    {
        string m_ConnectionString = "";
        string m_Path = "";
        bool m_Excel;
        ConnectionState m_State = ConnectionState.Closed;
        internal SqliteConnection m_Sqlite;
        HSSFWorkbook m_Book;
        ICellStyle m_DateStyle;
        bool m_Dirty;

        internal static string LocalPath(string path)
        {
            path = (path ?? "").Trim();
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        public override string ConnectionString
        {
            get { return m_ConnectionString; }
            set
            {
                m_ConnectionString = value ?? "";
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                b.ConnectionString = m_ConnectionString;
                object o;
                m_Path = LocalPath(b.TryGetValue("Data Source", out o) ? o.ToString() : "");
                m_Excel = b.TryGetValue("Extended Properties", out o) && o.ToString().IndexOf("Excel", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        public override string Database { get { return ""; } }
        public override string DataSource { get { return m_Path; } }
        public override string ServerVersion { get { return "04.00.0000"; } }
        public override ConnectionState State { get { return m_State; } }
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        /// <summary>
        /// Transactions are refused with NotSupportedException, unlike Jet through
        /// OleDbConnection.BeginTransaction, which supports them.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException(); }
        protected override DbCommand CreateDbCommand() { return new JetCommand { Connection = this }; }

        public override void Open()
        {
            if (m_State == ConnectionState.Open)
            {
                throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            }
            if (m_Excel)
            {
                if (File.Exists(m_Path))
                {
                    using (FileStream fs = new FileStream(m_Path, FileMode.Open, FileAccess.Read)) { m_Book = new HSSFWorkbook(fs); }
                }
                else { m_Book = new HSSFWorkbook(); }
                m_DateStyle = null;
                m_Dirty = false;
            }
            else
            {
                if (!File.Exists(m_Path)) { throw new FileNotFoundException("Could not find file '" + Path.GetFullPath(m_Path) + "'.", m_Path); }
                m_Sqlite = new SqliteConnection("Data Source=" + m_Path);
                m_Sqlite.Open();
            }
            m_State = ConnectionState.Open;
        }

        public override void Close()
        {
            if (m_State != ConnectionState.Open) { return; }
            m_State = ConnectionState.Closed;
            if (m_Sqlite != null) { m_Sqlite.Dispose(); m_Sqlite = null; }
            if (m_Book != null && m_Dirty)
            {
                using (FileStream fs = new FileStream(m_Path, FileMode.Create, FileAccess.Write)) { m_Book.Write(fs); }
            }
            m_Book = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { Close(); }
            base.Dispose(disposing);
        }

        internal bool IsExcel { get { return m_Excel; } }

        static readonly Regex s_XlsCreate = new Regex(@"^\s*CREATE\s+TABLE\s+(\S+?)\s*\((.*)\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex s_XlsInsert = new Regex(@"^\s*INSERT\s+INTO\s+(\S+?)\s*\((.*?)\)\s*VALUES\s*\((.*)\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex s_XlsDrop = new Regex(@"^\s*DROP\s+TABLE\s+(\S+?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        static string Name(string s) { return s.Trim().Trim('`', '[', ']', '"', '$'); }

        int SheetIndex(string name)
        {
            for (int i = 0; i < m_Book.NumberOfSheets; i++)
            {
                if (string.Equals(m_Book.GetSheetName(i), name, StringComparison.OrdinalIgnoreCase)) { return i; }
            }
            return -1;
        }

        static Exception NotFound(string name)
        {
            return new InvalidOperationException("The Microsoft Jet database engine could not find the object '" + name + "'.  Make sure the object exists and that you spell its name and the path name correctly.");
        }

        /// <summary>
        /// CREATE TABLE, INSERT INTO ... VALUES (?, ...) or DROP TABLE on the workbook
        /// </summary>
        internal int ExecuteExcel(string sql, DbParameterCollection parameters)
        {
            Match m = s_XlsCreate.Match(sql);
            if (m.Success)
            {
                string name = Name(m.Groups[1].Value);
                if (SheetIndex(name) >= 0) { throw new InvalidOperationException("Table '" + name + "' already exists."); }
                ISheet sheet = m_Book.CreateSheet(name);
                IRow row = sheet.CreateRow(0);
                List<string> cols = JetCommand.SplitList(m.Groups[2].Value);
                for (int i = 0; i < cols.Count; i++)
                {
                    row.CreateCell(i).SetCellValue(Name(cols[i].Trim().Split(' ', '\t', '\r', '\n')[0]));
                }
                m_Dirty = true;
                return 0;
            }
            m = s_XlsInsert.Match(sql);
            if (m.Success)
            {
                string name = Name(m.Groups[1].Value);
                int index = SheetIndex(name);
                if (index < 0) { throw NotFound(name); }
                ISheet sheet = m_Book.GetSheetAt(index);
                IRow header = sheet.GetRow(0);
                List<string> cols = JetCommand.SplitList(m.Groups[2].Value);
                List<string> vals = JetCommand.SplitList(m.Groups[3].Value);
                if (cols.Count != vals.Count) { throw new InvalidOperationException("Number of query values and destination fields are not the same."); }
                int[] target = new int[cols.Count];
                for (int i = 0; i < cols.Count; i++)
                {
                    target[i] = -1;
                    for (int c = 0; header != null && c < header.LastCellNum; c++)
                    {
                        ICell h = header.GetCell(c);
                        if (h != null && string.Equals(h.ToString().Trim(), Name(cols[i]), StringComparison.OrdinalIgnoreCase)) { target[i] = c; break; }
                    }
                    if (target[i] < 0)
                    {
                        throw new InvalidOperationException("The INSERT INTO statement contains the following unknown field name: '" + Name(cols[i]) + "'.  Make sure you have typed the name correctly, and try the operation again.");
                    }
                }
                int p = 0;
                IRow row = sheet.CreateRow(sheet.LastRowNum + 1);
                for (int i = 0; i < vals.Count; i++)
                {
                    // Only ? placeholders are accepted here, while Jet itself also takes literal
                    // values in the VALUES list of an INSERT into an Excel table.
                    if (vals[i].Trim() != "?") { throw new NotSupportedException("Only ? parameters are accepted in the VALUES list of an Excel table: " + vals[i]); }
                    if (p >= parameters.Count) { throw new InvalidOperationException("No value given for one or more required parameters."); }
                    object v = parameters[p++].Value;
                    if (v == null || v is DBNull) { continue; }
                    ICell cell = row.CreateCell(target[i]);
                    if (v is DateTime)
                    {
                        if (m_DateStyle == null)
                        {
                            m_DateStyle = m_Book.CreateCellStyle();
                            m_DateStyle.DataFormat = HSSFDataFormat.GetBuiltinFormat("m/d/yy h:mm");
                        }
                        cell.SetCellValue((DateTime)v);
                        cell.CellStyle = m_DateStyle;
                    }
                    else if (v is string) { cell.SetCellValue((string)v); }
                    else { cell.SetCellValue(Convert.ToDouble(v)); }
                }
                m_Dirty = true;
                return 1;
            }
            m = s_XlsDrop.Match(sql);
            if (m.Success)
            {
                string name = Name(m.Groups[1].Value);
                int index = SheetIndex(name);
                if (index < 0) { throw NotFound(name); }
                m_Book.RemoveSheetAt(index);
                m_Dirty = true;
                return 0;
            }
            throw new NotSupportedException("Statement not supported on an Excel table: " + sql);
        }
    }

    public sealed class JetCommand : DbCommand
    {
        readonly SqliteCommand m_Inner = new SqliteCommand();
        JetConnection m_Connection;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get { return m_Connection; } set { m_Connection = (JetConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return m_Inner.Parameters; } }
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>
        /// Cancel and Prepare have empty bodies, and CommandTimeout and the Transaction property
        /// are stored but never applied to the SQLite command.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return m_Inner.CreateParameter(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { m_Inner.Dispose(); }
            base.Dispose(disposing);
        }

        static readonly Regex s_AutoIncrement = new Regex(@"(\w+)\s+AUTOINCREMENT\s+PRIMARY\s+KEY", RegexOptions.IgnoreCase);
        static readonly Regex s_Text = new Regex(@"\b((VARCHAR|CHAR)\s*\(\s*\d+\s*\))", RegexOptions.IgnoreCase);
        static readonly Regex s_Identity = new Regex(@"^\s*SELECT\s+@@IDENTITY\b", RegexOptions.IgnoreCase);
        static readonly Regex s_InsertSelect = new Regex(@"^(\s*INSERT\s+INTO\s+[^\s(]+)\s+(SELECT\s+(?:DISTINCT\s+)?)(.+?)(\s+FROM\s.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Items of a comma-separated list, commas inside parentheses or quotes left alone
        /// </summary>
        internal static List<string> SplitList(string s)
        {
            List<string> list = new List<string>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quote != '\0') { if (c == quote) { quote = '\0'; } }
                else if (c == '\'' || c == '"' || c == '`') { quote = c; }
                else if (c == '(') { depth++; }
                else if (c == ')') { depth--; }
                else if (c == ',' && depth == 0) { list.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            list.Add(s.Substring(start));
            return list;
        }

        /// <summary>
        /// Jet SQL to SQLite SQL
        /// </summary>
        static string ToSqlite(string sql)
        {
            // Only VARCHAR(n) and CHAR(n) columns get COLLATE NOCASE, so TEXT or MEMO columns stay
            // case-sensitive in SQLite, unlike Jet, where every text comparison ignores case.
            if (Regex.IsMatch(sql, @"^\s*CREATE\s+TABLE\s", RegexOptions.IgnoreCase))
            {
                // Jet compares text without regard to case
                sql = s_Text.Replace(sql, "$1 COLLATE NOCASE");
                return s_AutoIncrement.Replace(sql, "$1 INTEGER PRIMARY KEY AUTOINCREMENT");
            }
            if (s_Identity.IsMatch(sql)) { return "SELECT last_insert_rowid()"; }
            Match m = s_InsertSelect.Match(sql);
            if (m.Success && m.Groups[3].Value.Trim() != "*")
            {
                // no column list: Jet matches the selected columns by name
                List<string> names = new List<string>();
                foreach (string item in SplitList(m.Groups[3].Value))
                {
                    string[] words = item.Trim().Split(' ', '\t', '\r', '\n');
                    string name = words[words.Length - 1];
                    names.Add(name.Substring(name.LastIndexOf('.') + 1));
                }
                return m.Groups[1].Value + " (" + string.Join(", ", names) + ") " + m.Groups[2].Value + m.Groups[3].Value + m.Groups[4].Value;
            }
            return sql;
        }

        SqliteCommand Prepared(string what)
        {
            if (m_Connection == null || m_Connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException(what + " requires an open and available Connection. The connection's current state is closed.");
            }
            m_Inner.Connection = m_Connection.m_Sqlite;
            m_Inner.CommandText = ToSqlite(CommandText ?? "");
            return m_Inner;
        }

        public override int ExecuteNonQuery()
        {
            if (m_Connection != null && m_Connection.IsExcel && m_Connection.State == ConnectionState.Open)
            {
                return m_Connection.ExecuteExcel(CommandText ?? "", m_Inner.Parameters);
            }
            return Prepared("ExecuteNonQuery").ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (DbDataReader r = ExecuteDbDataReader(CommandBehavior.Default))
            {
                return r.Read() ? r.GetValue(0) : null;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // Any read on an Excel data source throws, unlike Jet, which can SELECT rows from a
            // worksheet; ExecuteScalar goes through here too, so it throws as well.
            if (m_Connection != null && m_Connection.IsExcel) { throw new NotSupportedException("Reading an Excel table is not supported."); }
            return new JetDataReader(Prepared("ExecuteReader").ExecuteReader(behavior));
        }
    }

    /// <summary>
    /// SQLite reader handing back whole numbers as Int32, as Jet does
    /// </summary>
    public sealed class JetDataReader : DbDataReader
    {
        readonly SqliteDataReader m_Inner;

        internal JetDataReader(SqliteDataReader inner) { m_Inner = inner; }

        public override object GetValue(int ordinal)
        {
            object v = m_Inner.GetValue(ordinal);
            return v is long ? (object)(int)(long)v : v;
        }

        public override Type GetFieldType(int ordinal)
        {
            Type t = m_Inner.GetFieldType(ordinal);
            return t == typeof(long) ? typeof(int) : t;
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) { values[i] = GetValue(i); }
            return n;
        }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return m_Inner.Depth; } }
        public override int FieldCount { get { return m_Inner.FieldCount; } }
        public override bool HasRows { get { return m_Inner.HasRows; } }
        public override bool IsClosed { get { return m_Inner.IsClosed; } }
        public override int RecordsAffected { get { return m_Inner.RecordsAffected; } }
        public override void Close() { m_Inner.Close(); }
        public override bool Read() { return m_Inner.Read(); }
        public override bool NextResult() { return m_Inner.NextResult(); }
        public override string GetName(int ordinal) { return m_Inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return m_Inner.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return m_Inner.GetDataTypeName(ordinal); }
        public override bool IsDBNull(int ordinal) { return m_Inner.IsDBNull(ordinal); }
        public override DataTable GetSchemaTable()
        {
            DataTable t = m_Inner.GetSchemaTable();
            foreach (DataRow row in t.Rows)
            {
                if (row["DataType"] as Type == typeof(long)) { row["DataType"] = typeof(int); }
            }
            return t;
        }

        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return m_Inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return m_Inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { return m_Inner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal)); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { m_Inner.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
