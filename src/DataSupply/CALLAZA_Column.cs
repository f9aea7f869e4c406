namespace CALLAZA.Base.DataSupply
{
    #region  Column
    /// <summary>
    /// One value of a CALLAZA_Row, as a string ("" for NULL).
    /// </summary>
    public class CALLAZA_Column
    {
        #region  Constructor
        internal CALLAZA_Column(string callaza_a_sValue)
        {
            callaza_i_sValue = callaza_a_sValue;
        }
        #endregion
        #region  Variables
        private string callaza_i_sValue;
        #endregion
        #region  Properties
        public string CALLAZA_p_Value { get { return callaza_i_sValue; } }
        #endregion
    }
    #endregion
}
