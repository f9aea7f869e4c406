/*
 * Starts the add-on against a running client and checks what it reads at startup: the connected DI
 * company, language, SBO numbers, reports folder, and the company's date and number formats. This
 * runs first in connect mode B, then in mode A with a user profile and changed formats, then with
 * a reports folder set in the settings table, and finally with no client running. USERPROFILE is
 * process-wide, so the test saves it and restores it in finally.
 */
using System;
using System.IO;
using Xunit;

namespace CALLAZA.Base.Tests
{
    public class StartTests
    {
        [Fact]
        public void AddOnStartsOnTheRunningClient()
        {
            string profile = Environment.GetEnvironmentVariable("USERPROFILE");
            // Without USERPROFILE the reports folder falls back to Reports under the add-on
            // folder, as the first asserts expect.
            Environment.SetEnvironmentVariable("USERPROFILE", null);
            try
            {
                using (Host host = new Host())
                {
                    TestAddOn a = host.AddOn;
                    // connect mode "B": the client's own DI company
                    Assert.Same(host.Client.Company.GetDICompany(), a.CALLAZA_p_SboCompany);
                    Assert.True(a.CALLAZA_p_SboCompany.Connected);
                    Assert.Equal("Test Company", a.CALLAZA_p_CompanyName);
                    Assert.Equal("EN", CALLAZA_Lang.CALLAZA_p_MessagesLng);
                    Assert.Equal("Saved", CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness("TST_BUS", "saved"));
                    Assert.Equal(@"Rpt\EN", a.CALLAZA_p_RptDirectory);
                    Assert.Equal("0020123456", a.CALLAZA_p_SBOInstallationNumber);
                    Assert.Equal("000000001", a.CALLAZA_p_SBOSystemNumber);
                    Assert.Equal("K1234567890", a.CALLAZA_p_SBOHardwareKeyNumber);
                    // After startup exactly one form is open in the client.
                    Assert.Equal(1, host.Client.Forms.Count);
                    Assert.Equal(host.Dir + @"\Reports\", a.CALLAZA_p_ReportsDirectoryPath);
                    // The company defaults give day.month.year dates with dots, 24-hour time,
                    // space thousands and comma decimals.
                    Assert.Equal("dd.MM.yyyy", a.CALLAZA_p_DateFormat);
                    Assert.Equal(".", a.CALLAZA_p_DateSeparator);
                    Assert.Equal("HH:mm", a.CALLAZA_p_TimeFormat);
                    Assert.Equal(" ", a.CALLAZA_p_ThousandSeparator);
                    Assert.Equal(",", a.CALLAZA_p_DecimalSeparator);
                    Assert.True(a.CALLAZA_p_RegisteredItemEvent);
                    Assert.Equal("", host.User.Text);
                    // a later start opens and closes the client's "F_" licence form, which each running add-on's wrapper gets
                    a.CALLAZA_m_CreateForm("CALLAZA_SAPFORM", null);

                    // separate login (mode "A"), a user profile and other company formats
                    host.Sql("UPDATE OADM SET DateFormat = 3, DateSep = '/', TimeFormat = 1, ThousSep = ',', DecSep = '.'");
                    // With USERPROFILE set, the reports folder moves to
                    // <profile>\CALLAZA\CALLAZA_TEST\Reports\ and is created there.
                    string up = Path.Combine(host.Dir, "profile");
                    Environment.SetEnvironmentVariable("USERPROFILE", up);
                    // Mode "A" logs in separately: a different Company object on the same
                    // database, which reads the changed OADM formats.
                    TestAddOn b = new TestAddOn(host.Dir, "A");
                    Assert.NotSame(a.CALLAZA_p_SboCompany, b.CALLAZA_p_SboCompany);
                    Assert.True(b.CALLAZA_p_SboCompany.Connected);
                    Assert.Equal(host.Client.Company.DatabaseName, b.CALLAZA_p_SboCompany.CompanyDB);
                    Assert.Equal(up + @"\CALLAZA\CALLAZA_TEST\Reports\", b.CALLAZA_p_ReportsDirectoryPath);
                    Assert.True(Directory.Exists(Path.Combine(up, "CALLAZA", "CALLAZA_TEST", "Reports")));
                    Assert.Equal("MM/dd/yyyy", b.CALLAZA_p_DateFormat);
                    Assert.Equal("/", b.CALLAZA_p_DateSeparator);
                    Assert.Equal("hh:mm tt", b.CALLAZA_p_TimeFormat);
                    Assert.Equal(",", b.CALLAZA_p_ThousandSeparator);
                    Assert.Equal(".", b.CALLAZA_p_DecimalSeparator);
                    b.CALLAZA_m_CreateForm("CALLAZA_SAPFORM", null);

                    // the report folder set in the settings table wins
                    Structure.Table(a.CALLAZA_p_SboCompany, "CALLAZA_TSNAS", "CALLAZA_OUT");
                    // The path in U_CALLAZA_OUT gets a trailing backslash and wins over both the
                    // add-on folder and the profile.
                    host.Sql(@"INSERT INTO [@CALLAZA_TSNAS] (Code, Name, U_CALLAZA_OUT) VALUES ('1', '1', 'D:\Out')");
                    Assert.Equal(@"D:\Out\", new TestAddOn(host.Dir).CALLAZA_p_ReportsDirectoryPath);
                    // Still one client form after the extra starts.
                    Assert.Equal(1, host.Client.Forms.Count);
                    Assert.Equal("", host.User.Text);
                }
                // no client: the message is shown and the exception reaches the caller
                using (Host host = new Host(start: false))
                {
                    // The client is stopped before the add-on is built: the constructor shows the
                    // exception message in one box and then rethrows.
                    SAPbouiCOM.Application.Stop();
                    Exception e = Assert.ThrowsAny<Exception>(() => new TestAddOn(host.Dir));
                    Assert.Equal(new[] { e.Message }, host.User.Boxes);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("USERPROFILE", profile);
            }
        }
    }
}
