/*
 * Runs the UDF processor on a test host and checks what it writes: valid values in UFD1, the query
 * category in OQCN, saved queries in OUQR and formatted searches in CSHS. Each test first builds
 * the add-on's structure, then calls Run, which returns whatever the processor showed. The first
 * test reruns with edited XML to check updates and removals. The second leaves out a column so the
 * run fails, then checks the rollback.
 */
using System;
using System.Data;
using System.IO;
using CALLAZA.Base.UdfProcessor;
using Xunit;

namespace CALLAZA.Base.Tests
{
    public class UdfProcessorTests
    {
        /// <summary>
        /// Folder under the test output directory that holds the CodeListUdf XML and XSD inputs.
        /// </summary>
        static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Structure");

        // The add-on's structure (the user table and the CALLAZA_CODE fields of OQCN and OUQR); outside: CLCreateEN "NO" for these tables.
        static void Structure(Host host, params string[] outside)
        {
            DataSet ds = StructureTests.Read("Structure.xml");
            // Each name must match a row in Structure.xml; otherwise Select returns nothing and
            // [0] throws.
            foreach (string t in outside) ds.Tables["Table"].Select("Name = '" + t + "'")[0]["CLCreateEN"] = "NO";
            Assert.True(StructureTests.Structure(host, ds));
        }

        static string Run(Host host, string xml)
        {
            // Host.Printed captures the processor's output, so an empty string means nothing was
            // shown; the processor also gets the path of CodeListUdf.xsd from the same folder.
            return Host.Printed(() => new CALLAZA_UdfProcessor(host.AddOn.CALLAZA_p_Bussiness).CALLAZA_m_StartUdfProcessing(xml, Path.Combine(Data, "CodeListUdf.xsd")));
        }

        [Fact]
        public void UdfCodeListSetsValidValuesQueriesAndFormattedSearches()
        {
            using (Host host = new Host())
            {
                Structure(host);
                // X2 is inserted before X1, yet the check below expects X1 at index 2 and X2 at
                // index 3, after A and B.
                host.Sql("INSERT INTO [@CALLAZA_TSITEM] (Code, Name) VALUES ('X2', 'Second'), ('X1', 'First')");
                string id = host.Value("SELECT FieldID FROM CUFD WHERE TableID = '@CALLAZA_TSITEM' AND AliasID = 'CODE'");
                // Stale OLD values on both tables; after the run neither remains, and
                // @CALLAZA_TSCOPY keeps no rows at all.
                host.Sql("INSERT INTO UFD1 VALUES ('@CALLAZA_TSITEM', " + id + ", 0, 'OLD', 'Old'), ('@CALLAZA_TSCOPY', " + id + ", 0, 'OLD', 'Old')");

                Assert.Equal("", Run(host, Path.Combine(Data, "CodeListUdf.xml")));
                Assert.Equal("@CALLAZA_TSITEM|0|A|Alpha;@CALLAZA_TSITEM|1|B|Beta;@CALLAZA_TSITEM|2|X1|First;@CALLAZA_TSITEM|3|X2|Second",
                    StructureTests.Rows(host, "SELECT TableID, IndexID, FldValue, Descr FROM UFD1 ORDER BY TableID, IndexID"));
                string cat = host.Value("SELECT CategoryId FROM OQCN");
                Assert.Equal(cat + "|Test|YYYYYYYYYYYYYYYYYYYY|TSQUERY", StructureTests.Rows(host, "SELECT * FROM OQCN"));
                string q1 = host.Value("SELECT IntrnalKey FROM OUQR WHERE U_CALLAZA_CODE = 'TSQUERY1'");
                string q2 = host.Value("SELECT IntrnalKey FROM OUQR WHERE U_CALLAZA_CODE = 'TSQUERY2'");
                Assert.Equal(cat + "|Items|SELECT Code FROM [@CALLAZA_TSITEM];" + cat + "|Quantity|SELECT 1", StructureTests.Rows(host, "SELECT QCategory, QName, QString FROM OUQR ORDER BY U_CALLAZA_CODE"));
                // The formatted search points at q2, the Quantity query.
                Assert.Equal("139|38|U_QTY|1|" + q2 + "|N", StructureTests.Rows(host, "SELECT FormID, ItemID, ColID, Action, QueryID, ByField FROM CSHS"));

                // Second run: the saved query is updated in place; the formatted search with an empty query text goes, with its query.
                string xml = Path.Combine(host.Dir, "CodeListUdf2.xml");
                // Renames the Items query and empties the Quantity query's text.
                File.WriteAllText(xml, File.ReadAllText(Path.Combine(Data, "CodeListUdf.xml")).Replace("\"Items\"", "\"Items 2\"").Replace("\"SELECT 1\"", "\"\""));
                Assert.Equal("", Run(host, xml));
                // The same IntrnalKey as before shows the query was updated rather than recreated;
                // the emptied Quantity query is gone.
                Assert.Equal(q1 + "|" + cat + "|Items 2|TSQUERY1", StructureTests.Rows(host, "SELECT IntrnalKey, QCategory, QName, U_CALLAZA_CODE FROM OUQR"));
                Assert.Equal("0", host.Value("SELECT COUNT(*) FROM CSHS"));
                // A rerun adds no second category and no duplicate valid values.
                Assert.Equal("1", host.Value("SELECT COUNT(*) FROM OQCN"));
                Assert.Equal("4", host.Value("SELECT COUNT(*) FROM UFD1"));
            }
        }

        [Fact]
        public void UdfFailureRollsBackAndShowsTheError()
        {
            using (Host host = new Host())
            {
                // Saved queries lack the add-on's CALLAZA_CODE field: the query's category is added, then the query fails.
                Structure(host, "OUQR");
                string shown = Run(host, Path.Combine(Data, "CodeListUdf.xml"));
                // The database error reaches the user as a single message box line.
                Assert.Matches(@"^\[MessageBox\] .*no such column: U_CALLAZA_CODE\n$", shown);
                // No transaction is left open after the failure.
                Assert.False(host.AddOn.CALLAZA_p_SboCompany.InTransaction);
                // The category added before the failing query was rolled back.
                Assert.Equal("0", host.Value("SELECT COUNT(*) FROM OQCN"));
                Assert.Equal("0", host.Value("SELECT COUNT(*) FROM CSHS"));
                Assert.Equal("2", host.Value("SELECT COUNT(*) FROM UFD1"));
            }
        }
    }
}
