// Stand-in for the SAP Business One UI API (SAPbouiCOM), the running client, written from the callers in src/.
// This file: attaching to the client, the client session itself (settings, forms, menus, events), and the
// user's actions (Start/Stop and the User* calls) by which the host's side, tests and the example drive it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;

namespace SAPbouiCOM
{
    #region SboGuiApi
    public class SboGuiApi
    {
        /// <summary>Attaches to the running client, whatever the token; with no client running there is nothing to attach to.</summary>
        public void Connect(string ConnectionString)
        {
            if (Application.Running == null) throw new COMException("Connection - No running client to connect to");
        }

        public Application GetApplication(int ConnectionID = -1)
        {
            if (Application.Running == null) throw new COMException("Connection - No running client to connect to");
            return Application.Running;
        }
    }
    #endregion

    #region Application
    public class Application
    {
        internal static Application Running;
        internal readonly Dictionary<string, MenuItem> MenuList = new Dictionary<string, MenuItem>();
        internal readonly List<MenuItem> RootMenus = new List<MenuItem>();
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private int formCounter;

        #region Host side
        /// <summary>
        /// Starts the client from key=value; pairs (CompanyName, CompanyDB, UserName, Language, DesktopWidth,
        /// DesktopHeight, InstallationNumber, SystemNumber, HardwareKey), replacing any client running.
        /// </summary>
        public static Application Start(string settings)
        {
            Stop();
            Running = new Application(settings);
            return Running;
        }

        /// <summary>Ends the running client (its DI connection too); SboGuiApi.Connect then finds none.</summary>
        public static void Stop()
        {
            if (Running != null) Running.Company.Close();
            Running = null;
        }

        private Application(string settingsText)
        {
            foreach (string pair in (settingsText ?? "").Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) settings[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }
            Language = (BoLanguages)Enum.Parse(typeof(BoLanguages), Setting("Language", "ln_English"), true);
            Desktop = new Desktop(int.Parse(Setting("DesktopWidth", "1280")), int.Parse(Setting("DesktopHeight", "1024")));
            Company = new Company(this);
            Forms = new Forms();
            Menus = new Menus(this, null);
            StatusBar = new StatusBar();
            // the main menu window is there from the start, along the left edge
            Form main = new Form(this, "F_" + (++formCounter), "169", "Main Menu", true);
            main.Width = 240;
            main.Height = Desktop.Height - 120;
            Forms.Add(main);
        }

        internal string Setting(string key, string defaultValue)
        {
            string v;
            return settings.TryGetValue(key, out v) ? v : defaultValue;
        }
        #endregion

        #region Session
        public BoLanguages Language { get; private set; }
        public Company Company { get; private set; }
        public Desktop Desktop { get; private set; }
        public Forms Forms { get; private set; }
        public Menus Menus { get; private set; }
        public StatusBar StatusBar { get; private set; }

        public event AppEventHandler AppEvent;
        public event MenuEventHandler MenuEvent;
        public event ItemEventHandler ItemEvent;
        public event FormDataEventHandler FormDataEvent;
        public event RightClickEventHandler RightClickEvent;

        /// <summary>Prints the text and answers with the default button (1-based).</summary>
        public int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "")
        {
            Console.WriteLine("[MessageBox] " + Text);
            return DefaultBtn;
        }

        public void SetStatusBarMessage(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, bool IsError = true)
        {
            StatusBar.SetText(Text, Seconds, IsError ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_None);
        }

        /// <summary>
        /// Forms (Application/forms/action[@type='add']/form) open on top; menus (Application/Menus/action
        /// [@type='add'|'delete']/Menu, nested Menus) are added under FatherUID or removed.
        /// </summary>
        public void LoadBatchActions(ref string XmlStr)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(XmlStr);
            foreach (XmlElement x in doc.SelectNodes("/Application/forms/action[@type='add']/form"))
            {
                Forms.Add(new Form(this, x));
            }
            foreach (XmlElement a in doc.SelectNodes("/Application/Menus/action"))
            {
                LoadMenus(a, null);
            }
        }

        private void LoadMenus(XmlElement action, Menus into)
        {
            string type = action.GetAttribute("type");
            foreach (XmlElement m in action.SelectNodes("Menu"))
            {
                string uid = m.GetAttribute("UniqueID");
                if (type == "delete")
                {
                    Menus.RemoveEx(uid);
                }
                else
                {
                    MenuItem father;
                    Menus to = into ?? (MenuList.TryGetValue(m.GetAttribute("FatherUID"), out father) ? father.SubMenus : Menus);
                    int pos;
                    if (!int.TryParse(m.GetAttribute("Position"), out pos)) pos = -1;
                    MenuItem mi = to.Add(uid, pos);
                    foreach (XmlElement a in m.SelectNodes("Menus/action")) LoadMenus(a, mi.SubMenus);
                }
            }
        }

        #endregion

        #region User actions
        /// <summary>MenuEvent before (BubbleEvent false cancels), the client's own action, MenuEvent after.</summary>
        public void ActivateMenuItem(string MenuUID)
        {
            Act(b =>
            {
                if (!b && MenuUID == "257") OpenSystemInformation();
                return RaiseMenu(MenuUID, b);
            });
        }

        /// <summary>Help > System Information: form type 999999 with the licence data in edit texts 69, 77, 79.</summary>
        private void OpenSystemInformation()
        {
            Form f = new Form(this, "F_" + (++formCounter), "999999", "System Information", true);
            f.Left = Desktop.Width / 4;
            f.Top = Desktop.Height / 4;
            f.Width = 420;
            f.Height = 300;
            f.Items.Add(new Item("69", new EditText { Value = Setting("InstallationNumber", "") }));
            f.Items.Add(new Item("77", new EditText { Value = Setting("SystemNumber", "") }));
            f.Items.Add(new Item("79", new EditText { Value = Setting("HardwareKey", "") }));
            Forms.Add(f);
        }

        public void UserChangeLanguage(BoLanguages language)
        {
            Language = language;
            if (AppEvent != null) AppEvent(BoAppEventTypes.aet_LanguageChanged);
        }

        /// <summary>The user quits the client: aet_ShutDown, then the client is gone.</summary>
        public void UserShutDown()
        {
            if (AppEvent != null) AppEvent(BoAppEventTypes.aet_ShutDown);
            if (Running == this) Stop();
        }

        /// <summary>Before and (unless cancelled) after; returns the before event's BubbleEvent.</summary>
        public bool UserItemEvent(string formUID, BoEventTypes type)
        {
            Form f = Forms.Item(formUID);
            return Act(b => RaiseItem(f, type, b));
        }

        public bool UserFormDataEvent(string formUID, BoEventTypes type)
        {
            Form f = Forms.Item(formUID);
            return Act(b =>
            {
                BusinessObjectInfo e = new BusinessObjectInfo { FormUID = f.UniqueID, EventType = type, BeforeAction = b };
                return Bubble(FormDataEvent, d => { bool ok; ((FormDataEventHandler)d)(ref e, out ok); return ok; });
            });
        }

        public bool UserRightClick(string formUID)
        {
            Form f = Forms.Item(formUID);
            return Act(b =>
            {
                ContextMenuInfo e = new ContextMenuInfo { FormUID = f.UniqueID, EventType = BoEventTypes.et_RIGHT_CLICK, BeforeAction = b };
                return Bubble(RightClickEvent, d => { bool ok; ((RightClickEventHandler)d)(ref e, out ok); return ok; });
            });
        }
        #endregion

        #region Raising events
        /// <summary>Runs raise(before); only if no handler cancelled, runs raise(after). A handler's exception reaches the caller.</summary>
        internal bool Act(Func<bool, bool> raise)
        {
            bool ok = raise(true);
            if (ok) raise(false);
            return ok;
        }

        private bool RaiseMenu(string uid, bool before)
        {
            SAPbouiCOM.MenuEvent e = new SAPbouiCOM.MenuEvent { MenuUID = uid, BeforeAction = before };
            return Bubble(MenuEvent, d => { bool ok; ((MenuEventHandler)d)(ref e, out ok); return ok; });
        }

        internal bool RaiseItem(Form f, BoEventTypes type, bool before)
        {
            SAPbouiCOM.ItemEvent e = new SAPbouiCOM.ItemEvent { FormUID = f.UniqueID, EventType = type, Before_Action = before };
            return Bubble(ItemEvent, d => { bool ok; ((ItemEventHandler)d)(f.UniqueID, ref e, out ok); return ok; });
        }

        /// <summary>Every handler gets the event; any BubbleEvent false cancels.</summary>
        private static bool Bubble(Delegate handlers, Func<Delegate, bool> call)
        {
            bool ok = true;
            if (handlers != null)
            {
                foreach (Delegate d in handlers.GetInvocationList()) ok &= call(d);
            }
            return ok;
        }
        #endregion
    }
    #endregion

    #region Company, Desktop, StatusBar
    /// <summary>The company the client is logged on to.</summary>
    public class Company
    {
        private readonly Application app;
        private SAPbobsCOM.Company diCompany;

        internal Company(Application a)
        {
            app = a;
        }

        public string Name { get { return app.Setting("CompanyName", ""); } }

        /// <summary>The DI stand-in's SQLite file.</summary>
        public string DatabaseName { get { return app.Setting("CompanyDB", ""); } }

        private string UserName { get { return app.Setting("UserName", "manager"); } }

        /// <summary>The client's own DI connection to the same database (one per client); Connected tells whether it worked.</summary>
        public object GetDICompany()
        {
            if (diCompany == null)
            {
                diCompany = new SAPbobsCOM.Company();
                diCompany.CompanyDB = DatabaseName;
                diCompany.CompanyName = Name;
                diCompany.UserName = UserName;
                diCompany.Connect();
            }
            return diCompany;
        }

        /// <summary>What SAPbobsCOM.Company.SetSboLoginContext takes for the cookie that company handed out.</summary>
        public string GetConnectionContext(string sCookie)
        {
            return "Cookie=" + sCookie + ";CompanyDB=" + DatabaseName + ";CompanyName=" + Name + ";UserName=" + UserName;
        }

        internal void Close()
        {
            if (diCompany != null && diCompany.Connected) diCompany.Disconnect();
        }
    }

    public class Desktop
    {
        internal Desktop(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class StatusBar
    {
        public void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error)
        {
            Console.WriteLine("[StatusBar] " + Text);
        }
    }
    #endregion
}
