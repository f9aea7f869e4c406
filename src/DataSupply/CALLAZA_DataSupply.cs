using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using SAPbobsCOM;

namespace CALLAZA.Base.DataSupply
{
    #region  DataSupply
    /// <summary>
    /// Runs one SQL statement through the DI recordset as soon as it is created and keeps the rows
    /// it returned, every value as a string. A statement without a result (DELETE, UPDATE, EXEC)
    /// runs the same way and leaves no rows; a failing statement throws from the constructor.
    /// </summary>
    public class CALLAZA_DataSupply : IDisposable
    {
        #region  Constructor
        public CALLAZA_DataSupply(Company callaza_a_sboCompany, string callaza_a_sSql)
        {
            foreach (DataRow callaza_l_dr in CALLAZA_m_GetDataTable(callaza_a_sboCompany, callaza_a_sSql).Rows)
            {
                callaza_i_lstRows.Add(new CALLAZA_Row(callaza_l_dr));
            }
        }
        #endregion
        #region  Variables
        private List<CALLAZA_Row> callaza_i_lstRows = new List<CALLAZA_Row>();
        #endregion
        #region  Properties
        public List<CALLAZA_Row> CALLAZA_p_Rows { get { return callaza_i_lstRows; } }
        #endregion
        #region  Methods
        /// <summary>
        /// The one place that reads a DI recordset: one string column per field, in field order.
        /// NULL comes back as "" and numbers in invariant form, for example 1.5 as "1.5".
        /// </summary>
        internal static DataTable CALLAZA_m_GetDataTable(Company callaza_a_sboCompany, string callaza_a_sSql)
        {
            Recordset callaza_l_sboRecordset = (Recordset)callaza_a_sboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            callaza_l_sboRecordset.DoQuery(callaza_a_sSql);
            DataTable callaza_l_dt = new DataTable();
            int callaza_l_iCount = callaza_l_sboRecordset.Fields.Count;
            for (int callaza_l_i = 0; callaza_l_i < callaza_l_iCount; callaza_l_i++)
            {
                callaza_l_dt.Columns.Add(callaza_l_sboRecordset.Fields.Item(callaza_l_i).Name);
            }
            while (callaza_l_iCount > 0 && !callaza_l_sboRecordset.EoF)
            {
                DataRow callaza_l_dr = callaza_l_dt.Rows.Add();
                for (int callaza_l_i = 0; callaza_l_i < callaza_l_iCount; callaza_l_i++)
                {
                    callaza_l_dr[callaza_l_i] = Convert.ToString(callaza_l_sboRecordset.Fields.Item(callaza_l_i).Value, CultureInfo.InvariantCulture);
                }
                callaza_l_sboRecordset.MoveNext();
            }
            return callaza_l_dt;
        }

        public void Dispose()
        {
            callaza_i_lstRows.Clear();
        }
        #endregion
    }
    #endregion
}
