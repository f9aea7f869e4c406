/*
 * Tests how CALLAZA_CodeListSQL imports a code-list XML file into user tables and removes it
 * again. Start copies the test code list and schema into the host's folders, creates the user
 * tables, and records every Inserting and Deleting event as a string. Rows turns a whole table
 * into one string so that each assertion compares complete contents. Setting
 * CALLAZA_p_SelectVERLanguage switches on checks of the version row and the language before any
 * insert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using CALLAZA.Base.CodeListSql;
using CALLAZA.Base.Record;
using SAPbobsCOM;
using Xunit;

namespace CALLAZA.Base.Tests
{
    public class CodeListTests
    {
        /// <summary>
        /// Supplies the version row's Code, version and language under the aliases pk and ln.
        /// Assigning it makes the import check that the row exists and that its language matches
        /// the file.
        /// </summary>
        const string Ver = "SELECT Code, U_CALLAZA_VER AS pk, U_CALLAZA_LNGM AS ln FROM [@CALLAZA_VER]";

        [Fact]
        public void ImportInsertsTypedRowsSkipsStoredFlaggedRowsAndPreparesVersion()
        {
            using (Host host = new Host())
            {
                List<string> events = new List<string>();
                CALLAZA_CodeListSQL cl = Start(host, events);
                // Rows present before the import: KG with flag DFD, PC with flag USR, and version
                // row V1 with language EN and code-list version 2.0.
                host.Sql("INSERT INTO [@CALLAZA_CUNIT] (Code, U_CALLAZA_UNIT, U_CALLAZA_CALLAZA) VALUES ('K0', 'KG', 'DFD')");
                host.Sql("INSERT INTO [@CALLAZA_CUNIT] (Code, U_CALLAZA_UNIT, U_CALLAZA_CALLAZA) VALUES ('U0', 'PC', 'USR')");
                host.Sql("INSERT INTO [@CALLAZA_VER] (Code, Name, U_CALLAZA_VER, U_CALLAZA_LNGM, U_CALLAZA_VRCL) VALUES ('V1', 'V1', 'TST', 'EN', '2.0')");
                cl.CALLAZA_p_SelectVERLanguage = Ver;

                cl.CALLAZA_m_InsertCodeListToSQL(host.AddOn.CALLAZA_p_CodeListDirectoryPath + "CALLAZA_CL.xml");

                // KG is stored with the flag, in both parts (CALLAZA_CUNIT_2 goes to the same table, with a long and a double); PC only with another flag.
                Assert.Equal("2|Meter's|M|12|2.5|01/05/2020 00:00:00|DFD 3||PC||||DFD 5||L|7|0.5||DFD K0||KG||||DFD U0||PC||||USR", Rows(host, "CALLAZA_CUNIT"));
                // Rows without user fields show only Code and Name.
                Assert.Equal("A|Basic B|Extra", Rows(host, "CALLAZA_CTYPE"));
                // The maximum, 7, counts every row of the file (3 + 2 + 2 across the three parts).
                // The running value moves only on the five rows actually inserted, and the skipped
                // KG rows raise no event.
                Assert.Equal(new[] { "CALLAZA_CUNIT 1/7 1/3", "CALLAZA_CUNIT 2/7 2/3", "CALLAZA_CUNIT_2 3/7 1/2", "CALLAZA_CTYPE 4/7 1/2", "CALLAZA_CTYPE 5/7 2/2" }, events);
                Assert.True(cl.CALLAZA_p_InsertCodeListOK);
                // The imported language is taken from the file's LngSpec attribute, which is "EN".
                Assert.Equal("EN", cl.CALLAZA_p_ImportedCodeListLng);

                // The caller saves the version record it is handed; the version check then sees the new version.
                Assert.False(host.AddOn.CALLAZA_m_TestCodeList("2.1", "CALLAZA_VER", true, false));
                Assert.Equal(0, cl.CALLAZA_p_UpdateVERRecord.CALLAZA_m_Save());
                Assert.True(host.AddOn.CALLAZA_m_TestCodeList("2.1", "CALLAZA_VER", true, false));
                // A record whose Code has no row yet is added.
                CALLAZA_Record record = new CALLAZA_Record(host.AddOn.CALLAZA_p_SboCompany, "CALLAZA_VER");
                record.CALLAZA_p_Code = "V2";
                record.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VER", "OTHER");
                Assert.Equal(0, record.CALLAZA_m_Save());
                Assert.Equal("V1|V1|TST|EN|2.1 V2||OTHER||", Rows(host, "CALLAZA_VER"));
            }
        }

        [Fact]
        public void ImportRefusesWithoutOneVersionRowLngSpecOrMatchingLanguage()
        {
            using (Host host = new Host())
            {
                CALLAZA_CodeListSQL cl = Start(host, new List<string>());
                string xml = host.AddOn.CALLAZA_p_CodeListDirectoryPath + "CALLAZA_CL.xml";
                string noLng = host.AddOn.CALLAZA_p_CodeListDirectoryPath + "NOLNG.xml";
                // Writes a copy of the code list without its LngSpec attribute.
                File.WriteAllText(Path.Combine(host.Dir, "CodeList", "NOLNG.xml"), File.ReadAllText(xml).Replace(" LngSpec=\"EN\"", ""));
                cl.CALLAZA_p_SelectVERLanguage = Ver;

                // Each refusal shows a message box, captured here by Host.Printed. There is no
                // version row at first, then the row has language SK against the file's EN, and
                // finally the language matches but the file has none.
                Assert.Equal("[MessageBox] The add-on version record is missing or not unique.", Host.Printed(() => cl.CALLAZA_m_InsertCodeListToSQL(xml)).Trim());
                host.Sql("INSERT INTO [@CALLAZA_VER] (Code, Name, U_CALLAZA_VER, U_CALLAZA_LNGM) VALUES ('V1', 'V1', 'TST', 'SK')");
                Assert.Equal("[MessageBox] The code list language does not match the add-on language SK.", Host.Printed(() => cl.CALLAZA_m_InsertCodeListToSQL(xml)).Trim());
                host.Sql("UPDATE [@CALLAZA_VER] SET U_CALLAZA_LNGM = 'EN'");
                Assert.Equal("[MessageBox] The code list has no language (LngSpec).", Host.Printed(() => cl.CALLAZA_m_InsertCodeListToSQL(noLng)).Trim());

                // After the refusals nothing was inserted, the OK flag is false, no version record
                // was prepared and no language was recorded.
                Assert.Equal("", Rows(host, "CALLAZA_CUNIT") + Rows(host, "CALLAZA_CTYPE"));
                Assert.False(cl.CALLAZA_p_InsertCodeListOK);
                Assert.Null(cl.CALLAZA_p_UpdateVERRecord);
                Assert.Equal("", cl.CALLAZA_p_ImportedCodeListLng);

                // Without the query the same file loads unchecked.
                cl.CALLAZA_p_SelectVERLanguage = "";
                cl.CALLAZA_m_InsertCodeListToSQL(noLng);
                Assert.True(cl.CALLAZA_p_InsertCodeListOK);
                Assert.Equal("A|Basic B|Extra", Rows(host, "CALLAZA_CTYPE"));
            }
        }

        [Fact]
        public void RemovalClearsAllTablesAGivenListOrFlaggedRows()
        {
            using (Host host = new Host())
            {
                List<string> events = new List<string>();
                CALLAZA_CodeListSQL cl = Start(host, events);
                // Row U0 carries the USR flag, so it must survive the removal by flag below.
                host.Sql("INSERT INTO [@CALLAZA_CUNIT] (Code, U_CALLAZA_UNIT, U_CALLAZA_CALLAZA) VALUES ('U0', 'PC', 'USR')");
                cl.CALLAZA_m_InsertCodeListToSQL(host.AddOn.CALLAZA_p_CodeListDirectoryPath + "CALLAZA_CL.xml");
                events.Clear();

                // Removing a named list empties only CALLAZA_CTYPE and raises a single event, 1/1.
                cl.CALLAZA_m_DeleteCodeListFromSQL(new ArrayList { "CALLAZA_CTYPE" });
                Assert.Equal("", Rows(host, "CALLAZA_CTYPE"));
                Assert.Equal("5", host.Value("SELECT COUNT(*) FROM [@CALLAZA_CUNIT]"));
                Assert.Equal(new[] { "CALLAZA_CTYPE 1/1" }, events);

                events.Clear();
                host.Sql("INSERT INTO [@CALLAZA_CTYPE] (Code, Name) VALUES ('C', 'Own')");
                // Removing by field and value walks all three parts, so CALLAZA_CUNIT_2 counts as
                // a part even though it shares the table. Only the USR row survives in
                // CALLAZA_CUNIT. CALLAZA_CTYPE, which has no U_CALLAZA_CALLAZA field, is emptied,
                // including the hand-added row C.
                cl.CALLAZA_m_DeleteCodeListFromSQL("U_CALLAZA_CALLAZA", "DFD");
                Assert.Equal("U0||PC||||USR", Rows(host, "CALLAZA_CUNIT"));
                Assert.Equal("", Rows(host, "CALLAZA_CTYPE"));
                Assert.Equal(new[] { "CALLAZA_CUNIT 1/3", "CALLAZA_CUNIT_2 2/3", "CALLAZA_CTYPE 3/3" }, events);

                // Removing with no arguments empties every table and raises three more events,
                // making six since the last Clear.
                cl.CALLAZA_m_DeleteCodeListFromSQL();
                Assert.Equal("", Rows(host, "CALLAZA_CUNIT"));
                Assert.Equal(6, events.Count);
            }
        }

        /// <summary>
        /// Puts the code list into the add-on's CodeList folder and its schema into Schema, creates the
        /// user tables as an add-on does, and makes the code list object that records its events.
        /// </summary>
        static CALLAZA_CodeListSQL Start(Host host, List<string> events)
        {
            // The test code list and schema come from the Data/CodeList folder under the test
            // run's base directory.
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CodeList");
            Directory.CreateDirectory(Path.Combine(host.Dir, "CodeList"));
            File.Copy(Path.Combine(data, "CALLAZA_CL.xml"), Path.Combine(host.Dir, "CodeList", "CALLAZA_CL.xml"));
            File.Copy(Path.Combine(data, "CALLAZA_CL.xsd"), Path.Combine(host.Dir, "Schema", "CALLAZA_CL.xsd"));
            Company company = host.AddOn.CALLAZA_p_SboCompany;
            Structure.Table(company, "CALLAZA_CUNIT", "A:CALLAZA_UNIT", "N:CALLAZA_QTY", "F:CALLAZA_RATE", "D:CALLAZA_DATE", "A:CALLAZA_CALLAZA");
            Structure.Table(company, "CALLAZA_CTYPE");
            Structure.Table(company, "CALLAZA_VER", "CALLAZA_VER", "CALLAZA_LNGM", "CALLAZA_VRCL");
            // The object is built with the schema path, while the code-list file is passed later
            // to each import.
            CALLAZA_CodeListSQL cl = new CALLAZA_CodeListSQL(host.AddOn, company, host.AddOn.CALLAZA_p_SchemaDirectoryPath + "CALLAZA_CL.xsd");
            // Each insert event is recorded as "table progress/max row/rows", and each delete
            // event as "table progress/max".
            cl.callaza_Inserting += (s, e) => events.Add(e.CALLAZA_p_InsertingCurrentTable + " " + e.CALLAZA_p_InsertingProgressCurrentValue + "/" + e.CALLAZA_p_InsertingProgressMaxValue
                                                         + " " + e.CALLAZA_p_InsertingTableCurrentRow + "/" + e.CALLAZA_p_InsertingTableRowsCount);
            cl.callaza_Deleting += (s, e) => events.Add(e.CALLAZA_p_DeletingCurrentTable + " " + e.CALLAZA_p_DeletingProgressCurrentValue + "/" + e.CALLAZA_p_DeletingProgressMaxValue);
            return cl;
        }

        static string Rows(Host host, string table)
        {
            // Rows are ordered by Code, columns are joined by "|" and rows by a space. NULL
            // columns print as empty text, because DBNull turns into "".
            DataTable dt = host.AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable("SELECT * FROM [@" + table + "] ORDER BY Code");
            return string.Join(" ", dt.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }
    }
}
