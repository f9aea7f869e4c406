/*
 * Checks the CALLAZA_Lang lookups against the messages file copied with the host. It covers
 * lookups with and without the add-on code, and what comes back for unknown codes, missing entries
 * and ids that break the filter. It also covers how the client language selects the messages
 * language and how a broken or missing file is handled. Output is compared through Host.Printed.
 */
using System;
using System.IO;
using SAPbouiCOM;
using Xunit;

namespace CALLAZA.Base.Tests
{
    public class MessagesTests
    {
        [Fact]
        public void LookupsFindTheAddOnsAndTheLibrarysMessages()
        {
            using (Host host = new Host())
            {
                string shown = Host.Printed(() =>
                {
                    // Each category can be looked up with the add-on code "TST" or without it, and
                    // both forms return the same text here.
                    Assert.Equal("Test form", CALLAZA_Lang.CALLAZA_m_GetErrMsgForm("TST", "TST_FORM", "title"));
                    Assert.Equal("Test form", CALLAZA_Lang.CALLAZA_m_GetErrMsgForm("TST_FORM", "title"));
                    Assert.Equal("Open", CALLAZA_Lang.CALLAZA_m_GetErrMsgMenu("TST", "TST_MAIN", "open"));
                    Assert.Equal("Open", CALLAZA_Lang.CALLAZA_m_GetErrMsgMenu("TST_MAIN", "open"));
                    Assert.Equal("Saved", CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness("TST", "TST_BUS", "saved"));
                    Assert.Equal("Saved", CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness("TST_BUS", "saved"));
                    Assert.Equal("Unknown form", CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness("CALLAZA_AddOn", "CALLAZA_m_CreateForm_01"));
                });
                // Entries that exist produce no warning.
                Assert.Equal("", shown);

                // an add-on code never registered gives the id back, without a warning
                Assert.Equal("", Host.Printed(() => Assert.Equal("title", CALLAZA_Lang.CALLAZA_m_GetErrMsgForm("NONE", "TST_FORM", "title"))));

                // a missing entry: a warning, and "" instead of the id
                shown = Host.Printed(() =>
                {
                    // A missing entry returns "" rather than the id, unlike an unregistered code;
                    // the warning names category, owner, id and language.
                    Assert.Equal("", CALLAZA_Lang.CALLAZA_m_GetErrMsgForm("TST", "TST_FORM", "nothing"));
                    Assert.Equal("", CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness("CALLAZA_AddOn", "nothing"));
                });
                Assert.Contains("Message: form/msg/lng: TST_FORM/nothing/EN not found !", shown);
                Assert.Contains("Message: business/msg/lng: CALLAZA_AddOn/nothing/EN not found !", shown);

                // an id that breaks the filter is reported as a bad messages file
                shown = Host.Printed(() => Assert.Equal("", CALLAZA_Lang.CALLAZA_m_GetErrMsgMenu("TST_MAIN", "it's")));
                // An apostrophe in the id breaks the lookup filter; this is reported as "Messages
                // file format invalid" and "" is returned.
                Assert.Contains("Messages file format invalid", shown);

                // a second add-on with the same code: the lookups without the code read its file,
                // those with the code keep the first set registered
                string file = Path.Combine(host.Dir, "Messages", "CALLAZA_Messages.xml");
                // Changes one text in the copied file before a second add-on with the same code
                // loads it.
                File.WriteAllText(file, File.ReadAllText(file).Replace("\"Test form\"", "\"Changed form\""));
                new TestAddOn(host.Dir);
                Assert.Equal("Changed form", CALLAZA_Lang.CALLAZA_m_GetErrMsgForm("TST_FORM", "title"));
                // The lookup with the code still answers from the set the first add-on registered.
                Assert.Equal("Test form", CALLAZA_Lang.CALLAZA_m_GetErrMsgForm("TST", "TST_FORM", "title"));
            }
        }

        [Fact]
        public void LanguageComesFromTheClient()
        {
            using (Host host = new Host())
            {
                // Each row holds a client language, the expected CALLAZA_p_MessagesLng and the
                // form title in it: Czech gives CZ, the English variants EN, and the other listed
                // languages SK.
                object[,] cases =
                {
                    { BoLanguages.ln_Czech_Cz, "CZ", "Testovací formulář" }, { BoLanguages.ln_German, "SK", "Testovací formulár" },
                    { BoLanguages.ln_English_Gb, "EN", "Test form" }, { BoLanguages.ln_Hungarian, "SK", "Testovací formulár" },
                    { BoLanguages.ln_English_Cy, "EN", "Test form" }, { BoLanguages.ln_Slovak_Sk, "SK", "Testovací formulár" },
                    { BoLanguages.ln_English_Sg, "EN", "Test form" }, { BoLanguages.ln_Polish, "SK", "Testovací formulár" },
                    { BoLanguages.ln_English, "EN", "Test form" }
                };
                for (int i = 0; i < cases.GetLength(0); i++)
                {
                    // Changing the client language switches the add-on's messages language before
                    // the next lookup.
                    host.Client.UserChangeLanguage((BoLanguages)cases[i, 0]);
                    Assert.Equal(cases[i, 1], CALLAZA_Lang.CALLAZA_p_MessagesLng);
                    Assert.Equal(cases[i, 2], CALLAZA_Lang.CALLAZA_m_GetErrMsgForm("TST", "TST_FORM", "title"));
                }
            }
        }

        [Fact]
        public void InvalidMessagesFileIsReported()
        {
            using (Host host = new Host(start: false))
            {
                string file = Path.Combine(host.Dir, "Messages", "CALLAZA_Messages.xml");
                // Truncated XML: loading must print the file path and leave lookups returning the
                // id.
                File.WriteAllText(file, "<messages><form uid=\"TST_FORM\">");
                string shown = Host.Printed(() => host.AddOn = new TestAddOn(host.Dir));
                Assert.Contains(@"\Messages\CALLAZA_Messages.xml !", shown);
                Assert.Equal("title", CALLAZA_Lang.CALLAZA_m_GetErrMsgForm("TST_FORM", "title"));

                // a missing file is no error: nothing shown, the ids come back
                File.Delete(file);
                // With the file deleted, constructing prints nothing and lookups give the id back.
                Assert.Equal("", Host.Printed(() => new TestAddOn(host.Dir)));
                Assert.Equal("open", CALLAZA_Lang.CALLAZA_m_GetErrMsgMenu("TST_MAIN", "open"));
            }
        }
    }
}
