// Stand-in for the SAP Business One DI API (SAPbobsCOM) over a SQLite company database,
// written from the callers in src/: the company connection, its system tables, transactions,
// last error, user tables and their rows, and admin info.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;

namespace SAPbobsCOM
{
    public class Company
    {
        // The system tables the project's SQL and the metadata objects use.
        const string Schema = @"
CREATE TABLE IF NOT EXISTS OADM(DateFormat INTEGER, DateSep TEXT, TimeFormat INTEGER, ThousSep TEXT, DecSep TEXT, AddID TEXT);
INSERT INTO OADM SELECT 1, '.', 0, ' ', ',', '' WHERE NOT EXISTS (SELECT 1 FROM OADM);
CREATE TABLE IF NOT EXISTS OUTB(TableName NVARCHAR(20) COLLATE NOCASE PRIMARY KEY, Descr NVARCHAR(100), ObjectType INT);
CREATE TABLE IF NOT EXISTS CUFD(TableID NVARCHAR(50) COLLATE NOCASE, FieldID INT, AliasID NVARCHAR(50) COLLATE NOCASE, Descr NVARCHAR(80), TypeID NVARCHAR(1), EditType NVARCHAR(1), SizeID INT, Dflt NVARCHAR(254), PRIMARY KEY(TableID, FieldID));
CREATE TABLE IF NOT EXISTS UFD1(TableID NVARCHAR(50) COLLATE NOCASE, FieldID INT, IndexID INT, FldValue NVARCHAR(254) COLLATE NOCASE, Descr NVARCHAR(254));
CREATE TABLE IF NOT EXISTS OUDO(Code NVARCHAR(20) COLLATE NOCASE PRIMARY KEY, Name, TableName, LogTableName, ObjectType INT, CanCancel, CanClose, CanCreateDefaultForm, CanDelete, CanFind, CanLog, CanYearTransfer, ManageSeries, OverwriteDllfile, ExtensionName, CanArchive, EnableEnhancedForm, RebuildEnhancedForm, UseUniqueFormType, MenuItem, MenuUID, MenuCaption, FatherMenuID INT, Position INT, NewFormSrf NTEXT);
CREATE TABLE IF NOT EXISTS UDO1(Code COLLATE NOCASE, LineId INT, TableName, LogTableName);
CREATE TABLE IF NOT EXISTS UDO2(Code COLLATE NOCASE, LineId INT, ColumnAlias, ColumnDescription);
CREATE TABLE IF NOT EXISTS UDO3(Code COLLATE NOCASE, LineId INT, SonNumber INT, FormColumnAlias, FormColumnDescription, Editable);
CREATE TABLE IF NOT EXISTS UDO4(Code COLLATE NOCASE, LineId INT, ChildNumber INT, ColumnAlias, ColumnDescription, Editable, ColumnIsUsed, ColumnNumber INT);
CREATE TABLE IF NOT EXISTS OQCN(CategoryId INTEGER PRIMARY KEY, CatName NVARCHAR(100) COLLATE NOCASE, Permissions);
CREATE TABLE IF NOT EXISTS OUQR(IntrnalKey INTEGER PRIMARY KEY, QCategory INT, QName NVARCHAR(100) COLLATE NOCASE, QString NTEXT);
CREATE TABLE IF NOT EXISTS CSHS(IndexID INTEGER PRIMARY KEY, FormID NVARCHAR(20) COLLATE NOCASE, ItemID NVARCHAR(50) COLLATE NOCASE, ColID NVARCHAR(50) COLLATE NOCASE, Action INT, QueryID INT, ByField, UNIQUE(FormID, ItemID, ColID));
CREATE TABLE IF NOT EXISTS SYSCATALOG(id INTEGER PRIMARY KEY, name COLLATE NOCASE, type, text);
CREATE VIEW IF NOT EXISTS sysobjects AS SELECT m.rowid AS id, m.name COLLATE NOCASE AS name, 'U' AS type FROM sqlite_master m WHERE m.type = 'table'
 UNION ALL SELECT id + 1000000000, name, type FROM SYSCATALOG;
CREATE VIEW IF NOT EXISTS sysindexes AS SELECT (SELECT t.rowid FROM sqlite_master t WHERE t.type = 'table' AND t.name = m.tbl_name) AS id, m.name COLLATE NOCASE AS name FROM sqlite_master m WHERE m.type = 'index';";

        internal SqliteConnection Db;
        bool callaza_i_bTx;
        string callaza_i_sCookie;
        int callaza_i_iErr;
        string callaza_i_sErr = "";

        public string CompanyDB { get; set; }
        public string CompanyName { get; set; }
        public string UserName { get; set; }
        public string Server { get; set; }
        public string DbUserName { get; set; }
        public bool UseTrusted { get; set; }
        public BoDataServerTypes DbServerType { get; set; }

        // The version of the SQLite library that serves the company database, as 3040001 for 3.40.1.
        public int Version
        {
            // Unlike the DI API, whose Version is the Business One version number, this stub
            // returns the number computed below.
            get
            {
                System.Version v = new System.Version(SqliteConnection.SQLiteVersion);
                return v.Major * 1000000 + v.Minor * 1000 + v.Build;
            }
        }

        public bool Connected { get { return Db != null; } }
        public bool InTransaction { get { return callaza_i_bTx; } }
        public UserTables UserTables { get { return new UserTables { C = this }; } }

        /// <summary>
        /// Unlike the DI API, which logs on through Server, DbServerType and the user credentials,
        /// this stub ignores those properties and only opens CompanyDB as a SQLite file path,
        /// creating the system tables if they are missing.
        /// </summary>
        public int Connect()
        {
            try
            {
                Db = new SqliteConnection("Data Source=" + CompanyDB);
                Db.Open();
                Exec("PRAGMA busy_timeout = 10000;" + Schema);
                return 0;
            }
            catch (Exception e)
            {
                Db = null;
                return Err(e);
            }
        }

        public void Disconnect()
        {
            if (Db != null)
            {
                Db.Close();
            }
            Db = null;
            callaza_i_bTx = false;
        }

        public string GetContextCookie()
        {
            return callaza_i_sCookie = Guid.NewGuid().ToString("N");
        }

        // Takes the "key=value;" pairs that the client's GetConnectionContext made for this company's cookie.
        public int SetSboLoginContext(string strContext)
        {
            Dictionary<string, string> d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string p in (strContext ?? "").Split(';').Where(x => x.Contains("=")))
            {
                d[p.Substring(0, p.IndexOf('=')).Trim()] = p.Substring(p.IndexOf('=') + 1);
            }
            string s;
            if (callaza_i_sCookie == null || !d.TryGetValue("Cookie", out s) || s != callaza_i_sCookie)
            {
                return Err(-1, "The login context does not belong to a cookie of this company");
            }
            if (d.TryGetValue("CompanyDB", out s)) CompanyDB = s;
            if (d.TryGetValue("CompanyName", out s)) CompanyName = s;
            if (d.TryGetValue("UserName", out s)) UserName = s;
            return 0;
        }

        public void GetLastError(out int errCode, out string errMsg)
        {
            errCode = callaza_i_iErr;
            errMsg = callaza_i_sErr;
        }

        public object GetBusinessObject(BoObjectTypes Object)
        {
            switch (Object)
            {
                case BoObjectTypes.BoRecordset: return new Recordset { C = this };
                case BoObjectTypes.oUserTables: return new UserTablesMD(this);
                case BoObjectTypes.oUserFields: return new UserFieldsMD(this);
                case BoObjectTypes.oUserObjectsMD: return new UserObjectsMD(this);
                case BoObjectTypes.oQueryCategories: return new QueryCategories(this);
                case BoObjectTypes.oUserQueries: return new UserQueries(this);
                default: return new FormattedSearches(this);
            }
        }

        public CompanyService GetCompanyService()
        {
            return new CompanyService { C = this };
        }

        public void StartTransaction()
        {
            Run(() => Exec("BEGIN"));
            callaza_i_bTx = true;
        }

        public void EndTransaction(BoWfTransOpt endType)
        {
            Run(() => Exec(endType == BoWfTransOpt.wf_Commit ? "COMMIT" : "ROLLBACK"));
            callaza_i_bTx = false;
        }

        #region stand-in helpers
        internal int Err(int code, string msg)
        {
            callaza_i_iErr = code;
            callaza_i_sErr = msg;
            return code;
        }

        // A SQLite message ("SQLite error\n<text>") comes as "[SQLite] <text>", shaped like the
        // bracketed provider prefixes of the real host.
        internal int Err(Exception e)
        {
            string m = e.Message;
            return Err(-1, e is SqliteException ? "[SQLite] " + m.Substring(m.LastIndexOf('\n') + 1) : m);
        }

        // Runs a statement the way the DI API does: a failure sets the last error and throws a COMException.
        internal void Run(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Err(e);
                throw new COMException(callaza_i_sErr, callaza_i_iErr);
            }
        }

        internal List<object[]> Rows(string sql, out string[] names, params object[] p)
        {
            using (SqliteCommand cmd = Db.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < p.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + i, p[i] ?? DBNull.Value);
                }
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                    List<object[]> l = new List<object[]>();
                    while (r.Read())
                    {
                        object[] a = new object[r.FieldCount];
                        r.GetValues(a);
                        l.Add(a);
                    }
                    return l;
                }
            }
        }

        internal object Scalar(string sql, params object[] p)
        {
            string[] n;
            List<object[]> l = Rows(sql, out n, p);
            return l.Count > 0 && l[0].Length > 0 ? l[0][0] : null;
        }

        internal void Exec(string sql, params object[] p)
        {
            Scalar(sql, p);
        }

        // The U_ columns of a table as Fields; their values live in d.
        internal UserFields UF(string table, Dictionary<string, object> d)
        {
            Fields f = new Fields();
            string[] n;
            foreach (object[] r in Rows("SELECT name FROM pragma_table_info(@p0)", out n, table))
            {
                if (r[0].ToString().StartsWith("U_", StringComparison.OrdinalIgnoreCase)) f.L.Add(new Field { Name = r[0].ToString(), D = d });
            }
            return new UserFields { Fields = f };
        }
        #endregion
    }

    public class CompanyService
    {
        internal Company C;

        public AdminInfo GetAdminInfo()
        {
            string[] n;
            object[] r = C.Rows("SELECT DateFormat, DateSep, TimeFormat, ThousSep, DecSep, AddID FROM OADM", out n)[0];
            return new AdminInfo
            {
                DateTemplate = (BoDateTemplate)Convert.ToInt32(r[0]),
                DateSeparator = Convert.ToString(r[1]),
                TimeTemplate = (BoTimeTemplate)Convert.ToInt32(r[2]),
                ThousandsSeparator = Convert.ToString(r[3]),
                DecimalSeparator = Convert.ToString(r[4]),
                AdditionalIdNumber = Convert.ToString(r[5])
            };
        }
    }

    public class AdminInfo
    {
        public BoDateTemplate DateTemplate { get; set; }
        public string DateSeparator { get; set; }
        public BoTimeTemplate TimeTemplate { get; set; }
        public string ThousandsSeparator { get; set; }
        public string DecimalSeparator { get; set; }
        public string AdditionalIdNumber { get; set; }
    }

    public class UserTables
    {
        internal Company C;

        // A registered user table by its name without "@"; an unknown name throws.
        public UserTable Item(object Index)
        {
            string t = Convert.ToString(Index);
            if (Convert.ToInt64(C.Scalar("SELECT COUNT(*) FROM OUTB WHERE TableName = @p0", t)) == 0)
            {
                throw new COMException("Invalid table name: " + t, -1);
            }
            return new UserTable { r = new Row(C, "@" + t, "Code") };
        }
    }

    // A row of a user table [@name], by its Code.
    public class UserTable : QueryRow
    {
        public string Code { get { return r.S(); } set { r.P(value); } }
        public string Name { get { return r.S(); } set { r.P(value); } }
        public UserFields UserFields { get { return r.C.UF(r.T, r.V); } }

        public bool GetByKey(string Code)
        {
            return r.Load(Code);
        }
    }

    public class UserFields
    {
        public Fields Fields { get; internal set; }
    }
}
