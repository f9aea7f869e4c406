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
            string dir = Path.Combine(Path.GetTempPath(), "callaza_example_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "example", "bin", "Debug", "net48", "CALLAZA.Example.exe"));
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" \"CompanyName=Demo;CompanyDB=" + Path.Combine(dir, "company.db") + ";Language=ln_English\"");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            using (Process p = Process.Start(info))
            {
                p.StandardInput.Write("menu EX_SETTINGS\nclose\nlang ln_Slovak_Sk\nmenu EX_SETTINGS\nquit\n");
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
                Assert.Contains("Settings table created: True", output);
                Assert.Contains("Loading form: Loading the settings...", output);
                Assert.Contains("} Settings", output);
                Assert.Contains("Language: SK", output);
                Assert.Contains("Loading form: Načítavam nastavenia...", output);
                Assert.Contains("} Nastavenia", output);
            }
            using (SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(dir, "company.db")))
            {
                db.Open();
                SqliteCommand cmd = db.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) FROM CUFD WHERE TableID = '@CALLAZA_EXNAS'";
                Assert.Equal(4L, (long)cmd.ExecuteScalar());
            }
            Directory.Delete(dir, true);
        }
    }
}
