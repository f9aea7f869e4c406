/*
 * Drives CALLAZA_DBGenerSQL against the host's company database, with XML definitions read into
 * DataSets for company tables and fields, stored procedures, functions and indexes, and
 * user-defined objects. Each test runs the generator once to create, changes the DataSet, and runs
 * it again to see what is updated, kept or reported. Results are read back from the system tables
 * with SQL. Progress messages from the Inserting event, the counter passed by ref and the log file
 * are checked alongside the data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CALLAZA.Base.DBGenerSql;
using Xunit;

namespace CALLAZA.Base.Tests
{
    public class StructureTests
    {
        /// <summary>
        /// The separator between an object's name and its state in every progress message, e.g.
        /// "{OQCN}" + D + "exists".
        /// </summary>
        const string D = "\t..... ";

        internal static DataSet Read(string name)
        {
            DataSet ds = new DataSet();
            // ReadXml infers tables such as Table, Column, procedure, index and Object from the
            // file's elements.
            ds.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Structure", name));
            return ds;
        }

        /// <summary>A generator as the add-on makes one (CLCreateEN columns, log in the reports folder); msgs gets the process messages.</summary>
        internal static CALLAZA_DBGenerSQL Gener(Host host, List<string> msgs, ref string log)
        {
            // Descriptions come from the EN columns; the reports folder is created because the log
            // file is written there.
            host.AddOn.CALLAZA_p_LngSpecCL = "EN";
            Directory.CreateDirectory(host.AddOn.CALLAZA_p_ReportsDirectoryPath);
            // log goes in by ref: the second run below leaves an already set path unchanged, so
            // both runs write to the same file.
            CALLAZA_DBGenerSQL g = new CALLAZA_DBGenerSQL(host.AddOn, host.AddOn.CALLAZA_p_SboCompany, ref log, new ArrayList { "1.0.0", "1", "1", "1", "1.0.1", "2", "2", "2" });
            // Each progress step records the counter and the message, e.g. "1 {CALLAZA_TSITEM}" +
            // D + "created".
            g.callaza_Inserting += (s, e) => msgs.Add(e.CALLAZA_p_InsertingProgressCurrentValue + " " + e.CALLAZA_p_ProcessMessage);
            return g;
        }

        internal static bool Structure(Host host, DataSet ds)
        {
            string log = "";
            int n = 0;
            // Runs the company structure step on a new generator, discarding its messages, log
            // path and counter.
            return Gener(host, new List<string>(), ref log).CALLAZA_m_DBGenerCompany(ds, 9, ref n);
        }

        internal static string Rows(Host host, string sql)
        {
            // Rows are joined by ";" and the values of one row by "|", so a whole result compares
            // as one string; a NULL comes out as an empty value.
            return string.Join(";", host.AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sql).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void CompanyStructureIsCreatedUpdatedLoggedAndCancelled()
        {
            using (Host host = new Host())
            {
                DataSet ds = Read("Structure.xml");
                List<string> msgs = new List<string>();
                string log = "";
                int n = 0;
                // The counter passed by ref ends at 8 after eight items.
                Assert.True(Gener(host, msgs, ref log).CALLAZA_m_DBGenerCompany(ds, 8, ref n));
                Assert.Equal(8, n);
                // The first field of each table is preceded by CRLF; OQCN and OUQR already exist
                // and only get their field.
                Assert.Equal(new[] { "1 {CALLAZA_TSITEM}" + D + "created", "2 {OQCN}" + D + "exists", "3 {OUQR}" + D + "exists",
                    "4 \r\n{CALLAZA_TSITEM} -> U_NOTE" + D + "created", "5 {CALLAZA_TSITEM} -> U_CODE" + D + "created", "6 {CALLAZA_TSITEM} -> U_QTY" + D + "created",
                    "7 \r\n{OQCN} -> U_CALLAZA_CODE" + D + "created", "8 \r\n{OUQR} -> U_CALLAZA_CODE" + D + "created" }, msgs);
                Assert.Equal("CALLAZA_TSITEM|Test items|3", Rows(host, "SELECT * FROM OUTB"));
                Assert.Equal("@CALLAZA_TSITEM|NOTE|Note|A|20|-;@CALLAZA_TSITEM|CODE|Code|A|10|;@CALLAZA_TSITEM|QTY|Quantity|N|5|;OQCN|CALLAZA_CODE|Code|A|7|;OUQR|CALLAZA_CODE|Code|A|8|",
                    Rows(host, "SELECT TableID, AliasID, Descr, TypeID, SizeID, Dflt FROM CUFD ORDER BY TableID, FieldID"));
                host.Sql("INSERT INTO [@CALLAZA_TSITEM] (Code, Name) VALUES ('1', 'a')");
                // The new row takes the defaults: U_NOTE gets "-" and the other two stay empty.
                Assert.Equal("1|a|-||", Rows(host, "SELECT * FROM [@CALLAZA_TSITEM]"));

                // Second run: a new description, a larger size and a default are applied; a smaller size keeps the field as it is.
                DataRow[] c = ds.Tables["Column"].Select();
                // The DataSet is edited in place; the counter continues from 8, so this run's
                // messages start at 9.
                ds.Tables["Table"].Rows[0]["DescriptionEN"] = "Items 2";
                c[0]["Description"] = "Note 2"; c[0]["Size"] = "30"; c[0]["DefaultValue"] = "+";
                c[1]["Description"] = "Code 2"; c[1]["Size"] = "5";
                c[2]["DefaultValue"] = "0";
                msgs.Clear();
                string first = log;
                Assert.True(Gener(host, msgs, ref log).CALLAZA_m_DBGenerCompany(ds, 8, ref n));
                Assert.Equal(first, log);
                Assert.Equal(new[] { "9 {CALLAZA_TSITEM}" + D + "modified", "12 \r\n{CALLAZA_TSITEM} -> U_NOTE" + D + "modified",
                    "13 {CALLAZA_TSITEM} -> U_CODE" + D + "exists", "14 {CALLAZA_TSITEM} -> U_QTY" + D + "modified" }, new[] { msgs[0], msgs[3], msgs[4], msgs[5] });
                Assert.Equal("Items 2", host.Value("SELECT Descr FROM OUTB"));
                // Code keeps size 10 and its old description: a smaller size leaves the field
                // untouched and is reported as "exists".
                Assert.Equal("Note 2|30|+;Code|10|;Quantity|5|0", Rows(host, "SELECT Descr, SizeID, Dflt FROM CUFD WHERE TableID = '@CALLAZA_TSITEM' ORDER BY FieldID"));

                // Cancelled from the progress event: the run stops after the first item and says why.
                msgs.Clear();
                CALLAZA_DBGenerSQL g = Gener(host, msgs, ref log);
                // This handler runs after the one Gener added, so the first message is recorded
                // before the cancel flag takes effect.
                g.callaza_Inserting += (s, e) => g.CALLAZA_p_Storno = true;
                bool ok = true;
                string shown = Host.Printed(() => ok = g.CALLAZA_m_DBGenerCompany(ds, 8, ref n));
                Assert.False(ok);
                Assert.Single(msgs);
                Assert.Contains("[MessageBox] Generation cancelled by the user.", shown);

                // The log name is the reports folder followed by DBGENER_, eight digits, an
                // underscore, six digits and .log.
                Assert.Matches("^" + Regex.Escape(host.AddOn.CALLAZA_p_ReportsDirectoryPath) + @"DBGENER_\d{8}_\d{6}\.log$", log);
                string text = File.ReadAllText(log);
                // Line endings are normalised to "\n" before the header is compared.
                Assert.StartsWith("This Log File        = " + log + "\nAdd-on Name          = CALLAZA_TEST\n", text.Replace("\r\n", "\n"));
                Assert.Contains("Add-on               = 1.0.0                  1.0.1\n", text);
                Assert.Contains("User-Defined Objects = 1                      2\n", text);
                Assert.Contains("\nDatabase             = " + host.AddOn.CALLAZA_p_SboCompany.CompanyDB + "\n", text);
                // Entries from both earlier runs are in the file, and it ends with the
                // cancellation text.
                foreach (string m in new[] { "{CALLAZA_TSITEM}" + D + "created\n", "{OUQR}" + D + "exists\n", "\r\n{OQCN} -> U_CALLAZA_CODE" + D + "created\n",
                    "{CALLAZA_TSITEM}" + D + "modified\n", "{CALLAZA_TSITEM} -> U_CODE" + D + "exists\n" })
                {
                    Assert.Contains(m, text);
                }
                Assert.EndsWith("Generation cancelled by the user.\n", text);
            }
        }

        [Fact]
        public void ProceduresFunctionsAndIndexesAreCreatedRecreatedAndTheirErrorReported()
        {
            using (Host host = new Host())
            {
                DataSet ds = Read("Procedures.xml");
                List<string> msgs = new List<string>();
                string log = "", err;
                int n = 0;
                // Three items: a procedure, a function and an index; err stays empty on success.
                Assert.True(Gener(host, msgs, ref log).CALLAZA_m_DBGenerStoredProcedures(ds, 3, ref n, out err));
                Assert.Equal("", err);
                Assert.Equal(new[] { "1 {TS_PROC}" + D + "created", "2 {TS_FUNC}" + D + "created", "3 {TS_IX}" + D + "created" }, msgs);
                Assert.Equal("TS_PROC|P;TS_FUNC|FN", Rows(host, "SELECT name, type FROM sysobjects WHERE type IN ('P', 'FN')"));
                Assert.Equal("CREATE PROCEDURE [dbo].[TS_PROC] AS SELECT 'a'", host.Value("SELECT text FROM SYSCATALOG WHERE name = 'TS_PROC'"));
                // The database underneath is SQLite, so the index text is read from sqlite_master,
                // while procedures come from SYSCATALOG and sysobjects.
                Assert.Contains("([QName] ASC)", host.Value("SELECT sql FROM sqlite_master WHERE name = 'TS_IX'"));

                // Second run: each one is dropped and made again from its new text.
                ds.Tables["procedure"].Rows[0]["content"] = "CREATE PROCEDURE [dbo].[TS_PROC] AS SELECT 'b'";
                // On the second run each object is dropped and created from its new text; the
                // count of procedures and functions stays at 2.
                ds.Tables["index"].Rows[0]["content"] = "CREATE INDEX TS_IX ON OUQR (QCategory)";
                msgs.Clear();
                Assert.True(Gener(host, msgs, ref log).CALLAZA_m_DBGenerStoredProcedures(ds, 3, ref n, out err));
                Assert.Equal(3, msgs.Count);
                Assert.Equal("CREATE PROCEDURE [dbo].[TS_PROC] AS SELECT 'b'", host.Value("SELECT text FROM SYSCATALOG WHERE name = 'TS_PROC'"));
                Assert.Equal("2", host.Value("SELECT COUNT(*) FROM sysobjects WHERE type IN ('P', 'FN')"));
                Assert.Equal("CREATE INDEX TS_IX ON OUQR (QCategory)", host.Value("SELECT sql FROM sqlite_master WHERE name = 'TS_IX'"));

                // A procedure with a typo fails: the run goes on with the others and hands out the database's text.
                ds.Tables["procedure"].Rows[0]["content"] = "CREATE PROCEDUR [dbo].[TS_PROC] AS SELECT 1";
                msgs.Clear();
                bool ok = true;
                // After two runs of three the counter is 6, so this run numbers its messages 7 to
                // 9.
                string shown = Host.Printed(() => ok = Gener(host, msgs, ref log).CALLAZA_m_DBGenerStoredProcedures(ds, 3, ref n, out err));
                Assert.False(ok);
                // The failing procedure is reported as error, and the function and index are still
                // created.
                Assert.Equal(new[] { "7 {TS_PROC}" + D + "error", "8 {TS_FUNC}" + D + "created", "9 {TS_IX}" + D + "created" }, msgs);
                Assert.Equal(" near \"PROCEDUR\": syntax error", err);
                // err is the database's own error text, shown as one message box.
                Assert.Equal("[MessageBox] " + err + "\n", shown);
            }
        }

        [Fact]
        public void UserObjectIsCreatedWithItsColumnsAndFormThenUpdated()
        {
            using (Host host = new Host())
            {
                DataSet ds = Read("Objects.xml");
                List<string> msgs = new List<string>();
                string log = "";
                int n = 0;
                Assert.True(Gener(host, msgs, ref log).CALLAZA_m_DBGenerObjects(ds, 1, ref n));
                Assert.Equal(new[] { "1 {CALLAZA_TSDOC}" + D + "created" }, msgs);
                // OUDO columns compared as one row; NewFormSrf holds the form XML given in
                // FormSRF.
                const string Udo = "SELECT Name, ObjectType, TableName, CanCancel, CanClose, CanCreateDefaultForm, CanLog, ManageSeries, EnableEnhancedForm, UseUniqueFormType, MenuItem, MenuUID, FatherMenuID, Position, NewFormSrf FROM OUDO";
                Assert.Equal("Test document|1|CALLAZA_TSITEM|Y|Y|N|N|Y|Y|Y|Y|TSDOC|43520|5|<form uid='TSDOC'/>", Rows(host, Udo));
                // The four UDO line tables in one string, separated by " / ".
                Func<string> lines = () => string.Join(" / ", new[] { "SELECT LineId, TableName FROM UDO1", "SELECT LineId, ColumnAlias, ColumnDescription FROM UDO2",
                    "SELECT LineId, SonNumber, FormColumnAlias, FormColumnDescription, Editable FROM UDO3", "SELECT LineId, ChildNumber, ColumnNumber, ColumnAlias, ColumnDescription, Editable, ColumnIsUsed FROM UDO4" }.Select(q => Rows(host, q)));
                Assert.Equal("0|CALLAZA_TSLINE;1|CALLAZA_TSLIN2 / 0|DocEntry|Entry;1|U_NOTE|Test note / 0|0|DocEntry|Entry|N / 0|1|2|U_QTY|Quantity|Y|Y", lines());

                // Second run: the object takes the new definition; the column lists are replaced, not added to.
                DataRow o = ds.Tables["Object"].Rows[0];
                o["NameEN"] = "Test document 2"; o["CanLog"] = "Y"; o["FormSRF"] = "<form uid='TSDOC2'/>";
                // Deleting the first FindColumns row leaves only U_NOTE in UDO2 after the next
                // run, so the list is rebuilt rather than appended to.
                ds.Tables["FindColumns"].Rows[0].Delete();
                ds.Tables["EnhancedFormColumns"].Rows[0]["Editable"] = "N";
                msgs.Clear();
                Assert.True(Gener(host, msgs, ref log).CALLAZA_m_DBGenerObjects(ds, 1, ref n));
                // The object is reported as exists even though its definition changes.
                Assert.Equal(new[] { "2 {CALLAZA_TSDOC}" + D + "exists" }, msgs);
                Assert.Equal("Test document 2|1|CALLAZA_TSITEM|Y|Y|N|Y|Y|Y|Y|Y|TSDOC|43520|5|<form uid='TSDOC2'/>", Rows(host, Udo));
                Assert.Equal("0|CALLAZA_TSLINE;1|CALLAZA_TSLIN2 / 0|U_NOTE|Test note / 0|0|DocEntry|Entry|N / 0|1|2|U_QTY|Quantity|N|Y", lines());
            }
        }
    }
}
