using System.IO;
using System.Xml;
using SAPbouiCOM;
using CALLAZA.Base.AddOn;

namespace CALLAZA.Base.Menu
{
    #region  Menu
    /// <summary>
    /// Base class of an add-on's menu; the add-on creates its subclass in
    /// CALLAZA_m_LoaderCallazaMenu. The constructor loads "&lt;menu folder&gt;&lt;name&gt;.xml"
    /// into the client; the extended menu is "&lt;name&gt;_EXT.xml". Unloading removes the
    /// top-level entries the file adds (their submenus go with them).
    /// </summary>
    public class CALLAZA_Menu
    {
        #region  Constructor
        public CALLAZA_Menu(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sMenuName)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;
            callaza_i_sMenuUID = callaza_a_sMenuName;
            CALLAZA_m_Load("");
        }
        #endregion
        #region  Variables
        private CALLAZA_AddOn callaza_i_clsAddOn;
        private string callaza_i_sMenuUID;
        #endregion
        #region  Properties
        public CALLAZA_AddOn CALLAZA_p_AddOn { get { return callaza_i_clsAddOn; } }
        public string CALLAZA_p_MenuUID { get { return callaza_i_sMenuUID; } }
        #endregion
        #region  Methods
        public void CALLAZA_m_UnLoadCallazaMenu()
        {
            CALLAZA_m_UnLoad("");
        }

        public void CALLAZA_m_LoadCallazaExtendedMenu()
        {
            CALLAZA_m_Load("_EXT");
        }

        public void CALLAZA_m_UnLoadCallazaExtendedMenu()
        {
            CALLAZA_m_UnLoad("_EXT");
        }

        /// <summary>
        /// Lets the event bubble; a subclass overrides it to handle its entries.
        /// </summary>
        public virtual void CALLAZA_m_HandleMenuEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Entries left over from an earlier run are removed first, so loading twice does not fail.
        /// </summary>
        private void CALLAZA_m_Load(string callaza_a_sSuffix)
        {
            CALLAZA_m_UnLoad(callaza_a_sSuffix);
            string callaza_l_sXml = File.ReadAllText(CALLAZA_m_File(callaza_a_sSuffix));
            callaza_i_clsAddOn.CALLAZA_p_SboApplication.LoadBatchActions(ref callaza_l_sXml);
        }

        private void CALLAZA_m_UnLoad(string callaza_a_sSuffix)
        {
            Menus callaza_l_sboMenus = callaza_i_clsAddOn.CALLAZA_p_SboApplication.Menus;
            XmlDocument callaza_l_xmlDoc = new XmlDocument();
            callaza_l_xmlDoc.LoadXml(File.ReadAllText(CALLAZA_m_File(callaza_a_sSuffix)));
            foreach (XmlElement callaza_l_xmlMenu in callaza_l_xmlDoc.SelectNodes("Application/Menus/action[@type='add']/Menu"))
            {
                string callaza_l_sUID = callaza_l_xmlMenu.GetAttribute("UniqueID");
                if (callaza_l_sboMenus.Exists(callaza_l_sUID))
                {
                    callaza_l_sboMenus.RemoveEx(callaza_l_sUID);
                }
            }
        }

        private string CALLAZA_m_File(string callaza_a_sSuffix)
        {
            return callaza_i_clsAddOn.CALLAZA_p_MenuDirectoryPath + callaza_i_sMenuUID + callaza_a_sSuffix + callaza_i_clsAddOn.CALLAZA_p_MenuExtension;
        }
        #endregion
    }
    #endregion
}
