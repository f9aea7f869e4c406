/*
 * Runs the example program as a separate mono process on a fresh SQLite company database and feeds
 * it console commands on standard input. The commands open the settings menu in Czech, close
 * twice, switch to English, open it again and quit. The test then checks the localized output and
 * counts the fields the program registered in the database.
 */
using System;
using System.Diagnostics;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

namespace CALLAZA.Base.Tests
{
    public class ExampleTests
    {
        [Fact]
        public void ExampleRunsOnTypedInput()
        {
            // A unique temp folder gives each run an empty database.
            string dir = Path.Combine(Path.GetTempPath(), "callaza_example_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Four levels up from the test output folder leads to the example's Debug build, which
            // must already exist.
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "example", "bin", "Debug", "net48", "CALLAZA.Example.exe"));
            // The exe path and connection string are quoted so that spaces survive, and Language
            // starts the run in Czech.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" \"CompanyName=Demo;CompanyDB=" + Path.Combine(dir, "company.db") + ";Language=ln_Czech_Cz\"");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            using (Process p = Process.Start(info))
            {
                p.StandardInput.Write("menu EX_SETTINGS\nclose\nclose\nlang ln_English\nmenu EX_SETTINGS\nquit\n");
                // Closing stdin ends the input after quit.
                p.StandardInput.Close();
                // a program left waiting (on a box) is ended, and fails below
                if (!p.WaitForExit(60000)) p.Kill();
                string output = p.StandardOutput.ReadToEnd();
                Assert.Equal(0, p.ExitCode);
                Assert.Contains("Settings table created: True", output);
                Assert.Contains("Loading form: Načítám nastavení...", output);
                Assert.Contains("} Nastavení", output);
                // Only the output after the switch to English is searched, and the main menu must
                // not appear in it.
                Assert.DoesNotContain("Main Menu", output.Substring(output.IndexOf("Language: EN")));
                Assert.Contains("Loading form: Loading the settings...", output);
                Assert.Contains("} Settings", output);
            }
            using (SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(dir, "company.db")))
            {
                db.Open();
                SqliteCommand cmd = db.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) FROM CUFD WHERE TableID = '@CALLAZA_EXNAS'";
                // Four CUFD rows for the settings table show that its user fields were created.
                Assert.Equal(4L, (long)cmd.ExecuteScalar());
            }
            Directory.Delete(dir, true);
        }
    }
}
