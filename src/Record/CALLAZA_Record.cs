using System.Collections;
using SAPbobsCOM;

namespace CALLAZA.Base.Record
{
    #region  Record
    /// <summary>
    /// One record of a user table as it is prepared in memory: Code, Name and user field values,
    /// for example the version record that CALLAZA_CodeListSQL fills for its caller, who saves it
    /// with CALLAZA_m_Save.
    /// </summary>
    public class CALLAZA_Record
    {
        #region  Constructor
        public CALLAZA_Record(Company callaza_a_sboCompany, string callaza_a_sTableName)
        {
            callaza_i_sboCompany = callaza_a_sboCompany;
            callaza_i_sTableName = callaza_a_sTableName;
        }
        #endregion
        #region  Variables
        private Company callaza_i_sboCompany;
        private string callaza_i_sTableName;
        private string callaza_i_sCode = "";
        private string callaza_i_sName = "";
        private Hashtable callaza_i_htUserFields = new Hashtable();
        #endregion
        #region  Properties
        public string CALLAZA_p_Code { get { return callaza_i_sCode; } set { callaza_i_sCode = value; } }
        public string CALLAZA_p_Name { get { return callaza_i_sName; } set { callaza_i_sName = value; } }
        #endregion
        #region  Methods
        /// <summary>
        /// Sets a user field ("U_..." name) of the record; a second call for the same field
        /// replaces the value.
        /// </summary>
        public void CALLAZA_m_SetUserFieldAndValue(string callaza_a_sField, string callaza_a_sValue)
        {
            callaza_i_htUserFields[callaza_a_sField] = callaza_a_sValue;
        }

        /// <summary>
        /// Saves the record into its user table through the DI company: the row with its Code is
        /// updated, or added when there is none, with its Name and the user fields that were set.
        /// Returns what the DI call returns: 0 when saved, else the error code (GetLastError tells why).
        /// </summary>
        public int CALLAZA_m_Save()
        {
            UserTable callaza_l_sboUserTable = callaza_i_sboCompany.UserTables.Item(callaza_i_sTableName);
            bool callaza_l_bExists = callaza_l_sboUserTable.GetByKey(callaza_i_sCode);
            if (!callaza_l_bExists)
            {
                callaza_l_sboUserTable.Code = callaza_i_sCode;
            }
            callaza_l_sboUserTable.Name = callaza_i_sName;
            foreach (DictionaryEntry callaza_l_deField in callaza_i_htUserFields)
            {
                callaza_l_sboUserTable.UserFields.Fields.Item(callaza_l_deField.Key).Value = callaza_l_deField.Value;
            }
            return callaza_l_bExists ? callaza_l_sboUserTable.Update() : callaza_l_sboUserTable.Add();
        }
        #endregion
    }
    #endregion
}
