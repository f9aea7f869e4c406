/*
 * Builds the fixture every test uses. Host copies a template add-on folder to a new temp
 * directory, starts the client on a company database inside that folder and, unless told not to,
 * constructs TestAddOn there. Desk runs a background thread that closes WinForms message boxes and
 * records their text. Structure adds user tables and fields through DI metadata objects. TestAddOn
 * gives its loaders TestForm and TestMenu, which log the events they receive before passing them
 * on to the base. Test parallelization is switched off for the assembly because Console.Out,
 * environment variables and the static CALLAZA_Lang state are process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Form;
using CALLAZA.Base.Menu;
using SAPbobsCOM;
using SAPbouiCOM;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CALLAZA.Base.Tests
{
    /// <summary>A small add-on as an add-on writes it: it hands in one form and the menu.</summary>
    public class TestAddOn : CALLAZA_AddOn
    {
        /// <summary>
        /// connectMode goes straight to the base: the tests use "B" for the client's own DI company
        /// and "A" for a separate login. StartTests checks that "Reports" resolves to
        /// startUpPath\Reports\.
        /// </summary>
        public TestAddOn(string startUpPath, string connectMode = "B")
            : base("CALLAZA_TEST", "TS", connectMode, startUpPath, "Forms", "Menu", "CodeList", "Help", "Messages",
                   "Reports", "Rpt", "Schema", "Sql", "Images", "Templates", "", "TST", 1)
        {
            CALLAZA_p_AddOnVersion = "1.0.0";
            CALLAZA_m_HandleUserForms(true);
        }

        /// <summary>
        /// Filled by the language-change override below, so a test can see whether the base raised
        /// that hook.
        /// </summary>
        public List<string> Events = new List<string>();

        /// <summary>
        /// Only these two names produce a form; any other name gets null from this loader.
        /// </summary>
        protected override CALLAZA_Form CALLAZA_m_LoaderCallazaForms(string name, object parent)
        {
            return name == "TST_FORM" || name == "CALLAZA_SAPFORM" ? new TestForm(this, name, parent) : null;
        }

        /// <summary>
        /// Only "CALLAZA_SAPMENU" produces a menu; every other name gets null.
        /// </summary>
        protected override CALLAZA_Menu CALLAZA_m_LoaderCallazaMenu(string name)
        {
            return name == "CALLAZA_SAPMENU" ? new TestMenu(this, name) : null;
        }

        /// <summary>
        /// Records the call before the base runs, so the entry is there even if the base throws.
        /// </summary>
        protected override void CALLAZA_m_LanguageChanged() { Events.Add("language"); base.CALLAZA_m_LanguageChanged(); }
    }

    /// <summary>
    /// Each handler adds a line such as "item " + event type + " " + Before_Action, then calls the
    /// base, which still sets BubbleEvent.
    /// </summary>
    public class TestForm : CALLAZA_Form
    {
        public TestForm(CALLAZA_AddOn addOn, string name, object parent) : base(addOn, name, parent) { }
        public List<string> Events = new List<string>();
        public override void CALLAZA_m_HandleFormEvent(ref ItemEvent pVal, out bool BubbleEvent)
        { Events.Add("item " + pVal.EventType + " " + pVal.Before_Action); base.CALLAZA_m_HandleFormEvent(ref pVal, out BubbleEvent); }
        public override void CALLAZA_m_HandleToolBarEvent(ref MenuEvent pVal, out bool BubbleEvent)
        { Events.Add("toolbar " + pVal.MenuUID); base.CALLAZA_m_HandleToolBarEvent(ref pVal, out BubbleEvent); }
        public override void CALLAZA_m_HandleSysMenuEvent(ref SAPbouiCOM.Form sboForm, ref MenuEvent pVal, out bool BubbleEvent)
        { Events.Add("sysmenu " + pVal.MenuUID); base.CALLAZA_m_HandleSysMenuEvent(ref sboForm, ref pVal, out BubbleEvent); }
        public override void CALLAZA_m_HandleFormDataEvent(ref BusinessObjectInfo info, out bool BubbleEvent)
        { Events.Add("data " + info.FormUID); base.CALLAZA_m_HandleFormDataEvent(ref info, out BubbleEvent); }
        public override void CALLAZA_m_HandleRightClickEvent(ref ContextMenuInfo info, out bool BubbleEvent)
        { Events.Add("rightclick " + info.FormUID); base.CALLAZA_m_HandleRightClickEvent(ref info, out BubbleEvent); }
    }

    public class TestMenu : CALLAZA_Menu
    {
        public TestMenu(CALLAZA_AddOn addOn, string name) : base(addOn, name) { }
        public List<string> Clicks = new List<string>();
        public override void CALLAZA_m_HandleMenuEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            // Only the after-action pass is recorded, so a click raised both before and after the
            // action appears once in Clicks.
            if (!pVal.BeforeAction) Clicks.Add(pVal.MenuUID);
            base.CALLAZA_m_HandleMenuEvent(ref pVal, out BubbleEvent);
        }
    }

    /// <summary>
    /// The host's part: a fresh add-on folder (copy of Data/AddOn) with its own company database, the
    /// stand-in client started on it, and a user who answers the WinForms boxes that the code shows.
    /// </summary>
    public class Host : IDisposable
    {
        /// <summary>
        /// Appended to the client's start string; StartTests expects the add-on to read these back
        /// as its SBO installation, system and hardware key numbers.
        /// </summary>
        public const string Numbers = "InstallationNumber=0020123456;SystemNumber=000000001;HardwareKey=K1234567890";
        public string Dir;
        public SAPbouiCOM.Application Client;
        public TestAddOn AddOn;
        public Desk User = new Desk();

        /// <summary>
        /// start: false lets a test change the company database, as LicenceTests does with OADM,
        /// before the add-on reads it; the caller then assigns AddOn itself.
        /// </summary>
        public Host(string language = "ln_English", bool start = true)
        {
            // A GUID-named folder per host keeps one test's files and database apart from the
            // next.
            Dir = Path.Combine(Path.GetTempPath(), "callaza_" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "AddOn"), Dir);
            // The database file lives inside Dir, so Dispose removes it with the folder; language
            // sets the client language that the messages lookups follow.
            Client = SAPbouiCOM.Application.Start("CompanyName=Test Company;CompanyDB=" + Path.Combine(Dir, "company.db") +
                                                  ";UserName=manager;Language=" + language + ";" + Numbers);
            if (start) AddOn = new TestAddOn(Dir);
        }

        /// <summary>
        /// Recursive copy: files first, then each subfolder into a subfolder of the same name.
        /// File.Copy without overwrite would throw on an existing target, which a new Dir does not
        /// have.
        /// </summary>
        public static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>Runs a statement on the company database through the add-on's business layer.</summary>
        public void Sql(string sql)
        {
            // Needs AddOn; with start: false, call this only after AddOn is set.
            AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sql);
        }

        public string Value(string sql)
        {
            return AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(sql);
        }

        /// <summary>Runs the action and returns what it printed: the client's message boxes and status bar.</summary>
        public static string Printed(Action action)
        {
            // Console.Out is swapped for the whole process; the finally restores it even when an
            // assertion inside action fails. The client writes its boxes as lines starting
            // "[MessageBox] ", which tests compare exactly.
            TextWriter was = Console.Out;
            StringWriter text = new StringWriter();
            Console.SetOut(text);
            try { action(); } finally { Console.SetOut(was); }
            return text.ToString();
        }

        public void Dispose()
        {
            // The watcher is joined before the client stops. A failure to delete Dir is swallowed,
            // so cleanup errors never fail a test.
            User.Dispose();
            SAPbouiCOM.Application.Stop();
            try { Directory.Delete(Dir, true); } catch { }
        }
    }

    /// <summary>
    /// Creates a user table and its fields through the DI metadata objects, as an add-on does; a field is
    /// alphanumeric, or "T:NAME" with T the type letter (BoFieldTypes: A, M, N, D, F).
    /// </summary>
    internal static class Structure
    {
        public static void Table(SAPbobsCOM.Company c, string name, params string[] fields)
        {
            // Add returns 0 on success, so the Assert turns a DI error code into a test failure
            // where the table is created.
            UserTablesMD t = (UserTablesMD)c.GetBusinessObject(BoObjectTypes.oUserTables);
            t.TableName = name;
            t.TableDescription = name;
            Assert.Equal(0, t.Add());
            // Fields address the table with an "@" prefix, the same form the SQL in the tests
            // uses, such as [@CALLAZA_TSNAS].
            Fields(c, "@" + name, fields);
        }

        public static void Fields(SAPbobsCOM.Company c, string table, params string[] fields)
        {
            foreach (string f in fields)
            {
                UserFieldsMD u = (UserFieldsMD)c.GetBusinessObject(BoObjectTypes.oUserFields);
                u.TableName = table;
                // The name is whatever follows the first colon: "N:QTY" gives "QTY". With no
                // colon, IndexOf is -1 and +1 makes 0, so the whole string is used.
                u.Name = f.Substring(f.IndexOf(':') + 1);
                u.Description = u.Name;
                // The type is the letter's position in "AMNDF" cast to BoFieldTypes, so "N:QTY"
                // gives 2. Without a colon every field is db_Alpha.
                u.Type = f.Contains(":") ? (BoFieldTypes)"AMNDF".IndexOf(f[0]) : BoFieldTypes.db_Alpha;
                u.EditSize = 254;
                Assert.Equal(0, u.Add());
            }
        }
    }

    /// <summary>
    /// The user at the desk: closes each WinForms message box that opens (as a click on its default
    /// button) and keeps its text; a test may answer other windows (the dialogs) through Answer.
    /// </summary>
    public class Desk : IDisposable
    {
        public List<string> Boxes = new List<string>();
        public Func<System.Windows.Forms.Form, bool> Answer;
        /// <summary>
        /// volatile so the watcher thread sees the flag that Dispose sets without a lock.
        /// </summary>
        private volatile bool stop;
        private Thread watcher;

        public Desk()
        {
            // A background thread, so it does not keep the process alive if Dispose is never
            // called.
            watcher = new Thread(Watch);
            watcher.IsBackground = true;
            watcher.Start();
        }

        private void Watch()
        {
            // Forms already handled; an entry is dropped again only when Answer declines that
            // form.
            HashSet<System.Windows.Forms.Form> done = new HashSet<System.Windows.Forms.Form>();
            while (!stop)
            {
                // Polls every 50 ms, so a box can stay open about that long before it is closed.
                Thread.Sleep(50);
                try
                {
                    // OpenForms is copied first. If it changes during the copy, the
                    // InvalidOperationException is caught below and the next poll tries again.
                    foreach (System.Windows.Forms.Form form in new List<System.Windows.Forms.Form>(System.Windows.Forms.Application.OpenForms.Cast()))
                    {
                        if (!form.Visible || done.Contains(form)) continue;
                        // The message box is recognised by its runtime type name, and its text is
                        // read by reflection from the private field msgbox_text.
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            // Marked done before the close is queued, so the next poll does not
                            // queue a second close.
                            done.Add(form);
                            // BeginInvoke runs the read and Close on the form's own UI thread;
                            // Boxes is locked because Text reads it from the test thread.
                            form.BeginInvoke(new Action(() =>
                            {
                                lock (Boxes) Boxes.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                                form.Close();
                            }));
                        }
                        else if (Answer != null)
                        {
                            done.Add(form);
                            // Answer runs on the form's thread; returning false removes the form
                            // from done, so a later poll offers it again.
                            form.BeginInvoke(new Action(() => { if (!Answer(form)) done.Remove(form); }));
                        }
                    }
                }
                catch (InvalidOperationException) { }
            }
        }

        /// <summary>
        /// Boxes joined by "\n"; an empty string means no box was shown.
        /// </summary>
        public string Text { get { lock (Boxes) return string.Join("\n", Boxes); } }

        /// <summary>
        /// Sets the flag and waits for the loop to end, which takes about one poll plus any pass
        /// already running.
        /// </summary>
        public void Dispose() { stop = true; watcher.Join(); }
    }

    internal static class FormsExtensions
    {
        /// <summary>
        /// FormCollection is non-generic; this yields each entry typed as Form so a
        /// List&lt;Form&gt; can be filled from it.
        /// </summary>
        public static IEnumerable<System.Windows.Forms.Form> Cast(this System.Windows.Forms.FormCollection forms)
        {
            foreach (System.Windows.Forms.Form f in forms) yield return f;
        }
    }
}
