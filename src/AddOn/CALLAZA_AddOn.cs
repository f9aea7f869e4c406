/*
 * Hosts an SAP Business One UI add-on. The constructor attaches to the running client, connects
 * the DI company with retries, resolves the resource folders, reads licence and regional settings,
 * and then subscribes to the client's app, menu, item, form-data and right-click events. The
 * handlers route each event by form UID to the CALLAZA_Form wrappers looked up in the forms
 * hashtable, or to the one CALLAZA_Menu kept under "CALLAZA_SAPMENU". Subclasses supply forms and
 * menus by overriding the loader hooks, and CALLAZA_m_CreateForm first writes a free screen
 * position into the form's .srf file. Licence records are length-prefixed strings, checked against
 * a salted hash and against the company and client numbers. File, folder and print dialogs run on
 * blocking STA threads and return their results through fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using CALLAZA.Base.BaseForm;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.Form;
using CALLAZA.Base.Hash;
using CALLAZA.Base.Menu;

namespace CALLAZA.Base.AddOn
{
    using Application = SAPbouiCOM.Application;
    using Company = SAPbobsCOM.Company;
    using DataSet = System.Data.DataSet;
    using DataTable = System.Data.DataTable;
    using Form = SAPbouiCOM.Form;

    #region  AddOn
    /// <summary>
    /// Meant to be subclassed. The virtual loaders return null in the base, so without overrides
    /// only the loading form can be created and no menu exists. Most state lives in shared mutable
    /// fields, such as the current form, the dialog results and the message buffer, and any method
    /// may overwrite them. The dialog worker threads touch those fields only while the calling
    /// thread waits in Join.
    /// </summary>
    public class CALLAZA_AddOn
    {
        #region  Constructor
        /// <summary>
        /// Order matters here. The business object and the message paths are set before
        /// CALLAZA_Lang receives the instance. The DI connection must succeed before anything that
        /// reads database settings, such as the reports folder, the licence and the regional
        /// formats. Events are subscribed last, so no handler can run before setup is complete. The
        /// directory arguments are folder names relative to the start-up path. Any failure removes
        /// a loaded menu, releases the client COM object, shows the message and rethrows.
        /// </summary>
        public CALLAZA_AddOn(string callaza_a_sAddOnName, string callaza_a_sAddOnPrefix, string callaza_a_sConnectMode, string
                             callaza_a_sApplicationStartUpPath, string callaza_a_sFormsDirectory,
                         string callaza_a_sMenuDirectory, string callaza_a_sCodeListDirectory,
                         string callaza_a_sHelpDirectory, string callaza_a_sMessagesDirectory,
                         string callaza_a_sReportsDirectory, string callaza_a_sRptDirectory, string callaza_a_sSchemaDirectory,
                         string callaza_a_sSqlSourceDirectory, string callaza_a_sImagesDirectory,
                         string callaza_a_sTemplatesDirectory,
                         string callaza_a_sPrefixNamespace2, string callaza_a_sAddOnCode, int callaza_a_iTablePrefix)
        {
            // The forms and reports source names are stored bare here. Later in this constructor
            // the forms and Rpt names get a language segment, while the reports name keeps none.
            callaza_i_sAddOnName = callaza_a_sAddOnName;
            callaza_i_sAddOnCode = callaza_a_sAddOnCode;
            callaza_i_sAddOnPrefix = callaza_a_sAddOnPrefix;
            callaza_i_sConnectMode = callaza_a_sConnectMode;
            // Every derived path is built by plain concatenation, so the start-up path gets its
            // trailing backslash here once. For example, "C:\AddOn" becomes "C:\AddOn\", and a
            // menu folder "Menu" then gives "C:\AddOn\Menu\".
            callaza_i_sAddOnStartUpPath = callaza_a_sApplicationStartUpPath + @"\";
            callaza_i_sFormsDirectorySrc = callaza_a_sFormsDirectory;
            callaza_i_sMenuDirectory = callaza_a_sMenuDirectory;
            callaza_i_sCodeListDirectory = callaza_a_sCodeListDirectory;
            callaza_i_sHelpDirectory = callaza_a_sHelpDirectory;
            callaza_i_sMessagesDirectory = callaza_a_sMessagesDirectory;
            callaza_i_sReportsDirectorySrc = callaza_a_sReportsDirectory;
            callaza_i_sRptDirectory = callaza_a_sRptDirectory;
            callaza_i_sSchemaDirectory = callaza_a_sSchemaDirectory;
            callaza_i_sSqlSourceDirectory = callaza_a_sSqlSourceDirectory;
            callaza_i_sImagesDirectory = callaza_a_sImagesDirectory;
            callaza_i_sTemplatesDirectory = callaza_a_sTemplatesDirectory;
            callaza_i_sPrefixNamespace2 = callaza_a_sPrefixNamespace2;
            callaza_i_iTablePrefix = callaza_a_iTablePrefix;

            // An empty folder name leaves the matching path null. Anything later built from that
            // path starts at the file name itself, for example the messages XML path becomes just
            // "CALLAZA_Messages.xml".
            if (callaza_i_sMenuDirectory != "")
            {
                callaza_i_sMenuDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sMenuDirectory + @"\";
            }
            if (callaza_i_sCodeListDirectory != "")
            {
                callaza_i_sCodeListDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sCodeListDirectory + @"\";
                // The Udf path nests under the code list path, for example
                // "C:\AddOn\CodeList\Udf\". With an empty code list folder it keeps its ""
                // initialiser, while the other paths stay null.
                callaza_i_sCodeListUdfDirectoryPath = callaza_i_sCodeListDirectoryPath + @"Udf\";
            }
            if (callaza_i_sHelpDirectory != "")
            {
                callaza_i_sHelpDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sHelpDirectory + @"\";
            }
            if (callaza_i_sMessagesDirectory != "")
            {
                callaza_i_sMessagesDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sMessagesDirectory + @"\";
            }
            if (callaza_i_sRptDirectory != "")
            {
                callaza_i_sRptDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sRptDirectory + @"\";
            }
            if (callaza_i_sSchemaDirectory != "")
            {
                callaza_i_sSchemaDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sSchemaDirectory + @"\";
            }
            if (callaza_i_sSqlSourceDirectory != "")
            {
                callaza_i_sSqlSourceDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sSqlSourceDirectory + @"\";
            }
            if (callaza_i_sImagesDirectory != "")
            {
                callaza_i_sImagesDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sImagesDirectory + @"\";
            }
            if (callaza_i_sTemplatesDirectory != "")
            {
                callaza_i_sTemplatesDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sTemplatesDirectory + @"\";
            }

            try
            {
                // Stored once and applied by CALLAZA_m_SetCultureInfoUS. The parse methods call
                // it, so "." is the decimal separator whatever the Windows regional settings say.
                callaza_i_ciCultureInfo = new CultureInfo("en-US");
                // Both collections are keyed by UID: forms by client form UID, and menus by
                // CALLAZA_p_MenuUID. The event handlers look wrappers up in them.
                callaza_i_htFormsCollection = new Hashtable();
                callaza_i_htMenuCollection = new Hashtable();
                // Counters start at zero for each instance. They count create attempts adjusted
                // for failures, not forms currently open.
                callaza_i_lFormCounter = 0;
                callaza_i_lMenuCounter = 0;
                // The table names are namespace + prefix + suffix. Table prefix mode 2 uses the
                // add-on code, and any other value uses the add-on prefix. For example, namespace
                // "CALLAZA_" with prefix "AB" gives "CALLAZA_ABNAS" and "CALLAZA_ABMODUL". A
                // non-empty second namespace replaces the default "CALLAZA_".
                if (callaza_i_sPrefixNamespace2 != "")
                {
                    // With table prefix mode 2, add-on code "XY" and second namespace "ABC_", this
                    // gives "ABC_XYNAS" and "ABC_XYMODUL".
                    callaza_i_sTableNAS = callaza_i_sPrefixNamespace2 +
                                       (callaza_i_iTablePrefix == 2 ? callaza_i_sAddOnCode : callaza_i_sAddOnPrefix) +
                                       @"NAS";
                    callaza_i_sTableMODUL = callaza_i_sPrefixNamespace2 +
                                         (callaza_i_iTablePrefix == 2 ? callaza_i_sAddOnCode : callaza_i_sAddOnPrefix) +
                                         @"MODUL";
                }
                else
                {
                    callaza_i_sTableNAS = callaza_i_sPrefixNamespace +
                                       (callaza_i_iTablePrefix == 2 ? callaza_i_sAddOnCode : callaza_i_sAddOnPrefix) +
                                       @"NAS";
                    callaza_i_sTableMODUL = callaza_i_sPrefixNamespace +
                                         (callaza_i_iTablePrefix == 2 ? callaza_i_sAddOnCode : callaza_i_sAddOnPrefix) +
                                         @"MODUL";
                }
                // Connects through the connection string read from the command line. Everything
                // below needs the resulting application object, so a failure here goes straight to
                // the cleanup in the catch.
                CALLAZA_m_GetSapApplication(out callaza_i_sboApplication);
                // Read from the UI application, which works before any DI company exists.
                callaza_i_sCompanyName = callaza_i_sboApplication.Company.Name;
                // Later steps reach the database only through CALLAZA_p_Bussiness, so it is
                // created before any of them.
                callaza_i_clsBussiness = new CALLAZA_Bussiness(this);
                callaza_i_sMessagesFileXML = callaza_i_sMessagesDirectoryPath + callaza_i_sMessagesFile + callaza_i_sMessagesExtension;
                callaza_i_sMessagesFileXSD = callaza_i_sSchemaDirectoryPath + callaza_i_sMessagesFile + callaza_i_sSchemaExtension;
                // The message file paths are assigned just above, so CALLAZA_Lang sees their final
                // values when it receives this instance. The language code it sets is used for the
                // folder suffixes below.
                CALLAZA_Lang.CALLAZA_m_Initialize(this);
                CALLAZA_Lang.CALLAZA_m_SetLanguageSpec();
                // The report and form folders get the current language code as a last segment, for
                // example "Rpt" becomes "Rpt\sk". CALLAZA_m_LanguageChanged later swaps only that
                // last segment, so it relies on this backslash being present.
                callaza_i_sRptDirectory = callaza_i_sRptDirectory + @"\" + CALLAZA_Lang.CALLAZA_p_MessagesLng;
                // Rebuilt from the suffixed name. CALLAZA_m_LanguageChanged rebuilds it in the
                // same way after swapping the last segment.
                callaza_i_sRptDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sRptDirectory + @"\";
                // Connects the DI company, retrying once a second up to 180 times. A final failure
                // throws into the catch below. The calls after this one read database settings, so
                // they must stay after it.
                CALLAZA_m_CompanyTestConnectivity();
                // USERPROFILE, or "" when it is unset. An empty value sends forms and reports to
                // the install folders instead of per-user copies.
                callaza_i_sUserProfileTemp = CALLAZA_m_GetTempVariable();
                // The per-user forms path is not set here. CALLAZA_p_FormsDirectoryPath stays null
                // until CALLAZA_m_HandleUserForms(true) runs, and that method needs
                // CALLAZA_p_AddOnVersion to be set first.
                callaza_i_sFormsDirectorySrc = callaza_i_sFormsDirectorySrc + @"\" + CALLAZA_Lang.CALLAZA_p_MessagesLng;
                callaza_i_sFormsDirectorySrcPath = callaza_i_sAddOnStartUpPath + callaza_i_sFormsDirectorySrc + @"\";
                // Unlike the Rpt and Forms folders, the reports source folder gets no language
                // segment.
                callaza_i_sReportsDirectorySrcPath = callaza_i_sAddOnStartUpPath + callaza_i_sReportsDirectorySrc + @"\";
                // Uses the connected company to read U_CALLAZA_OUT, and the user profile read just
                // above.
                CALLAZA_m_HandleUserReports();
                // With true, the client's installation, system and hardware-key numbers are read
                // from the client form only when the database holds no decrypted licence record.
                // Otherwise they come from the stored record.
                CALLAZA_m_GetSboLicence(true);
                // Caches the date, time and number separators. Nothing in this class refreshes
                // them later.
                CALLAZA_m_HandleVseobecneNastavenia();
                // Each flag is set right after its subscription and is exposed through the
                // matching CALLAZA_p_Registered property.
                callaza_i_sboApplication.AppEvent += CALLAZA_m_Application_AppEvent; callaza_i_bRegisteredAppEvent = true;
                callaza_i_sboApplication.MenuEvent += CALLAZA_m_Application_MenuEvent; callaza_i_bRegisteredMenuEvent = true;
                callaza_i_sboApplication.ItemEvent += CALLAZA_m_Application_ItemEvent; callaza_i_bRegisteredItemEvent = true;
                callaza_i_sboApplication.FormDataEvent += CALLAZA_m_Application_FormDataEvent; callaza_i_bRegisteredFormDataEvent = true;
                callaza_i_sboApplication.RightClickEvent += CALLAZA_m_Application_RightClickEvent; callaza_i_bRegisteredRightClickEvent = true;
            }
            catch (Exception callaza_a_e)
            {
                // Cleanup on failure. A loaded menu is removed, and the client application is
                // released so its COM reference is not kept. The message is shown before the
                // exception is rethrown to the creator.
                CALLAZA_m_DeleteMenu();
                if (callaza_i_sboApplication != null)
                {
                    if (Marshal.IsComObject(callaza_i_sboApplication)) Marshal.ReleaseComObject(callaza_i_sboApplication);
                    callaza_i_sboApplication = null;
                }
                MessageBox.Show(callaza_a_e.Message);
                throw callaza_a_e;
            }
        }

        #endregion
        // private
        #region  Variables
        private CultureInfo callaza_i_ciCultureInfo;
        private string callaza_i_sUserName;
        private string callaza_i_sAddOnName;
        private string callaza_i_sAddOnStartUpPath;
        /// <summary>
        /// Source name used for the CALLAZA_Lang message lookups, as the message-box source and as
        /// the log prefix.
        /// </summary>
        private string callaza_i_sBaseFormName = "CALLAZA_AddOn";
        /// <summary>
        /// Status bar text built by appending through CALLAZA_p_Message. The display methods reset
        /// it to null after each message.
        /// </summary>
        private string callaza_i_sMessage = "";
        /// <summary>
        /// Any value other than "RELEASE" makes CALLAZA_m_HandleUserForms delete and rebuild the
        /// cached form folder on init. "DEBUGDF" also turns on menu-event tracing.
        /// </summary>
        private string callaza_i_sApplicationMode = "RELEASE";
        /// <summary>
        /// Target file for CALLAZA_m_LogMsgWrite, opened in append mode once per line. It is used
        /// only while CALLAZA_p_LogMsg is true.
        /// </summary>
        private string callaza_i_sLogMsgFile = "";
        /// <summary>
        /// Writer for the DEBUGDF menu trace. It is supplied through CALLAZA_p_LogDEBUGDF and is
        /// never opened or closed here.
        /// </summary>
        private StreamWriter callaza_i_swLogDEBUGDF = null;
        private bool callaza_i_bLogMsg = false;
        /// <summary>
        /// Cached machine label. It is computed on the first log write and padded to 20 characters,
        /// so the log columns line up.
        /// </summary>
        private string callaza_i_sMachine = "";
        /// <summary>
        /// The default table and field namespace. Its underscore-free form ("CALLAZA") also names
        /// the per-user cache root folder.
        /// </summary>
        private string callaza_i_sPrefixNamespace = "CALLAZA_";
        private string callaza_i_sPrefixNamespace2 = "";
        /// <summary>
        /// Value 2 builds the table names from the add-on code. Any other value uses the add-on
        /// prefix.
        /// </summary>
        private int callaza_i_iTablePrefix = 1;
        /// <summary>
        /// Set once in the constructor from the namespace and prefix, following the naming rule
        /// described there.
        /// </summary>
        private string callaza_i_sTableNAS = "";
        private string callaza_i_sTableMODUL = "";
        /// <summary>
        /// "B" reuses the client's own DI company. Any other value makes CALLAZA_m_CompanyConnect
        /// create a new Company and log in through the client's connection context.
        /// </summary>
        private string callaza_i_sConnectMode = "";
        private Hashtable callaza_i_htModuls = new Hashtable();
        private Hashtable callaza_i_htSubModuls = new Hashtable();
        /// <summary>
        /// The USERPROFILE value. "" means there are no per-user copies of forms and reports.
        /// </summary>
        private string callaza_i_sUserProfileTemp = "";
        private bool callaza_i_bSecurity = false;
        private bool callaza_i_bVerifyLicence = true;
        /// <summary>
        /// Licence start and end dates as digit strings. CALLAZA_m_Verify1Licence compares them as
        /// Int32 values, so they must parse as integers.
        /// </summary>
        private string callaza_i_sDFLicenceFrom = "";
        private string callaza_i_sDFLicenceTo = "";
        /// <summary>
        /// Client numbers that CALLAZA_m_ParseLicenceDFL compares against the licence file, and
        /// that are also part of the licence hash input.
        /// </summary>
        private string callaza_i_sSBOInstallationNumber = "";
        private string callaza_i_sSBOSystemNumber = "";
        private string callaza_i_sSBOHardwareKeyNumber = "";
        private string callaza_i_sDFLicenceACOD = "";
        private string callaza_i_sDFLicenceICO = "";
        /// <summary>
        /// Company identifier read from the admin info field AdditionalIdNumber in
        /// CALLAZA_m_GetSboLicence. It is also part of the licence file name.
        /// </summary>
        private string callaza_i_sCompanyICO = "";
        /// <summary>
        /// One wrapper per open form, keyed by client form UID. The item handler removes an entry
        /// after its form closes.
        /// </summary>
        private Hashtable callaza_i_htFormsCollection;
        /// <summary>
        /// Per-user forms folder, set only by CALLAZA_m_HandleUserForms(true). It is null until
        /// then, and path concatenations then start at the file name.
        /// </summary>
        private string callaza_i_sFormsDirectoryPath;
        private string callaza_i_sFormsDirectorySrc;
        private string callaza_i_sFormsDirectorySrcPath;
        private string callaza_i_sFormSrfExtension = ".srf";
        private string callaza_i_sFormDataSourceExtension = "_ds.xml";
        /// <summary>
        /// Incremented before each create attempt. It is decremented again when the attempt fails
        /// or when no SAP form wrapper is built.
        /// </summary>
        private long callaza_i_lFormCounter;
        /// <summary>
        /// One entry per created menu, keyed by its UID. The menu handler reads only the
        /// "CALLAZA_SAPMENU" key.
        /// </summary>
        private Hashtable callaza_i_htMenuCollection;
        private string callaza_i_sMenuDirectory;
        private string callaza_i_sMenuDirectoryPath;
        private string callaza_i_sMenuExtension = ".xml";
        private long callaza_i_lMenuCounter;
        private string callaza_i_sAddOnCode;
        private string callaza_i_sAddOnPrefix;
        private string callaza_i_sCompanyFileVersion;
        private bool callaza_i_bTransactional = false;
        private bool callaza_i_bAddonVersionChanged = false;
        private string callaza_i_sCompanySPFileVersion;
        private string callaza_i_sCompanyOBFileVersion;
        private bool callaza_i_bCompanyTestOK = false;
        private bool callaza_i_bCompanySPTestOK = false;
        private bool callaza_i_bCompanyOBTestOK = false;
        private bool callaza_i_bCompanyCLTestOK = false;
        private bool callaza_i_bAddOnAllOK = false;
        /// <summary>
        /// Encoding for CALLAZA_m_SaveDialog. Null lets StreamWriter use its default, UTF-8 without
        /// a byte order mark.
        /// </summary>
        private Encoding callaza_i_Encoding = null;
        private string callaza_i_sAddOnOwner;
        private string callaza_i_sAddOnVersion;
        private string callaza_i_sCodeListDirectory;
        private string callaza_i_sCodeListDirectoryPath;
        private string callaza_i_sCodeListUdfDirectoryPath = "";
        private string callaza_i_sCodeListExtension = ".xml";
        private string callaza_i_sCompanyName = "";
        private string callaza_i_sCompanyCLVersionRef = "";
        private string callaza_i_sCompanyCLVersionCur = "";
        private CALLAZA_Form callaza_i_clsForm = null;
        /// <summary>
        /// Last wrapper picked by the item or menu routing, exposed through CALLAZA_p_CurrentForm.
        /// </summary>
        private CALLAZA_Form callaza_i_clsCurrentForm = null;
        private CALLAZA_Form callaza_i_clsCurrentFormCALLAZA = null;
        /// <summary>
        /// Last SAP form wrapper created. It receives events for untracked forms whose UID contains
        /// "F_", and right-click events for any untracked form.
        /// </summary>
        private CALLAZA_Form callaza_i_clsCurrentFormSAP = null;
        private CALLAZA_Form callaza_i_FormTemporary = null;
        private CALLAZA_Menu callaza_i_clsMenu = null;
        private CALLAZA_Menu callaza_i_clsCurrentMenu = null;
        private CALLAZA_Bussiness callaza_i_clsBussiness = null;
        private string callaza_i_sHelpDirectory;
        private string callaza_i_sHelpDirectoryPath;
        private string callaza_i_sHelpExtension = ".xml";
        /// <summary>
        /// Client UI application from the constructor. It is released and nulled only when
        /// construction fails.
        /// </summary>
        private Application callaza_i_sboApplication = null;
        /// <summary>
        /// DI company. Each CALLAZA_m_CompanyConnect call replaces it, and
        /// CALLAZA_m_CompanyDisconnect sets it to null.
        /// </summary>
        private Company callaza_i_sboCompany = null;
        private Form callaza_i_sboFormTemporary = null;
        private bool callaza_i_bLngSpecTestOK = false;
        private string callaza_i_sLngSpecTestError = "";
        /// <summary>
        /// Suffix appended to "CLCreate" in CALLAZA_m_TestCompany to pick the per-language create
        /// column, for example "SK" gives "CLCreateSK".
        /// </summary>
        private string callaza_i_sLngSpecCL;
        private string callaza_i_sMessagesDirectory;
        private string callaza_i_sMessagesDirectoryPath;
        private string callaza_i_sMessagesExtension = ".xml";
        /// <summary>
        /// Base name shared by the messages XML and its XSD. The constructor adds the folder and
        /// the extension.
        /// </summary>
        private string callaza_i_sMessagesFile = "CALLAZA_Messages";
        private string callaza_i_sMessagesFileXML;
        private string callaza_i_sMessagesFileXSD;
        /// <summary>
        /// Dialog inputs and results pass through these fields because the dialog methods run as
        /// ThreadStart delegates, which take no parameters and return nothing.
        /// </summary>
        private string callaza_i_sOpenFileName = "";
        private string callaza_i_sOpenFileDialogInitialDirectory = "";
        private string callaza_i_sOpenFileDialogFilter = "";
        private string callaza_i_sReportsDirectoryPath;
        private string callaza_i_sReportsDirectorySrc;
        private string callaza_i_sReportsDirectorySrcPath;
        private string callaza_i_sRptDirectory;
        private string callaza_i_sRptDirectoryPath;
        private string callaza_i_sRptExtension = ".rpt";
        private string callaza_i_sSaveFileName = "";
        private string callaza_i_sSaveFileDialogInitialDirectory = "";
        private string callaza_i_sSaveFileDialogFilter = "";
        private string callaza_i_sSchemaDirectory;
        private string callaza_i_sSchemaDirectoryPath;
        private string callaza_i_sSchemaExtension = ".xsd";
        private string callaza_i_sStringToSave = "";
        private string callaza_i_sSqlSourceDirectory;
        private string callaza_i_sSqlSourceDirectoryPath;
        private string callaza_i_sSqlSourceExtension = ".xml";
        private string callaza_i_sImagesDirectory;
        private string callaza_i_sImagesDirectoryPath;
        private string callaza_i_sTemplatesDirectory;
        private string callaza_i_sTemplatesDirectoryPath;
        private Environment.SpecialFolder callaza_i_enumFolderBrowserDialogRootFolder;
        private string callaza_i_sDescription = "";
        private string callaza_i_sSelectedPath = "";
        private string callaza_i_sPrinterName = "";
        private string callaza_i_sDateFormat = "";
        private string callaza_i_sDateSeparator = "";
        private string callaza_i_sTimeFormat = "";
        private string callaza_i_sThousandSeparator = "";
        private string callaza_i_sDecimalSeparator = "";
        /// <summary>
        /// Cascade step and overlap threshold in pixels for placing new forms. Two forms closer
        /// than 32 px on both axes count as overlapping.
        /// </summary>
        private int callaza_i_iOffsetPosX = 32;
        private int callaza_i_iOffsetPosY = 32;
        private bool callaza_i_bRegisteredAppEvent = false;
        private bool callaza_i_bRegisteredMenuEvent = false;
        private bool callaza_i_bRegisteredItemEvent = false;
        private bool callaza_i_bRegisteredFormDataEvent = false;
        private bool callaza_i_bRegisteredRightClickEvent = false;

        #endregion
        // public
        #region  Properties
        public string CALLAZA_p_AddOnOwner { get { return callaza_i_sAddOnOwner; } set { callaza_i_sAddOnOwner = value; } }
        public string CALLAZA_p_AddOnVersion { get { return callaza_i_sAddOnVersion; } set { callaza_i_sAddOnVersion = value; } }
        public string CALLAZA_p_UserName { get { return callaza_i_sUserName; } set { callaza_i_sUserName = value; } }
        public string CALLAZA_p_AddOnName { get { return callaza_i_sAddOnName; } }
        public string CALLAZA_p_AddOnStartUpPath { get { return callaza_i_sAddOnStartUpPath; } }
        public string CALLAZA_p_AddOnCode { get { return callaza_i_sAddOnCode; } set { callaza_i_sAddOnCode = value; } }
        public string CALLAZA_p_AddOnPrefix { get { return callaza_i_sAddOnPrefix; } set { callaza_i_sAddOnPrefix = value; } }
        public string CALLAZA_p_LngSpecCL { get { return callaza_i_sLngSpecCL; } set { callaza_i_sLngSpecCL = value; } }
        public string CALLAZA_p_PrefixNamespace { get { return callaza_i_sPrefixNamespace; } }
        public string CALLAZA_p_PrefixNamespace2 { get { return callaza_i_sPrefixNamespace2; } }
        public int CALLAZA_p_TablePrefix { get { return callaza_i_iTablePrefix; } }
        public string CALLAZA_p_TableNAS { get { return callaza_i_sTableNAS; } }
        public string CALLAZA_p_TableMODUL { get { return callaza_i_sTableMODUL; } }
        public Hashtable CALLAZA_p_Moduls { get { return callaza_i_htModuls; } set { callaza_i_htModuls = value; } }
        public Hashtable CALLAZA_p_SubModuls { get { return callaza_i_htSubModuls; } set { callaza_i_htSubModuls = value; } }
        /// <summary>
        /// Assigning null clears the text, and any other value, "" included, is appended. Setting
        /// "A" and then "B" reads "AB". Appending after a reset works because null + "A" is "A".
        /// </summary>
        public string CALLAZA_p_Message { get { return callaza_i_sMessage; } set { if (value == null) callaza_i_sMessage = value; else callaza_i_sMessage += value; } }
        public string CALLAZA_p_ApplicationMode { get { return callaza_i_sApplicationMode; } set { callaza_i_sApplicationMode = value; } }
        public StreamWriter CALLAZA_p_LogDEBUGDF { get { return callaza_i_swLogDEBUGDF; } set { callaza_i_swLogDEBUGDF = value; } }
        public bool CALLAZA_p_LogMsg { get { return callaza_i_bLogMsg; } set { callaza_i_bLogMsg = value; } }
        public string CALLAZA_p_LogMsgFile { get { return callaza_i_sLogMsgFile; } set { callaza_i_sLogMsgFile = value; } }
        public bool CALLAZA_p_Sec { get { return callaza_i_bSecurity; } set { callaza_i_bSecurity = value; } }
        public bool CALLAZA_p_VerifyLicence { get { return callaza_i_bVerifyLicence; } set { callaza_i_bVerifyLicence = value; } }
        public string CALLAZA_p_FormsDirectoryPath { get { return callaza_i_sFormsDirectoryPath; } }
        public string CALLAZA_p_FormSrfExtension { get { return callaza_i_sFormSrfExtension; } }
        public string CALLAZA_p_FormDataSourceExtension { get { return callaza_i_sFormDataSourceExtension; } }
        public Hashtable CALLAZA_p_FormsCollection { get { return callaza_i_htFormsCollection; } }
        public long CALLAZA_p_FormCounter { get { return callaza_i_lFormCounter; } }
        public CALLAZA_Form CALLAZA_p_Form { get { return callaza_i_clsForm; } set { callaza_i_clsForm = value; } }
        public CALLAZA_Form CALLAZA_p_CurrentForm { get { return callaza_i_clsCurrentForm; } set { callaza_i_clsCurrentForm = value; } }
        public CALLAZA_Form CALLAZA_p_FormTemporary { get { return callaza_i_FormTemporary; } set { callaza_i_FormTemporary = value; } }
        public string CALLAZA_p_MenuDirectory { get { return callaza_i_sMenuDirectory; } }
        public string CALLAZA_p_MenuDirectoryPath { get { return callaza_i_sMenuDirectoryPath; } }
        public string CALLAZA_p_MenuExtension { get { return callaza_i_sMenuExtension; } }
        public Hashtable CALLAZA_p_MenuCollection { get { return callaza_i_htMenuCollection; } }
        public long CALLAZA_p_MenuCounter { get { return callaza_i_lMenuCounter; } }
        public CALLAZA_Menu CALLAZA_p_Menu { get { return callaza_i_clsMenu; } set { callaza_i_clsMenu = value; } }
        public CALLAZA_Menu CALLAZA_p_CurrentMenu { get { return callaza_i_clsCurrentMenu; } }
        public CALLAZA_Bussiness CALLAZA_p_Bussiness { get { return callaza_i_clsBussiness; } }
        public bool CALLAZA_p_AddonVersionChanged { get { return callaza_i_bAddonVersionChanged; } set { callaza_i_bAddonVersionChanged = value; } }
        public string CALLAZA_p_CompanyFileVersion { get { return callaza_i_sCompanyFileVersion; } set { callaza_i_sCompanyFileVersion = value; } }
        public string CALLAZA_p_CompanySPFileVersion { get { return callaza_i_sCompanySPFileVersion; } set { callaza_i_sCompanySPFileVersion = value; } }
        public string CALLAZA_p_CompanyOBFileVersion { get { return callaza_i_sCompanyOBFileVersion; } set { callaza_i_sCompanyOBFileVersion = value; } }
        public string CALLAZA_p_CompanyCLVersionRef { get { return callaza_i_sCompanyCLVersionRef; } set { callaza_i_sCompanyCLVersionRef = value; } }
        public string CALLAZA_p_CompanyCLVersionCur { get { return callaza_i_sCompanyCLVersionCur; } set { callaza_i_sCompanyCLVersionCur = value; } }
        public string CALLAZA_p_CompanyName { get { return callaza_i_sCompanyName; } set { callaza_i_sCompanyName = value; } }
        public bool CALLAZA_p_CompanyTestOK { get { return callaza_i_bCompanyTestOK; } set { callaza_i_bCompanyTestOK = value; } }
        public bool CALLAZA_p_CompanySPTestOK { get { return callaza_i_bCompanySPTestOK; } set { callaza_i_bCompanySPTestOK = value; } }
        public bool CALLAZA_p_CompanyOBTestOK { get { return callaza_i_bCompanyOBTestOK; } set { callaza_i_bCompanyOBTestOK = value; } }
        public bool CALLAZA_p_CompanyCLTestOK { get { return callaza_i_bCompanyCLTestOK; } set { callaza_i_bCompanyCLTestOK = value; } }
        public bool CALLAZA_p_AddOnAllOK { get { return callaza_i_bAddOnAllOK; } set { callaza_i_bAddOnAllOK = value; } }
        public bool CALLAZA_p_Transactional { get { return callaza_i_bTransactional; } }
        public string CALLAZA_p_SchemaDirectory { get { return callaza_i_sSchemaDirectory; } }
        public string CALLAZA_p_SchemaDirectoryPath { get { return callaza_i_sSchemaDirectoryPath; } }
        public string CALLAZA_p_SchemaExtension { get { return callaza_i_sSchemaExtension; } }
        public string CALLAZA_p_CodeListDirectory { get { return callaza_i_sCodeListDirectory; } }
        public string CALLAZA_p_CodeListDirectoryPath { get { return callaza_i_sCodeListDirectoryPath; } }
        public string CALLAZA_p_CodeListUdfDirectoryPath { get { return callaza_i_sCodeListUdfDirectoryPath; } }
        public string CALLAZA_p_CodeListExtension { get { return callaza_i_sCodeListExtension; } }
        public string CALLAZA_p_ReportsDirectoryPath { get { return callaza_i_sReportsDirectoryPath; } }
        public string CALLAZA_p_RptDirectory { get { return callaza_i_sRptDirectory; } }
        public string CALLAZA_p_RptDirectoryPath { get { return callaza_i_sRptDirectoryPath; } }
        public string CALLAZA_p_RptExtension { get { return callaza_i_sRptExtension; } }
        public string CALLAZA_p_SqlSourceDirectory { get { return callaza_i_sSqlSourceDirectory; } }
        public string CALLAZA_p_SqlSourceDirectoryPath { get { return callaza_i_sSqlSourceDirectoryPath; } }
        public string CALLAZA_p_SqlSourceExtension { get { return callaza_i_sSqlSourceExtension; } }
        public string CALLAZA_p_HelpDirectory { get { return callaza_i_sHelpDirectory; } }
        public string CALLAZA_p_HelpDirectoryPath { get { return callaza_i_sHelpDirectoryPath; } }
        public string CALLAZA_p_HelpExtension { get { return callaza_i_sHelpExtension; } }
        public string CALLAZA_p_ImagesDirectory { get { return callaza_i_sImagesDirectory; } }
        public string CALLAZA_p_ImagesDirectoryPath { get { return callaza_i_sImagesDirectoryPath; } }
        public string CALLAZA_p_MessagesFileXML { get { return callaza_i_sMessagesFileXML; } }
        public string CALLAZA_p_MessagesFileXSD { get { return callaza_i_sMessagesFileXSD; } }
        public string CALLAZA_p_TemplatesDirectory { get { return callaza_i_sTemplatesDirectory; } }
        public string CALLAZA_p_TemplatesDirectoryPath { get { return callaza_i_sTemplatesDirectoryPath; } }
        public string CALLAZA_p_OpenFileName { get { return callaza_i_sOpenFileName; } }
        public string CALLAZA_p_FolderBrowserSelectedPath { get { return callaza_i_sSelectedPath; } }
        public Application CALLAZA_p_SboApplication { get { return callaza_i_sboApplication; } }
        public Company CALLAZA_p_SboCompany { get { return callaza_i_sboCompany; } }
        public Form CALLAZA_p_SboFormTemporary { get { return callaza_i_sboFormTemporary; } set { callaza_i_sboFormTemporary = value; } }
        public bool CALLAZA_p_RegisteredAppEvent { get { return callaza_i_bRegisteredAppEvent; } }
        public bool CALLAZA_p_RegisteredMenuEvent { get { return callaza_i_bRegisteredMenuEvent; } }
        public bool CALLAZA_p_RegisteredItemEvent { get { return callaza_i_bRegisteredItemEvent; } }
        public bool CALLAZA_p_RegisteredFormDataEvent { get { return callaza_i_bRegisteredFormDataEvent; } }
        public bool CALLAZA_p_RegisteredRightClickEvent { get { return callaza_i_bRegisteredRightClickEvent; } }
        public string CALLAZA_p_DateFormat { get { return callaza_i_sDateFormat; } }
        public string CALLAZA_p_DateSeparator { get { return callaza_i_sDateSeparator; } }
        public string CALLAZA_p_TimeFormat { get { return callaza_i_sTimeFormat; } }
        public string CALLAZA_p_ThousandSeparator { get { return callaza_i_sThousandSeparator; } }
        public string CALLAZA_p_DecimalSeparator { get { return callaza_i_sDecimalSeparator; } }
        public string CALLAZA_p_DFLicenceFrom { get { return callaza_i_sDFLicenceFrom; } }
        public string CALLAZA_p_DFLicenceTo { get { return callaza_i_sDFLicenceTo; } }
        public string CALLAZA_p_SBOInstallationNumber { get { return callaza_i_sSBOInstallationNumber; } }
        public string CALLAZA_p_SBOSystemNumber { get { return callaza_i_sSBOSystemNumber; } }
        public string CALLAZA_p_SBOHardwareKeyNumber { get { return callaza_i_sSBOHardwareKeyNumber; } }
        public string CALLAZA_p_DFLicenceACOD { get { return callaza_i_sDFLicenceACOD; } }
        public string CALLAZA_p_DFLicenceICO { get { return callaza_i_sDFLicenceICO; } }
        public string CALLAZA_p_CompanyICO { get { return callaza_i_sCompanyICO; } set { callaza_i_sCompanyICO = value; } }
        public bool CALLAZA_p_LngSpecTestOK { get { return callaza_i_bLngSpecTestOK; } set { callaza_i_bLngSpecTestOK = value; } }
        public string CALLAZA_p_LngSpecTestError { get { return callaza_i_sLngSpecTestError; } set { callaza_i_sLngSpecTestError = value; } }
        #endregion
        #region  Methods
        /// <summary>
        /// Creates the "CALLAZA_LOAD" form through the non-modal path, so it is centred on the
        /// desktop, and sets its message text. The cast throws if the created form is not a
        /// CALLAZA_LOAD. It also throws when creation failed and left no form.
        /// </summary>
        public CALLAZA_LOAD CALLAZA_m_CreateLoadingForm(string callaza_a_sMessage, Object callaza_a_ParentObject)
        {
            CALLAZA_LOAD callaza_l_CALLAZA_Load = (CALLAZA_LOAD)CALLAZA_m_CreateForm("CALLAZA_LOAD", callaza_a_ParentObject);
            callaza_l_CALLAZA_Load.CALLAZA_p_sMessage = callaza_a_sMessage;
            return callaza_l_CALLAZA_Load;
        }

        /// <summary>
        /// Client desktop size, used to keep forms on screen.
        /// </summary>
        private int CALLAZA_p_DeskWidth { get { return callaza_i_sboApplication.Desktop.Width; } }
        private int CALLAZA_p_DeskHeight { get { return callaza_i_sboApplication.Desktop.Height; } }
        /// <summary>
        /// Cascade start: 8 px right of the first form of type "169" and 16 px below its top. With
        /// that form at Left 0 and Width 200, X is 208.
        /// </summary>
        private int CALLAZA_p_StartX { get { return (callaza_i_sboApplication.Forms.GetForm("169", 0).Left + callaza_i_sboApplication.Forms.GetForm("169", 0).Width + 8); } }
        private int CALLAZA_p_StartY { get { return callaza_i_sboApplication.Forms.GetForm("169", 0).Top + 16; } }

        /// <summary>
        /// Returns the top-left corner of the index-th wrapper in the hashtable's enumeration
        /// order, which is hash order, not creation order. An out-of-range index gives (0,0). The
        /// enumerator is advanced index + 1 times, so each call walks from the start.
        /// </summary>
        private Point CALLAZA_m_FormPosition(int index)
        {
            Point formPos = new Point(0, 0);
            try
            {
                if (index >= 0 && index < CALLAZA_p_FormsCollection.Count)
                {
                    IDictionaryEnumerator enumerator = CALLAZA_p_FormsCollection.GetEnumerator();
                    int i;
                    for (i = 0; i <= index; i++)
                    {
                        enumerator.MoveNext();
                    }
                    CALLAZA_Form form = (CALLAZA_Form)enumerator.Value;
                    formPos.X = form.CALLAZA_p_SboForm.Left;
                    formPos.Y = form.CALLAZA_p_SboForm.Top;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return formPos;
        }

        /// <summary>
        /// A position is free when no tracked form is within the offset on both axes at once. With
        /// a form at (100,100), the position (120,140) is free because the Y gap of 40 is not under
        /// 32, while (120,120) is taken.
        /// </summary>
        private bool CALLAZA_m_FormPositionFree(Point formPos)
        {
            for (int i = 0; i < CALLAZA_p_FormsCollection.Count; i++)
            {
                Point existFormPos = CALLAZA_m_FormPosition(i);
                if (Math.Abs(existFormPos.X - formPos.X) < callaza_i_iOffsetPosX &&
                    Math.Abs(existFormPos.Y - formPos.Y) < callaza_i_iOffsetPosY)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The flag mirrors the result. True means the form fits, so the caller steps diagonally.
        /// False means it runs off the desktop, so the caller starts a new row. With a 1000 px
        /// desktop, X 700 and width 300 give 700+300+32 = 1032, which does not fit.
        /// </summary>
        private bool CALLAZA_m_FormPositionValid(ref bool callaza_a_bSize, Point callaza_a_formPos, int callaza_a_iWidth,
                                              int callaza_a_iHeight)
        {
            if ((callaza_a_formPos.X + callaza_a_iWidth + callaza_i_iOffsetPosX) > CALLAZA_p_DeskWidth)
            {
                //Sirka
                callaza_a_bSize = false;
                return false;
            }
            if ((callaza_a_formPos.Y + callaza_a_iHeight + callaza_i_iOffsetPosY) > CALLAZA_p_DeskHeight)
            {
                //Vyska
                callaza_a_bSize = false;
                return false;
            }
            callaza_a_bSize = true;
            return true;
        }

        /// <summary>
        /// Edits the form's .srf file before the wrapper is built from it. Missing files are first
        /// copied into the forms folder. Any exception is swallowed, and the form then opens at
        /// whatever position the file already holds.
        /// </summary>
        private void CALLAZA_m_SetNextFormPositionInFile(string callaza_a_sFormName, object callaza_a_clsParent)
        {
            try
            {
                switch (callaza_a_sFormName.ToUpper())
                {
                    // No file is positioned for the SAP form wrapper.
                    case "CALLAZA_SAPFORM":
                        return;
                    case "CALLAZA_LOAD":
                        // The loading form needs only its layout file.
                        if (!File.Exists(CALLAZA_p_FormsDirectoryPath + callaza_a_sFormName + callaza_i_sFormSrfExtension))
                            CALLAZA_m_HandleUserForms(false);
                        break;
                    default:
                        // Ordinary forms need both the layout and the data source file. If either
                        // is missing, CALLAZA_m_HandleUserForms(false) copies every source file
                        // not yet present in the forms folder.
                        if (!File.Exists(CALLAZA_p_FormsDirectoryPath + callaza_a_sFormName + callaza_i_sFormSrfExtension) || !File.Exists(CALLAZA_p_FormsDirectoryPath + callaza_a_sFormName + callaza_i_sFormDataSourceExtension))
                            CALLAZA_m_HandleUserForms(false);
                        break;
                }

                string callaza_l_sFormSRF = CALLAZA_p_FormsDirectoryPath + callaza_a_sFormName + callaza_i_sFormSrfExtension;
                CALLAZA_FormFileSrf callaza_l_clsFormSrf = new CALLAZA_FormFileSrf(callaza_l_sFormSRF);

                switch (callaza_a_sFormName.ToUpper())
                {
                    case "CALLAZA_LOAD":
                        // Shifting right by one halves the free space to centre the form. A 1200
                        // px desktop and a 400 px form give Left 400.
                        callaza_l_clsFormSrf.Left = (CALLAZA_p_SboApplication.Desktop.Width - callaza_l_clsFormSrf.Width) >> 1;
                        callaza_l_clsFormSrf.Top = (CALLAZA_p_SboApplication.Desktop.Height - callaza_l_clsFormSrf.Height) >> 1;
                        callaza_l_clsFormSrf.Save();
                        return;
                    case "CALLAZA_FDHLP":
                        // The "CALLAZA_FDHLP" form is pinned to the top-right corner of the
                        // desktop.
                        callaza_l_clsFormSrf.Left = CALLAZA_p_DeskWidth - callaza_l_clsFormSrf.Width;
                        callaza_l_clsFormSrf.Top = 0;
                        callaza_l_clsFormSrf.Save();
                        return;
                }

                // A child form opens 16 px right of and below its parent, then is pulled back so
                // its far edge stays 64 px inside the desktop. With the parent at Left 900, width
                // 300 and a 1200 px desktop, Left becomes 916, the overflow is 916+300+64-1200 =
                // 80, and Left ends at 836. Only the modal create passes a parent here.
                if (callaza_a_clsParent != null && ((CALLAZA_Form)callaza_a_clsParent).CALLAZA_p_SboForm != null)
                {
                    callaza_l_clsFormSrf.Left = ((CALLAZA_Form)callaza_a_clsParent).CALLAZA_p_SboForm.Left + callaza_i_iOffsetPosX / 2;
                    callaza_l_clsFormSrf.Top = ((CALLAZA_Form)callaza_a_clsParent).CALLAZA_p_SboForm.Top + callaza_i_iOffsetPosY / 2;
                    int callaza_l_deltaX = callaza_l_clsFormSrf.Left + callaza_l_clsFormSrf.Width + 64 -
                                         CALLAZA_p_DeskWidth;
                    if (callaza_l_deltaX > 0)
                    {
                        callaza_l_clsFormSrf.Left -= callaza_l_deltaX;
                    }
                    int callaza_l_deltaY = callaza_l_clsFormSrf.Top + callaza_l_clsFormSrf.Height + 64 -
                                         CALLAZA_p_DeskHeight;
                    if (callaza_l_deltaY > 0)
                    {
                        callaza_l_clsFormSrf.Top -= callaza_l_deltaY;
                    }
                    callaza_l_clsFormSrf.Visible = false;
                    callaza_l_clsFormSrf.Save();
                }
                else
                {
                    // With no parent, the search for a free place starts beside the "169" form.
                    Point callaza_l_formPos = new Point(CALLAZA_p_StartX, CALLAZA_p_StartY);
                    int callaza_l_numTries = 0;
                    // Bounds the search. After 128 steps the start point is used, even if it is
                    // occupied.
                    int callaza_l_maxTries = 128;
                    bool callaza_l_bDirX = false; // Move in X-axis
                    int callaza_l_count = 0;
                    // The flag is written by CALLAZA_m_FormPositionValid on every test, so its
                    // initial false is never read. Trace from (208,16): occupied but fitting gives
                    // (240,48). Once a step runs off the desktop, count 1 gives (208,48), the
                    // start of the next row.
                    while (!CALLAZA_m_FormPositionValid(ref callaza_l_bDirX, callaza_l_formPos, callaza_l_clsFormSrf.Width,
                                                     callaza_l_clsFormSrf.Height)
                           || !CALLAZA_m_FormPositionFree(callaza_l_formPos))
                    {
                        callaza_l_numTries++;
                        if (callaza_l_numTries >= callaza_l_maxTries)
                        {
                            // Failed to find next position, use startup coord
                            callaza_l_formPos.X = CALLAZA_p_StartX;
                            callaza_l_formPos.Y = CALLAZA_p_StartY;
                            break;
                        }
                        if (!callaza_l_bDirX)
                        {
                            // Move in Y-axis
                            callaza_l_count++;
                            callaza_l_formPos.X = CALLAZA_p_StartX;
                            callaza_l_formPos.Y = CALLAZA_p_StartY + callaza_i_iOffsetPosY * callaza_l_count;
                            continue;
                        }
                        // Move diagonally
                        callaza_l_formPos.X += callaza_i_iOffsetPosX;
                        callaza_l_formPos.Y += callaza_i_iOffsetPosY;
                    }
                    callaza_l_clsFormSrf.Left = callaza_l_formPos.X;
                    callaza_l_clsFormSrf.Top = callaza_l_formPos.Y;
                    callaza_l_clsFormSrf.Visible = false;
                    callaza_l_clsFormSrf.Save();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the calling thread's culture and leaves it set. All later formatting and parsing on
        /// that thread also uses en-US.
        /// </summary>
        public void CALLAZA_m_SetCultureInfoUS()
        {
            Thread.CurrentThread.CurrentCulture = callaza_i_ciCultureInfo;
        }

        /// <summary>
        /// An empty string makes CALLAZA_m_ParseValue return null for DateTime, and unboxing null
        /// to DateTime throws.
        /// </summary>
        public DateTime CALLAZA_m_ParseDateTime(string callaza_a_sValue)
        {
            return (DateTime)CALLAZA_m_ParseValue(callaza_a_sValue, callaza_enum_Parse.DateTime);
        }

        /// <summary>
        /// Empty text gives 0. Other text is parsed with en-US rules, for example "1,234.50" gives
        /// 1234.50.
        /// </summary>
        public decimal CALLAZA_m_ParseDecimal(string callaza_a_sValue)
        {
            return (decimal)CALLAZA_m_ParseValue(callaza_a_sValue, callaza_enum_Parse.Decimal);
        }

        /// <summary>
        /// Empty text gives 0.0. With en-US rules "2.5" gives 2.5 and a comma is a thousands
        /// separator.
        /// </summary>
        public double CALLAZA_m_ParseDouble(string callaza_a_sValue)
        {
            return (double)CALLAZA_m_ParseValue(callaza_a_sValue, callaza_enum_Parse.Double);
        }

        /// <summary>
        /// Empty text gives 0. A float holds about seven significant digits, so longer inputs are
        /// rounded.
        /// </summary>
        public float CALLAZA_m_ParseFloat(string callaza_a_sValue)
        {
            return (float)CALLAZA_m_ParseValue(callaza_a_sValue, callaza_enum_Parse.Float);
        }

        /// <summary>
        /// Empty text gives 0. Int32.Parse rejects thousands separators, so "1,000" ends in the
        /// wrapped error. The licence date comparisons use this method.
        /// </summary>
        public int CALLAZA_m_ParseInt(string callaza_a_sValue)
        {
            return (int)CALLAZA_m_ParseValue(callaza_a_sValue, callaza_enum_Parse.Int);
        }

        /// <summary>
        /// Chooses the target type in CALLAZA_m_ParseValue. Its name also fills %par2% in the error
        /// text.
        /// </summary>
        public enum callaza_enum_Parse
        {
            Int = 0,
            DateTime = 1,
            Decimal = 2,
            Double = 3,
            Float = 4
        }

        /// <summary>
        /// Parses under en-US and returns a boxed value of exactly the requested type, so the typed
        /// wrappers can unbox it directly. Empty text gives a zero of that type, except DateTime,
        /// which gives null. Null text does not count as empty and reaches Parse, which throws.
        /// Every failure is rethrown as one exception with a localised prefix.
        /// </summary>
        public object CALLAZA_m_ParseValue(string callaza_a_sValue, callaza_enum_Parse callaza_a_enumParse)
        {
            string callaza_l_sValue = callaza_a_sValue;
            object callaza_l_value = null;
            string callaza_l_sEnumType = "";
            string callaza_l_sMsgErr = string.Empty;

            try
            {
                CALLAZA_m_SetCultureInfoUS();
                switch (callaza_a_enumParse)
                {
                    case callaza_enum_Parse.DateTime:
                        callaza_l_sEnumType = callaza_enum_Parse.DateTime.ToString();
                        if (callaza_l_sValue != string.Empty)
                        {
                            callaza_l_value = DateTime.Parse(callaza_l_sValue);
                        }
                        else
                        {
                            callaza_l_value = null;
                        }
                        break;
                    case callaza_enum_Parse.Decimal:
                        callaza_l_sEnumType = callaza_enum_Parse.Decimal.ToString();
                        if (callaza_l_sValue != string.Empty)
                        {
                            callaza_l_value = Decimal.Parse(callaza_l_sValue);
                        }
                        else
                        {
                            callaza_l_value = 0m;
                        }
                        break;
                    case callaza_enum_Parse.Double:
                        callaza_l_sEnumType = callaza_enum_Parse.Double.ToString();
                        if (callaza_l_sValue != string.Empty)
                        {
                            callaza_l_value = Double.Parse(callaza_l_sValue);
                        }
                        else
                        {
                            callaza_l_value = 0.0;
                        }
                        break;
                    case callaza_enum_Parse.Float:
                        callaza_l_sEnumType = callaza_enum_Parse.Float.ToString();
                        if (callaza_l_sValue != string.Empty)
                        {
                            callaza_l_value = float.Parse(callaza_l_sValue);
                        }
                        else
                        {
                            callaza_l_value = 0f;
                        }
                        break;
                    case callaza_enum_Parse.Int:
                        callaza_l_sEnumType = callaza_enum_Parse.Int.ToString();
                        if (callaza_l_sValue != string.Empty)
                        {
                            callaza_l_value = Int32.Parse(callaza_l_sValue);
                        }
                        else
                        {
                            callaza_l_value = 0;
                        }
                        break;
                }
            }
            catch (Exception callaza_a_e)
            {
                // The template comes from the messages file. %par1% gets the raw input, %par2%
                // gets the type name, and the parser's own message is appended.
                callaza_l_sMsgErr = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_ParseValue_01");
                callaza_l_sMsgErr = callaza_l_sMsgErr.Replace("%par1%", callaza_a_sValue);
                callaza_l_sMsgErr = callaza_l_sMsgErr.Replace("%par2%", callaza_l_sEnumType);
                throw new Exception(callaza_l_sMsgErr + callaza_a_e.Message);
            }
            return callaza_l_value;
        }

        /// <summary>
        /// Modal create: the form is positioned relative to its parent and marked modal. It returns
        /// null after showing a message box on failure. As side effects it updates the counter, the
        /// last-created field and the current CALLAZA or SAP wrapper.
        /// </summary>
        public CALLAZA_Form CALLAZA_m_CreateForm(string callaza_a_sFormName, object callaza_a_ParentObject, bool callaza_a_bModal)
        {
            string callaza_l_sMsgErr = string.Empty;
            if (!callaza_a_bModal)
            {
                return CALLAZA_m_CreateForm(callaza_a_sFormName, callaza_a_ParentObject);
            }

            try
            {
                callaza_i_lFormCounter++;
                CALLAZA_m_SetNextFormPositionInFile(callaza_a_sFormName, callaza_a_ParentObject);
                callaza_i_clsForm = CALLAZA_m_GetCallazaForm(callaza_a_sFormName, callaza_a_ParentObject);
                if (callaza_i_clsForm != null)
                {
                    callaza_i_clsForm.CALLAZA_m_ModalSet();
                }

                if (callaza_i_clsForm == null)
                {
                    // A null SAP form wrapper is not an error. The counter is restored and null is
                    // returned without a message.
                    if (callaza_a_sFormName.ToUpper() == "CALLAZA_SAPFORM")
                    {
                        callaza_i_lFormCounter--;
                    }
                    else
                    {
                        callaza_l_sMsgErr = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                             "CALLAZA_m_CreateForm_01");
                        // The error text names the form in braces, for example "... {MyForm}".
                        throw new Exception(callaza_l_sMsgErr + " {" + callaza_a_sFormName + "}");
                    }
                }
                else if (callaza_a_sFormName.ToUpper() == "CALLAZA_SAPFORM")
                {
                    callaza_i_clsCurrentFormSAP = callaza_i_clsForm;
                }
                else
                {
                    callaza_i_clsCurrentFormCALLAZA = callaza_i_clsForm;
                }
            }
            catch (Exception callaza_a_e)
            {
                // Errors are shown to the user and not rethrown. The caller sees only the return
                // value, which is null after a failure, also when the wrapper was already built.
                callaza_i_lFormCounter--;
                callaza_i_clsForm = null;
                MessageBox.Show("Form {" + callaza_a_sFormName + "} " + callaza_a_e.Message);
            }
            return callaza_i_clsForm;
        }

        /// <summary>
        /// Non-modal create: the position ignores the parent, because null is passed, so the form
        /// is centred, pinned or cascaded beside the "169" form. The parent is still handed to the
        /// loader.
        /// </summary>
        public CALLAZA_Form CALLAZA_m_CreateForm(string callaza_a_sFormName, object callaza_a_ParentObject)
        {
            string callaza_l_sMsgErr = string.Empty;
            try
            {
                callaza_i_lFormCounter++;
                CALLAZA_m_SetNextFormPositionInFile(callaza_a_sFormName, null);
                callaza_i_clsForm = CALLAZA_m_GetCallazaForm(callaza_a_sFormName, callaza_a_ParentObject);

                if (callaza_i_clsForm == null)
                {
                    if (callaza_a_sFormName.ToUpper() == "CALLAZA_SAPFORM")
                    {
                        callaza_i_lFormCounter--;
                    }
                    else
                    {
                        callaza_l_sMsgErr = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                             "CALLAZA_m_CreateForm_01");
                        throw new Exception(callaza_l_sMsgErr + " {" + callaza_a_sFormName + "}");
                    }
                }
                else if (callaza_a_sFormName.ToUpper() == "CALLAZA_SAPFORM")
                {
                    callaza_i_clsCurrentFormSAP = callaza_i_clsForm;
                }
                else
                {
                    callaza_i_clsCurrentFormCALLAZA = callaza_i_clsForm;
                }
            }
            catch (Exception callaza_a_e)
            {
                callaza_i_lFormCounter--;
                callaza_i_clsForm = null;
                MessageBox.Show("Form {" + callaza_a_sFormName + "} " + callaza_a_e.Message);
            }
            return callaza_i_clsForm;
        }

        /// <summary>
        /// Passes the value through the virtual hook. The base returns it unchanged, so only a
        /// subclass override alters it.
        /// </summary>
        public string CALLAZA_m_AssignSboFormEvents(string callaza_a_sFormSRF)
        {
            return CALLAZA_m_AssignSboFormEvent(callaza_a_sFormSRF);
        }

        /// <summary>
        /// Only one menu is tracked in CALLAZA_p_Menu at a time. The menu collection throws on a
        /// duplicate UID, so creating the same menu twice without deleting it first ends in the
        /// message box. The menu counter is never decremented, even on failure.
        /// </summary>
        public void CALLAZA_m_CreateMenu(string callaza_a_sMenuName)
        {
            try
            {
                callaza_i_lMenuCounter++;
                callaza_i_clsMenu = CALLAZA_m_LoadCallazaMenu(callaza_a_sMenuName);

                // A null menu is accepted only for "CALLAZA_SAPMENU". Any other name means the
                // subclass loader has no class for it.
                if (CALLAZA_p_Menu == null)
                {
                    if (callaza_a_sMenuName.ToUpper() != "CALLAZA_SAPMENU")
                    {
                        // Caught just below and shown in a message box, so the caller gets no
                        // exception.
                        throw new Exception("Missing class {" + callaza_a_sMenuName + "}");
                    }
                }
                else
                {
                    // Menu events are later looked up under the key "CALLAZA_SAPMENU". The menu
                    // object's UID must therefore match that key, or its events are not routed.
                    callaza_i_htMenuCollection.Add(CALLAZA_p_Menu.CALLAZA_p_MenuUID, CALLAZA_p_Menu);
                }
            }
            catch (Exception callaza_a_e)
            {
                MessageBox.Show(callaza_a_e.Message);
            }
        }

        /// <summary>
        /// These three forward to the tracked menu and need one to be loaded. With CALLAZA_p_Menu
        /// null, the call throws.
        /// </summary>
        public void CALLAZA_m_LoadCallazaExtendedMenu()
        {
            CALLAZA_p_Menu.CALLAZA_m_LoadCallazaExtendedMenu();
        }

        public void CALLAZA_m_UnLoadCallazaMenu()
        {
            CALLAZA_p_Menu.CALLAZA_m_UnLoadCallazaMenu();
        }

        public void CALLAZA_m_UnLoadCallazaExtendedMenu()
        {
            CALLAZA_p_Menu.CALLAZA_m_UnLoadCallazaExtendedMenu();
        }

        /// <summary>
        /// Replaces the tracked menu with the subclass's result. An earlier menu is neither
        /// unloaded nor removed from the collection here.
        /// </summary>
        public CALLAZA_Menu CALLAZA_m_LoadCallazaMenu(string callaza_a_sMenuName)
        {
            CALLAZA_p_Menu = CALLAZA_m_LoaderCallazaMenu(callaza_a_sMenuName);

            return CALLAZA_p_Menu;
        }

        /// <summary>
        /// Unloads before removing, and removes by the menu's own UID. Hashtable.Remove ignores a
        /// missing key. Errors are shown and swallowed, so the menu field may stay set after a
        /// failure.
        /// </summary>
        public void CALLAZA_m_DeleteMenu()
        {
            try
            {
                if (CALLAZA_p_Menu != null)
                {
                    CALLAZA_m_UnLoadCallazaMenu();
                    callaza_i_htMenuCollection.Remove(CALLAZA_p_Menu.CALLAZA_p_MenuUID);
                    callaza_i_clsMenu = null;
                }
            }
            catch (Exception callaza_a_e)
            {
                MessageBox.Show(callaza_a_e.Message);
            }
        }

        /// <summary>
        /// Rebuilding means delete and then create. Any menu name other than "CALLAZA_SAPMENU" that
        /// was loaded before is not restored.
        /// </summary>
        public void CALLAZA_m_RefreshMenu()
        {
            CALLAZA_m_DeleteMenu();
            CALLAZA_m_CreateMenu("CALLAZA_SAPMENU");
        }

        /// <summary>
        /// Reads the date format and separator through ref parameters, and the time format and
        /// number separators as return values, all from the company through the business object.
        /// </summary>
        public void CALLAZA_m_HandleVseobecneNastavenia()
        {
            CALLAZA_p_Bussiness.CALLAZA_m_GetDateFormat(ref callaza_i_sDateFormat, ref callaza_i_sDateSeparator);
            callaza_i_sTimeFormat = CALLAZA_p_Bussiness.CALLAZA_m_GetTimeFormat();
            callaza_i_sThousandSeparator = CALLAZA_p_Bussiness.CALLAZA_m_GetThousandSeparator();
            callaza_i_sDecimalSeparator = CALLAZA_p_Bussiness.CALLAZA_m_GetDecimalSeparator();
        }

        /// <summary>
        /// Runs the dialog on a new STA thread, which WinForms dialogs require, and blocks in Join
        /// until it closes. The filter becomes "Description|*.ext", for example "Text|*.txt". It
        /// returns "" when cancelled, because the dialog's FileName stays empty. The parent form,
        /// if given, is updated afterwards.
        /// </summary>
        public string CALLAZA_m_OpenFileDialog(string callaza_a_sInitialDirectory, string callaza_a_sFilterDescription,
                                           string callaza_a_sFilterExtension, Form callaza_a_sboParentForm)
        {
            callaza_i_sOpenFileDialogInitialDirectory = callaza_a_sInitialDirectory;
            callaza_i_sOpenFileDialogFilter = callaza_a_sFilterDescription + "|*." + callaza_a_sFilterExtension;
            Thread callaza_l_Thread = new Thread(new ThreadStart(CALLAZA_m_FileDialog));
            callaza_l_Thread.SetApartmentState(ApartmentState.STA);
            callaza_l_Thread.Start();
            callaza_l_Thread.Join();
            if (callaza_a_sboParentForm != null)
            {
                callaza_a_sboParentForm.Update();
            }
            callaza_l_Thread.Abort();
            return callaza_i_sOpenFileName;
        }

        /// <summary>
        /// Runs the dialog on the calling thread, which must therefore be STA itself.
        /// </summary>
        public string CALLAZA_m_OpenFileDialog(string callaza_a_sInitialDirectory, string callaza_a_sFilterDescription,
                                           string callaza_a_sFilterExtension)
        {
            callaza_i_sOpenFileDialogInitialDirectory = callaza_a_sInitialDirectory;
            callaza_i_sOpenFileDialogFilter = callaza_a_sFilterDescription + "|*." + callaza_a_sFilterExtension;
            CALLAZA_m_FileDialog();
            return callaza_i_sOpenFileName;
        }

        /// <summary>
        /// Writes the given text to the chosen file. OverwritePrompt is off and OpenFile creates or
        /// truncates the file, so an existing file is replaced without asking. Nothing is written
        /// when the dialog is cancelled.
        /// </summary>
        public void CALLAZA_m_SaveFileDialog(string callaza_a_sStringToSave, string callaza_a_sInitialDirectory,
                                         string callaza_a_sFileName, string callaza_a_sFilterDescription,
                                         string callaza_a_sFilterExtension, Form callaza_a_sboParentForm,
                                         Encoding callaza_a_Encoding)
        {
            callaza_i_Encoding = callaza_a_Encoding;
            callaza_i_sSaveFileDialogInitialDirectory = callaza_a_sInitialDirectory;
            callaza_i_sSaveFileName = callaza_a_sFileName;
            callaza_i_sSaveFileDialogFilter = callaza_a_sFilterDescription + "|*." + callaza_a_sFilterExtension;
            callaza_i_sStringToSave = callaza_a_sStringToSave;
            Thread callaza_l_Thread = new Thread(new ThreadStart(CALLAZA_m_SaveDialog));
            callaza_l_Thread.SetApartmentState(ApartmentState.STA);
            callaza_l_Thread.Start();
            callaza_l_Thread.Join();
            if (callaza_a_sboParentForm != null)
            {
                callaza_a_sboParentForm.Update();
            }
            callaza_l_Thread.Abort();
        }

        /// <summary>
        /// Same as the overload above, but on the calling thread, which must be STA.
        /// </summary>
        public void CALLAZA_m_SaveFileDialog(string callaza_a_sStringToSave, string callaza_a_sInitialDirectory,
                                         string callaza_a_sFileName, string callaza_a_sFilterDescription,
                                         string callaza_a_sFilterExtension, Encoding callaza_a_Encoding)
        {
            callaza_i_Encoding = callaza_a_Encoding;
            callaza_i_sSaveFileDialogInitialDirectory = callaza_a_sInitialDirectory;
            callaza_i_sSaveFileName = callaza_a_sFileName;
            callaza_i_sSaveFileDialogFilter = callaza_a_sFilterDescription + "|*." + callaza_a_sFilterExtension;
            callaza_i_sStringToSave = callaza_a_sStringToSave;
            CALLAZA_m_SaveDialog();
        }

        /// <summary>
        /// Only chooses a name: it returns the full path, or "" when cancelled. Getting that path
        /// through OpenFile creates the file, or empties an existing one.
        /// </summary>
        public string CALLAZA_m_SetFileDialog(string callaza_a_sInitialDirectory, string callaza_a_sFileName,
                                          string callaza_a_sFilterDescription,
                                          string callaza_a_sFilterExtension, Form callaza_a_sboParentForm)
        {
            callaza_i_sSaveFileDialogInitialDirectory = callaza_a_sInitialDirectory;
            callaza_i_sSaveFileName = callaza_a_sFileName;
            callaza_i_sSaveFileDialogFilter = callaza_a_sFilterDescription + "|*." + callaza_a_sFilterExtension;
            Thread callaza_l_Thread = new Thread(new ThreadStart(CALLAZA_m_SetFDialog));
            callaza_l_Thread.SetApartmentState(ApartmentState.STA);
            callaza_l_Thread.Start();
            callaza_l_Thread.Join();
            if (callaza_a_sboParentForm != null)
            {
                callaza_a_sboParentForm.Update();
            }
            callaza_l_Thread.Abort();
            return callaza_i_sSaveFileName;
        }

        /// <summary>
        /// Same as the overload above, on the calling thread, which must be STA.
        /// </summary>
        public string CALLAZA_m_SetFileDialog(string callaza_a_sInitialDirectory, string callaza_a_sFileName,
                                          string callaza_a_sFilterDescription,
                                          string callaza_a_sFilterExtension)
        {
            callaza_i_sSaveFileDialogInitialDirectory = callaza_a_sInitialDirectory;
            callaza_i_sSaveFileName = callaza_a_sFileName;
            callaza_i_sSaveFileDialogFilter = callaza_a_sFilterDescription + "|*." + callaza_a_sFilterExtension;
            CALLAZA_m_SetFDialog();
            return callaza_i_sSaveFileName;
        }

        /// <summary>
        /// Returns the selected folder, or "" when cancelled, because the result is read whatever
        /// button was pressed.
        /// </summary>
        public string CALLAZA_m_FolderBrowserDialog(Environment.SpecialFolder callaza_a_eRootFolder, string callaza_a_sDescription,
                                                Form callaza_a_sboParentForm)
        {
            callaza_i_enumFolderBrowserDialogRootFolder = callaza_a_eRootFolder;
            callaza_i_sDescription = callaza_a_sDescription;
            Thread callaza_l_Thread = new Thread(new ThreadStart(CALLAZA_m_FolderDialog));
            callaza_l_Thread.SetApartmentState(ApartmentState.STA);
            callaza_l_Thread.Start();
            callaza_l_Thread.Join();
            if (callaza_a_sboParentForm != null)
            {
                callaza_a_sboParentForm.Update();
            }
            callaza_l_Thread.Abort();
            return callaza_i_sSelectedPath;
        }

        /// <summary>
        /// Calling-thread version, so the caller's thread must be STA.
        /// </summary>
        public string CALLAZA_m_FolderBrowserDialog(Environment.SpecialFolder callaza_a_eRootFolder, string callaza_a_sDescription)
        {
            callaza_i_enumFolderBrowserDialogRootFolder = callaza_a_eRootFolder;
            callaza_i_sDescription = callaza_a_sDescription;
            CALLAZA_m_FolderDialog();
            return callaza_i_sSelectedPath;
        }

        /// <summary>
        /// Returns the chosen printer name, or "" when cancelled.
        /// </summary>
        public string CALLAZA_m_PrintBrowserDialog(Form callaza_a_sboParentForm)
        {
            Thread callaza_l_Thread = new Thread(new ThreadStart(CALLAZA_m_PrintDialog));
            callaza_l_Thread.SetApartmentState(ApartmentState.STA);
            callaza_l_Thread.Start();
            callaza_l_Thread.Join();
            if (callaza_a_sboParentForm != null)
            {
                callaza_a_sboParentForm.Update();
            }
            callaza_l_Thread.Abort();
            return callaza_i_sPrinterName;
        }

        public string CALLAZA_m_PrintBrowserDialog()
        {
            CALLAZA_m_PrintDialog();
            return callaza_i_sPrinterName;
        }

        /// <summary>
        /// Shows the accumulated CALLAZA_p_Message text and then clears it. Build the text through
        /// the property before calling this.
        /// </summary>
        public void CALLAZA_m_SetStatusBarMessage(BoMessageTime callaza_a_sboBoMessageTime,
                                              BoStatusBarMessageType callaza_a_sboBoStatusBarMessageType)
        {
            // Standard messages
            callaza_i_sboApplication.StatusBar.SetText(callaza_i_sMessage, callaza_a_sboBoMessageTime,
                                                callaza_a_sboBoStatusBarMessageType);
            callaza_i_sMessage = null;
        }

        /// <summary>
        /// Also logs the text with type "B", written as "." in the log, together with the message
        /// time and type names. It then shows the text and clears it.
        /// </summary>
        public void CALLAZA_m_SetStatusBarMessage(string callaza_a_sSource, BoMessageTime callaza_a_sboBoMessageTime,
                                              BoStatusBarMessageType callaza_a_sboBoStatusBarMessageType)
        {
            // Standard messages
            CALLAZA_m_LogMsgWrite("B", callaza_a_sSource,
                               callaza_i_sMessage + "(" + callaza_a_sboBoMessageTime.ToString() + " " +
                               callaza_a_sboBoStatusBarMessageType.ToString() + ")");
            callaza_i_sboApplication.StatusBar.SetText(callaza_i_sMessage, callaza_a_sboBoMessageTime,
                                                callaza_a_sboBoStatusBarMessageType);
            callaza_i_sMessage = null;
        }

        /// <summary>
        /// Shows the text in a WinForms box instead of the client's and does not log it, then
        /// clears it.
        /// </summary>
        public void CALLAZA_m_WinMessage()
        {
            // Standard messages
            System.Windows.Forms.MessageBox.Show(callaza_i_sMessage);
            callaza_i_sMessage = null;
        }

        /// <summary>
        /// Search order for the licence key: the database field U_CALLAZA_LICF; then the company
        /// file "&lt;AddOnName&gt;_&lt;ICO&gt;.lic"; then the legacy "&lt;AddOnName&gt;.lic" in the
        /// start-up folder. The legacy file is read only if no company file was found, but its
        /// presence is always reported. A ".lsb" file is only reported, never read. Only the first
        /// line of a file is used, and an empty file gives "". When the DB field is used, the file
        /// flags stay false.
        /// </summary>
        public string CALLAZA_m_GetLicenceKeyFile(out bool callaza_a_bExistLSB, out bool callaza_a_bExistLICold)
        {
            // internal parameters
            string callaza_l_sLicenseKey = "";
            callaza_a_bExistLSB = false;
            callaza_a_bExistLICold = false;
            StreamReader callaza_l_srStreamReader = null;

            try
            {
                bool callaza_l_bFoundLic = false;

                // The DB field wins, and the whole file search below is skipped.
                if (CALLAZA_p_Bussiness.CALLAZA_m_ExistLic("CALLAZA_LICF"))
                {
                    callaza_l_sLicenseKey = CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_LICF");
                    callaza_l_bFoundLic = true;
                }

                if (!callaza_l_bFoundLic)
                {
                    // Read licence key from file
                    bool callaza_l_bFoundLicFile = false;
                    string[] callaza_l_sFileNames;

                    if (callaza_i_sCompanyICO != "")
                    {
                        // GetFiles with a full file name serves as an existence test, and the
                        // first match is read.
                        callaza_l_sFileNames = Directory.GetFiles(callaza_i_sAddOnStartUpPath,
                                                              callaza_i_sAddOnName + "_" + callaza_i_sCompanyICO + ".lic");
                        if (callaza_l_sFileNames.Length > 0)
                        {
                            callaza_l_bFoundLicFile = true;
                            callaza_l_srStreamReader = new StreamReader(callaza_l_sFileNames[0]);
                            callaza_l_sLicenseKey = callaza_l_srStreamReader.ReadLine();
                            if (callaza_l_sLicenseKey == null)
                            {
                                callaza_l_sLicenseKey = "";
                            }
                        }
                    }

                    // Checked even when the company file was found, but then only to set the
                    // legacy flag.
                    callaza_l_sFileNames = Directory.GetFiles(callaza_i_sAddOnStartUpPath, callaza_i_sAddOnName + ".lic");
                    if (callaza_l_sFileNames.Length > 0)
                    {
                        callaza_a_bExistLICold = true;
                        if (!callaza_l_bFoundLicFile)
                        {
                            callaza_l_srStreamReader = new StreamReader(callaza_l_sFileNames[0]);
                            callaza_l_sLicenseKey = callaza_l_srStreamReader.ReadLine();
                            if (callaza_l_sLicenseKey == null)
                            {
                                callaza_l_sLicenseKey = "";
                            }
                        }
                    }

                    callaza_l_sFileNames = Directory.GetFiles(callaza_i_sAddOnStartUpPath, callaza_i_sAddOnName + ".lsb");
                    if (callaza_l_sFileNames.Length > 0)
                    {
                        callaza_a_bExistLSB = true;
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                // Errors are shown, and whatever key was read so far is returned.
                CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                  callaza_i_sBaseFormName + " :: GetLicenceKeyFile :: " + callaza_a_e.Message, 1, "OK", "", "");
            }
            finally
            {
                // Closes whichever reader was opened. At most one is opened, because the legacy
                // file is read only when no company file was found.
                if (callaza_l_srStreamReader != null)
                {
                    callaza_l_srStreamReader.Close();
                }
            }
            return callaza_l_sLicenseKey;
        }

        /// <summary>
        /// Writes the key to "&lt;AddOnName&gt;_&lt;ICO&gt;.lic" in the start-up folder, replacing
        /// its content. It then deletes the ".lsb" and legacy ".lic" files, so the company file is
        /// the only one left. With an empty ICO the name becomes "&lt;AddOnName&gt;_.lic". The text
        /// reaches disk when the writer closes in finally.
        /// </summary>
        public void CALLAZA_m_RegistryLicenceKeyFile(string callaza_a_sLicenceKey)
        {
            StreamWriter callaza_l_swStreamWriter = null;

            try
            {
                string[] callaza_l_sFileNames = Directory.GetFiles(callaza_i_sAddOnStartUpPath,
                                                               callaza_i_sAddOnName + "_" + callaza_i_sCompanyICO + ".lic");
                if (callaza_l_sFileNames.Length > 0)
                {
                    callaza_l_swStreamWriter = new StreamWriter(callaza_l_sFileNames[0], false);
                }
                else
                {
                    callaza_l_swStreamWriter = new StreamWriter(callaza_i_sAddOnStartUpPath + callaza_i_sAddOnName + "_" + callaza_i_sCompanyICO + ".lic", false);
                }
                callaza_l_swStreamWriter.Write(callaza_a_sLicenceKey);

                callaza_l_sFileNames = Directory.GetFiles(callaza_i_sAddOnStartUpPath, callaza_i_sAddOnName + ".lsb");
                if (callaza_l_sFileNames.Length > 0)
                {
                    File.Delete(callaza_l_sFileNames[0]);
                }
                callaza_l_sFileNames = Directory.GetFiles(callaza_i_sAddOnStartUpPath, callaza_i_sAddOnName + ".lic");
                if (callaza_l_sFileNames.Length > 0)
                {
                    File.Delete(callaza_l_sFileNames[0]);
                }
            }
            catch (Exception callaza_a_e)
            {
                CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                  callaza_i_sBaseFormName + " :: RegistryLicenceKeyFile :: " + callaza_a_e.Message, 1, "OK", "", "");
            }
            finally
            {
                if (callaza_l_swStreamWriter != null)
                {
                    callaza_l_swStreamWriter.Close();
                }
            }
        }

        /// <summary>
        /// Returns the decrypted U_CALLAZA_LIC value, or "" when the field is missing or empty, or
        /// when decryption fails. The inner catch makes a bad value look the same as no licence.
        /// </summary>
        private string CALLAZA_m_GetLicenceKeyDB()
        {
            // internal parameters
            string callaza_l_sLicenseKey = "";

            try
            {
                string callaza_l_sFieldLicenseKey = "";
                if (CALLAZA_p_Bussiness.CALLAZA_m_ExistLic("CALLAZA_LIC"))
                {
                    callaza_l_sFieldLicenseKey = CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_LIC");
                    try
                    {
                        if (callaza_l_sFieldLicenseKey != "")
                        {
                            callaza_l_sLicenseKey =
                                CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("A", callaza_l_sFieldLicenseKey);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                  callaza_i_sBaseFormName + " :: GetLicenceKeyDB :: " + callaza_a_e.Message, 1, "OK", "", "");
            }
            return callaza_l_sLicenseKey;
        }

        /// <summary>
        /// Serialises the licence fields in this fixed order, each as a three-digit zero-padded
        /// length followed by the value. For example "ABC" gives "003ABC". CALLAZA_m_GetSboLicence
        /// and CALLAZA_m_VerifyLicences read the fields back in the same order. A field longer than
        /// 999 characters would get a four-digit length and break that parsing. The result is
        /// encrypted before it is stored.
        /// </summary>
        public void CALLAZA_m_RegistryLicenceKeyDB()
        {
            try
            {
                int callaza_l_lenAttr = 3;
                string callaza_l_sClear = "";
                string callaza_l_sEncrypt = "";

                // Nothing is stored when the field does not exist, and no message is shown then.
                if (CALLAZA_p_Bussiness.CALLAZA_m_ExistLic("CALLAZA_LIC"))
                {
                    // A start date of 8 characters is written as "008" followed by those
                    // characters, and the next field follows at once in the same form.
                    callaza_l_sClear = callaza_l_sClear + callaza_i_sDFLicenceFrom.Length.ToString().PadLeft(callaza_l_lenAttr, '0') +
                                    callaza_i_sDFLicenceFrom;
                    callaza_l_sClear = callaza_l_sClear + callaza_i_sDFLicenceTo.Length.ToString().PadLeft(callaza_l_lenAttr, '0') +
                                    callaza_i_sDFLicenceTo;
                    callaza_l_sClear = callaza_l_sClear + callaza_i_sSBOInstallationNumber.Length.ToString().PadLeft(callaza_l_lenAttr,
                                                                                                         '0') +
                                    callaza_i_sSBOInstallationNumber;
                    callaza_l_sClear = callaza_l_sClear + callaza_i_sSBOSystemNumber.Length.ToString().PadLeft(callaza_l_lenAttr, '0') +
                                    callaza_i_sSBOSystemNumber;
                    callaza_l_sClear = callaza_l_sClear + callaza_i_sSBOHardwareKeyNumber.Length.ToString().PadLeft(callaza_l_lenAttr,
                                                                                                        '0') +
                                    callaza_i_sSBOHardwareKeyNumber;
                    callaza_l_sClear = callaza_l_sClear + callaza_i_sDFLicenceACOD.Length.ToString().PadLeft(callaza_l_lenAttr, '0') +
                                    callaza_i_sDFLicenceACOD;
                    callaza_l_sClear = callaza_l_sClear + callaza_i_sDFLicenceICO.Length.ToString().PadLeft(callaza_l_lenAttr, '0') +
                                    callaza_i_sDFLicenceICO;

                    // The same "A" argument is passed to every encrypt and decrypt of
                    // U_CALLAZA_LIC in this class, so records written here can be read back by
                    // CALLAZA_m_GetLicenceKeyDB and CALLAZA_m_VerifyLicences.
                    callaza_l_sEncrypt = CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_EncryptDataG("A", callaza_l_sClear);
                    CALLAZA_p_Bussiness.CALLAZA_m_UpdateLic(callaza_l_sEncrypt, "U_CALLAZA_LIC");
                }
            }
            catch (Exception callaza_a_e)
            {
                CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                  callaza_i_sBaseFormName + " :: RegistryLicenceKeyDB :: " + callaza_a_e.Message, 1, "OK", "",
                                  "");
            }
        }

        /// <summary>
        /// Returns the raw U_CALLAZA_LICF value as stored (no decryption), or "" when the field is
        /// missing.
        /// </summary>
        private string CALLAZA_m_GetLicenceKeyDB2()
        {
            // internal parameters
            string callaza_l_sLicenseKey = "";

            try
            {
                string callaza_l_sFieldLicenseKey = "";
                if (CALLAZA_p_Bussiness.CALLAZA_m_ExistLic("CALLAZA_LICF"))
                {
                    callaza_l_sFieldLicenseKey = CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_LICF");
                    try
                    {
                        if (callaza_l_sFieldLicenseKey != "")
                        {
                            callaza_l_sLicenseKey = callaza_l_sFieldLicenseKey;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                  callaza_i_sBaseFormName + " :: GetLicenceKeyDB :: " + callaza_a_e.Message, 1, "OK", "", "");
            }
            return callaza_l_sLicenseKey;
        }

        /// <summary>
        /// Stores the given key as it is in U_CALLAZA_LICF, and only when that field exists.
        /// </summary>
        public void CALLAZA_m_RegistryLicenceKeyDB2(string callaza_a_sLicenceKeyHashed)
        {
            try
            {
                if (CALLAZA_p_Bussiness.CALLAZA_m_ExistLic("CALLAZA_LICF"))
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_UpdateLic(callaza_a_sLicenceKeyHashed, "U_CALLAZA_LICF");
                }
            }
            catch (Exception callaza_a_e)
            {
                CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                  callaza_i_sBaseFormName + " :: RegistryLicenceKeyDB :: " + callaza_a_e.Message, 1, "OK", "",
                                  "");
            }
        }

        /// <summary>
        /// Checks the current licence first (row typ 'N'). A code or ICO mismatch there is final.
        /// Otherwise the history rows (typ 'L') are tried in order of their end date, and the first
        /// one that verifies wins. Licences stay valid for 15 days after their end date. Messages
        /// are shown only once CALLAZA_p_AddOnAllOK is set. Errors are shown, and the method then
        /// returns false.
        /// </summary>
        public bool CALLAZA_m_VerifyLicences()
        {
            bool callaza_l_bOK = false;
            DataTable callaza_l_dtHistLicences = null;

            try
            {
                // The same three-digit length prefix as in CALLAZA_m_RegistryLicenceKeyDB.
                int callaza_l_len = 3; // length
                int callaza_l_plus = 15; // plus days
                // One table holds the current licence row (typ 'N') and the history rows (typ
                // 'L'). The code reads U_CALLAZA_LICF and U_CALLAZA_LIC and writes LFROM, LTO and
                // LIC, so those columns must exist.
                callaza_l_dtHistLicences = CALLAZA_p_Bussiness.CALLAZA_m_GetHistLicences();

                if ((callaza_l_dtHistLicences != null) && (callaza_l_dtHistLicences.Rows.Count > 0))
                {
                    string callaza_l_sErrMsg = "";
                    string callaza_l_sMsgErr = "";
                    bool callaza_l_bHardError = false;
                    bool callaza_l_bMessagePlus = false;
                    // Today as a SQL date string. It is compared as an integer and converted back
                    // to DateTime for the warning.
                    string callaza_l_sToday = CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false);
                    string callaza_l_sLicenceToPlus = "";
                    string callaza_l_sLicenceKey;
                    byte[] callaza_l_Salt;
                    string callaza_l_sLicenceKeyForHash;
                    CALLAZA_Hashing callaza_l_Hashing;
                    string callaza_l_sHashedLicenceInput;

                    // test of actual licence
                    DataRow[] callaza_l_drcLics = callaza_l_dtHistLicences.Select("typ='N'");
                    if (callaza_l_drcLics.Length > 0)
                    {
                        callaza_l_sLicenceKey = callaza_l_drcLics[0]["U_CALLAZA_LICF"].ToString();
                        // The salt is the first code character, the add-on name and then the
                        // second code character, in ASCII. Code "XY" with name "Shop" gives
                        // "XShopY". The code must be at least two characters long.
                        callaza_l_Salt = System.Text.Encoding.ASCII.GetBytes(callaza_i_sAddOnCode.Substring(0, 1) + callaza_i_sAddOnName + callaza_i_sAddOnCode.Substring(1, 1));
                        // The hash input is the seven fields joined without length prefixes, in
                        // record order. The stored U_CALLAZA_LICF value must equal its hash.
                        callaza_l_sLicenceKeyForHash = callaza_i_sDFLicenceFrom + callaza_i_sDFLicenceTo + callaza_i_sSBOInstallationNumber + callaza_i_sSBOSystemNumber + callaza_i_sSBOHardwareKeyNumber + callaza_i_sDFLicenceACOD + callaza_i_sDFLicenceICO;
                        callaza_l_Hashing = new CALLAZA_Hashing(callaza_l_Salt, System.Text.Encoding.ASCII);
                        callaza_l_sHashedLicenceInput = callaza_l_Hashing.CALLAZA_m_ComputeHash(callaza_l_sLicenceKeyForHash);
                        if (callaza_l_sLicenceKey == callaza_l_sHashedLicenceInput)
                        {
                            // The grace limit is the end date plus 15 days, converted back to the
                            // SQL date-string format that CALLAZA_m_Verify1Licence compares as an
                            // integer.
                            callaza_l_sLicenceToPlus = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeToSql(CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToDateTime(callaza_i_sDFLicenceTo).AddDays(callaza_l_plus));
                            // The out flags decide the next step. A hard error ends the check, and
                            // otherwise the history rows follow.
                            callaza_l_bOK = CALLAZA_m_Verify1Licence(callaza_l_sToday, callaza_i_sDFLicenceACOD, callaza_i_sDFLicenceICO, callaza_i_sDFLicenceFrom, callaza_i_sDFLicenceTo, callaza_l_sLicenceToPlus, out callaza_l_bHardError, out callaza_l_bMessagePlus, out callaza_l_sErrMsg);
                            callaza_l_sMsgErr = callaza_l_sErrMsg;
                        }
                        else
                        {
                            // A hash mismatch clears the in-memory licence fields but is not a
                            // hard error, so the history rows are still tried.
                            callaza_i_sDFLicenceACOD = "";
                            callaza_i_sDFLicenceICO = "";
                            callaza_i_sDFLicenceFrom = "";
                            callaza_i_sDFLicenceTo = "";
                        }
                    }
                    // Only a code or ICO mismatch on the current licence sets the hard error. A
                    // date failure there falls through to the history rows.
                    if (!callaza_l_bOK && callaza_l_bHardError)
                    {
                        // hard error
                        if (callaza_i_bAddOnAllOK)
                        {
                            CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_l_sMsgErr, 1, "OK", "", "");
                        }
                        return callaza_l_bOK;
                    }
                    if (!callaza_l_bOK && !callaza_l_bHardError)
                    {
                        // other licence in History
                        callaza_l_drcLics = callaza_l_dtHistLicences.Select("typ='L'");
                        if (callaza_l_drcLics.Length > 0)
                        {
                            // parse licences and licence type
                            foreach (DataRow callaza_l_drcLic in callaza_l_drcLics)
                            {
                                // Decrypts each history record and stores its dates for sorting.
                                // LFROM is taken at offset 3 and LTO at offset 3+8+3 = 14, so
                                // these two columns expect an 8-character start date. The full
                                // parse below reads the real lengths.
                                string callaza_l_sValue = callaza_l_drcLic["U_CALLAZA_LIC"].ToString();
                                string callaza_l_sClearLic = "";
                                if (callaza_l_sValue != "")
                                {
                                    callaza_l_sClearLic = CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("A", callaza_l_sValue);
                                    callaza_l_drcLic["LFROM"] = callaza_l_sClearLic.Substring(callaza_l_len, 8);
                                    callaza_l_drcLic["LTO"] = callaza_l_sClearLic.Substring(callaza_l_len + 8 + callaza_l_len, 8);
                                    callaza_l_drcLic["LIC"] = callaza_l_sClearLic;
                                }
                            }
                            // sort and verify
                            callaza_l_drcLics = callaza_l_dtHistLicences.Select("typ='L'", "LTO");
                            foreach (DataRow callaza_l_drcLic in callaza_l_drcLics)
                            {
                                bool callaza_l_bLicOK = false;
                                string callaza_l_sClear = callaza_l_drcLic["LIC"].ToString();
                                if (callaza_l_sClear == "")
                                {
                                    // A row without decrypted text stops the whole search, so
                                    // later rows are not tried.
                                    break;
                                }
                                // The same length-prefixed parse as in CALLAZA_m_GetSboLicence:
                                // read three digits, take that many characters, drop both, and
                                // repeat for the next field.
                                int callaza_l_int = int.Parse(callaza_l_sClear.Substring(0, callaza_l_len));
                                string callaza_l_sLicFrom = callaza_l_sClear.Substring(callaza_l_len, callaza_l_int);
                                callaza_l_sClear = callaza_l_sClear.Substring(callaza_l_len + callaza_l_int);
                                callaza_l_int = int.Parse(callaza_l_sClear.Substring(0, callaza_l_len));
                                string callaza_l_sLicTo = callaza_l_sClear.Substring(callaza_l_len, callaza_l_int);
                                callaza_l_sClear = callaza_l_sClear.Substring(callaza_l_len + callaza_l_int);
                                callaza_l_int = int.Parse(callaza_l_sClear.Substring(0, callaza_l_len));
                                string callaza_l_sLicInstallationNumber = callaza_l_sClear.Substring(callaza_l_len, callaza_l_int);
                                callaza_l_sClear = callaza_l_sClear.Substring(callaza_l_len + callaza_l_int);
                                callaza_l_int = int.Parse(callaza_l_sClear.Substring(0, callaza_l_len));
                                string callaza_l_sLicSystemNumber = callaza_l_sClear.Substring(callaza_l_len, callaza_l_int);
                                callaza_l_sClear = callaza_l_sClear.Substring(callaza_l_len + callaza_l_int);
                                callaza_l_int = int.Parse(callaza_l_sClear.Substring(0, callaza_l_len));
                                string callaza_l_sLicHardwareKeyNumber = callaza_l_sClear.Substring(callaza_l_len, callaza_l_int);
                                callaza_l_sClear = callaza_l_sClear.Substring(callaza_l_len + callaza_l_int);
                                callaza_l_int = int.Parse(callaza_l_sClear.Substring(0, callaza_l_len));
                                string callaza_l_sLicACOD = callaza_l_sClear.Substring(callaza_l_len, callaza_l_int);
                                callaza_l_sClear = callaza_l_sClear.Substring(callaza_l_len + callaza_l_int);
                                callaza_l_int = int.Parse(callaza_l_sClear.Substring(0, callaza_l_len));
                                string callaza_l_sLicICO = callaza_l_sClear.Substring(callaza_l_len, callaza_l_int);
                                callaza_l_sClear = callaza_l_sClear.Substring(callaza_l_len + callaza_l_int);
                                // verify licence key
                                callaza_l_sLicenceKey = callaza_l_drcLic["U_CALLAZA_LICF"].ToString();
                                callaza_l_Salt = System.Text.Encoding.ASCII.GetBytes(callaza_i_sAddOnCode.Substring(0, 1) + callaza_i_sAddOnName + callaza_i_sAddOnCode.Substring(1, 1));
                                callaza_l_sLicenceKeyForHash = callaza_l_sLicFrom + callaza_l_sLicTo + callaza_l_sLicInstallationNumber + callaza_l_sLicSystemNumber + callaza_l_sLicHardwareKeyNumber + callaza_l_sLicACOD + callaza_l_sLicICO;
                                callaza_l_Hashing = new CALLAZA_Hashing(callaza_l_Salt, System.Text.Encoding.ASCII);
                                callaza_l_sHashedLicenceInput = callaza_l_Hashing.CALLAZA_m_ComputeHash(callaza_l_sLicenceKeyForHash);
                                if (callaza_l_sLicenceKey == callaza_l_sHashedLicenceInput)
                                {
                                    // The grace limit of the last verified row stays in this
                                    // variable for the expiry warning below.
                                    callaza_l_sLicenceToPlus = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeToSql(CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToDateTime(callaza_l_sLicTo).AddDays(callaza_l_plus));
                                    callaza_l_bLicOK = CALLAZA_m_Verify1Licence(callaza_l_sToday, callaza_l_sLicACOD, callaza_l_sLicICO, callaza_l_sLicFrom, callaza_l_sLicTo, callaza_l_sLicenceToPlus, out callaza_l_bHardError, out callaza_l_bMessagePlus, out callaza_l_sErrMsg);
                                }
                                if (callaza_l_bLicOK)
                                {
                                    callaza_l_bOK = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (callaza_l_bOK)
                    {
                        if (callaza_i_bAddOnAllOK)
                        {
                            // show warning before the licence expires
                            DateTime callaza_l_daToday = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToDateTime(callaza_l_sToday);
                            DateTime callaza_l_daLicenceToPlus = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToDateTime(callaza_l_sLicenceToPlus);
                            // For example, if the grace limit is 20 days away and U_CALLAZA_WLIC
                            // is 30, the warning is shown. It is also always shown during the
                            // 15-day grace period. U_CALLAZA_WLIC must hold an integer, or
                            // int.Parse throws into the outer catch.
                            TimeSpan callaza_l_tsSpan = callaza_l_daLicenceToPlus.Subtract(callaza_l_daToday);
                            int callaza_l_numDays = callaza_l_tsSpan.Days;
                            int callaza_l_maxDays = int.Parse(CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_WLIC"));
                            if (callaza_l_numDays < callaza_l_maxDays || callaza_l_bMessagePlus)
                            {
                                callaza_l_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_VerifyLicences_05");
                                callaza_l_sErrMsg = callaza_l_sErrMsg.Replace("%par1%", callaza_i_sAddOnName);
                                callaza_l_sErrMsg = callaza_l_sErrMsg.Replace("%par2%", CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToSap(callaza_l_sLicenceToPlus));
                                CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_l_sErrMsg, 1, "OK", "", "");
                            }
                        }
                    }
                    else if (callaza_l_sErrMsg != "" || callaza_l_sMsgErr != "")
                    {
                        // errors
                        if (callaza_l_sMsgErr != "")
                        {
                            // The current licence's error, when there is one, replaces the last
                            // history row's error.
                            callaza_l_sErrMsg = callaza_l_sMsgErr;
                        }
                        if (callaza_i_bAddOnAllOK)
                        {
                            CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_l_sErrMsg, 1, "OK", "", "");
                        }
                    }
                }
                else
                {
                    // With no licence rows at all, the licence fields are cleared and false is
                    // returned without a message.
                    callaza_i_sDFLicenceACOD = "";
                    callaza_i_sDFLicenceICO = "";
                    callaza_i_sDFLicenceFrom = "";
                    callaza_i_sDFLicenceTo = "";
                }
            }
            catch (Exception callaza_a_e)
            {
                CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_i_sBaseFormName + " :: VerifyLicences :: " + callaza_a_e.Message, 1, "OK", "", "");
            }
            finally
            {
                // Released even when verification throws.
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dtHistLicences);
            }
            return callaza_l_bOK;
        }

        /// <summary>
        /// Collects every failed check instead of stopping at the first. Each message is added
        /// after a CRLF. With a single error that CRLF is cut, giving "Name: text". With several,
        /// it stays so each error starts on its own line. Dates are compared as Int32 values. With
        /// the end on day 10 and the limit on day 25, today on day 20 passes with a_bMessagePlus
        /// set, and day 26 fails. A start after today is an error, but not a hard one.
        /// </summary>
        public bool CALLAZA_m_Verify1Licence(string a_sDate, string a_sDFLicenceACOD, string a_sDFLicenceICO,
                                          string a_sDFLicenceFrom, string a_sDFLicenceTo, string a_sDFLicenceToPlus,
                                          out bool a_bHardError, out bool a_bMessagePlus, out string a_sErrMsg)
        {
            bool callaza_l_bOK = false;
            a_bHardError = false;
            a_bMessagePlus = false;
            a_sErrMsg = "";

            try
            {
                // internal parameters
                int callaza_l_numErr = 0;

                // licence AddOnS
                if (a_sDFLicenceACOD != callaza_i_sAddOnCode)
                {
                    a_bHardError = true;
                    callaza_l_numErr++;
                    a_sErrMsg = a_sErrMsg + "\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                                          "CALLAZA_m_Verify1Licence_01");
                }

                // licence ICO
                if (a_sDFLicenceICO != callaza_i_sCompanyICO)
                {
                    a_bHardError = true;
                    callaza_l_numErr++;
                    a_sErrMsg = a_sErrMsg + "\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                                          "CALLAZA_m_Verify1Licence_02");
                }

                // licence date OK
                if (CALLAZA_m_ParseInt(a_sDate) < CALLAZA_m_ParseInt(a_sDFLicenceFrom))
                {
                    callaza_l_numErr++;
                    a_sErrMsg = a_sErrMsg + "\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                                          "CALLAZA_m_Verify1Licence_03");
                }
                if (CALLAZA_m_ParseInt(a_sDate) > CALLAZA_m_ParseInt(a_sDFLicenceTo))
                {
                    if (CALLAZA_m_ParseInt(a_sDate) > CALLAZA_m_ParseInt(a_sDFLicenceToPlus))
                    {
                        callaza_l_numErr++;
                        a_sErrMsg = a_sErrMsg + "\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                                              "CALLAZA_m_Verify1Licence_04");
                    }
                    else
                    {
                        a_bMessagePlus = true;
                    }
                }

                if (a_sErrMsg != "")
                {
                    if (callaza_l_numErr > 1)
                    {
                        a_sErrMsg = callaza_i_sAddOnName + ": " + a_sErrMsg;
                    }
                    else
                    {
                        // Substring(2) drops the leading CRLF of the only message.
                        a_sErrMsg = callaza_i_sAddOnName + ": " + a_sErrMsg.Substring(2);
                    }
                }
                else
                {
                    callaza_l_bOK = true;
                }
            }
            catch (Exception callaza_a_e)
            {
                CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                  callaza_i_sBaseFormName + " :: Verify1Licence :: " + callaza_a_e.Message, 1, "OK", "", "");
            }
            return callaza_l_bOK;
        }

        /// <summary>
        /// With a_bAllParams false, or when no decrypted DB licence exists, the three client
        /// numbers are read live from the client and the licence dates keep their previous values.
        /// Otherwise every field is parsed from the stored record. Errors are shown, not thrown.
        /// </summary>
        public void CALLAZA_m_GetSboLicence(bool callaza_a_bAllParams)
        {
            try
            {
                // internal parameters
                int callaza_l_lenAttr = 3;
                // The ICO is refreshed on every call before the licence is read, because the
                // licence checks and the file names compare against it.
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("AdditionalIdNumber", ref callaza_i_sCompanyICO);
                string callaza_l_sLicenceClear = CALLAZA_m_GetLicenceKeyDB();

                // Read Sbo Licences Numbers and Keys
                if (!callaza_a_bAllParams || callaza_l_sLicenceClear == "")
                {
                    // Opens the client window behind menu "257", then reads items "69", "77" and
                    // "79" from the first form of type 999999, hidden, and closes it. This needs
                    // the form to exist as soon as ActivateMenuItem returns.
                    CALLAZA_p_SboApplication.ActivateMenuItem("257");
                    Form callaza_l_sboFormTemporary = CALLAZA_p_SboApplication.Forms.GetFormByTypeAndCount(999999, 0);
                    callaza_l_sboFormTemporary.Visible = false;
                    callaza_i_sSBOInstallationNumber =
                        CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_l_sboFormTemporary, "69").ToString();
                    callaza_i_sSBOSystemNumber =
                        CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_l_sboFormTemporary, "77").ToString();
                    callaza_i_sSBOHardwareKeyNumber =
                        CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_l_sboFormTemporary, "79").ToString();
                    callaza_l_sboFormTemporary.Close();
                }
                else
                {
                    // parse clear licence key
                    int callaza_l_int;
                    try
                    {
                        // The fields come in the order written by CALLAZA_m_RegistryLicenceKeyDB.
                        // A malformed record clears the add-on licence fields. Any SBO numbers
                        // already parsed before the failure keep their new values.
                        callaza_l_int = int.Parse(callaza_l_sLicenceClear.Substring(0, callaza_l_lenAttr));
                        // Trace: "005ABCDE003XYZ..." gives length 5 and "ABCDE", and the rest then
                        // starts at "003XYZ".
                        callaza_i_sDFLicenceFrom = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr, callaza_l_int);
                        callaza_l_sLicenceClear = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr + callaza_l_int);
                        callaza_l_int = int.Parse(callaza_l_sLicenceClear.Substring(0, callaza_l_lenAttr));
                        callaza_i_sDFLicenceTo = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr, callaza_l_int);
                        callaza_l_sLicenceClear = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr + callaza_l_int);
                        callaza_l_int = int.Parse(callaza_l_sLicenceClear.Substring(0, callaza_l_lenAttr));
                        callaza_i_sSBOInstallationNumber = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr, callaza_l_int);
                        callaza_l_sLicenceClear = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr + callaza_l_int);
                        callaza_l_int = int.Parse(callaza_l_sLicenceClear.Substring(0, callaza_l_lenAttr));
                        callaza_i_sSBOSystemNumber = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr, callaza_l_int);
                        callaza_l_sLicenceClear = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr + callaza_l_int);
                        callaza_l_int = int.Parse(callaza_l_sLicenceClear.Substring(0, callaza_l_lenAttr));
                        callaza_i_sSBOHardwareKeyNumber = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr, callaza_l_int);
                        callaza_l_sLicenceClear = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr + callaza_l_int);
                        callaza_l_int = int.Parse(callaza_l_sLicenceClear.Substring(0, callaza_l_lenAttr));
                        callaza_i_sDFLicenceACOD = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr, callaza_l_int);
                        callaza_l_sLicenceClear = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr + callaza_l_int);
                        callaza_l_int = int.Parse((callaza_l_sLicenceClear.Substring(0, callaza_l_lenAttr)));
                        callaza_i_sDFLicenceICO = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr, callaza_l_int);
                        callaza_l_sLicenceClear = callaza_l_sLicenceClear.Substring(callaza_l_lenAttr + callaza_l_int);
                    }
                    catch
                    {
                        callaza_i_sDFLicenceFrom = "";
                        callaza_i_sDFLicenceTo = "";
                        callaza_i_sDFLicenceACOD = "";
                        callaza_i_sDFLicenceICO = "";
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                  callaza_i_sBaseFormName + " :: GetSboLicence :: " + callaza_a_e.Message, 1, "OK", "", "");
            }
        }

        /// <summary>
        /// Reads a licence XML file. Its first "row" record must hold AddOnName, ClientID, InstNr,
        /// SystemNr, HWKey, LStart, LStop and LKey, all non-empty. They must match this add-on, the
        /// company ICO and the SBO numbers, and LStop must not be before today. On success the
        /// licence fields are set, LKey is written into item "CALLAZA_ELIC" of the given form, and
        /// any "modul" rows are returned. A file without FileVersion reports the built-in default
        /// version.
        /// </summary>
        public bool CALLAZA_m_ParseLicenceDFL(string callaza_a_sPathFile, Form callaza_a_sboParenForm, out string callaza_a_sDFLVer, out DataRow[] callaza_a_drcLicM)
        {
            bool callaza_m_bOK = false;
            // Set first, so the out value is assigned even when reading fails.
            callaza_a_sDFLVer = "8.80.02.01";
            callaza_a_drcLicM = null;
            DataSet callaza_l_DataSet = new DataSet();
            try
            {
                // internal parameters
                callaza_l_DataSet.ReadXml(callaza_a_sPathFile);
                // Needs a "row" table. Without it, the next line throws into the catch and false
                // is returned. Only the first row is read.
                DataTable callaza_l_dt = callaza_l_DataSet.Tables["row"];
                DataRow callaza_l_dr = callaza_l_dt.Rows[0];

                // version XML licence
                if (callaza_l_dt.Columns.Contains("FileVersion"))
                {
                    // Trimmed, so whitespace around the value in the XML does not change the
                    // reported version.
                    callaza_a_sDFLVer = callaza_l_dr["FileVersion"].ToString().Trim();
                }
                else
                {
                    callaza_a_sDFLVer = "8.80.02.01";
                }
                string callaza_l_sAddOnName = callaza_l_dr["AddOnName"].ToString();
                string callaza_l_sClientID = callaza_l_dr["ClientID"].ToString();
                string callaza_l_sInstNr = callaza_l_dr["InstNr"].ToString();
                string callaza_l_sSystemNr = callaza_l_dr["SystemNr"].ToString();
                string callaza_l_sHWKey = callaza_l_dr["HWKey"].ToString();
                string callaza_l_sLStart = callaza_l_dr["LStart"].ToString();
                string callaza_l_sLStop = callaza_l_dr["LStop"].ToString();
                string callaza_l_sLKey = callaza_l_dr["LKey"].ToString();
                string callaza_l_sErrMsg = "";

                // An empty field reports a single error and skips all the comparisons.
                if (callaza_l_sAddOnName != "" && callaza_l_sClientID != "" && callaza_l_sInstNr != "" && callaza_l_sSystemNr != "" &&
                    callaza_l_sHWKey != "" && callaza_l_sLStart != "" && callaza_l_sLStop != "" && callaza_l_sLKey != "")
                {
                    // test numbers and dates
                    string callaza_l_sToDay = CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false);
                    if (callaza_l_sAddOnName != callaza_i_sAddOnName)
                    {
                        callaza_l_sErrMsg = callaza_l_sErrMsg + "\r\n" +
                                        CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                             "CALLAZA_m_ParseLicenceDFL_02");
                    }
                    if (callaza_l_sClientID != callaza_i_sCompanyICO)
                    {
                        callaza_l_sErrMsg = callaza_l_sErrMsg + "\r\n" +
                                        CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                             "CALLAZA_m_ParseLicenceDFL_03");
                    }
                    if (callaza_l_sInstNr != callaza_i_sSBOInstallationNumber)
                    {
                        callaza_l_sErrMsg = callaza_l_sErrMsg + "\r\n" +
                                        CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                             "CALLAZA_m_ParseLicenceDFL_04");
                    }
                    if (callaza_l_sSystemNr != callaza_i_sSBOSystemNumber)
                    {
                        callaza_l_sErrMsg = callaza_l_sErrMsg + "\r\n" +
                                        CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                             "CALLAZA_m_ParseLicenceDFL_05");
                    }
                    if (callaza_l_sHWKey != callaza_i_sSBOHardwareKeyNumber)
                    {
                        callaza_l_sErrMsg = callaza_l_sErrMsg + "\r\n" +
                                        CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                             "CALLAZA_m_ParseLicenceDFL_06");
                    }
                    // Only the end date is compared with today, as integers. The start date is not
                    // checked here.
                    if (CALLAZA_m_ParseInt(callaza_l_sToDay) > CALLAZA_m_ParseInt(callaza_l_sLStop))
                    {
                        callaza_l_sErrMsg = callaza_l_sErrMsg + "\r\n" +
                                        CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                             "CALLAZA_m_ParseLicenceDFL_08");
                    }
                }
                else
                {
                    callaza_l_sErrMsg = callaza_l_sErrMsg + "\r\n" +
                                    CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName,
                                                                         "CALLAZA_m_ParseLicenceDFL_01");
                }
                if (callaza_l_sErrMsg != "")
                {
                    callaza_l_sErrMsg = callaza_l_sErrMsg.Substring(2); // cut left CRLF
                    CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_l_sErrMsg, 1, "OK", "", "");
                }
                else
                {
                    // insert licence params AddOnPkg
                    callaza_i_sDFLicenceFrom = callaza_l_sLStart;
                    callaza_i_sDFLicenceTo = callaza_l_sLStop;
                    // The add-on code comes from this instance, not from the file, so a matching
                    // name is enough for the code check in CALLAZA_m_Verify1Licence.
                    callaza_i_sDFLicenceACOD = callaza_i_sAddOnCode;
                    callaza_i_sDFLicenceICO = callaza_l_sClientID;
                    // The key goes into the form item, and nothing in this method stores it in the
                    // database.
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(callaza_a_sboParenForm, "CALLAZA_ELIC", callaza_l_sLKey);
                    if (callaza_l_DataSet.Tables.Contains("modul"))
                    {
                        // save AddOn modules
                        DataTable callaza_l_dtModulesP = callaza_l_DataSet.Tables["modul"];
                        // All module rows are returned unfiltered.
                        callaza_a_drcLicM = callaza_l_dtModulesP.Select();
                    }
                    // functional
                    callaza_m_bOK = true;
                }
            }
            catch (Exception callaza_a_e)
            {
                CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                  callaza_i_sBaseFormName + " :: ParseLicenceDFL :: " + callaza_a_e.Message, 1, "OK", "", "");
            }
            finally
            {
                if (callaza_l_DataSet != null)
                {
                    callaza_l_DataSet.Dispose();
                }
            }
            return callaza_m_bOK;
        }

        /// <summary>
        /// Appends one line per call while logging is on, in the form "HH:mm:ss &lt;machine,20&gt;
        /// &lt;user,8&gt; &lt;database,20&gt; &lt;type&gt; &lt;source&gt;:&lt;message&gt;". "S"
        /// maps to "=", "A" to "?", "E" to "!", "B" to ".", and anything else to a space. It needs
        /// a connected DI company for the user and database names.
        /// </summary>
        public void CALLAZA_m_LogMsgWrite(string callaza_a_sType, string callaza_a_sSource, string callaza_a_sMessage)
        {
            if (callaza_i_bLogMsg)
            {
                // machine name from SBO
                if (callaza_i_sMachine == "")
                {
                    callaza_i_sMachine = CALLAZA_m_GetMachine().PadRight(20);
                }
                string callaza_l_sType = "";
                switch (callaza_a_sType)
                {
                    case "S":
                        callaza_l_sType = "=";
                        break;
                    case "A":
                        callaza_l_sType = "?";
                        break;
                    case "E":
                        callaza_l_sType = "!";
                        break;
                    case "B":
                        callaza_l_sType = ".";
                        break;
                    default:
                        callaza_l_sType = " ";
                        break;
                }

                // formuj riadok
                string callaza_l_sTransport = string.Format("{0} {1} {2} {3} {4} {5}:{6}", DateTime.Now.ToString("HH:mm:ss", DateTimeFormatInfo.InvariantInfo), callaza_i_sMachine,
                                                         CALLAZA_p_SboCompany.UserName.PadRight(8),
                                                         CALLAZA_p_SboCompany.CompanyDB.PadRight(20), callaza_l_sType,
                                                         callaza_a_sSource, callaza_a_sMessage);
                bool callaza_l_bExceptionHandled = false;
                int callaza_l_errCounter = 0;
                bool callaza_l_bTryWriting = true;

                // A locked file (IOException) is retried after 500 ms, up to 10 times or about 5
                // seconds, and then the line is dropped without notice. Any other error shows one
                // client message and stops.
                while(callaza_l_bTryWriting && (callaza_l_bExceptionHandled == false && callaza_l_errCounter < 10))
                {
                try
                {
                    // The file is opened and closed for each attempt, so no handle stays open
                    // between log lines.
                    using (System.IO.StreamWriter write = new System.IO.StreamWriter(callaza_i_sLogMsgFile, true))
                    {
                        write.WriteLine(callaza_l_sTransport);
                        callaza_l_bExceptionHandled = true;
                    }
                }
                catch (System.IO.IOException)
                { /* lognutý file je zaoberaný iným prcesom, preto budem sa pokúšať nanovo o zápis */
                        System.Threading.Thread.Sleep(500);
                        callaza_l_errCounter++;
                }
                catch (Exception callaza_a_e)
                {
                    callaza_l_bTryWriting = false;
                    string callaza_l_sMsgErr =
                                 CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_LogMsgWrite_01");
                    // Shown by the client directly: logging it would fail the same way again.
                    callaza_i_sboApplication.MessageBox(callaza_l_sMsgErr + "\r\n" + callaza_a_e.Message, 1, "OK", "", "");
                    }
                }
            }
        }

        /// <summary>
        /// Shows a client message box and returns the pressed button, from 1 to 3. Prompts with a
        /// second or third caption are logged as type "A" with the chosen caption, so pressing "No"
        /// logs "... (No)". One-button messages get an empty type, written as a space.
        /// </summary>
        public int CALLAZA_m_MessageBox(string callaza_a_sSource, string callaza_a_sMessage,
                                     int callaza_a_iDefaultBtn, string callaza_a_sBtn1Caption, string callaza_a_sBtn2Caption,
                                     string callaza_a_sBtn3Caption)
        {
            int callaza_l_message = callaza_i_sboApplication.MessageBox(callaza_a_sMessage, callaza_a_iDefaultBtn,
                                                              callaza_a_sBtn1Caption, callaza_a_sBtn2Caption, callaza_a_sBtn3Caption);
            string callaza_l_sType = "";
            string callaza_l_sSource = "";
            // A caption counts as present when it is not empty. Only the second and third captions
            // are checked.
            if (callaza_a_sBtn2Caption != "" || callaza_a_sBtn3Caption != "")
            {
                // standard message
                callaza_l_sType = "A";
                switch (callaza_l_message)
                {
                    case 1:
                        callaza_l_sSource = " (" + callaza_a_sBtn1Caption + ")";
                        break;
                    case 2:
                        callaza_l_sSource = " (" + callaza_a_sBtn2Caption + ")";
                        break;
                    case 3:
                        callaza_l_sSource = " (" + callaza_a_sBtn3Caption + ")";
                        break;
                }
            }
            CALLAZA_m_LogMsgWrite(callaza_l_sType, callaza_a_sSource, callaza_a_sMessage + callaza_l_sSource);
            return callaza_l_message;
        }

        /// <summary>
        /// Returns the local machine name, or "LOCAL/CLIENT" when the CLIENTNAME variable holds a
        /// different name, for example "SRV01/PC07". Both parts are upper-case.
        /// </summary>
        public string CALLAZA_m_GetMachine()
        {
            string callaza_l_sMachine = "";

            try
            {
                // internal parameters
                string callaza_l_sMachineCname = Environment.MachineName.ToUpper();

                callaza_l_sMachine = CALLAZA_m_GetClientNameEV().ToUpper();
                if (callaza_l_sMachine != callaza_l_sMachineCname && callaza_l_sMachine != "")
                {
                    callaza_l_sMachine = callaza_l_sMachineCname + "/" + callaza_l_sMachine;
                }
                else
                {
                    callaza_l_sMachine = callaza_l_sMachineCname;
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            return callaza_l_sMachine;
        }
        #endregion
        // protected
        #region  Methods
        protected virtual void CALLAZA_m_CompanyChanged()
        {
        }

        /// <summary>
        /// Swaps only the last path segment for the new language code, for example "Forms\en"
        /// becomes "Forms\sk". It relies on the constructor having added that segment after a
        /// backslash. Forms are then copied for the new language. Paths cached elsewhere, such as
        /// the per-user form folder, are recalculated only inside CALLAZA_m_HandleUserForms.
        /// </summary>
        protected virtual void CALLAZA_m_LanguageChanged()
        {
            CALLAZA_Lang.CALLAZA_m_SetLanguageSpec();

            int callaza_l_pos = callaza_i_sFormsDirectorySrc.LastIndexOf("\\");
            callaza_i_sFormsDirectorySrc = callaza_i_sFormsDirectorySrc.Substring(0, callaza_l_pos + 1) +
                                        CALLAZA_Lang.CALLAZA_p_MessagesLng;
            callaza_i_sFormsDirectorySrcPath = callaza_i_sAddOnStartUpPath + callaza_i_sFormsDirectorySrc + @"\";
            // Recomputes the per-user path from the new source folder and copies that language's
            // forms. Outside RELEASE mode it first deletes the cached folder.
            CALLAZA_m_HandleUserForms(true);

            callaza_l_pos = callaza_i_sRptDirectory.LastIndexOf("\\");
            callaza_i_sRptDirectory = callaza_i_sRptDirectory.Substring(0, callaza_l_pos + 1) + CALLAZA_Lang.CALLAZA_p_MessagesLng;
            callaza_i_sRptDirectoryPath = callaza_i_sAddOnStartUpPath + callaza_i_sRptDirectory + @"\";
        }

        /// <summary>
        /// Like CALLAZA_m_CompanyChanged above and CALLAZA_m_ShutDown below, an empty hook that
        /// CALLAZA_m_Application_AppEvent calls for the matching client event. A subclass override
        /// gives it behaviour.
        /// </summary>
        protected virtual void CALLAZA_m_ServerTerminition()
        {
        }

        protected virtual void CALLAZA_m_ShutDown()
        {
        }

        /// <summary>
        /// These demo hooks are empty in the base, and no method in this class calls them.
        /// </summary>
        public virtual void CALLAZA_m_UseDemoSetting()
        {
        }

        public virtual void CALLAZA_m_UseDemoSettingT()
        {
        }

        public virtual void CALLAZA_m_UseDemoSettingF()
        {
        }

        /// <summary>
        /// Formats the DI company's last error as "ErrorCode: &lt;n&gt;; Description:
        /// &lt;text&gt;". It needs a company object, so it fails before CALLAZA_m_CompanyConnect
        /// has run.
        /// </summary>
        public string CALLAZA_m_CompanyGetLastErrorMessage()
        {
            string callaza_l_sMessage = "";
            try
            {
                // internal parameters
                int callaza_l_iErrCode;
                string callaza_l_sErrMsg;

                callaza_i_sboCompany.GetLastError(out callaza_l_iErrCode, out callaza_l_sErrMsg);
                callaza_l_sMessage = "ErrorCode: " + callaza_l_iErrCode.ToString() + "; Description: " + callaza_l_sErrMsg;
            }
            catch (Exception callaza_a_e)
            {
                throw new Exception(callaza_i_sBaseFormName + " :: CompanyGetLastErrorMessage :: " + callaza_a_e.Message);
            }
            return callaza_l_sMessage;
        }

        /// <summary>
        /// Mode "B" takes the client's own DI company, which may already be connected and then
        /// returns 0 at once. Otherwise a new Company logs in through single sign-on: its cookie is
        /// exchanged for the client's connection context, so no password is needed. It returns 0 or
        /// throws, and the message is prefixed with "Database: &lt;name&gt;; ".
        /// </summary>
        public int CALLAZA_m_CompanyConnect(string callaza_a_sMode)
        {
            int callaza_l_iReturnVal;
            string callaza_l_sCompany = callaza_i_sboApplication.Company.DatabaseName;

            try
            {
                // internal parameters
                string callaza_l_sContextCookie;
                string callaza_l_sConnectionContext;

                if (callaza_a_sMode == "B")
                {
                    // The cast turns the client's DI company object into a SAPbobsCOM.Company.
                    callaza_i_sboCompany = (Company)callaza_i_sboApplication.Company.GetDICompany();
                }
                else
                {
                    callaza_i_sboCompany = new Company();
                }

                // An already connected company skips the login and returns 0.
                if (!callaza_i_sboCompany.Connected)
                {
                    // Support of SSO
                    callaza_l_sContextCookie = callaza_i_sboCompany.GetContextCookie();
                    callaza_l_sConnectionContext = callaza_i_sboApplication.Company.GetConnectionContext(callaza_l_sContextCookie);
                    callaza_l_iReturnVal = callaza_i_sboCompany.SetSboLoginContext(callaza_l_sConnectionContext);

                    if (callaza_l_iReturnVal != 0)
                    {
                        throw new Exception(CALLAZA_m_CompanyGetLastErrorMessage());
                    }

                    callaza_l_iReturnVal = callaza_i_sboCompany.Connect();
                    if (callaza_l_iReturnVal != 0)
                    {
                        throw new Exception(CALLAZA_m_CompanyGetLastErrorMessage());
                    }
                }
                else
                {
                    callaza_l_iReturnVal = 0;
                }
            }
            catch (Exception callaza_a_e)
            {
                // Every failure, including the login and connect errors above, is rethrown with
                // the database name in front.
                throw new Exception("Database: " + callaza_l_sCompany + "; " + callaza_a_e.Message);
            }

            return callaza_l_iReturnVal;
        }

        /// <summary>
        /// Disconnects if needed, releases the COM object and forces a collection, so the DI
        /// wrapper is freed at once. CALLAZA_p_SboCompany is null afterwards, so logging and DI
        /// calls need a new connect.
        /// </summary>
        public void CALLAZA_m_CompanyDisconnect()
        {
            if (callaza_i_sboCompany.Connected)
            {
                callaza_i_sboCompany.Disconnect();
            }
            if (Marshal.IsComObject(callaza_i_sboCompany)) Marshal.ReleaseComObject(callaza_i_sboCompany);
            callaza_i_sboCompany = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Retries CALLAZA_m_CompanyConnect up to 180 times, one second apart, which is about three
        /// minutes. The last failure is rethrown, and a success breaks early and returns true.
        /// </summary>
        protected bool CALLAZA_m_CompanyTestConnectivity()
        {
            bool callaza_l_bOK = false;
            int callaza_l_numRepeat = 180;

            try
            {
                for (int callaza_l_int = 1; callaza_l_int <= callaza_l_numRepeat; callaza_l_int++)
                {
                    try
                    {
                        if (CALLAZA_m_CompanyConnect(callaza_i_sConnectMode) == 0)
                        {
                            callaza_l_bOK = true;
                            break;
                        }
                    }
                    catch (Exception callaza_l_e1)
                    {
                        if (callaza_l_int < callaza_l_numRepeat)
                        {
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            throw callaza_l_e1;
                        }
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            return callaza_l_bOK;
        }

        /// <summary>
        /// Checks, without creating anything, that every user field described in the schema exists.
        /// Rows of the "Table" table give the table names, and the first child relation gives their
        /// fields. Each field is compared as "U_" + name against the company's user fields. Any
        /// missing field or per-table error makes the result false, and the loop still checks the
        /// remaining tables.
        /// </summary>
        public bool CALLAZA_m_TestCompany(DataSet callaza_a_dsCompanyDataSet)
        {
            bool callaza_l_bOK = true;
            UserTable callaza_l_clsUserTable = null;
            SAPbobsCOM.Field callaza_l_clsFields = null;
            ArrayList callaza_l_arlUserFields = null;
            string callaza_l_sTable = "";
            string callaza_l_sField = "";
            string callaza_l_sCLCreateProp = "CLCreate" + CALLAZA_p_LngSpecCL;
            bool callaza_l_bCreateOK = true;
            string callaza_l_sMsgErr = string.Empty;
            try
            {
                // internal parameters
                callaza_i_sCompanyName = callaza_i_sboApplication.Company.Name;
                callaza_l_sMsgErr = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_TestCompany_01");
                // logovanie
                CALLAZA_p_SboApplication.SetStatusBarMessage("Add-on {" + callaza_i_sAddOnName + "} " + callaza_l_sMsgErr + " {" + callaza_i_sCompanyName + "}", BoMessageTime.bmt_Short, false);

                foreach (DataRow callaza_l_drcTabl in callaza_a_dsCompanyDataSet.Tables["Table"].Rows)
                {
                    try
                    {
                        // Table names are upper-cased and trimmed before the namespace test and
                        // the lookups.
                        callaza_l_sTable = callaza_l_drcTabl["Name"].ToString().ToUpper().Trim();
                        // CLCreate
                        callaza_l_bCreateOK = true;
                        // "NO" in the language's CLCreate column skips the table and all its
                        // fields.
                        if (callaza_l_drcTabl.Table.Columns.Contains(callaza_l_sCLCreateProp) && callaza_l_drcTabl[callaza_l_sCLCreateProp].ToString().ToUpper() == "NO")
                        {
                            callaza_l_bCreateOK = false;
                        }
                        if (callaza_l_bCreateOK)
                        {
                            // Only names containing one of the namespaces are looked up as user
                            // tables. The previous table's object is released before each lookup,
                            // and the last one in finally.
                            if (callaza_l_sTable.IndexOf(callaza_i_sPrefixNamespace) != -1 || (callaza_i_sPrefixNamespace2 != "" && callaza_l_sTable.IndexOf(callaza_i_sPrefixNamespace2) != -1))
                            {
                                if (callaza_l_clsUserTable != null && Marshal.IsComObject(callaza_l_clsUserTable)) Marshal.ReleaseComObject(callaza_l_clsUserTable);
                                callaza_l_clsUserTable = callaza_i_sboCompany.UserTables.Item(callaza_l_sTable);
                            }
                            // ChildRelations belongs to the table, so every row uses the same
                            // first relation to find its field rows.
                            DataRelationCollection callaza_l_drelChildRelations = callaza_l_drcTabl.Table.ChildRelations;
                            if (callaza_l_drelChildRelations.Count > 0)
                            {
                                DataRow[] callaza_l_aFields = callaza_l_drcTabl.GetChildRows(callaza_l_drelChildRelations[0]);
                                callaza_l_arlUserFields = CALLAZA_p_Bussiness.CALLAZA_m_GetUserFields(callaza_i_sboCompany, callaza_l_sTable, callaza_i_sPrefixNamespace, callaza_i_sPrefixNamespace2);
                                foreach (DataRow callaza_l_drcFiel in callaza_l_aFields)
                                {
                                    callaza_l_sField = "U_" + callaza_l_drcFiel["Name"].ToString().Trim();
                                    callaza_l_bCreateOK = true;
                                    if (callaza_l_drcFiel.Table.Columns.Contains(callaza_l_sCLCreateProp) && callaza_l_drcFiel[callaza_l_sCLCreateProp].ToString().ToUpper() == "NO")
                                    {
                                        callaza_l_bCreateOK = false;
                                    }
                                    // A field marked "NO" is not required. Every other field must
                                    // be in the list.
                                    if (callaza_l_bCreateOK && (!callaza_l_arlUserFields.Contains(callaza_l_sField)))
                                    {
                                        callaza_l_bOK = false;
                                        // missing field
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Any error for a table or its fields makes the result false, and the loop
                        // moves on to the next table.
                        callaza_l_bOK = false;
                        // error
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                callaza_l_bOK = false;
                throw callaza_a_e;
            }
            finally
            {
                // release Sbo objects
                if (callaza_l_clsFields != null)
                {
                    if (Marshal.IsComObject(callaza_l_clsFields)) Marshal.ReleaseComObject(callaza_l_clsFields);
                    callaza_l_clsFields = null;
                }
                if (callaza_l_clsUserTable != null)
                {
                    if (Marshal.IsComObject(callaza_l_clsUserTable)) Marshal.ReleaseComObject(callaza_l_clsUserTable);
                    callaza_l_clsUserTable = null;
                }
            }
            return callaza_l_bOK;
        }

        /// <summary>
        /// The version comes from the 2007 version table when it exists, and otherwise from the
        /// 2004 one.
        /// </summary>
        public bool CALLAZA_m_TestStoredProcedures(string callaza_a_sStoredProceduresVersion, string callaza_a_sAddOnVersionTable, bool callaza_a_bExist2007, bool callaza_a_bExist2004)
        {
            // test of version and existence
            bool callaza_l_bOK = false;

            try
            {
                if (callaza_a_bExist2007 || callaza_a_bExist2004)
                {
                    string callaza_l_sCompanyFileVer = "";
                    if (callaza_a_bExist2007)
                    {
                        callaza_l_sCompanyFileVer = CALLAZA_p_Bussiness.CALLAZA_m_GetVerAttribute("2007", callaza_a_sAddOnVersionTable, "U_CALLAZA_VSP");
                    }
                    else if (callaza_a_bExist2004)
                    {
                        callaza_l_sCompanyFileVer = CALLAZA_p_Bussiness.CALLAZA_m_GetVerAttribute("2004", callaza_a_sAddOnVersionTable, "U_CALLAZA_VSP");
                    }
                    // Both conditions are required: a matching version with the procedures missing
                    // still fails.
                    if (callaza_l_sCompanyFileVer == callaza_a_sStoredProceduresVersion && CALLAZA_p_Bussiness.CALLAZA_m_ExistAddonSP())
                    {
                        callaza_l_bOK = true;
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            return callaza_l_bOK;
        }

        /// <summary>
        /// Only the 2007 table can match. With only the 2004 table the version is "", which passes
        /// only when "" is expected.
        /// </summary>
        public bool CALLAZA_m_TestUserObjects(string callaza_a_sUserObjectsVersion, string callaza_a_sAddOnVersionTable, bool callaza_a_bExist2007, bool callaza_a_bExist2004)
        {
            // test of version
            bool callaza_l_bOK = false;
            try
            {
                if (callaza_a_bExist2007 || callaza_a_bExist2004)
                {
                    string callaza_l_sCompanyFileVer = "";
                    if (callaza_a_bExist2007)
                    {
                        callaza_l_sCompanyFileVer = CALLAZA_p_Bussiness.CALLAZA_m_GetVerAttribute("2007", callaza_a_sAddOnVersionTable, "U_CALLAZA_VOB");
                    }
                    else if (callaza_a_bExist2004)
                    {
                        callaza_l_sCompanyFileVer = "";
                    }
                    if (callaza_l_sCompanyFileVer == callaza_a_sUserObjectsVersion)
                    {
                        callaza_l_bOK = true;
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            return callaza_l_bOK;
        }

        /// <summary>
        /// Also stores the version it found in CALLAZA_p_CompanyCLVersionCur, even when it does not
        /// match, so callers can show it.
        /// </summary>
        public bool CALLAZA_m_TestCodeList(string callaza_a_sCompanyCLVersionRef, string callaza_a_sAddOnVersionTable, bool callaza_a_bExist2007, bool callaza_a_bExist2004)
        {
            bool callaza_l_bOK = false;
            // test CodeList
            try
            {
                if (callaza_a_bExist2007 || callaza_a_bExist2004)
                {
                    if (callaza_a_bExist2007)
                    {
                        callaza_i_sCompanyCLVersionCur = CALLAZA_p_Bussiness.CALLAZA_m_GetVerAttribute("2007", callaza_a_sAddOnVersionTable, "U_CALLAZA_VRCL");
                    }
                    else if (callaza_a_bExist2004)
                    {
                        callaza_i_sCompanyCLVersionCur = "";
                    }
                    if (callaza_i_sCompanyCLVersionCur == callaza_a_sCompanyCLVersionRef)
                    {
                        callaza_l_bOK = true;
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            return callaza_l_bOK;
        }

        /// <summary>
        /// The subclass must override this and return the form for a name, or null when unknown.
        /// The base returns null, so every form except "CALLAZA_LOAD" fails to be created.
        /// </summary>
        protected virtual CALLAZA_Form CALLAZA_m_LoaderCallazaForms(string callaza_a_sFormName, object callaza_a_ParentObject)
        {
            return null;
        }

        protected virtual string CALLAZA_m_AssignSboFormEvent(string callaza_a_sFormSRF)
        {
            return callaza_a_sFormSRF;
        }

        /// <summary>
        /// The subclass must override this to supply its menu. The base returns null, which
        /// CALLAZA_m_CreateMenu accepts only for "CALLAZA_SAPMENU".
        /// </summary>
        protected virtual CALLAZA_Menu CALLAZA_m_LoaderCallazaMenu(string callaza_a_sMenuName)
        {
            return null;
        }

        /// <summary>
        /// Dispatches client application events to the virtual hooks. An exception shows its stack
        /// trace and is rethrown to the client.
        /// </summary>
        private void CALLAZA_m_Application_AppEvent(BoAppEventTypes pVal)
        {
            try
            {
                switch (pVal)
                {
                    case BoAppEventTypes.aet_CompanyChanged:
                        CALLAZA_m_CompanyChanged();
                        break;
                    case BoAppEventTypes.aet_LanguageChanged:
                        CALLAZA_m_LanguageChanged();
                        break;
                    case BoAppEventTypes.aet_ServerTerminition:
                        CALLAZA_m_ServerTerminition();
                        break;
                    case BoAppEventTypes.aet_ShutDown:
                        CALLAZA_m_ShutDown();
                        break;
                }
            }
            catch (Exception callaza_a_e)
            {
                MessageBox.Show(callaza_a_e.Message + " :: TRACE_CALLAZA :: " + callaza_a_e.StackTrace);
                throw callaza_a_e;
            }
        }

        /// <summary>
        /// In "DEBUGDF" mode every menu event is shown on the status bar and written as a
        /// tab-separated line to CALLAZA_p_LogDEBUGDF. That writer must be set in this mode. Menu
        /// "523" also writes a "Start Action" marker line first.
        /// </summary>
        private void CALLAZA_m_Application_MenuEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (CALLAZA_p_ApplicationMode.ToUpper() == "DEBUGDF")
                {
                    CALLAZA_p_Message = "MenuUID {" + pVal.MenuUID + "}";
                    CALLAZA_m_SetStatusBarMessage(BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);

                    if (pVal.MenuUID == "523")
                    {
                        CALLAZA_p_LogDEBUGDF.WriteLine(System.DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + "\t" + "Start Action".PadRight(16) + "\t" + "".PadRight(20, '.'));
                    }

                    // Fixed-width, tab-separated columns: time, event kind, event name and the
                    // before flag, then empty placeholders, and the menu UID last.
                    string callaza_l_sLine = System.DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + "\t";
                    callaza_l_sLine = callaza_l_sLine + "Menu Event".PadRight(16) + "\t";
                    callaza_l_sLine = callaza_l_sLine + "<et_MENU_CLICK>".PadRight(20) + "\t";
                    callaza_l_sLine = callaza_l_sLine + pVal.BeforeAction.ToString().PadRight(5) + "\t";
                    callaza_l_sLine = callaza_l_sLine + "".PadRight(5) + "\t";
                    callaza_l_sLine = callaza_l_sLine + "".PadRight(20) + "\t";
                    callaza_l_sLine = callaza_l_sLine + "".PadRight(2) + "\t";
                    callaza_l_sLine = callaza_l_sLine + "".PadRight(10) + "\t";
                    callaza_l_sLine = callaza_l_sLine + "".PadRight(10) + "\t";
                    callaza_l_sLine = callaza_l_sLine + "".PadRight(3) + "\t";
                    callaza_l_sLine = callaza_l_sLine + pVal.MenuUID;
                    CALLAZA_p_LogDEBUGDF.WriteLine(callaza_l_sLine);
                    // Flushed after each line, so the file is current even while the writer stays
                    // open.
                    CALLAZA_p_LogDEBUGDF.Flush();
                }

                // Toolbar UIDs 1281, 1282 and 1288 to 1291 go to the form's toolbar handler. The
                // system menu UIDs below also need the selected client form. All other UIDs go to
                // the add-on menu stored as "CALLAZA_SAPMENU". When no matching form or menu
                // exists, the event passes on to the client.
                switch (pVal.MenuUID)
                {
                    case "1281":
                    case "1282":
                    case "1288":
                    case "1289":
                    case "1290": // Form menu events, controlled by CALLAZA_Form class
                    case "1291":
                        // The form with client focus decides which wrapper handles the toolbar
                        // command, and the handler sets BubbleEvent.
                        callaza_i_clsCurrentForm = CALLAZA_m_GetFormSelected();
                        if (callaza_i_clsCurrentForm != null)
                        {
                            callaza_i_clsCurrentForm.CALLAZA_m_HandleToolBarEvent(ref pVal, out BubbleEvent);
                        }
                        else
                        {
                            // form not yet created
                            BubbleEvent = true;
                        }
                        break;
                    case "1287":
                    case "1292":
                    case "1293":
                    case "1294":
                    case "CALLAZA_1287":
                    case "CALLAZA_1292":
                    case "CALLAZA_1293":
                    case "CALLAZA_1294":
                    case "1283":
                    case "1284":
                    case "1285":
                    case "1286":
                    case "1295":
                    case "1296":
                    case "1299": // Form menu events, controlled by SBO class
                        callaza_i_clsCurrentForm = CALLAZA_m_GetFormSelected();
                        // These need both the wrapper and the selected client form object, which
                        // is passed by ref to the handler.
                        Form callaza_l_sboFormSelected = CALLAZA_m_GetSboFormSelected();
                        if (callaza_i_clsCurrentForm != null && callaza_l_sboFormSelected != null)
                        {
                            callaza_i_clsCurrentForm.CALLAZA_m_HandleSysMenuEvent(ref callaza_l_sboFormSelected, ref pVal,
                                                                           out BubbleEvent);
                        }
                        else
                        {
                            // form not yet created
                            BubbleEvent = true;
                        }
                        break;
                    default: // Menu events, controlled by AddOn class
                        if (callaza_i_htMenuCollection.ContainsKey("CALLAZA_SAPMENU"))
                        {
                            // CALLAZA menu
                            callaza_i_clsCurrentMenu = (CALLAZA_Menu)(callaza_i_htMenuCollection["CALLAZA_SAPMENU"]);
                            callaza_i_clsCurrentMenu.CALLAZA_m_HandleMenuEvent(ref pVal, out BubbleEvent);
                        }
                        else
                        {
                            // SAP menu
                            BubbleEvent = true;
                        }
                        break;
                }
            }
            catch (Exception callaza_a_e)
            {
                // BubbleEvent false stops the client's own handling of the failed event before the
                // exception is rethrown.
                BubbleEvent = false;
                MessageBox.Show(callaza_a_e.Message + " :: TRACE_CALLAZA :: " + callaza_a_e.StackTrace);
                throw callaza_a_e;
            }
        }

        /// <summary>
        /// Events for tracked forms go to their CALLAZA_Form. A modal wrapper can swallow the
        /// event. Events for UIDs containing "F_" go to the last SAP-form wrapper, when there is
        /// one. Unknown forms are passed through.
        /// </summary>
        private void CALLAZA_m_Application_ItemEvent(string sFormUID, ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Tracked forms are matched by exact UID. Other forms fall to the "F_" test, which
                // upper-cases the UID first, so "f_" also matches.
                if (callaza_i_htFormsCollection.ContainsKey(pVal.FormUID))
                {
                    callaza_i_clsCurrentFormCALLAZA = (CALLAZA_Form)(callaza_i_htFormsCollection[pVal.FormUID]);
                    // process Modal events
                    callaza_i_clsCurrentForm = callaza_i_clsCurrentFormCALLAZA;

                    // When the modal check claims the event, it is blocked before any other
                    // handling, including the close bookkeeping.
                    if (callaza_i_clsCurrentFormCALLAZA.CALLAZA_m_ModalEvent(ref pVal))
                    {
                        BubbleEvent = false;
                        return;
                    }
                    // maintenance of callaza_i_htFormsCollection
                    if (pVal.EventType == BoEventTypes.et_FORM_CLOSE && !pVal.Before_Action &&
                        sFormUID.ToUpper() != "CALLAZA_SAPFORM")
                    {
                        // Runs only after the close has happened, and never for the SAP form
                        // wrapper. The wrapper leaves the collection but still receives this close
                        // event below.
                        callaza_i_clsCurrentFormCALLAZA.CALLAZA_m_ModalClose();
                        // deletion of closed form from collection
                        CALLAZA_p_FormsCollection.Remove(sFormUID);
                    }
                    // Runs for every tracked-form event the modal check does not claim, the close
                    // included.
                    callaza_i_clsCurrentFormCALLAZA.CALLAZA_m_HandleFormEvent(ref pVal, out BubbleEvent);
                }
                else if (pVal.FormUID.ToUpper().IndexOf("F_") != -1 && callaza_i_clsCurrentFormSAP != null)
                {
                    // form SAP generated (F_notifier)
                    callaza_i_clsCurrentFormSAP.CALLAZA_m_HandleFormEvent(ref pVal, out BubbleEvent);
                    callaza_i_clsCurrentForm = callaza_i_clsCurrentFormSAP;
                }
                else
                {
                    // neidentifikovana udalost SAP
                    BubbleEvent = true;
                }
            }
            catch (Exception callaza_a_e)
            {
                // Item event errors are shown but not rethrown, unlike app and menu event errors.
                BubbleEvent = false;
                MessageBox.Show(callaza_a_e.Message + " :: TRACE_CALLAZA :: " + callaza_a_e.StackTrace);
            }
        }

        /// <summary>
        /// Same routing as item events, but without the modal check or the close bookkeeping.
        /// </summary>
        private void CALLAZA_m_Application_FormDataEvent(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            try
            {
                if (callaza_i_htFormsCollection.ContainsKey(BusinessObjectInfo.FormUID))
                {
                    callaza_i_clsCurrentFormCALLAZA = (CALLAZA_Form)callaza_i_htFormsCollection[BusinessObjectInfo.FormUID];
                    callaza_i_clsCurrentFormCALLAZA.CALLAZA_m_HandleFormDataEvent(ref BusinessObjectInfo, out BubbleEvent);
                }
                else if (BusinessObjectInfo.FormUID.ToUpper().IndexOf("F_") != -1 && callaza_i_clsCurrentFormSAP != null)
                {
                    // F_SAP form
                    callaza_i_clsCurrentFormSAP.CALLAZA_m_HandleFormDataEvent(ref BusinessObjectInfo, out BubbleEvent);
                }
                else
                {
                    BubbleEvent = true;
                    // for future, table events
                }
            }
            catch (Exception callaza_a_e)
            {
                BubbleEvent = false;
                MessageBox.Show(callaza_a_e.Message + " :: TRACE_CALLAZA :: " + callaza_a_e.StackTrace);
            }
        }

        /// <summary>
        /// Untracked forms go to the SAP form wrapper whenever one exists, without the "F_" test
        /// used for item and data events.
        /// </summary>
        private void CALLAZA_m_Application_RightClickEvent(ref ContextMenuInfo ContextMenuInfo, out bool BubbleEvent)
        {
            try
            {
                if (callaza_i_htFormsCollection.ContainsKey(ContextMenuInfo.FormUID))
                {
                    callaza_i_clsCurrentFormCALLAZA = (CALLAZA_Form)callaza_i_htFormsCollection[ContextMenuInfo.FormUID];
                    callaza_i_clsCurrentFormCALLAZA.CALLAZA_m_HandleRightClickEvent(ref ContextMenuInfo, out BubbleEvent);
                }
                else if (callaza_i_clsCurrentFormSAP != null)
                {
                    callaza_i_clsCurrentFormSAP.CALLAZA_m_HandleRightClickEvent(ref ContextMenuInfo, out BubbleEvent);
                }
                else
                {
                    BubbleEvent = true;
                }
            }
            catch (Exception callaza_a_e)
            {
                BubbleEvent = false;
                MessageBox.Show(callaza_a_e.Message + " :: TRACE_CALLAZA :: " + callaza_a_e.StackTrace);
            }
        }

        /// <summary>
        /// The helper form is created, used and disposed on the dialog thread. The only result it
        /// leaves behind is callaza_i_sOpenFileName.
        /// </summary>
        private void CALLAZA_m_FileDialog()
        {
            // Invisible form container, integritated messagebox for ThreadStart
            ValbeZaForm callaza_l_clsFormBase = new ValbeZaForm();
            callaza_l_clsFormBase.Show();

            // Configuration
            callaza_l_clsFormBase.CALLAZA_p_OpenFileDialog.InitialDirectory = callaza_i_sOpenFileDialogInitialDirectory;
            callaza_l_clsFormBase.CALLAZA_p_OpenFileDialog.Filter = callaza_i_sOpenFileDialogFilter;

            callaza_l_clsFormBase.ShowInTaskbar = true;
            callaza_l_clsFormBase.Name = CALLAZA_p_AddOnName;
            callaza_l_clsFormBase.Text = CALLAZA_p_AddOnName;
            callaza_l_clsFormBase.Select();
            callaza_l_clsFormBase.CALLAZA_p_OpenFileDialog.ShowDialog();
            callaza_i_sOpenFileName = callaza_l_clsFormBase.CALLAZA_p_OpenFileDialog.FileName;

            // destruction
            callaza_l_clsFormBase.CALLAZA_p_OpenFileDialog.Dispose();
            callaza_l_clsFormBase.Close();
            callaza_l_clsFormBase.Dispose();
            callaza_l_clsFormBase = null;
            GC.Collect();
        }

        /// <summary>
        /// The text travels through the helper form's CALLAZA_p_StringToSave and is written with
        /// callaza_i_Encoding. Errors are rethrown on the thread that runs this method.
        /// </summary>
        private void CALLAZA_m_SaveDialog()
        {
            // internal parameters
            ValbeZaForm callaza_l_clsFormBase = null;
            Stream callaza_l_Stream = null;
            try
            {
                // invisible form container, integritated messagebox for ThreadStart
                callaza_l_clsFormBase = new ValbeZaForm();
                callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.InitialDirectory = callaza_i_sSaveFileDialogInitialDirectory;
                callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.FileName = callaza_i_sSaveFileName;
                callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.Filter = callaza_i_sSaveFileDialogFilter;
                callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.RestoreDirectory = true;
                callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.OverwritePrompt = false;
                callaza_l_clsFormBase.CALLAZA_p_StringToSave = callaza_i_sStringToSave;
                callaza_l_clsFormBase.Show();
                callaza_l_clsFormBase.ShowInTaskbar = true;
                callaza_l_clsFormBase.Name = CALLAZA_p_AddOnName;
                callaza_l_clsFormBase.Text = CALLAZA_p_AddOnName;
                callaza_l_clsFormBase.Select();
                if (callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    if ((callaza_l_Stream = callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.OpenFile()) != null)
                    {
                        StreamWriter callaza_l_StreamWriter;
                        if (callaza_i_Encoding != null)
                            callaza_l_StreamWriter = new StreamWriter(callaza_l_Stream, callaza_i_Encoding);
                        else
                            callaza_l_StreamWriter = new StreamWriter(callaza_l_Stream);
                        callaza_l_StreamWriter.Write(callaza_l_clsFormBase.CALLAZA_p_StringToSave);
                        callaza_l_StreamWriter.Close();
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            finally
            {
                if (callaza_l_Stream != null)
                {
                    callaza_l_Stream.Close();
                }
                if (callaza_l_clsFormBase != null)
                {
                    callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.Dispose();
                    callaza_l_clsFormBase.Close();
                    callaza_l_clsFormBase.Dispose();
                    callaza_l_clsFormBase = null;
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// The result is the full path of the FileStream that OpenFile returns, or "" when
        /// cancelled. The stream itself is closed in finally.
        /// </summary>
        private void CALLAZA_m_SetFDialog()
        {
            // Invisible form container, integritated messagebox for ThreadStart
            ValbeZaForm callaza_l_clsFormBase = null;
            Stream callaza_l_Stream = null;
            try
            {
                callaza_l_clsFormBase = new ValbeZaForm();
                callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.InitialDirectory = callaza_i_sSaveFileDialogInitialDirectory;
                callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.FileName = callaza_i_sSaveFileName;
                callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.Filter = callaza_i_sSaveFileDialogFilter;
                callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.RestoreDirectory = true;
                callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.OverwritePrompt = false;

                callaza_l_clsFormBase.Show();
                callaza_l_clsFormBase.ShowInTaskbar = true;
                callaza_l_clsFormBase.Name = CALLAZA_p_AddOnName;
                callaza_l_clsFormBase.Text = CALLAZA_p_AddOnName;
                callaza_l_clsFormBase.Select();
                if (callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    if ((callaza_l_Stream = callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.OpenFile()) != null)
                    {
                        callaza_i_sSaveFileName = ((FileStream)callaza_l_Stream).Name;
                    }
                }
                else
                {
                    callaza_i_sSaveFileName = "";
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            finally
            {
                if (callaza_l_Stream != null)
                {
                    callaza_l_Stream.Close();
                }
                if (callaza_l_clsFormBase != null)
                {
                    callaza_l_clsFormBase.CALLAZA_p_SaveFileDialog.Dispose();
                    callaza_l_clsFormBase.Close();
                    callaza_l_clsFormBase.Dispose();
                    callaza_l_clsFormBase = null;
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// The root folder and description come from the fields set by the public overloads.
        /// </summary>
        private void CALLAZA_m_FolderDialog()
        {
            // Invisible form container, integritated messagebox for ThreadStart
            ValbeZaForm callaza_l_clsFormBase = new ValbeZaForm();
            callaza_l_clsFormBase.Show();

            // Configuration
            callaza_l_clsFormBase.CALLAZA_p_FolderBrowserDialog.Description = callaza_i_sDescription;
            callaza_l_clsFormBase.CALLAZA_p_FolderBrowserDialog.RootFolder = callaza_i_enumFolderBrowserDialogRootFolder;

            callaza_l_clsFormBase.ShowInTaskbar = true;
            callaza_l_clsFormBase.Name = CALLAZA_p_AddOnName;
            callaza_l_clsFormBase.Text = CALLAZA_p_AddOnName;
            callaza_l_clsFormBase.Select();
            callaza_l_clsFormBase.CALLAZA_p_FolderBrowserDialog.ShowDialog();
            callaza_i_sSelectedPath = callaza_l_clsFormBase.CALLAZA_p_FolderBrowserDialog.SelectedPath;

            // destruction
            callaza_l_clsFormBase.CALLAZA_p_FolderBrowserDialog.Dispose();
            callaza_l_clsFormBase.Close();
            callaza_l_clsFormBase.Dispose();
            callaza_l_clsFormBase = null;
            GC.Collect();
        }

        /// <summary>
        /// Only the printer name is kept. Any other settings chosen in the dialog are discarded
        /// with the helper form.
        /// </summary>
        private void CALLAZA_m_PrintDialog()
        {
            // Invisible form container, integritated messagebox for ThreadStart
            ValbeZaForm callaza_l_clsFormBase = new ValbeZaForm();
            callaza_l_clsFormBase.Show();

            // Configuration             
            callaza_l_clsFormBase.CALLAZA_p_PrintDialog.PrinterSettings = new PrinterSettings();
            callaza_l_clsFormBase.ShowInTaskbar = true;
            callaza_l_clsFormBase.Name = CALLAZA_p_AddOnName;
            callaza_l_clsFormBase.Text = CALLAZA_p_AddOnName;
            callaza_l_clsFormBase.Select();
            if (callaza_l_clsFormBase.CALLAZA_p_PrintDialog.ShowDialog() == DialogResult.OK)
            {
                callaza_i_sPrinterName = callaza_l_clsFormBase.CALLAZA_p_PrintDialog.PrinterSettings.PrinterName;
            }
            else
            {
                callaza_i_sPrinterName = "";
            }
            // destruction
            callaza_l_clsFormBase.CALLAZA_p_PrintDialog.Dispose();
            callaza_l_clsFormBase.Close();
            callaza_l_clsFormBase.Dispose();
            callaza_l_clsFormBase = null;
            GC.Collect();
        }

        /// <summary>
        /// Reads the connection string from command-line index 1, since index 0 is the program
        /// itself. Without that argument the indexing throws, the out value is set to null and the
        /// error is rethrown.
        /// </summary>
        private void CALLAZA_m_GetSapApplication(out Application callaza_a_sboApplication)
        {
            // internal parameters
            SboGuiApi callaza_l_SboGuiApi = new SboGuiApi();
            try
            {
                callaza_l_SboGuiApi.Connect(Environment.GetCommandLineArgs()[1]);
                callaza_a_sboApplication = callaza_l_SboGuiApi.GetApplication(-1);
            }
            catch (Exception callaza_a_e)
            {
                callaza_a_sboApplication = null;
                throw callaza_a_e;
            }
            finally
            {
                // Released in finally on success and failure alike. The Application object
                // obtained from it is kept.
                if (Marshal.IsComObject(callaza_l_SboGuiApi)) Marshal.ReleaseComObject(callaza_l_SboGuiApi);
                callaza_l_SboGuiApi = null;
            }
        }

        /// <summary>
        /// Builds "CALLAZA_LOAD" here and every other form through the subclass loader. It attaches
        /// the client form, except for the SAP-form wrapper. LoadingEnd always runs on a created
        /// form, even when attaching failed, so a form is not left in the loading state.
        /// </summary>
        private CALLAZA_Form CALLAZA_m_GetCallazaForm(string callaza_a_sFormName, object callaza_a_ParentObject)
        {
            try
            {
                // Cleared first, so the finally block ends loading only for a form built by this
                // call.
                callaza_i_clsForm = null;
                if (callaza_a_sFormName == "CALLAZA_LOAD")
                {
                    callaza_i_clsForm = new CALLAZA_LOAD(this, callaza_a_sFormName, callaza_a_ParentObject);
                }
                else
                {
                    callaza_i_clsForm = CALLAZA_m_LoaderCallazaForms(callaza_a_sFormName, callaza_a_ParentObject);
                }
                if (callaza_i_clsForm != null)
                {
                    if (callaza_i_clsForm.CALLAZA_p_FormUID != "CALLAZA_SAPFORM")
                    {
                        callaza_i_clsForm.CALLAZA_m_AssignSboForm();
                    }
                    else
                    {
                        // Load form directly without assign, because of delays
                    }
                }
                return callaza_i_clsForm;
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            finally
            {
                if (callaza_i_clsForm != null)
                {
                    callaza_i_clsForm.CALLAZA_m_LoadingEnd();
                }
            }
        }

        /// <summary>
        /// Maps the client's active form to a wrapper. A tracked UID gives its wrapper, a UID
        /// containing "F_" gives the SAP form wrapper (case-sensitive here), and anything else
        /// gives null. It also sets callaza_i_clsCurrentFormCALLAZA.
        /// </summary>
        private CALLAZA_Form CALLAZA_m_GetFormSelected()
        {
            CALLAZA_Form callaza_l_clsForm = null;
            Forms callaza_l_sboForms = null;
            try
            {
                callaza_l_sboForms = callaza_i_sboApplication.Forms;
                string callaza_l_sFormUID = callaza_l_sboForms.ActiveForm.UniqueID;
                if (callaza_i_htFormsCollection.ContainsKey(callaza_l_sFormUID))
                {
                    callaza_i_clsCurrentFormCALLAZA = (CALLAZA_Form)callaza_i_htFormsCollection[callaza_l_sFormUID];
                    callaza_l_clsForm = callaza_i_clsCurrentFormCALLAZA;
                }
                else if (callaza_l_sFormUID.IndexOf("F_", 0) != -1)
                {
                    callaza_l_clsForm = callaza_i_clsCurrentFormSAP;
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            return callaza_l_clsForm;
        }

        /// <summary>
        /// Returns the first client form whose Selected flag is set, or null.
        /// </summary>
        private Form CALLAZA_m_GetSboFormSelected()
        {
            Form callaza_l_sboFormSelected = null;
            Forms callaza_l_sboForms = null;
            try
            {
                callaza_l_sboForms = callaza_i_sboApplication.Forms;
                foreach (Form callaza_l_sboForm in callaza_l_sboForms)
                {
                    if (callaza_l_sboForm.Selected)
                    {
                        callaza_l_sboFormSelected = callaza_l_sboForm;
                        break;
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            return callaza_l_sboFormSelected;
        }


        /// <summary>
        /// Returns "" rather than null when USERPROFILE is unset, and the forms and reports setup
        /// treat "" as "no per-user folder".
        /// </summary>
        public string CALLAZA_m_GetTempVariable()
        {
            string callaza_l_sTemp = "";
            try
            {
                callaza_l_sTemp = Environment.GetEnvironmentVariable("USERPROFILE");
                if (callaza_l_sTemp == null)
                {
                    callaza_l_sTemp = "";
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            return callaza_l_sTemp;
        }

        /// <summary>
        /// Sets up the per-user copy of the form files. On init the folder is
        /// "&lt;USERPROFILE&gt;\CALLAZA\&lt;AddOnName&gt;\&lt;version with '_'&gt;\&lt;forms
        /// folder&gt;\&lt;lang&gt;\", for example "...\CALLAZA\Shop\1_2_0\Forms\sk\". The add-on
        /// version must be set before init, or Replace on null throws. Without a user profile, the
        /// forms are used from the install folder and nothing is copied.
        /// </summary>
        public void CALLAZA_m_HandleUserForms(bool callaza_a_bInit)
        {
            // internal parameters
            string callaza_l_sDestFileName;

            try
            {
                // DirectoryPath
                if (callaza_a_bInit)
                {
                    if (!string.IsNullOrEmpty(callaza_i_sUserProfileTemp))
                    {
                        callaza_i_sFormsDirectoryPath = callaza_i_sUserProfileTemp + @"\" + callaza_i_sPrefixNamespace.Replace("_", "") + @"\" + callaza_i_sAddOnName + @"\" + callaza_i_sAddOnVersion.Replace(".", "_") + @"\" + callaza_i_sFormsDirectorySrc + @"\";
                    }
                    else
                    {
                        // With no profile, the source folder is used directly and the copy step
                        // below is skipped.
                        callaza_i_sFormsDirectoryPath = callaza_i_sFormsDirectorySrcPath;
                    }
                }

                // Per-user form cache folder
                if (!string.IsNullOrEmpty(callaza_i_sUserProfileTemp))
                {
                    if (callaza_a_bInit)
                    {
                        if (callaza_i_sApplicationMode != "RELEASE")
                        {
                            if (Directory.Exists(callaza_i_sFormsDirectoryPath))
                            {
                                Directory.Delete(callaza_i_sFormsDirectoryPath, true);
                            }
                        }
                    }
                    if (!Directory.Exists(callaza_i_sFormsDirectoryPath))
                    {
                        Directory.CreateDirectory(callaza_i_sFormsDirectoryPath);
                    }
                    // Copies only top-level files and never overwrites, so positions written into
                    // the user's .srf files survive. Only the non-RELEASE delete on init refreshes
                    // them.
                    string[] callaza_l_sFileNames = Directory.GetFiles(callaza_i_sFormsDirectorySrcPath);
                    foreach (string callaza_l_sFileName in callaza_l_sFileNames)
                    {
                        // The destination keeps just the file name: "C:\AddOn\Forms\sk\A.srf"
                        // minus the source path gives "A.srf".
                        callaza_l_sDestFileName = callaza_i_sFormsDirectoryPath +
                                               callaza_l_sFileName.Replace(callaza_i_sFormsDirectorySrcPath, "");
                        if (!File.Exists(callaza_l_sDestFileName))
                        {
                            File.Copy(callaza_l_sFileName, callaza_l_sDestFileName);
                        }
                    }
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
        }

        /// <summary>
        /// Deletes every subfolder of "&lt;USERPROFILE&gt;\CALLAZA\&lt;AddOnName&gt;" except the
        /// reports folder and the current version's folder, which removes the form caches of other
        /// versions. Any error, such as a missing root folder or an unset version, is ignored and
        /// stops the cleanup there.
        /// </summary>
        public void CALLAZA_m_DeleteUserForms()
        {
            try
            {
                if (!string.IsNullOrEmpty(callaza_i_sUserProfileTemp))
                {
                    // internal parameters
                    string callaza_l_sUserRoot = callaza_i_sUserProfileTemp + @"\" + callaza_i_sPrefixNamespace.Replace("_", "") + @"\" + callaza_i_sAddOnName;
                    string[] callaza_l_asUserDirs;
                    ArrayList callaza_l_arlDestDirs = new ArrayList();
                    callaza_l_asUserDirs = Directory.GetDirectories(callaza_l_sUserRoot);
                    foreach (string callaza_l_sUserDir in callaza_l_asUserDirs)
                    {
                        if (Path.GetFileName(callaza_l_sUserDir) != callaza_i_sReportsDirectorySrc && Path.GetFileName(callaza_l_sUserDir) != callaza_i_sAddOnVersion.Replace(".", "_"))
                        {
                            callaza_l_arlDestDirs.Add(callaza_l_sUserDir);
                        }
                    }
                    if (callaza_l_arlDestDirs.Count > 0)
                    {
                        for (int callaza_l_int = 0; callaza_l_int < callaza_l_arlDestDirs.Count; callaza_l_int++)
                        {
                            Directory.Delete(callaza_l_arlDestDirs[callaza_l_int].ToString(), true);
                        }
                    }
                }
            }
            catch
            {
                // possible exception
            }
        }

        /// <summary>
        /// The report output folder is the U_CALLAZA_OUT setting (a trailing backslash is added if
        /// missing). Without it, a per-user folder under the profile is created. Without a profile,
        /// the install folder is used. A failure to read the setting counts as no setting.
        /// </summary>
        public void CALLAZA_m_HandleUserReports()
        {
            string callaza_l_sReportPath = "";
            try
            {
                callaza_l_sReportPath = CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_OUT");
            }
            catch { }
            try
            {
                if (!string.IsNullOrEmpty(callaza_l_sReportPath))
                {
                        // For example "D:\Out" becomes "D:\Out\", while "D:\Out\" is kept as it
                        // is.
                        callaza_i_sReportsDirectoryPath = callaza_l_sReportPath + (callaza_l_sReportPath.Substring(callaza_l_sReportPath.Length - 1, 1) == @"\" ? "" : @"\");
                    }
                    else if (!string.IsNullOrEmpty(callaza_i_sUserProfileTemp))
                    {
                        // TEMP user
                        callaza_i_sReportsDirectoryPath = callaza_i_sUserProfileTemp + @"\" + callaza_i_sPrefixNamespace.Replace("_", "") + @"\" + callaza_i_sAddOnName + @"\" + callaza_i_sReportsDirectorySrc + @"\";
                        // The per-user reports folder built above has no version segment, so all
                        // versions share it, and CALLAZA_m_DeleteUserForms keeps it.
                        if (!Directory.Exists(callaza_i_sReportsDirectoryPath))
                        {
                            Directory.CreateDirectory(callaza_i_sReportsDirectoryPath);
                        }
                    }
                    else
                    {
                        // classic mode
                        callaza_i_sReportsDirectoryPath = callaza_i_sReportsDirectorySrcPath;
                    }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
        }

        /// <summary>
        /// Returns "" when CLIENTNAME is unset, and CALLAZA_m_GetMachine then uses the local name
        /// alone.
        /// </summary>
        public string CALLAZA_m_GetClientNameEV()
        {
            string callaza_l_sClientName = "";
            try
            {
                callaza_l_sClientName = Environment.GetEnvironmentVariable("CLIENTNAME");
                if (callaza_l_sClientName == null)
                {
                    callaza_l_sClientName = "";
                }
            }
            catch (Exception callaza_a_e)
            {
                throw callaza_a_e;
            }
            return callaza_l_sClientName;
        }
        #endregion
    }
    #endregion
}
