// Stand-in for the SAP Business One DI API (SAPbobsCOM) over a SQLite company database,
// written from the callers in src/: the recordset and its fields.
//
// Field.Value of a recordset row, by the column's declared type in SQLite:
//   NULL                                   -> "" (empty string)
//   INT (numeric user fields)              -> int
//   INTEGER keys, COUNT(*), integer values -> long
//   FLOAT, REAL, NUMERIC/DECIMAL, reals    -> double
//   DATETIME (date user fields)            -> DateTime (stored as 'yyyy-MM-dd HH:mm:ss')
//   NVARCHAR, NTEXT, TEXT, other text      -> string
// A statement without a result set (INSERT, UPDATE, DELETE, DDL) leaves no rows: EoF is true.
// A failing statement throws a COMException with the message that GetLastError also gives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    public class Recordset
    {
        internal Company C;
        string[] callaza_i_aNames = new string[0];
        List<object[]> callaza_i_lRows = new List<object[]>();
        int callaza_i_iPos;

        public void DoQuery(string QueryStr)
        {
            callaza_i_iPos = 0;
            callaza_i_lRows = new List<object[]>();
            callaza_i_aNames = new string[0];
            C.Run(() => callaza_i_lRows = SqlDialect.Run(C, QueryStr, out callaza_i_aNames));
        }

        public bool EoF { get { return callaza_i_iPos >= callaza_i_lRows.Count; } }

        public void MoveNext()
        {
            callaza_i_iPos++;
        }

        // The current row's fields; past the last row their values are "".
        public Fields Fields
        {
            get
            {
                Fields f = new Fields();
                for (int i = 0; i < callaza_i_aNames.Length; i++)
                {
                    f.L.Add(new Field { Name = callaza_i_aNames[i], V = EoF ? null : callaza_i_lRows[callaza_i_iPos][i] });
                }
                return f;
            }
        }

        internal static object Map(object o)
        {
            return o == null || o is DBNull ? "" : o is decimal || o is float ? Convert.ToDouble(o) : o;
        }
    }

    public class Fields : IEnumerable
    {
        internal List<Field> L = new List<Field>();

        public int Count { get { return L.Count; } }

        // By position or by name (any case); an unknown name throws.
        public Field Item(object Index)
        {
            if (!(Index is string))
            {
                return L[Convert.ToInt32(Index)];
            }
            Field f = L.FirstOrDefault(x => string.Equals(x.Name, (string)Index, StringComparison.OrdinalIgnoreCase));
            if (f == null)
            {
                throw new COMException("Invalid field name: " + Index, -1);
            }
            return f;
        }

        public IEnumerator GetEnumerator()
        {
            return L.GetEnumerator();
        }
    }

    public class Field
    {
        // A user field of a metadata object keeps its value in the object's row (D); a recordset field in V.
        internal Dictionary<string, object> D;
        internal object V;

        public string Name { get; internal set; }

        public object Value
        {
            get
            {
                object o = V;
                if (D != null) D.TryGetValue(Name, out o);
                return Recordset.Map(o);
            }
            set
            {
                if (D != null) D[Name] = value; else V = value;
            }
        }
    }
}
