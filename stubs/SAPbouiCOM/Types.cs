// Stand-in for the SAP Business One UI API (SAPbouiCOM), the running client, written from the callers in src/.
// This file: the enumerations, the event arguments the client hands to the add-on, and the handler types.
namespace SAPbouiCOM
{
    #region Enumerations
    public enum BoLanguages
    {
        ln_English, ln_English_Gb, ln_English_Cy, ln_English_Sg, ln_Slovak_Sk, ln_Czech_Cz, ln_German, ln_Hungarian, ln_Polish
    }

    public enum BoAppEventTypes
    {
        aet_ShutDown, aet_CompanyChanged, aet_LanguageChanged, aet_ServerTerminition, aet_FontChanged
    }

    /// <summary>
    /// Members are numbered from zero here. In the real SAPbouiCOM enumeration they carry the
    /// client's own event codes, starting with et_ITEM_PRESSED = 1.
    /// </summary>
    public enum BoEventTypes
    {
        et_ITEM_PRESSED, et_KEY_DOWN, et_GOT_FOCUS, et_LOST_FOCUS, et_COMBO_SELECT, et_CLICK, et_DOUBLE_CLICK,
        et_MATRIX_LINK_PRESSED, et_VALIDATE, et_CHOOSE_FROM_LIST, et_FORM_LOAD, et_FORM_UNLOAD, et_FORM_ACTIVATE,
        et_FORM_DEACTIVATE, et_FORM_CLOSE, et_FORM_RESIZE, et_FORM_KEY_DOWN, et_RIGHT_CLICK, et_MENU_CLICK,
        et_FORM_DATA_ADD, et_FORM_DATA_UPDATE, et_FORM_DATA_DELETE, et_FORM_DATA_LOAD
    }

    public enum BoMessageTime
    {
        bmt_Short, bmt_Medium, bmt_Long
    }

    public enum BoStatusBarMessageType
    {
        smt_None, smt_Warning, smt_Error, smt_Success
    }

    /// <summary>Item types as the .srf writes them (item attribute "type").</summary>
    public enum BoFormItemTypes
    {
        it_BUTTON = 4, it_STATIC = 8, it_EDIT = 16, it_FOLDER = 99, it_COMBO_BOX = 113, it_CHECK_BOX = 121, it_MATRIX = 127
    }
    #endregion

    #region Event arguments
    public class MenuEvent
    {
        public string MenuUID { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }

    public class ItemEvent
    {
        public string FormUID { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool Before_Action { get; internal set; }
    }

    public class BusinessObjectInfo
    {
        public string FormUID { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }

    public class ContextMenuInfo
    {
        public string FormUID { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }
    #endregion

    #region Handler types
    public delegate void AppEventHandler(BoAppEventTypes EventType);
    public delegate void MenuEventHandler(ref MenuEvent pVal, out bool BubbleEvent);
    public delegate void ItemEventHandler(string FormUID, ref ItemEvent pVal, out bool BubbleEvent);
    public delegate void FormDataEventHandler(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
    public delegate void RightClickEventHandler(ref ContextMenuInfo eventInfo, out bool BubbleEvent);
    #endregion
}
