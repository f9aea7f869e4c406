/*
 * Reads a form's .srf XML from a path and exposes the attributes of its form element
 * (Application/forms/action/form) as typed properties. Getters and setters work straight on that
 * element in memory, so nothing reaches the file until Save is called, and several changes can be
 * made before one write.
 */
using System.Globalization;
using System.IO;
using System.Xml;

namespace CALLAZA.Base.Form
{
    #region  FormFileSrf
    /// <summary>
    /// Position, size and visibility of the form in a .srf file; Save writes them back, so the
    /// form opens there when it is loaded next.
    /// </summary>
    public class CALLAZA_FormFileSrf
    {
        #region  Constructor
        public CALLAZA_FormFileSrf(string callaza_a_sPath)
        {
            callaza_i_sPath = callaza_a_sPath;
            callaza_i_xmlDoc.LoadXml(File.ReadAllText(callaza_a_sPath));
            // If the file has no such element, this field is null and every property later throws
            // when it calls the element.
            callaza_i_xmlForm = (XmlElement)callaza_i_xmlDoc.SelectSingleNode("Application/forms/action/form");
        }
        #endregion
        #region  Variables
        private string callaza_i_sPath;
        private XmlDocument callaza_i_xmlDoc = new XmlDocument();
        private XmlElement callaza_i_xmlForm;
        #endregion
        #region  Properties
        public int Left { get { return CALLAZA_m_Get("left"); } set { CALLAZA_m_Set("left", value); } }
        public int Top { get { return CALLAZA_m_Get("top"); } set { CALLAZA_m_Set("top", value); } }
        public int Width { get { return CALLAZA_m_Get("width"); } set { CALLAZA_m_Set("width", value); } }
        public int Height { get { return CALLAZA_m_Get("height"); } set { CALLAZA_m_Set("height", value); } }
        /// <summary>
        /// Only "1" counts as visible, so a missing attribute (GetAttribute gives "") reads as
        /// false. The setter always writes "1" or "0".
        /// </summary>
        public bool Visible { get { return callaza_i_xmlForm.GetAttribute("visible") == "1"; } set { callaza_i_xmlForm.SetAttribute("visible", value ? "1" : "0"); } }
        #endregion
        #region  Methods
        public void Save()
        {
            // FileMode.Create truncates an existing file, so the saved document fully replaces the
            // old content.
            using (FileStream callaza_l_Stream = new FileStream(callaza_i_sPath, FileMode.Create))
            {
                callaza_i_xmlDoc.Save(callaza_l_Stream);
            }
        }

        private int CALLAZA_m_Get(string callaza_a_sAttribute)
        {
            // A missing attribute gives "", which int.Parse rejects with a FormatException. The
            // invariant culture means a value such as "-5" or "800" parses the same on every
            // machine.
            return int.Parse(callaza_i_xmlForm.GetAttribute(callaza_a_sAttribute), CultureInfo.InvariantCulture);
        }

        private void CALLAZA_m_Set(string callaza_a_sAttribute, int callaza_a_iValue)
        {
            callaza_i_xmlForm.SetAttribute(callaza_a_sAttribute, callaza_a_iValue.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
    }
    #endregion
}
