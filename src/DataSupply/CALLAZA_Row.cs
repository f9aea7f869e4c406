using System;
using System.Collections.Generic;
using System.Data;

namespace CALLAZA.Base.DataSupply
{
    #region  Row
    /// <summary>
    /// One row of a CALLAZA_DataSupply result. Columns are found by name, ignoring case, as SQL
    /// Server does.
    /// </summary>
    public class CALLAZA_Row
    {
        #region  Constructor
        internal CALLAZA_Row(DataRow callaza_a_dr)
        {
            foreach (DataColumn callaza_l_dc in callaza_a_dr.Table.Columns)
            {
                callaza_i_htColumns[callaza_l_dc.ColumnName] = new CALLAZA_Column(callaza_a_dr[callaza_l_dc].ToString());
            }
        }
        #endregion
        #region  Variables
        private Dictionary<string, CALLAZA_Column> callaza_i_htColumns = new Dictionary<string, CALLAZA_Column>(StringComparer.OrdinalIgnoreCase);
        #endregion
        #region  Properties
        public Dictionary<string, CALLAZA_Column> CALLAZA_p_Columns { get { return callaza_i_htColumns; } }
        #endregion
    }
    #endregion
}
