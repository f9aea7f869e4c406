/*
 * Drives the add-on's dialog, message and log methods through a scripted user. Answer installs a
 * callback on host.User that finds each DialogForm the add-on opens, reads the wrapped dialog by
 * reflection, lets a test lambda fill it, then clicks a named button. Type and Pick work on that
 * dialog's private file-name box and folder tree. Each test calls Answer before the add-on call it
 * scripts, and a later Answer replaces the earlier one; the tests then check the returned path,
 * written bytes, console text or log lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SAPbouiCOM;
using Xunit;
using W = System.Windows.Forms;

namespace CALLAZA.Base.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// The user at a common dialog. Mono shows each one in a CommonDialog.DialogForm whose field
        /// "owner" is the dialog; the user fills it in and presses the button with the given text.
        /// Other windows (the hidden ValbeZaForm host) are left alone.
        /// </summary>
        private static void Answer(Host host, string button, Action<W.Form, object> fill)
        {
            // Assigning replaces any earlier answer, so each call scripts the dialogs that follow
            // it.
            host.User.Answer = form =>
            {
                // The type is matched by its simple name; any other form falls through untouched.
                if (form.GetType().Name == "DialogForm")
                {
                    // The field is private, so if it is renamed GetField returns null and GetValue
                    // throws a NullReferenceException, which fails the test.
                    object dialog = form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    // fill may be null when the default answer is enough, such as accepting the
                    // offered file name or cancelling.
                    if (fill != null) fill(form, dialog);
                    // First throws if no button has exactly this text, so a misspelt caption fails
                    // the test instead of leaving the dialog open.
                    form.Controls.OfType<W.Button>().First(b => b.Text == button).PerformClick();
                }
                // True is returned for every form, dialogs and others alike.
                return true;
            };
        }

        /// <summary>Types into the "File name:" box of Mono's file dialog.</summary>
        private static void Type(object dialog, string name)
        {
            ((W.ComboBox)typeof(W.FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text = name;
        }

        /// <summary>Opens the folder tree from the disk ("/" under My Computer) down to the path and selects it.</summary>
        private static void Pick(W.Form form, string path)
        {
            W.TreeView tree = form.Controls.OfType<W.TreeView>().First();
            W.TreeNode node = tree.Nodes[0];
            node.Expand();
            // The disk node is found by its Tag "/" rather than by its Text.
            node = node.Nodes.Cast<W.TreeNode>().First(n => "/".Equals(n.Tag));
            // Empty parts are dropped, which skips the leading slash and any doubled slash;
            // "/tmp/x" walks "tmp" and then "x", expanding each level before its children are
            // searched.
            foreach (string part in path.Split('/').Where(p => p != ""))
            {
                node.Expand();
                // The match is on the node's Text, exact and case-sensitive, and a missing folder
                // makes First throw.
                node = node.Nodes.Cast<W.TreeNode>().First(n => n.Text == part);
            }
            // The selected node is what the later OK click returns as the chosen folder.
            tree.SelectedNode = node;
        }

        [Fact]
        public void OpenAndSetFileDialogsReturnTheChosenPath()
        {
            using (Host host = new Host())
            {
                // The first call of each pair passes this parent form, and the second uses the
                // overload without one.
                SAPbouiCOM.Form parent = host.Client.Forms.ActiveForm;
                string a = Path.Combine(host.Dir, "a.txt"), b = Path.Combine(host.Dir, "Forms", "b.txt");
                File.WriteAllText(a, "");
                File.WriteAllText(b, "");
                // The filter is captured inside the callback because the dialog object is only
                // reachable while it is shown.
                string seen = null;
                // own STA thread: the dialog opens in the initial folder with the filter, the user types a name there
                Answer(host, "Open", (form, dialog) => { seen = ((W.FileDialog)dialog).Filter; Type(dialog, "a.txt"); });
                // A bare name typed in the dialog is resolved against the initial folder, giving
                // host.Dir/a.txt.
                Assert.Equal(a, host.AddOn.CALLAZA_m_OpenFileDialog(host.Dir, "Text files", "txt", parent));
                // Description and extension are joined into a WinForms filter: "Text files" and
                // "txt" become "Text files|*.txt".
                Assert.Equal("Text files|*.txt", seen);
                // calling thread: the user types a full path
                Answer(host, "Open", (form, dialog) => Type(dialog, b));
                // A typed full path overrides the initial folder.
                Assert.Equal(b, host.AddOn.CALLAZA_m_OpenFileDialog(host.Dir, "Text files", "txt"));

                // the offered name is taken as it is; a cancel gives ""
                Answer(host, "Save", null);
                // With no fill, pressing Save accepts the offered c.txt in host.Dir, although no
                // such file exists.
                Assert.Equal(Path.Combine(host.Dir, "c.txt"), host.AddOn.CALLAZA_m_SetFileDialog(host.Dir, "c.txt", "Text files", "txt", parent));
                Answer(host, "Cancel", null);
                Assert.Equal("", host.AddOn.CALLAZA_m_SetFileDialog(host.Dir, "d.txt", "Text files", "txt"));
                // No message reached the user during any of these dialog calls.
                Assert.Equal("", host.User.Text);
            }
        }

        [Fact]
        public void SaveFileDialogWritesTheStringInTheGivenEncoding()
        {
            using (Host host = new Host())
            {
                // Non-ASCII letters and a CRLF make the byte check depend on the encoding and on
                // the line ending being written unchanged.
                const string text = "Čaša\r\nkávy";
                Answer(host, "Save", null);
                host.AddOn.CALLAZA_m_SaveFileDialog(text, host.Dir, "u.txt", "Text files", "txt", host.Client.Forms.ActiveForm, Encoding.Unicode);
                // The expected bytes are the UTF-16 LE preamble followed by the encoded text, so a
                // BOM is written for Encoding.Unicode.
                Assert.Equal(Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(text)), File.ReadAllBytes(Path.Combine(host.Dir, "u.txt")));
                // the user types another name; no encoding writes UTF-8 without a BOM
                Answer(host, "Save", (form, dialog) => Type(dialog, "v.txt"));
                // The parent is null here, and the typed v.txt replaces the offered x.txt.
                host.AddOn.CALLAZA_m_SaveFileDialog(text, host.Dir, "x.txt", "Text files", "txt", null);
                // UTF8.GetBytes yields no preamble, so an exact match shows the file has no BOM.
                Assert.Equal(Encoding.UTF8.GetBytes(text), File.ReadAllBytes(Path.Combine(host.Dir, "v.txt")));
                Assert.False(File.Exists(Path.Combine(host.Dir, "x.txt")));
                // a cancelled dialog writes nothing
                Answer(host, "Cancel", null);
                host.AddOn.CALLAZA_m_SaveFileDialog(text, host.Dir, "w.txt", "Text files", "txt", Encoding.UTF8);
                Assert.False(File.Exists(Path.Combine(host.Dir, "w.txt")));
            }
        }

        [Fact]
        public void FolderBrowserDialogReturnsTheFolder()
        {
            using (Host host = new Host())
            {
                string seen = null;
                Answer(host, "OK", (form, dialog) =>
                {
                    // RootFolder prints as its enum name, so the captured text is "Export to
                    // MyComputer".
                    seen = ((W.FolderBrowserDialog)dialog).Description + " " + ((W.FolderBrowserDialog)dialog).RootFolder;
                    Pick(form, host.Dir);
                });
                // The result is host.Dir itself, with no trailing separator added.
                Assert.Equal(host.Dir, host.AddOn.CALLAZA_m_FolderBrowserDialog(Environment.SpecialFolder.MyComputer, "Export to", host.Client.Forms.ActiveForm));
                Assert.Equal("Export to MyComputer", seen);
                string forms = Path.Combine(host.Dir, "Forms");
                Answer(host, "OK", (form, dialog) => Pick(form, forms));
                Assert.Equal(forms, host.AddOn.CALLAZA_m_FolderBrowserDialog(Environment.SpecialFolder.MyComputer, "Export to"));
            }
        }

        /// <summary>
        /// The user picks the last printer in the list (.ci/run sets up a CUPS printer, so the list is not empty).
        /// </summary>
        [Fact]
        public void PrintBrowserDialogReturnsThePrinterName()
        {
            using (Host host = new Host())
            {
                string chosen = null;
                Answer(host, "OK", (form, dialog) =>
                {
                    // The printer list is the first ComboBox inside the first GroupBox of the
                    // dialog form.
                    W.ComboBox printers = form.Controls.OfType<W.GroupBox>().First().Controls.OfType<W.ComboBox>().First();
                    // Count - 1 picks the last entry; with three printers this is index 2.
                    printers.SelectedIndex = printers.Items.Count - 1;
                    chosen = (string)printers.SelectedItem;
                });
                string printer = host.AddOn.CALLAZA_m_PrintBrowserDialog(host.Client.Forms.ActiveForm);
                // NotEmpty tells a real choice apart from the "" that a cancel returns.
                Assert.NotEmpty(printer);
                Assert.Equal(chosen, printer);
                Answer(host, "Cancel", null);
                Assert.Equal("", host.AddOn.CALLAZA_m_PrintBrowserDialog());
            }
        }

        [Fact]
        public void UnwritableLogShowsItsErrorOnceAndTheAddOnGoesOn()
        {
            using (Host host = new Host())
            {
                host.AddOn.CALLAZA_p_LogMsg = true;
                // Logging is switched on with an empty file name, so the write to the log fails.
                host.AddOn.CALLAZA_p_LogMsgFile = "";
                // The box still returns 1, its third argument; the Delete? box below is given 2
                // and returns 2.
                string shown = Host.Printed(() => Assert.Equal(1, host.AddOn.CALLAZA_m_MessageBox("Test", "Deleted", 1, "OK", "", "")));
                // The failure is shown as a second box right after the message.
                Assert.StartsWith("[MessageBox] Deleted\n[MessageBox] Writing to the log failed.\n", shown.Replace("\r", ""));
                // Splitting on the tag yields one more piece than there are tags, so 2 means the
                // error box appeared once.
                Assert.Equal(2, shown.Split(new[] { "[MessageBox]" }, StringSplitOptions.None).Length - 1);
                // A query still succeeds afterwards, so the add-on kept working after the failed
                // log write.
                Assert.Equal("1", host.Value("SELECT COUNT(*) FROM OADM"));
            }
        }

        [Fact]
        public void MessagesReachTheUserAndTheLog()
        {
            // Saved so that the finally block can restore the variable and the console for other
            // tests.
            string clientName = Environment.GetEnvironmentVariable("CLIENTNAME");
            TextWriter console = Console.Out;
            StringWriter shown = new StringWriter();
            try
            {
                using (Host host = new Host())
                {
                    TestAddOn addOn = host.AddOn;
                    string machine = Environment.MachineName.ToUpper(), log = Path.Combine(host.Dir, "log.txt");
                    // An unset CLIENTNAME, or one equal to the machine name in any case, gives
                    // just the upper-cased machine name; another value is appended upper-cased
                    // after a slash, so pc07 gives MACHINE/PC07.
                    Environment.SetEnvironmentVariable("CLIENTNAME", null);
                    Assert.Equal(machine, addOn.CALLAZA_m_GetMachine());
                    Environment.SetEnvironmentVariable("CLIENTNAME", Environment.MachineName.ToLower());
                    Assert.Equal(machine, addOn.CALLAZA_m_GetMachine());
                    Environment.SetEnvironmentVariable("CLIENTNAME", "pc07");
                    Assert.Equal(machine + "/PC07", addOn.CALLAZA_m_GetMachine());

                    addOn.CALLAZA_p_LogMsgFile = log;
                    // CALLAZA_p_LogMsg is still false, so nothing is written and the file is not
                    // even created.
                    addOn.CALLAZA_m_LogMsgWrite("E", "Test", "not logged");
                    Assert.False(File.Exists(log));
                    addOn.CALLAZA_p_LogMsg = true;

                    Console.SetOut(shown);
                    // Assigning CALLAZA_p_Message appends to the pending text, and showing the
                    // message clears it to null.
                    addOn.CALLAZA_p_Message = "Saved ";
                    addOn.CALLAZA_p_Message = "3 rows";
                    Assert.Equal("Saved 3 rows", addOn.CALLAZA_p_Message);
                    addOn.CALLAZA_m_SetStatusBarMessage("Test", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                    Assert.Null(addOn.CALLAZA_p_Message);
                    addOn.CALLAZA_p_Message = "Done";
                    // The overload without a title shows the pending "Done".
                    addOn.CALLAZA_m_SetStatusBarMessage(BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    Assert.Null(addOn.CALLAZA_p_Message);
                    addOn.CALLAZA_p_Message = "In a box";
                    // WinMessage sends the text to the user, host.User.Text, and not to the
                    // console.
                    addOn.CALLAZA_m_WinMessage();
                    Assert.Null(addOn.CALLAZA_p_Message);
                    Assert.Equal(2, addOn.CALLAZA_m_MessageBox("Test", "Delete?", 2, "Yes", "No", ""));
                    Assert.Equal(1, addOn.CALLAZA_m_MessageBox("Test", "Deleted", 1, "OK", "", ""));
                    // An "E" entry goes only to the log; it adds no console line below.
                    addOn.CALLAZA_m_LogMsgWrite("E", "Test", "Failed");
                    Console.SetOut(console);

                    // Status bar and message box output reach the console, each prefixed with its
                    // channel.
                    Assert.Equal("[StatusBar] Saved 3 rows\n[StatusBar] Done\n[MessageBox] Delete?\n[MessageBox] Deleted\n", shown.ToString().Replace("\r", ""));
                    Assert.Equal("In a box", host.User.Text);
                    // Each log line is an 8-character time, then the machine padded to 20, the
                    // user, and the company database path; Substring(8) cuts off the time.
                    string head = " " + (machine + "/PC07").PadRight(20) + " manager  " + Path.Combine(host.Dir, "company.db") + " ";
                    string[] lines = File.ReadAllLines(log);
                    Assert.All(lines, l => Assert.Matches(@"^\d\d:\d\d:\d\d ", l));
                    // The mark after the head is "." for the success status message, "?" for a
                    // question with the pressed button, a space for a plain box and "!" for an "E"
                    // entry; the warning "Done" and the WinMessage text have no line.
                    Assert.Equal(new[]
                    {
                        head + ". Test:Saved 3 rows(bmt_Short smt_Success)",
                        head + "? Test:Delete? (No)",
                        head + "  Test:Deleted",
                        head + "! Test:Failed",
                    }, lines.Select(l => l.Substring(8)));
                }
            }
            finally
            {
                // This runs even when an assertion throws, so a failure does not leave the console
                // redirected.
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("CLIENTNAME", clientName);
            }
        }
    }
}
