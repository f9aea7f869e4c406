using System.Windows.Forms;

namespace CALLAZA.Base.BaseForm
{
    #region  ValbeZaForm
    /// <summary>
    /// Invisible WinForms host of the add-on's dialogs: the dialogs run on its (STA) thread with it
    /// as the active window. It holds the text that the save dialog writes.
    /// </summary>
    public class ValbeZaForm : System.Windows.Forms.Form
    {
        #region  Constructor
        public ValbeZaForm()
        {
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.None;
            Opacity = 0;
        }
        #endregion
        #region  Variables
        private OpenFileDialog callaza_i_OpenFileDialog = new OpenFileDialog();
        private SaveFileDialog callaza_i_SaveFileDialog = new SaveFileDialog();
        private FolderBrowserDialog callaza_i_FolderBrowserDialog = new FolderBrowserDialog();
        private PrintDialog callaza_i_PrintDialog = new PrintDialog();
        private string callaza_i_sStringToSave = "";
        #endregion
        #region  Properties
        public OpenFileDialog CALLAZA_p_OpenFileDialog { get { return callaza_i_OpenFileDialog; } }
        public SaveFileDialog CALLAZA_p_SaveFileDialog { get { return callaza_i_SaveFileDialog; } }
        public FolderBrowserDialog CALLAZA_p_FolderBrowserDialog { get { return callaza_i_FolderBrowserDialog; } }
        public PrintDialog CALLAZA_p_PrintDialog { get { return callaza_i_PrintDialog; } }
        public string CALLAZA_p_StringToSave { get { return callaza_i_sStringToSave; } set { callaza_i_sStringToSave = value; } }
        #endregion
    }
    #endregion
}
