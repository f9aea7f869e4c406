// Stand-in for the SAP Business One DI API (SAPbobsCOM) over a SQLite company database,
// written from the callers in src/: the metadata objects (user tables, user fields and their
// valid values, user-defined objects, query categories, saved queries, formatted searches),
// each kept in its system table (OUTB, CUFD/UFD1, OUDO/UDO1-UDO4, OQCN, OUQR, CSHS).
// Add, Update and Remove return 0 or a non-zero code with GetLastError telling why, and change
// nothing on failure; GetByKey of a missing key returns false.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SAPbobsCOM
{
    // Values of the current row by column name; a property's column is its own name unless given.
    internal abstract class Bag
    {
        internal abstract Dictionary<string, object> Cur { get; }

        internal static Dictionary<string, object> New()
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        internal static string Where(string[] k, int n, int p)
        {
            return string.Join(" AND ", k.Take(n).Select((x, i) => "[" + x + "] = @p" + (i + p)));
        }

        internal string S([CallerMemberName] string c = null)
        {
            object o;
            return Cur.TryGetValue(c, out o) && o != null && !(o is DBNull) ? Convert.ToString(o, CultureInfo.InvariantCulture) : "";
        }

        internal int I([CallerMemberName] string c = null)
        {
            return S(c) == "" ? 0 : Convert.ToInt32(S(c), CultureInfo.InvariantCulture);
        }

        internal BoYesNoEnum Y([CallerMemberName] string c = null)
        {
            return S(c) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
        }

        internal void P(object v, [CallerMemberName] string c = null)
        {
            Cur[c] = v;
        }

        internal void PY(BoYesNoEnum v, [CallerMemberName] string c = null)
        {
            P(v == BoYesNoEnum.tYES ? "Y" : "N", c);
        }
    }

    // One row of a system table, keyed by K; Key holds the key GetByKey loaded.
    internal class Row : Bag
    {
        internal Company C;
        internal string T;
        internal string[] K;
        internal object[] Key;
        internal Dictionary<string, object> V = New();

        internal override Dictionary<string, object> Cur { get { return V; } }

        internal Row(Company c, string t, params string[] k)
        {
            C = c;
            T = t;
            K = k;
        }

        internal bool Load(params object[] k)
        {
            V.Clear();
            Key = null;
            string[] n;
            List<object[]> r = C.Rows("SELECT * FROM [" + T + "] WHERE " + Where(K, K.Length, 0), out n, k);
            if (r.Count == 0)
            {
                C.Err(-2028, "No matching records found (" + T + ")");
                return false;
            }
            for (int i = 0; i < n.Length; i++)
            {
                if (!(r[0][i] is DBNull)) V[n[i]] = r[0][i];
            }
            Key = k;
            return true;
        }

        internal void Insert()
        {
            C.Exec("INSERT INTO [" + T + "] ([" + string.Join("], [", V.Keys) + "]) VALUES (" + string.Join(", ", V.Keys.Select((x, i) => "@p" + i)) + ")", V.Values.ToArray());
        }

        internal void Save()
        {
            Loaded();
            C.Exec("UPDATE [" + T + "] SET " + string.Join(", ", V.Keys.Select((x, i) => "[" + x + "] = @p" + i)) + " WHERE " + Where(K, K.Length, V.Count), V.Values.Concat(Key).ToArray());
        }

        internal void Delete()
        {
            Loaded();
            C.Exec("DELETE FROM [" + T + "] WHERE " + Where(K, K.Length, 0), Key);
            Key = null;
        }

        void Loaded()
        {
            if (Key == null) throw new Exception("No matching records found (" + T + "): the object was not loaded by GetByKey");
        }

        // Runs a change as one unit: all of it or, on failure, nothing, and the error code.
        internal int Do(Action a)
        {
            try
            {
                C.Exec("SAVEPOINT md");
                a();
                C.Exec("RELEASE md");
                return 0;
            }
            catch (Exception e)
            {
                try
                {
                    C.Exec("ROLLBACK TO md");
                    C.Exec("RELEASE md");
                }
                catch
                {
                }
                return C.Err(e);
            }
        }
    }

    // The lines of a collection (valid values, UDO columns): one blank line to begin with,
    // Add appends a line and makes it current; Store writes the lines that hold a value.
    internal class Lines : Bag
    {
        internal List<Dictionary<string, object>> L = new List<Dictionary<string, object>> { New() };
        internal int N;

        internal override Dictionary<string, object> Cur { get { return L[N]; } }

        internal void Add()
        {
            L.Add(New());
            N = L.Count - 1;
        }

        // k: the key columns, the last one numbering the lines; kv: values of the others.
        internal void Load(Company c, string t, string[] k, params object[] kv)
        {
            string[] n;
            L = c.Rows("SELECT * FROM " + t + " WHERE " + Where(k, kv.Length, 0) + " ORDER BY " + k.Last(), out n, kv)
                .Select(r => Enumerable.Range(0, n.Length).Where(i => !k.Contains(n[i]) && !(r[i] is DBNull)).ToDictionary(i => n[i], i => r[i], StringComparer.OrdinalIgnoreCase)).ToList();
            if (L.Count == 0) L.Add(New());
            N = 0;
        }

        internal void Store(Company c, string t, string[] k, params object[] kv)
        {
            c.Exec("DELETE FROM " + t + " WHERE " + Where(k, kv.Length, 0), kv);
            int i = 0;
            foreach (Dictionary<string, object> d in L.Where(x => x.Values.Any(v => Convert.ToString(v) != "")))
            {
                c.Exec("INSERT INTO " + t + " ([" + string.Join("], [", k.Concat(d.Keys)) + "]) VALUES (" + string.Join(", ", Enumerable.Range(0, k.Length + d.Count).Select(x => "@p" + x)) + ")",
                    kv.Concat(new object[] { i++ }).Concat(d.Values).ToArray());
            }
        }
    }

    /// <summary>
    /// Unlike the DI API, where a document or master data user table also gets system columns such
    /// as DocEntry, this stub's Add creates only Code and Name, whatever TableType says. The stub
    /// has no Remove, which the DI API object has.
    /// </summary>
    public class UserTablesMD
    {
        Row r;

        internal UserTablesMD(Company c)
        {
            r = new Row(c, "OUTB", "TableName");
        }

        // The name without "@"; the table is [@TableName].
        public string TableName { get { return r.S(); } set { r.P(value); } }
        public string TableDescription { get { return r.S("Descr"); } set { r.P(value, "Descr"); } }
        public BoUTBTableType TableType { get { return (BoUTBTableType)r.I("ObjectType"); } set { r.P((int)value, "ObjectType"); } }

        public bool GetByKey(string TableName)
        {
            return r.Load(TableName);
        }

        public int Add()
        {
            return r.Do(() =>
            {
                r.C.Exec("CREATE TABLE [@" + TableName + "] (Code NVARCHAR(50) COLLATE NOCASE PRIMARY KEY, Name NVARCHAR(100) COLLATE NOCASE)");
                r.Insert();
            });
        }

        public int Update()
        {
            return r.Do(r.Save);
        }
    }

    /// <summary>
    /// The DI API's UserFieldsMD also has Remove; this stub has none.
    /// </summary>
    public class UserFieldsMD
    {
        static readonly string[] VK = { "TableID", "FieldID", "IndexID" };
        Row r;
        ValidValuesMD callaza_i_vv = new ValidValuesMD();

        internal UserFieldsMD(Company c)
        {
            r = new Row(c, "CUFD", "TableID", "FieldID");
        }

        // "@NAME" for a user table, the plain name for a system table.
        public string TableName { get { return r.S("TableID"); } set { r.P(value, "TableID"); } }
        // The alias without "U_"; the column is U_Name.
        public string Name { get { return r.S("AliasID"); } set { r.P(value, "AliasID"); } }
        public string Description { get { return r.S("Descr"); } set { r.P(value, "Descr"); } }
        public string DefaultValue { get { return r.S("Dflt"); } set { r.P(value, "Dflt"); } }
        public BoFieldTypes Type { get { return (BoFieldTypes)"AMNDB".IndexOf(r.S("TypeID")); } set { r.P("AMNDB"[(int)value].ToString(), "TypeID"); } }
        public BoFldSubTypes SubType { get { string s = r.S("EditType"); return (BoFldSubTypes)(s == "" ? 0 : s[0]); } set { r.P(value == BoFldSubTypes.st_None ? "" : ((char)value).ToString(), "EditType"); } }
        public int EditSize { get { return r.I("SizeID"); } set { r.P(value, "SizeID"); } }
        public ValidValuesMD ValidValues { get { return callaza_i_vv; } }

        public bool GetByKey(string TableName, int FieldID)
        {
            callaza_i_vv.l.Load(r.C, "UFD1", VK, TableName, FieldID);
            return r.Load(TableName, FieldID);
        }

        // Adds column U_<Name> to the table and registers it with the next FieldID of that table.
        public int Add()
        {
            return r.Do(() =>
            {
                string d = DefaultValue == "" ? "" : " DEFAULT '" + DefaultValue.Replace("'", "''") + "'";
                string t = new[] { "NVARCHAR(" + EditSize + ") COLLATE NOCASE", "NTEXT COLLATE NOCASE", "INT", SubType == BoFldSubTypes.st_Time ? "INT" : "DATETIME", "FLOAT" }[(int)Type];
                r.C.Exec("ALTER TABLE [" + TableName + "] ADD COLUMN [U_" + Name + "] " + t + d);
                r.P(Convert.ToInt32(r.C.Scalar("SELECT IFNULL(MAX(FieldID) + 1, 0) FROM CUFD WHERE TableID = @p0", TableName)), "FieldID");
                r.Insert();
                callaza_i_vv.l.Store(r.C, "UFD1", VK, TableName, r.I("FieldID"));
            });
        }

        // Writes description, default, size and the valid values (replaced by the object's lines).
        public int Update()
        {
            return r.Do(() =>
            {
                r.Save();
                callaza_i_vv.l.Store(r.C, "UFD1", VK, r.Key[0], r.Key[1]);
            });
        }
    }

    public class ValidValuesMD
    {
        internal Lines l = new Lines();

        public string Value { get { return l.S("FldValue"); } set { l.P(value, "FldValue"); } }
        public string Description { get { return l.S("Descr"); } set { l.P(value, "Descr"); } }

        public void Add()
        {
            l.Add();
        }
    }

    /// <summary>
    /// The DI API's UserObjectsMD also has Remove; this stub has none.
    /// </summary>
    public class UserObjectsMD
    {
        static readonly string[] LK = { "Code", "LineId" };
        Row r;
        UserObjectMD_ChildTables callaza_i_ct = new UserObjectMD_ChildTables();
        UserObjectMD_FindColumns callaza_i_fc = new UserObjectMD_FindColumns();
        UserObjectMD_FormColumns callaza_i_fo = new UserObjectMD_FormColumns();
        UserObjectMD_EnhancedFormColumns callaza_i_ef = new UserObjectMD_EnhancedFormColumns();

        internal UserObjectsMD(Company c)
        {
            r = new Row(c, "OUDO", "Code");
        }

        public string Code { get { return r.S(); } set { r.P(value); } }
        public string Name { get { return r.S(); } set { r.P(value); } }
        public string TableName { get { return r.S(); } set { r.P(value); } }
        public string LogTableName { get { return r.S(); } set { r.P(value); } }
        public string ExtensionName { get { return r.S(); } set { r.P(value); } }
        public string MenuUID { get { return r.S(); } set { r.P(value); } }
        public string MenuCaption { get { return r.S(); } set { r.P(value); } }
        public int FatherMenuID { get { return r.I(); } set { r.P(value); } }
        public int Position { get { return r.I(); } set { r.P(value); } }
        public BoUDOObjType ObjectType { get { return (BoUDOObjType)r.I(); } set { r.P((int)value); } }
        public BoYesNoEnum CanCancel { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum CanClose { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum CanCreateDefaultForm { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum CanDelete { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum CanFind { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum CanLog { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum CanYearTransfer { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum ManageSeries { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum OverwriteDllfile { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum CanArchive { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum EnableEnhancedForm { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum RebuildEnhancedForm { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum UseUniqueFormType { get { return r.Y(); } set { r.PY(value); } }
        public BoYesNoEnum MenuItem { get { return r.Y(); } set { r.PY(value); } }
        public UserObjectMD_ChildTables ChildTables { get { return callaza_i_ct; } }
        public UserObjectMD_FindColumns FindColumns { get { return callaza_i_fc; } }
        public UserObjectMD_FormColumns FormColumns { get { return callaza_i_fo; } }
        public UserObjectMD_EnhancedFormColumns EnhancedFormColumns { get { return callaza_i_ef; } }

        Lines[] All { get { return new[] { callaza_i_ct.l, callaza_i_fc.l, callaza_i_fo.l, callaza_i_ef.l }; } }

        public bool GetByKey(string Code)
        {
            for (int i = 0; i < 4; i++)
            {
                All[i].Load(r.C, "UDO" + (i + 1), LK, Code);
            }
            return r.Load(Code);
        }

        public int Add()
        {
            return r.Do(() =>
            {
                r.Insert();
                Store();
            });
        }

        public int Update()
        {
            return r.Do(() =>
            {
                r.Save();
                Store();
            });
        }

        void Store()
        {
            for (int i = 0; i < 4; i++)
            {
                All[i].Store(r.C, "UDO" + (i + 1), LK, Code);
            }
        }
    }

    // The line collections of a user-defined object: Add appends a line, SetCurrentLine picks one.
    public class UserObjectMD_Lines
    {
        internal Lines l = new Lines();

        public void Add()
        {
            l.Add();
        }

        public void SetCurrentLine(int LineNum)
        {
            l.N = LineNum;
        }
    }

    public class UserObjectMD_ChildTables : UserObjectMD_Lines
    {
        public string TableName { get { return l.S(); } set { l.P(value); } }
        public string LogTableName { get { return l.S(); } set { l.P(value); } }
    }

    public class UserObjectMD_FindColumns : UserObjectMD_Lines
    {
        public string ColumnAlias { get { return l.S(); } set { l.P(value); } }
        public string ColumnDescription { get { return l.S(); } set { l.P(value); } }
    }

    public class UserObjectMD_FormColumns : UserObjectMD_Lines
    {
        public int SonNumber { get { return l.I(); } set { l.P(value); } }
        public string FormColumnAlias { get { return l.S(); } set { l.P(value); } }
        public string FormColumnDescription { get { return l.S(); } set { l.P(value); } }
        public BoYesNoEnum Editable { get { return l.Y(); } set { l.PY(value); } }
    }

    public class UserObjectMD_EnhancedFormColumns : UserObjectMD_Lines
    {
        public int ChildNumber { get { return l.I(); } set { l.P(value); } }
        public int ColumnNumber { get { return l.I(); } set { l.P(value); } }
        public string ColumnAlias { get { return l.S(); } set { l.P(value); } }
        public string ColumnDescription { get { return l.S(); } set { l.P(value); } }
        public BoYesNoEnum Editable { get { return l.Y(); } set { l.PY(value); } }
        public BoYesNoEnum ColumnIsUsed { get { return l.Y(); } set { l.PY(value); } }
    }

    // One row of a table each: query categories, saved queries and formatted searches (their system
    // tables), and a user table's row (UserTable, beside UserTables).
    public class QueryRow
    {
        internal Row r;

        public int Add()
        {
            return r.Do(r.Insert);
        }

        public int Update()
        {
            return r.Do(r.Save);
        }
    }

    public class QueryRowRemovable : QueryRow
    {
        public int Remove()
        {
            return r.Do(r.Delete);
        }
    }

    public class QueryCategories : QueryRow
    {
        internal QueryCategories(Company c)
        {
            r = new Row(c, "OQCN", "CategoryId");
        }

        public string Name { get { return r.S("CatName"); } set { r.P(value, "CatName"); } }
        public string Permissions { get { return r.S(); } set { r.P(value); } }
        public UserFields UserFields { get { return r.C.UF(r.T, r.V); } }

        public bool GetByKey(int Code)
        {
            return r.Load(Code);
        }
    }

    public class UserQueries : QueryRowRemovable
    {
        internal UserQueries(Company c)
        {
            r = new Row(c, "OUQR", "IntrnalKey", "QCategory");
        }

        public string Query { get { return r.S("QString"); } set { r.P(value, "QString"); } }
        public string QueryDescription { get { return r.S("QName"); } set { r.P(value, "QName"); } }
        public int QueryCategory { get { return r.I("QCategory"); } set { r.P(value, "QCategory"); } }
        public UserFields UserFields { get { return r.C.UF(r.T, r.V); } }

        public bool GetByKey(int InternalKey, int QueryCategory)
        {
            return r.Load(InternalKey, QueryCategory);
        }
    }

    public class FormattedSearches : QueryRowRemovable
    {
        internal FormattedSearches(Company c)
        {
            r = new Row(c, "CSHS", "IndexID");
        }

        public string FormID { get { return r.S(); } set { r.P(value); } }
        public string ItemID { get { return r.S(); } set { r.P(value); } }
        public string ColumnID { get { return r.S("ColID"); } set { r.P(value, "ColID"); } }
        public int QueryID { get { return r.I(); } set { r.P(value); } }
        public BoFormattedSearchActionEnum Action { get { return (BoFormattedSearchActionEnum)r.I(); } set { r.P((int)value); } }
        public BoYesNoEnum ByField { get { return r.Y(); } set { r.PY(value); } }

        public bool GetByKey(int Key)
        {
            return r.Load(Key);
        }
    }
}
