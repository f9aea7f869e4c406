/*
 * A loading form whose message property keeps the text and pushes it at once into the form's
 * "txtMsg" item through the add-on's CALLAZA_p_Bussiness helper.
 */
using CALLAZA.Base.AddOn;

namespace CALLAZA.Base.Form
{
    #region  LOAD
    /// <summary>
    /// The library's loading form (CALLAZA_LOAD.srf): one static text "txtMsg" shows the message.
    /// </summary>
    public class CALLAZA_LOAD : CALLAZA_Form
    {
        #region  Constructor
        public CALLAZA_LOAD(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
        }
        #endregion
        #region  Variables
        private string callaza_i_sMessage = "";
        #endregion
        #region  Properties
        public string CALLAZA_p_sMessage
        {
            get { return callaza_i_sMessage; }
            set
            {
                callaza_i_sMessage = value;
                // CALLAZA_p_SboForm stays null until CALLAZA_m_AssignSboForm has run, so set the
                // message only after the form is assigned.
                CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "txtMsg", value);
            }
        }
        #endregion
    }
    #endregion
}
