using System;
using System.IO;
using System.Xml;
using CALLAZA.Base.Form;
using SAPbouiCOM;
using Xunit;

namespace CALLAZA.Base.Tests
{
    public class FormsTests
    {
        /// <summary>The form element of a .srf file as the add-on wrote it.</summary>
        private static XmlElement Srf(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return (XmlElement)doc.SelectSingleNode("Application/forms/action/form");
        }

        private static TestForm Open(Host host, string name, object parent = null, bool modal = false)
        {
            return (TestForm)host.AddOn.CALLAZA_m_CreateForm(name, parent, modal);
        }

        private static void At(CALLAZA_Form form, int left, int top)
        {
            Assert.Equal(left + "," + top, form.CALLAZA_p_SboForm.Left + "," + form.CALLAZA_p_SboForm.Top);
        }

        // A non-modal form cascades from the main menu window; the place is written into its .srf.
        [Fact]
        public void NonModalFormsCascadeFromTheMainMenuWindow()
        {
            using (Host host = new Host())
            {
                SAPbouiCOM.Form main = host.Client.Forms.GetForm("169", 0);
                TestForm first = Open(host, "TST_FORM");
                Assert.Equal("TST_FORM_1", first.CALLAZA_p_FormUID);
                Assert.Same(first, host.AddOn.CALLAZA_p_FormsCollection["TST_FORM_1"]);
                At(first, main.Left + main.Width + 8, main.Top + 16);
                Assert.True(first.CALLAZA_p_SboForm.Visible);
                // the second instance ignores its parent and steps diagonally off the first
                TestForm second = Open(host, "TST_FORM", first);
                Assert.Equal("TST_FORM_2", second.CALLAZA_p_FormUID);
                At(second, main.Left + main.Width + 40, main.Top + 48);
                XmlElement srf = Srf(host.AddOn.CALLAZA_p_FormsDirectoryPath + "TST_FORM.srf");
                Assert.Equal((main.Left + main.Width + 40) + "," + (main.Top + 48) + ",0",
                             srf.GetAttribute("left") + "," + srf.GetAttribute("top") + "," + srf.GetAttribute("visible"));
                // a step that leaves the desktop (1280 wide, form 400 + 32) starts a new row below the start
                main.Left = 600;
                At(Open(host, "TST_FORM"), 848, 16);
                At(Open(host, "TST_FORM"), 848, 48);
                // a form that fits nowhere falls back to the start point
                main.Left = 700;
                At(Open(host, "TST_FORM"), 948, 16);
                Assert.Equal("", host.User.Text);
            }
        }

        // A modal form opens by its parent, whose item events are swallowed until the child closes.
        [Fact]
        public void ModalFormIsPlacedByItsParentAndHoldsItsEvents()
        {
            using (Host host = new Host())
            {
                TestForm parent = Open(host, "TST_FORM");
                parent.CALLAZA_p_SboForm.Left = 100;
                parent.CALLAZA_p_SboForm.Top = 200;
                TestForm child = Open(host, "TST_FORM", parent, true);
                At(child, 116, 216);
                parent.CALLAZA_p_SboForm.Select();
                Assert.False(host.Client.UserItemEvent(parent.CALLAZA_p_FormUID, BoEventTypes.et_CLICK));
                Assert.Empty(parent.Events);
                Assert.Same(child.CALLAZA_p_SboForm, host.Client.Forms.ActiveForm);
                child.CALLAZA_p_SboForm.Close();
                Assert.True(host.Client.UserItemEvent(parent.CALLAZA_p_FormUID, BoEventTypes.et_CLICK));
                Assert.Contains("item et_CLICK True", parent.Events);
                // near the desktop's corner the child is pulled back 64 px inside (1280 x 1024)
                parent.CALLAZA_p_SboForm.Left = 1000;
                parent.CALLAZA_p_SboForm.Top = 800;
                At(Open(host, "TST_FORM", parent, true), 1280 - 64 - 400, 1024 - 64 - 300);
            }
        }

        // The loading form is centred and shows the message; an unknown or unattachable form gives the message and null.
        [Fact]
        public void LoadingFormIsCentredAndAnUnknownFormGivesAMessage()
        {
            using (Host host = new Host())
            {
                CALLAZA_LOAD load = host.AddOn.CALLAZA_m_CreateLoadingForm("Please wait", null);
                At(load, (1280 - 320) / 2, (1024 - 80) / 2);
                Assert.Equal("Please wait", ((StaticText)load.CALLAZA_p_SboForm.Items.Item("txtMsg").Specific).Caption);
                Assert.True(load.CALLAZA_p_SboForm.Visible);
                long counter = host.AddOn.CALLAZA_p_FormCounter;
                Assert.Null(host.AddOn.CALLAZA_m_CreateForm("TST_NONE", null));
                Assert.Equal("Form {TST_NONE} Unknown form {TST_NONE}", host.User.Text);
                Assert.Equal(counter, host.AddOn.CALLAZA_p_FormCounter);
                // a client form that already holds the next UID: the built wrapper can't attach, the message and null
                string xml = File.ReadAllText(host.AddOn.CALLAZA_p_FormsDirectoryPath + "TST_FORM.srf").Replace("uid=\"TST_FORM\"", "uid=\"TST_FORM_" + (counter + 1) + "\"");
                host.Client.LoadBatchActions(ref xml);
                Assert.Null(host.AddOn.CALLAZA_m_CreateForm("TST_FORM", null));
                Assert.Contains("Form {TST_FORM} Form - Already exists: TST_FORM_" + (counter + 1), host.User.Text);
            }
        }

        // With a user profile the forms are used from a per-user copy; old versions' copies are deleted.
        [Fact]
        public void UserFormsAreCachedInTheProfile()
        {
            string saved = Environment.GetEnvironmentVariable("USERPROFILE");
            string profile = Path.Combine(Path.GetTempPath(), "callaza_profile_" + Guid.NewGuid().ToString("N"));
            string root = profile + @"\CALLAZA\CALLAZA_TEST\";
            Directory.CreateDirectory(root + "0_9_0");
            Environment.SetEnvironmentVariable("USERPROFILE", profile);
            try
            {
                using (Host host = new Host())
                {
                    string forms = host.AddOn.CALLAZA_p_FormsDirectoryPath;
                    Assert.Equal(root + @"1_0_0\Forms\EN\", forms);
                    Assert.True(File.Exists(forms + "CALLAZA_LOAD.srf"));
                    // a missing file is copied again when the form is created
                    File.Delete(forms + "TST_FORM_ds.xml");
                    Open(host, "TST_FORM");
                    Assert.True(File.Exists(forms + "TST_FORM_ds.xml"));
                    // a release keeps a changed copy; any other mode rebuilds it on init
                    File.WriteAllText(forms + "TST_FORM_ds.xml", "changed");
                    host.AddOn.CALLAZA_m_HandleUserForms(true);
                    Assert.Equal("changed", File.ReadAllText(forms + "TST_FORM_ds.xml"));
                    host.AddOn.CALLAZA_p_ApplicationMode = "DEBUG";
                    host.AddOn.CALLAZA_m_HandleUserForms(true);
                    Assert.NotEqual("changed", File.ReadAllText(forms + "TST_FORM_ds.xml"));
                    host.AddOn.CALLAZA_m_DeleteUserForms();
                    Assert.False(Directory.Exists(root + "0_9_0"));
                    Assert.True(File.Exists(forms + "TST_FORM.srf"));
                    Assert.True(Directory.Exists(root + "Reports"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("USERPROFILE", saved);
                Directory.Delete(profile, true);
            }
        }

        // The add-on's menu is loaded into the client and a click reaches its handler.
        [Fact]
        public void MenuIsLoadedAndAClickReachesIt()
        {
            using (Host host = new Host())
            {
                host.AddOn.CALLAZA_m_CreateMenu("CALLAZA_SAPMENU");
                Assert.True(host.Client.Menus.Exists("TST_MAIN") && host.Client.Menus.Exists("TST_OPEN"));
                host.Client.ActivateMenuItem("TST_OPEN");
                TestMenu menu = (TestMenu)host.AddOn.CALLAZA_p_Menu;
                Assert.Equal(new[] { "TST_OPEN" }, menu.Clicks);
                Assert.Equal("", host.User.Text);
            }
        }

        // Extended menu, refresh, delete, and a menu the loader does not know.
        [Fact]
        public void MenuExtendRefreshDeleteAndUnknown()
        {
            using (Host host = new Host())
            {
                host.AddOn.CALLAZA_m_CreateMenu("CALLAZA_SAPMENU");
                TestMenu first = (TestMenu)host.AddOn.CALLAZA_p_Menu;
                host.AddOn.CALLAZA_m_LoadCallazaExtendedMenu();
                Assert.True(host.Client.Menus.Exists("TST_EXT"));
                host.AddOn.CALLAZA_m_UnLoadCallazaExtendedMenu();
                Assert.False(host.Client.Menus.Exists("TST_EXT"));
                Assert.True(host.Client.Menus.Exists("TST_OPEN"));
                // a refresh puts a new menu in the old one's place
                host.AddOn.CALLAZA_m_RefreshMenu();
                TestMenu second = (TestMenu)host.AddOn.CALLAZA_p_Menu;
                Assert.NotSame(first, second);
                host.Client.ActivateMenuItem("TST_OPEN");
                Assert.Empty(first.Clicks);
                Assert.Equal(new[] { "TST_OPEN" }, second.Clicks);
                host.AddOn.CALLAZA_m_DeleteMenu();
                Assert.False(host.Client.Menus.Exists("TST_MAIN") || host.Client.Menus.Exists("TST_OPEN"));
                Assert.Null(host.AddOn.CALLAZA_p_Menu);
                host.Client.ActivateMenuItem("TST_OPEN");
                Assert.Single(second.Clicks);
                Assert.Equal("", host.User.Text);
                host.AddOn.CALLAZA_m_CreateMenu("TST_OTHER");
                Assert.Equal("Missing class {TST_OTHER}", host.User.Text);
            }
        }

        // The client's menu, item, data and right-click events reach the tracked form.
        [Fact]
        public void ClientEventsReachTheTrackedForm()
        {
            using (Host host = new Host())
            {
                TestForm form = Open(host, "TST_FORM");
                string uid = form.CALLAZA_p_FormUID;
                host.Client.ActivateMenuItem("1281");
                host.Client.ActivateMenuItem("1284");
                host.Client.UserItemEvent(uid, BoEventTypes.et_ITEM_PRESSED);
                host.Client.UserFormDataEvent(uid, BoEventTypes.et_FORM_DATA_ADD);
                host.Client.UserRightClick(uid);
                form.CALLAZA_p_SboForm.Close();
                Assert.Equal(new[] { "toolbar 1281", "toolbar 1281", "sysmenu 1284", "sysmenu 1284",
                                     "item et_ITEM_PRESSED True", "item et_ITEM_PRESSED False", "data " + uid, "data " + uid,
                                     "rightclick " + uid, "rightclick " + uid, "item et_FORM_CLOSE True", "item et_FORM_CLOSE False" },
                             form.Events);
                Assert.False(host.AddOn.CALLAZA_p_FormsCollection.ContainsKey(uid));
                Assert.Equal("", host.User.Text);
            }
        }

        // Events of the client's own forms ("F_...") pass through to the client, or go to the SAP-form wrapper once there is one.
        [Fact]
        public void ClientFormEventsGoToTheSapFormWrapper()
        {
            using (Host host = new Host())
            {
                string main = host.Client.Forms.ActiveForm.UniqueID;
                Assert.StartsWith("F_", main);
                Assert.True(host.Client.UserItemEvent(main, BoEventTypes.et_CLICK));
                Assert.True(host.Client.UserFormDataEvent(main, BoEventTypes.et_FORM_DATA_LOAD));
                TestForm sap = Open(host, "CALLAZA_SAPFORM");
                Assert.Null(sap.CALLAZA_p_SboForm);
                Assert.Empty(host.AddOn.CALLAZA_p_FormsCollection);
                host.Client.ActivateMenuItem("1281");
                host.Client.ActivateMenuItem("CALLAZA_1292");
                host.Client.UserItemEvent(main, BoEventTypes.et_CLICK);
                host.Client.UserFormDataEvent(main, BoEventTypes.et_FORM_DATA_LOAD);
                host.Client.UserRightClick(main);
                Assert.Equal(new[] { "toolbar 1281", "toolbar 1281", "sysmenu CALLAZA_1292", "sysmenu CALLAZA_1292",
                                     "item et_CLICK True", "item et_CLICK False", "data " + main, "data " + main,
                                     "rightclick " + main, "rightclick " + main },
                             sap.Events);
                Assert.Equal("", host.User.Text);
            }
        }

        // A language change moves the forms and report folders to the new language.
        [Fact]
        public void LanguageChangeMovesTheFormsAndReports()
        {
            using (Host host = new Host())
            {
                Assert.EndsWith(@"\Forms\EN\", host.AddOn.CALLAZA_p_FormsDirectoryPath);
                host.Client.UserChangeLanguage(BoLanguages.ln_Slovak_Sk);
                Assert.Equal(new[] { "language" }, host.AddOn.Events);
                Assert.EndsWith(@"\Forms\SK\", host.AddOn.CALLAZA_p_FormsDirectoryPath);
                Assert.Equal(@"Rpt\SK", host.AddOn.CALLAZA_p_RptDirectory);
                Assert.Equal("Test SK", Open(host, "TST_FORM").CALLAZA_p_SboForm.Title);
            }
        }

        // In DEBUGDF mode every menu event is traced; menu 523 writes the start marker before each.
        [Fact]
        public void DebugModeTracesMenuEvents()
        {
            using (Host host = new Host())
            {
                string log = Path.Combine(host.Dir, "debugdf.log");
                using (StreamWriter writer = new StreamWriter(log))
                {
                    host.AddOn.CALLAZA_p_ApplicationMode = "DEBUGDF";
                    host.AddOn.CALLAZA_p_LogDEBUGDF = writer;
                    host.Client.ActivateMenuItem("523");
                }
                string[] lines = File.ReadAllLines(log);
                Assert.Equal(4, lines.Length);
                Assert.Matches(@"^\d{4}\.\d\d\.\d\d \d\d:\d\d:\d\d\tStart Action    \t\.{20}$", lines[0]);
                Assert.Equal("\tMenu Event      \t<et_MENU_CLICK>     \tTrue \t     \t                    \t  \t          \t          \t   \t523",
                             lines[1].Substring(19));
                Assert.Equal(lines[0].Substring(19), lines[2].Substring(19));
                Assert.StartsWith("\tMenu Event      \t<et_MENU_CLICK>     \tFalse\t", lines[3].Substring(19));
            }
        }
    }
}
