/*
 * Starts the client, builds the add-on and then reads one command per line, driving the client
 * with it (activate a menu, close the active form, switch language, shut down) and printing every
 * open form after each recognized command. The add-on's constructor sets its version, reads the
 * structure description and builds the settings table when the company test fails, then creates
 * its menu. Two loader overrides map the names CALLAZA_SAPMENU and EX_SETTINGS to objects and
 * return null for any other name.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.DBGenerSql;
using CALLAZA.Base.Form;
using CALLAZA.Base.Menu;
using SAPbouiCOM;

namespace CALLAZA.Example
{
    /// <summary>
    /// The library's example: a small add-on with one form and its menu. Main does the host's part: it
    /// starts the (stand-in) client from the settings in its first argument, as the client starts an add-on
    /// with its connection string, and hands the user's actions typed on standard input to the client.
    /// </summary>
    public static class CALLAZA_Program
    {
        public static void Main(string[] args)
        {
            // Needs at least one argument: its first is the settings text the client starts with.
            SAPbouiCOM.Application callaza_l_sboClient = SAPbouiCOM.Application.Start(args[0]);
            CALLAZA_ExampleAddOn callaza_l_clsAddOn = new CALLAZA_ExampleAddOn();
            Console.WriteLine("Add-on started: company {" + callaza_l_clsAddOn.CALLAZA_p_CompanyName + "}, language " + CALLAZA_Lang.CALLAZA_p_MessagesLng);
            Console.WriteLine("Commands: menu <uid> | close | lang <ln_...> | quit");
            string callaza_l_sLine;
            // ReadLine gives null at the end of input, which ends the loop without calling
            // UserShutDown.
            while ((callaza_l_sLine = Console.ReadLine()) != null)
            {
                // The count of 2 keeps the rest of the line as one word: "menu EX_SETTINGS" gives
                // ["menu", "EX_SETTINGS"]. The menu and lang commands read that second word, so
                // they need text after them.
                string[] callaza_l_asWords = callaza_l_sLine.Trim().Split(new char[] { ' ' }, 2);
                switch (callaza_l_asWords[0])
                {
                    case "menu":
                        callaza_l_sboClient.ActivateMenuItem(callaza_l_asWords[1]);
                        break;
                    case "close":
                        callaza_l_sboClient.Forms.ActiveForm.Close();
                        break;
                    case "lang":
                        // The name must be a BoLanguages member such as ln_English; Enum.Parse
                        // throws on any other text.
                        callaza_l_sboClient.UserChangeLanguage((BoLanguages)Enum.Parse(typeof(BoLanguages), callaza_l_asWords[1]));
                        Console.WriteLine("Language: " + CALLAZA_Lang.CALLAZA_p_MessagesLng + ", forms from " + callaza_l_clsAddOn.CALLAZA_p_FormsDirectoryPath);
                        break;
                    case "quit":
                        callaza_l_sboClient.UserShutDown();
                        // Ends Main straight after the shutdown, so the open-form listing is not
                        // printed.
                        return;
                    default:
                        Console.WriteLine("Unknown command {" + callaza_l_sLine + "}");
                        // Skips the open-form listing below, which only follows a recognized
                        // command.
                        continue;
                }
                foreach (SAPbouiCOM.Form callaza_l_sboForm in callaza_l_sboClient.Forms)
                {
                    Console.WriteLine("Open form {" + callaza_l_sboForm.UniqueID + "} " + callaza_l_sboForm.Title);
                }
            }
        }
    }

    /// <summary>
    /// The add-on: its folders beside the program, its version, its settings table created on a fresh
    /// company, and its menu.
    /// </summary>
    public class CALLAZA_ExampleAddOn : CALLAZA_AddOn
    {
        public CALLAZA_ExampleAddOn()
            : base("CALLAZA_EXAMPLE", "EX", "B", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'), "Forms", "Menu", "CodeList",
                   "Help", "Messages", "Reports", "Rpt", "Schema", "Sql", "Images", "Templates", "", "EX", 1)
        {
            CALLAZA_p_AddOnVersion = "1.0.0";
            CALLAZA_m_HandleUserForms(true);
            DataSet callaza_l_dsStructure = new DataSet();
            // A missing or malformed structure file makes ReadXml throw, and the add-on is not
            // constructed.
            callaza_l_dsStructure.ReadXml(CALLAZA_p_SqlSourceDirectoryPath + "Structure" + CALLAZA_p_SqlSourceExtension);
            if (!CALLAZA_m_TestCompany(callaza_l_dsStructure))
            {
                // Runs only when the company test returns false; the reports folder is created
                // first, and CreateDirectory does nothing if it already exists.
                Directory.CreateDirectory(CALLAZA_p_ReportsDirectoryPath);
                string callaza_l_sLogFile = "";
                int callaza_l_iCount = 0;
                // Eight entries: the fifth is the add-on version, the sixth "1" and the rest
                // empty.
                ArrayList callaza_l_alVersions = new ArrayList(new string[] { "", "", "", "", CALLAZA_p_AddOnVersion, "1", "", "" });
                // The log file name and, below, the count are passed by ref, so the generator can
                // write them back.
                CALLAZA_DBGenerSQL callaza_l_clsDBGener = new CALLAZA_DBGenerSQL(this, CALLAZA_p_SboCompany, ref callaza_l_sLogFile, callaza_l_alVersions);
                Console.WriteLine("Settings table created: " + callaza_l_clsDBGener.CALLAZA_m_DBGenerCompany(callaza_l_dsStructure, 0, ref callaza_l_iCount));
            }
            CALLAZA_m_CreateMenu("CALLAZA_SAPMENU");
        }

        protected override CALLAZA_Form CALLAZA_m_LoaderCallazaForms(string callaza_a_sFormName, object callaza_a_ParentObject)
        {
            // Any name other than EX_SETTINGS gives null.
            return callaza_a_sFormName == "EX_SETTINGS" ? new CALLAZA_Form(this, callaza_a_sFormName, callaza_a_ParentObject) : null;
        }

        protected override CALLAZA_Menu CALLAZA_m_LoaderCallazaMenu(string callaza_a_sMenuName)
        {
            return callaza_a_sMenuName == "CALLAZA_SAPMENU" ? new CALLAZA_ExampleMenu(this, callaza_a_sMenuName) : null;
        }
    }

    /// <summary>
    /// The add-on's menu: its entry opens the settings form behind the library's loading form.
    /// </summary>
    public class CALLAZA_ExampleMenu : CALLAZA_Menu
    {
        public CALLAZA_ExampleMenu(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sMenuName)
            : base(callaza_a_clsAddOn, callaza_a_sMenuName)
        {
        }

        public override void CALLAZA_m_HandleMenuEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            // Always true, so the client goes on handling every menu event, this one included.
            BubbleEvent = true;
            // Acts only on the after-action pass of the settings entry; before-action events pass
            // through unchanged.
            if (pVal.MenuUID == "EX_SETTINGS" && !pVal.BeforeAction)
            {
                // The loading form is created first, so it is shown while the settings form is
                // built.
                CALLAZA_LOAD callaza_l_clsLoad = CALLAZA_p_AddOn.CALLAZA_m_CreateLoadingForm(CALLAZA_Lang.CALLAZA_m_GetErrMsgForm("EX_SETTINGS", "loading"), null);
                Console.WriteLine("Loading form: " + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_l_clsLoad.CALLAZA_p_SboForm, "txtMsg"));
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("EX_SETTINGS", null);
                // Closed only after CALLAZA_m_CreateForm returns; if that call throws, the loading
                // form stays open.
                callaza_l_clsLoad.CALLAZA_p_SboForm.Close();
            }
        }
    }
}
