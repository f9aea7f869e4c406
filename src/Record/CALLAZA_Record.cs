using System.Collections;
using SAPbobsCOM;

namespace CALLAZA.Base.Record
{
    #region  Record
    /// <summary>
    /// One record of a user table as it is prepared in memory: Code, Name and user field values,
    /// for example the version record that CALLAZA_CodeListSQL fills for its caller. Nothing is
    /// written to the company here.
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
        #endregion
    }
    #endregion
}
