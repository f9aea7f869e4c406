/*
 * Exercises the licence handling of the add-on base. It covers where the licence key is looked up
 * and rewritten, and how a licence XML is parsed onto the licence form and into the add-on's
 * properties. It also covers how the parsed data is stored in the settings table and read back by
 * the next start, and which inputs make verification refuse. Each test starts a host whose company
 * already has its ICO in OADM, loads the licence form from an .srf file where needed, and creates
 * the settings table only when a step needs stored data. Refusals are checked through return
 * values, cleared properties and printed message-box text.
 */
using System;
using System.Data;
using System.IO;
using CALLAZA.Base.AddOn;
using SAPbobsCOM;
using Xunit;

namespace CALLAZA.Base.Tests
{
    /// <summary>The licence files, the licence XML and the stored record; only refusals of the keys.</summary>
    public class LicenceTests
    {
        /// <summary>
        /// Written to OADM.AddID before the add-on starts, and part of the company-specific key
        /// file name CALLAZA_TEST_&lt;ICO&gt;.lic.
        /// </summary>
        private const string Ico = "12345678";
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Licence");

        /// <summary>The add-on started on a company whose additional id number (ICO) is set.</summary>
        private static Host Start()
        {
            // Started without the add-on, so the ICO is already in OADM when the TestAddOn
            // constructor reads the company.
            Host host = new Host(start: false);
            SAPbobsCOM.Company company = (SAPbobsCOM.Company)host.Client.Company.GetDICompany();
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery("UPDATE OADM SET AddID = '" + Ico + "'");
            host.AddOn = new TestAddOn(host.Dir);
            return host;
        }

        /// <summary>The settings table [@CALLAZA_TSNAS] as an add-on creates it, with its row '1'.</summary>
        private static void SettingsTable(Host host)
        {
            // Four alphanumeric fields created through DI, so they carry the U_ prefix the SQL
            // below uses; row '1' is the row the licence code reads and writes.
            Structure.Table(host.AddOn.CALLAZA_p_SboCompany, "CALLAZA_TSNAS", "CALLAZA_OUT", "CALLAZA_WLIC", "CALLAZA_LIC", "CALLAZA_LICF");
            host.Sql("INSERT INTO [@CALLAZA_TSNAS] (Code, Name, U_CALLAZA_WLIC) VALUES ('1', '1', '30')");
        }

        private static SAPbouiCOM.Form LicenceForm(Host host)
        {
            string srf = File.ReadAllText(Path.Combine(Data, "LIC_FORM.srf"));
            // LoadBatchActions takes the .srf XML by ref; the form is then fetched by its uid.
            host.Client.LoadBatchActions(ref srf);
            return host.Client.Forms.Item("LIC_FORM");
        }

        private static string Msg(string id)
        {
            // Expected texts come from the library's messages file, so the asserts follow whatever
            // language is active.
            return CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness("CALLAZA_AddOn", id);
        }

        [Fact]
        public void LicenceKeyIsSearchedInTheDatabaseThenTheCompanyFileThenTheOldFile()
        {
            using (Host host = Start())
            {
                CALLAZA_AddOn a = host.AddOn;
                bool lsb, old;
                // Only the first line of the old file is the key: "old key\nsecond line" yields
                // "old key", with old true and lsb false.
                File.WriteAllText(Path.Combine(host.Dir, "CALLAZA_TEST.lic"), "old key\nsecond line");
                Assert.Equal("old key", a.CALLAZA_m_GetLicenceKeyFile(out lsb, out old));
                Assert.True(old);
                Assert.False(lsb);

                // The file named with the ICO now wins over CALLAZA_TEST.lic, and an empty .lsb
                // file is enough to set lsb.
                File.WriteAllText(Path.Combine(host.Dir, "CALLAZA_TEST_" + Ico + ".lic"), "company key");
                File.WriteAllText(Path.Combine(host.Dir, "CALLAZA_TEST.lsb"), "");
                Assert.Equal("company key", a.CALLAZA_m_GetLicenceKeyFile(out lsb, out old));
                Assert.True(old);
                Assert.True(lsb);

                SettingsTable(host);
                // Once the settings row holds a key in U_CALLAZA_LICF, it wins over both files and
                // old and lsb are false again.
                host.Sql("UPDATE [@CALLAZA_TSNAS] SET U_CALLAZA_LICF = 'db key' WHERE Code = '1'");
                Assert.Equal("db key", a.CALLAZA_m_GetLicenceKeyFile(out lsb, out old));
                Assert.False(old);
                Assert.False(lsb);
                // None of the three lookups showed a message box.
                Assert.Equal("", host.User.Text);
            }
        }

        [Fact]
        public void RegisteredKeyFileReplacesTheOldFiles()
        {
            using (Host host = Start())
            {
                string company = Path.Combine(host.Dir, "CALLAZA_TEST_" + Ico + ".lic");
                File.WriteAllText(company, "a longer key from before");
                File.WriteAllText(Path.Combine(host.Dir, "CALLAZA_TEST.lic"), "old key");
                File.WriteAllText(Path.Combine(host.Dir, "CALLAZA_TEST.lsb"), "");
                // The new key replaces the longer text of the company file entirely, the old-style
                // .lic and the .lsb are deleted, and nothing is printed.
                Assert.Equal("", Host.Printed(() => host.AddOn.CALLAZA_m_RegistryLicenceKeyFile("new key")));
                Assert.Equal("new key", File.ReadAllText(company));
                Assert.False(File.Exists(Path.Combine(host.Dir, "CALLAZA_TEST.lic")));
                Assert.False(File.Exists(Path.Combine(host.Dir, "CALLAZA_TEST.lsb")));
            }
        }

        [Fact]
        public void LicenceFileIsParsedStoredEncryptedAndReadBack()
        {
            using (Host host = Start())
            {
                CALLAZA_AddOn a = host.AddOn;
                SAPbouiCOM.Form form = LicenceForm(host);
                string version;
                DataRow[] moduls = null;
                bool ok = false;
                // without the settings table there is nothing to store and nothing fails
                Assert.Equal("", Host.Printed(() =>
                {
                    // Parsing fills version, the module rows and the add-on's licence properties,
                    // and writes the licence text into CALLAZA_ELIC on the form.
                    ok = a.CALLAZA_m_ParseLicenceDFL(Path.Combine(Data, "Licence.xml"), form, out version, out moduls);
                    Assert.Equal("9.1", version);
                    // Without [@CALLAZA_TSNAS], both store calls have no visible effect: no output
                    // and no exception.
                    a.CALLAZA_m_RegistryLicenceKeyDB();
                    a.CALLAZA_m_RegistryLicenceKeyDB2("key");
                }));
                Assert.True(ok);
                Assert.Equal(new[] { "M1", "M2" }, Array.ConvertAll(moduls, r => r["Code"].ToString()));
                Assert.Equal("just some text of the test", ((SAPbouiCOM.EditText)form.Items.Item("CALLAZA_ELIC").Specific).Value);
                // From, To and the add-on code come from the file; the ICO matches the one set in
                // OADM.
                Assert.Equal(new[] { "20200101", "29991231", "TST", Ico },
                             new[] { a.CALLAZA_p_DFLicenceFrom, a.CALLAZA_p_DFLicenceTo, a.CALLAZA_p_DFLicenceACOD, a.CALLAZA_p_DFLicenceICO });

                SettingsTable(host);
                a.CALLAZA_m_RegistryLicenceKeyDB();
                // The stored record is not empty but does not contain the installation number as
                // plain text.
                string record = host.Value("SELECT U_CALLAZA_LIC FROM [@CALLAZA_TSNAS] WHERE Code = '1'");
                Assert.NotEqual("", record);
                Assert.DoesNotContain("0020123456", record);
                // The comma and apostrophe come back unchanged, so the quote does not break the
                // statement that stores the key.
                a.CALLAZA_m_RegistryLicenceKeyDB2("any text, 'as given'");
                Assert.Equal("any text, 'as given'", host.Value("SELECT U_CALLAZA_LICF FROM [@CALLAZA_TSNAS] WHERE Code = '1'"));

                // the next start reads the fields from the record
                TestAddOn next = new TestAddOn(host.Dir);
                // The three SBO numbers match the client's start string, and From, To, code and
                // ICO match what the parse produced.
                Assert.Equal(new[] { "20200101", "29991231", "0020123456", "000000001", "K1234567890", "TST", Ico },
                             new[] { next.CALLAZA_p_DFLicenceFrom, next.CALLAZA_p_DFLicenceTo, next.CALLAZA_p_SBOInstallationNumber,
                                     next.CALLAZA_p_SBOSystemNumber, next.CALLAZA_p_SBOHardwareKeyNumber, next.CALLAZA_p_DFLicenceACOD,
                                     next.CALLAZA_p_DFLicenceICO });
                Assert.Equal("", host.User.Text);
            }
        }

        [Fact]
        public void LicenceFileThatDoesNotFitIsReported()
        {
            using (Host host = Start())
            {
                CALLAZA_AddOn a = host.AddOn;
                SAPbouiCOM.Form form = LicenceForm(host);
                string version = null;
                DataRow[] moduls;
                // Licence_other.xml does not fit this installation: each failing check adds its
                // message, and all of them appear in one box joined by CRLF, while version is
                // still taken from the file.
                string shown = Host.Printed(() =>
                    Assert.False(a.CALLAZA_m_ParseLicenceDFL(Path.Combine(Data, "Licence_other.xml"), form, out version, out moduls)));
                Assert.Equal("8.80.02.01", version);
                Assert.Equal("[MessageBox] " + string.Join("\r\n", Msg("CALLAZA_m_ParseLicenceDFL_02"), Msg("CALLAZA_m_ParseLicenceDFL_03"),
                             Msg("CALLAZA_m_ParseLicenceDFL_04"), Msg("CALLAZA_m_ParseLicenceDFL_05"), Msg("CALLAZA_m_ParseLicenceDFL_06"),
                             Msg("CALLAZA_m_ParseLicenceDFL_08")) + Environment.NewLine, shown);
                // After a refusal the end date stays empty and the licence text on the form is
                // cleared.
                Assert.Equal("", a.CALLAZA_p_DFLicenceTo);
                Assert.Equal("", ((SAPbouiCOM.EditText)form.Items.Item("CALLAZA_ELIC").Specific).Value);

                shown = Host.Printed(() =>
                    Assert.False(a.CALLAZA_m_ParseLicenceDFL(Path.Combine(Data, "Licence_part.xml"), form, out version, out moduls)));
                // An incomplete file is reported with message 01 alone.
                Assert.Equal("[MessageBox] " + Msg("CALLAZA_m_ParseLicenceDFL_01") + Environment.NewLine, shown);

                // A file that is no licence at all ends in an exception whose text is printed with
                // the ParseLicenceDFL prefix.
                shown = Host.Printed(() =>
                    Assert.False(a.CALLAZA_m_ParseLicenceDFL(Path.Combine(Data, "LIC_FORM.srf"), form, out version, out moduls)));
                Assert.Contains("CALLAZA_AddOn :: ParseLicenceDFL :: ", shown);
            }
        }

        [Fact]
        public void VerifyLicencesRefusesWhatDoesNotVerify()
        {
            using (Host host = Start())
            {
                CALLAZA_AddOn a = host.AddOn;
                a.CALLAZA_p_AddOnAllOK = true;
                string version;
                DataRow[] moduls;
                SAPbouiCOM.Form form = LicenceForm(host);

                // no licence rows: refused, the fields cleared
                Assert.True(a.CALLAZA_m_ParseLicenceDFL(Path.Combine(Data, "Licence.xml"), form, out version, out moduls));
                // Parsing alone is not enough: with no stored licence rows the call returns false
                // and blanks From, To, code and ICO.
                Assert.False(a.CALLAZA_m_VerifyLicences());
                Assert.Equal("", a.CALLAZA_p_DFLicenceFrom + a.CALLAZA_p_DFLicenceTo + a.CALLAZA_p_DFLicenceACOD + a.CALLAZA_p_DFLicenceICO);

                // a key that does not match the fields: refused, the fields cleared
                SettingsTable(host);
                Assert.True(a.CALLAZA_m_ParseLicenceDFL(Path.Combine(Data, "Licence.xml"), form, out version, out moduls));
                // The record matches the parsed fields but the key in U_CALLAZA_LICF does not, so
                // verification refuses without printing anything.
                a.CALLAZA_m_RegistryLicenceKeyDB();
                a.CALLAZA_m_RegistryLicenceKeyDB2("not a key");
                Assert.Equal("", Host.Printed(() => Assert.False(a.CALLAZA_m_VerifyLicences())));
                Assert.Equal("", a.CALLAZA_p_DFLicenceFrom + a.CALLAZA_p_DFLicenceTo + a.CALLAZA_p_DFLicenceACOD + a.CALLAZA_p_DFLicenceICO);

                // then the earlier licences are read
                host.Sql("INSERT INTO [@CALLAZA_TSNAS] (Code, Name, U_CALLAZA_LICF, U_CALLAZA_LIC) VALUES ('2', '2', 'not a key', 'not-a-record')");
                // A second row with an unreadable record makes reading the earlier licences fail;
                // the exception text is printed with the VerifyLicences prefix and the call
                // returns false instead of throwing.
                string shown = Host.Printed(() => Assert.False(a.CALLAZA_m_VerifyLicences()));
                Assert.Contains("CALLAZA_AddOn :: VerifyLicences :: ", shown);
            }
        }

        [Fact]
        public void OneLicenceIsCheckedForAddOnCompanyAndDates()
        {
            using (Host host = Start())
            {
                CALLAZA_AddOn a = host.AddOn;
                bool hard, plus;
                string msg;
                // from 2024-01-01 to 2024-12-31, 15 more days to 2025-01-15
                Assert.True(a.CALLAZA_m_Verify1Licence("20240615", "TST", Ico, "20240101", "20241231", "20250115", out hard, out plus, out msg));
                // A date inside the period passes with no message and neither flag set.
                Assert.Equal("", msg);
                Assert.False(hard || plus);

                // One day before From: refused with message 03, and not a hard refusal.
                Assert.False(a.CALLAZA_m_Verify1Licence("20231231", "TST", Ico, "20240101", "20241231", "20250115", out hard, out plus, out msg));
                Assert.Equal("CALLAZA_TEST: " + Msg("CALLAZA_m_Verify1Licence_03"), msg);
                Assert.False(hard || plus);

                // The grace date itself, 20250115, is still accepted with plus set, so the grace
                // range includes its last day.
                Assert.True(a.CALLAZA_m_Verify1Licence("20250115", "TST", Ico, "20240101", "20241231", "20250115", out hard, out plus, out msg));
                Assert.True(plus);
                Assert.False(hard);

                // One day past the grace date: refused with message 04.
                Assert.False(a.CALLAZA_m_Verify1Licence("20250116", "TST", Ico, "20240101", "20241231", "20250115", out hard, out plus, out msg));
                Assert.Equal("CALLAZA_TEST: " + Msg("CALLAZA_m_Verify1Licence_04"), msg);
                Assert.False(hard || plus);

                // A different ICO is a hard refusal with message 02, even inside the period.
                Assert.False(a.CALLAZA_m_Verify1Licence("20240615", "TST", "87654321", "20240101", "20241231", "20250115", out hard, out plus, out msg));
                Assert.Equal("CALLAZA_TEST: " + Msg("CALLAZA_m_Verify1Licence_02"), msg);
                Assert.True(hard);

                // With two failures the list starts on a new line after the add-on name and is
                // joined by CRLF: "CALLAZA_TEST: \r\n" + 01 + "\r\n" + 02.
                Assert.False(a.CALLAZA_m_Verify1Licence("20240615", "XY", "87654321", "20240101", "20241231", "20250115", out hard, out plus, out msg));
                Assert.Equal("CALLAZA_TEST: \r\n" + Msg("CALLAZA_m_Verify1Licence_01") + "\r\n" + Msg("CALLAZA_m_Verify1Licence_02"), msg);
                Assert.True(hard);
            }
        }
    }
}
