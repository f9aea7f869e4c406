using System.IO;
using System.Xml;
using SAPbouiCOM;
using CALLAZA.Base.AddOn;

namespace CALLAZA.Base.Form
{
    #region  Form
    /// <summary>
    /// Base class of an add-on's forms. The add-on creates its subclasses in
    /// CALLAZA_m_LoaderCallazaForms; CALLAZA_m_AssignSboForm then loads the form's .srf into the
    /// client under a UID of its own and registers the instance in CALLAZA_p_FormsCollection, where
    /// the add-on's event routing finds it. The SAP-form wrapper ("CALLAZA_SAPFORM") is never
    /// assigned and keeps its name as UID.
    /// </summary>
    public class CALLAZA_Form
    {
        #region  Constructor
        public CALLAZA_Form(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;
            callaza_i_sFormName = callaza_a_sFormName;
            callaza_i_sFormUID = callaza_a_sFormName;
            callaza_i_ParentObject = callaza_a_ParentObject;
        }
        #endregion
        // private
        #region  Variables
        private CALLAZA_AddOn callaza_i_clsAddOn;
        private string callaza_i_sFormName;
        private string callaza_i_sFormUID;
        private object callaza_i_ParentObject;
        private SAPbouiCOM.Form callaza_i_sboForm = null;
        /// <summary>
        /// The open modal child; while it is set, this form's item events are swallowed.
        /// </summary>
        private CALLAZA_Form callaza_i_clsModalChild = null;
        #endregion
        // public
        #region  Properties
        public CALLAZA_AddOn CALLAZA_p_AddOn { get { return callaza_i_clsAddOn; } }
        public string CALLAZA_p_FormUID { get { return callaza_i_sFormUID; } }
        public SAPbouiCOM.Form CALLAZA_p_SboForm { get { return callaza_i_sboForm; } }
        #endregion
        #region  Methods
        /// <summary>
        /// Loads "&lt;forms folder&gt;&lt;name&gt;.srf", lets the add-on rewrite it, gives the form
        /// the UID "&lt;name&gt;_&lt;form counter&gt;" (for example "CALLAZA_LOAD_3"), so one form
        /// can be open twice, creates it in the client and registers it under that UID.
        /// </summary>
        public virtual void CALLAZA_m_AssignSboForm()
        {
            XmlDocument callaza_l_xmlDoc = new XmlDocument();
            callaza_l_xmlDoc.LoadXml(File.ReadAllText(callaza_i_clsAddOn.CALLAZA_p_FormsDirectoryPath + callaza_i_sFormName +
                                                      callaza_i_clsAddOn.CALLAZA_p_FormSrfExtension));
            callaza_i_sFormUID = callaza_i_sFormName + "_" + callaza_i_clsAddOn.CALLAZA_p_FormCounter;
            ((XmlElement)callaza_l_xmlDoc.SelectSingleNode("Application/forms/action/form")).SetAttribute("uid", callaza_i_sFormUID);
            string callaza_l_sXml = callaza_i_clsAddOn.CALLAZA_m_AssignSboFormEvents(callaza_l_xmlDoc.OuterXml);
            callaza_i_clsAddOn.CALLAZA_p_SboApplication.LoadBatchActions(ref callaza_l_sXml);
            callaza_i_sboForm = callaza_i_clsAddOn.CALLAZA_p_SboApplication.Forms.Item(callaza_i_sFormUID);
            callaza_i_clsAddOn.CALLAZA_p_FormsCollection.Add(callaza_i_sFormUID, this);
        }

        /// <summary>
        /// Ends loading: the .srf is stored hidden, so the finished form is shown now.
        /// </summary>
        public virtual void CALLAZA_m_LoadingEnd()
        {
            if (callaza_i_sboForm != null)
            {
                callaza_i_sboForm.Visible = true;
            }
        }

        /// <summary>
        /// Makes this form the modal child of its parent form.
        /// </summary>
        public void CALLAZA_m_ModalSet()
        {
            CALLAZA_Form callaza_l_clsParent = callaza_i_ParentObject as CALLAZA_Form;
            if (callaza_l_clsParent != null)
            {
                callaza_l_clsParent.callaza_i_clsModalChild = this;
            }
        }

        /// <summary>
        /// True while a modal child is open: the event is swallowed and the child is selected.
        /// </summary>
        public bool CALLAZA_m_ModalEvent(ref ItemEvent pVal)
        {
            if (callaza_i_clsModalChild == null)
            {
                return false;
            }
            callaza_i_clsModalChild.CALLAZA_p_SboForm.Select();
            return true;
        }

        /// <summary>
        /// Called when this form closes: releases the parent if this form is its modal child.
        /// </summary>
        public void CALLAZA_m_ModalClose()
        {
            CALLAZA_Form callaza_l_clsParent = callaza_i_ParentObject as CALLAZA_Form;
            if (callaza_l_clsParent != null && callaza_l_clsParent.callaza_i_clsModalChild == this)
            {
                callaza_l_clsParent.callaza_i_clsModalChild = null;
            }
        }

        /// <summary>
        /// The handlers below let the event bubble; a subclass overrides them to decide otherwise.
        /// </summary>
        public virtual void CALLAZA_m_HandleFormEvent(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public virtual void CALLAZA_m_HandleToolBarEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public virtual void CALLAZA_m_HandleSysMenuEvent(ref SAPbouiCOM.Form callaza_a_sboForm, ref MenuEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public virtual void CALLAZA_m_HandleFormDataEvent(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public virtual void CALLAZA_m_HandleRightClickEvent(ref ContextMenuInfo ContextMenuInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion
    }
    #endregion
}
