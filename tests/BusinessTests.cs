/*
 * Tests the add-on's connection to the company database, its checks of the database structure and
 * version records, its value parsing, and the business layer's settings, licence and SQL helpers.
 * Each test opens its own Host in a using block, so its setup is disposed when the test ends.
 * Tests set up database state through host.Sql, read results back through host.Value, and act
 * through host.AddOn and its CALLAZA_p_Bussiness object.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Bussiness;
using SAPbobsCOM;
using Xunit;

namespace CALLAZA.Base.Tests
{
    public class BusinessTests
    {
        [Fact]
        public void CompanyConnectsDisconnectsAndReportsErrors()
        {
            using (Host host = new Host())
            {
                TestAddOn a = host.AddOn;
                Company client = (Company)host.Client.Company.GetDICompany();
                // Connecting with "B" returns 0 and must leave the add-on holding the very Company
                // object the client hands out, not a copy.
                Assert.Equal(0, a.CALLAZA_m_CompanyConnect("B"));
                Assert.Same(client, a.CALLAZA_p_SboCompany);

                // A failing query throws, and its error stays readable afterwards in the form
                // "ErrorCode: -1; Description: " followed by the database's own message.
                Assert.ThrowsAny<Exception>(() => host.Sql("SELECT * FROM NOPE"));
                Assert.Equal("ErrorCode: -1; Description: [SQLite] no such table: NOPE", a.CALLAZA_m_CompanyGetLastErrorMessage());

                // Disconnecting clears the add-on's company and also leaves the client's company
                // not connected.
                a.CALLAZA_m_CompanyDisconnect();
                Assert.Null(a.CALLAZA_p_SboCompany);
                Assert.False(client.Connected);
                // a separate login, then the client's company logged in again
                Assert.Equal(0, a.CALLAZA_m_CompanyConnect("A"));
                Assert.NotSame(client, a.CALLAZA_p_SboCompany);
                Assert.Equal("1", host.Value("SELECT COUNT(*) FROM OADM"));
                a.CALLAZA_m_CompanyDisconnect();
                // Connecting with "B" again must bring the client's company back to a connected
                // state.
                Assert.Equal(0, a.CALLAZA_m_CompanyConnect("B"));
                Assert.True(client.Connected);

                // a database that cannot be opened: the error names it
                a.CALLAZA_m_CompanyDisconnect();
                // A directory put in place of the database file makes the next login fail, and the
                // error message must start with that path.
                string db = host.Client.Company.DatabaseName;
                File.Delete(db);
                Directory.CreateDirectory(db);
                Exception e = Assert.ThrowsAny<Exception>(() => a.CALLAZA_m_CompanyConnect("A"));
                Assert.StartsWith("Database: " + db + "; ErrorCode: -1; Description: ", e.Message);
            }
        }

        [Fact]
        public void StructureChecksFindTablesFieldsProceduresAndVersions()
        {
            using (Host host = new Host())
            {
                TestAddOn a = host.AddOn;
                Company c = a.CALLAZA_p_SboCompany;
                // CALLAZA_TSA gets field F1, and OCRD is created as a plain table first so that
                // field X1 can be added to it.
                Structure.Table(c, "CALLAZA_TSA", "F1");
                host.Sql("CREATE TABLE OCRD (CardCode NVARCHAR(15))");
                Structure.Fields(c, "OCRD", "X1");
                a.CALLAZA_p_LngSpecCL = "SK";
                // Builds the expected structure as a DataSet and returns the add-on's verdict on
                // it. The F9 column and the CALLAZA_TSB table exist in neither database and carry
                // CLCreateSK='NO'. With CALLAZA_p_LngSpecCL "SK" the check still passes, so those
                // entries are skipped. An extra F2 column fails the check. With "CZ" the same
                // description fails, so the skip applies only to SK.
                Func<string, bool> test = fields =>
                {
                    DataSet ds = new DataSet();
                    ds.ReadXml(new StringReader("<Tables><Table Name='CALLAZA_TSA'><Column Name='F1'/><Column Name='F9' CLCreateSK='NO'/>" + fields +
                        "</Table><Table Name='OCRD'><Column Name='X1'/></Table><Table Name='CALLAZA_TSB' CLCreateSK='NO'><Column Name='F1'/></Table></Tables>"));
                    return a.CALLAZA_m_TestCompany(ds);
                };
                Assert.True(test(""));
                Assert.False(test("<Column Name='F2'/>"));
                a.CALLAZA_p_LngSpecCL = "CZ";
                Assert.False(test(""));

                // Row '1' holds 2, 3 and 4 in the three version fields that the stored-procedure,
                // user-object and code-list checks below compare against.
                host.Sql("CREATE TABLE [@CALLAZA_VER] (Code NVARCHAR(50), Name NVARCHAR(100), U_CALLAZA_VER NVARCHAR(20), U_CALLAZA_VSP NVARCHAR(20), U_CALLAZA_VOB NVARCHAR(20), U_CALLAZA_VRCL NVARCHAR(20))");
                host.Sql("INSERT INTO [@CALLAZA_VER] VALUES ('1', '1', 'TST', '2', '3', '4')");
                host.Sql("INSERT INTO [@CALLAZA_VER] VALUES ('TST', 'TST', 'OLD', '1', '1', '1')");
                // The same check with the same arguments fails while CALLAZA_TS_GET is missing and
                // passes once the procedure exists.
                Assert.False(a.CALLAZA_m_TestStoredProcedures("2", "CALLAZA_VER", true, true));
                host.Sql("CREATE PROCEDURE CALLAZA_TS_GET AS SELECT 1");
                Assert.True(a.CALLAZA_m_TestStoredProcedures("2", "CALLAZA_VER", true, true));
                // The two flags change the verdict for a given version string; these cases pin
                // down the expected results for each combination.
                Assert.True(a.CALLAZA_m_TestStoredProcedures("1", "CALLAZA_VER", false, true));
                Assert.False(a.CALLAZA_m_TestStoredProcedures("1", "CALLAZA_VER", true, false));
                Assert.False(a.CALLAZA_m_TestStoredProcedures("", "CALLAZA_VER", false, false));

                Assert.True(a.CALLAZA_m_TestUserObjects("3", "CALLAZA_VER", true, false));
                Assert.True(a.CALLAZA_m_TestUserObjects("", "CALLAZA_VER", false, true));
                Assert.False(a.CALLAZA_m_TestUserObjects("1", "CALLAZA_VER", true, false));

                // The code-list check passes for "4", the value stored in U_CALLAZA_VRCL, fails
                // for "5", and records the stored "4" as the company's current code-list version.
                Assert.True(a.CALLAZA_m_TestCodeList("4", "CALLAZA_VER", true, false));
                Assert.False(a.CALLAZA_m_TestCodeList("5", "CALLAZA_VER", true, false));
                Assert.Equal("4", a.CALLAZA_p_CompanyCLVersionCur);
            }
        }

        [Fact]
        public void ValuesParseWithUsRules()
        {
            // Saves the thread culture, because the test switches it and the finally block must
            // restore it for later tests on the same thread.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                using (Host host = new Host())
                {
                    TestAddOn a = host.AddOn;
                    // sk-SK is set so that the current culture differs from US rules. Parsing
                    // "1,234.5" as 1234.5 and "1/31/2024" as 31 January shows that the parsers
                    // ignore the thread culture.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("sk-SK");
                    Assert.Equal(-42, a.CALLAZA_m_ParseInt("-42"));
                    Assert.Equal(1234.5m, a.CALLAZA_m_ParseDecimal("1,234.5"));
                    Assert.Equal(1234.5, a.CALLAZA_m_ParseDouble("1,234.5"));
                    Assert.Equal(0.25f, a.CALLAZA_m_ParseFloat("0.25"));
                    Assert.Equal(new DateTime(2024, 1, 31), a.CALLAZA_m_ParseDateTime("1/31/2024"));
                    Assert.Equal(7, host.AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ParseInt("7"));

                    // An empty string gives 0 for every number type and null for DateTime instead
                    // of an error.
                    Assert.Equal(0, a.CALLAZA_m_ParseInt(""));
                    Assert.Equal(0m, a.CALLAZA_m_ParseDecimal(""));
                    Assert.Equal(0.0, a.CALLAZA_m_ParseDouble(""));
                    Assert.Equal(0f, a.CALLAZA_m_ParseFloat(""));
                    Assert.Null(a.CALLAZA_m_ParseValue("", CALLAZA_AddOn.callaza_enum_Parse.DateTime));

                    // A group separator is not accepted for Int, and a day-first dotted date is
                    // not accepted. Both errors start with "Cannot convert the value '<input>' to
                    // type <name>: ".
                    Exception e = Assert.ThrowsAny<Exception>(() => a.CALLAZA_m_ParseInt("1,234"));
                    Assert.StartsWith("Cannot convert the value '1,234' to type Int: ", e.Message);
                    e = Assert.ThrowsAny<Exception>(() => a.CALLAZA_m_ParseDateTime("31.1.2024"));
                    Assert.StartsWith("Cannot convert the value '31.1.2024' to type DateTime: ", e.Message);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BusinessLayerReadsSettingsAndRunsStatements()
        {
            using (Host host = new Host())
            {
                CALLAZA_Bussiness b = host.AddOn.CALLAZA_p_Bussiness;
                // no settings table: no setting, no licence rows
                Assert.False(b.CALLAZA_m_ExistLic("CALLAZA_OUT"));
                Assert.Equal("", b.CALLAZA_m_GetNastavenia("U_CALLAZA_OUT"));
                Assert.Equal(new[] { "LFROM", "LTO", "LIC" }, Columns(b.CALLAZA_m_GetHistLicences()));

                Structure.Table(host.AddOn.CALLAZA_p_SboCompany, "CALLAZA_TSNAS", "CALLAZA_OUT", "CALLAZA_LICF", "CALLAZA_LIC");
                // Expects 1 for U_CALLAZA_LICF, the second of the three fields declared above, and
                // -1 for a field the table does not have.
                Assert.Equal(1, b.CALLAZA_m_GetFieldUID("@CALLAZA_TSNAS", "U_CALLAZA_LICF"));
                Assert.Equal(-1, b.CALLAZA_m_GetFieldUID("@CALLAZA_TSNAS", "CALLAZA_WLIC"));
                Assert.Equal("", b.CALLAZA_m_GetNastavenia("U_CALLAZA_OUT"));
                host.Sql("INSERT INTO [@CALLAZA_TSNAS] (Code, Name, U_CALLAZA_LICF) VALUES ('1', '1', 'now'), ('2', '2', 'old')");
                // The value contains a backslash and an apostrophe, so the round trip checks that
                // it is stored exactly. Only row '1' receives it; row '2' still reads "".
                b.CALLAZA_m_UpdateLic(@"C:\O'Neil", "U_CALLAZA_OUT");
                Assert.Equal(@"C:\O'Neil", b.CALLAZA_m_GetNastavenia("U_CALLAZA_OUT"));
                Assert.Equal("", host.Value("SELECT U_CALLAZA_OUT FROM [@CALLAZA_TSNAS] WHERE Code = '2'"));
                // Once the table exists, the history also returns typ and both licence fields. Row
                // 'now' is typed N and row 'old' is typed L, and sorting by typ descending lists N
                // before L.
                DataTable dt = b.CALLAZA_m_GetHistLicences();
                Assert.Equal(new[] { "typ", "U_CALLAZA_LICF", "U_CALLAZA_LIC", "LFROM", "LTO", "LIC" }, Columns(dt));
                Assert.Equal("N now L old", string.Join(" ", dt.Select("", "typ DESC").Select(r => r["typ"] + " " + r["U_CALLAZA_LICF"])));

                // host.Value gives "" both for a missing row and, as above, for a column that was
                // never set.
                Assert.Equal("", host.Value("SELECT Code FROM [@CALLAZA_TSNAS] WHERE Code = 'X'"));
                string err;
                // Success leaves err empty. A failure does not throw: it puts "SQL statement
                // failed: " plus the database message into err.
                b.CALLAZA_m_ExecSQLCommand("DELETE FROM [@CALLAZA_TSNAS] WHERE Code = '2'", out err);
                Assert.Equal("", err);
                Assert.Equal("1", host.Value("SELECT COUNT(*) FROM [@CALLAZA_TSNAS]"));
                b.CALLAZA_m_ExecSQLCommand("DELETE FROM NOPE", out err);
                Assert.Contains("SQL statement failed: ", err);
                Assert.Contains("no such table: NOPE", err);

                // Turns a yyyyMMdd string into dd.MM.yyyy, so 20240131 becomes 31.01.2024.
                Assert.Equal("31.01.2024", b.CALLAZA_m_ConvertDateSqlToSap("20240131"));
                string ico = null;
                host.Sql("UPDATE OADM SET AddID = '12345678'");
                // "AdditionalIdNumber" is answered from OADM.AddID, which is set just above, and
                // the result is written through the ref argument.
                b.CALLAZA_m_GetAdminInfo("AdditionalIdNumber", ref ico);
                Assert.Equal("12345678", ico);
            }
        }

        /// <summary>
        /// Keeps the columns in table order, so the assertions check their order as well as their
        /// names.
        /// </summary>
        private static string[] Columns(DataTable dt)
        {
            string[] names = new string[dt.Columns.Count];
            for (int i = 0; i < names.Length; i++) names[i] = dt.Columns[i].ColumnName;
            return names;
        }
    }
}
