/*
 * Builds an add-on's database structure in a SAP Business One company from a DataSet definition:
 * user tables, user fields and user-defined objects through SAPbobsCOM metadata objects, and
 * stored procedures, functions and indexes through SQL run by the add-on's business helper. The
 * three public entry points each run one group of steps and return false on failure or cancel.
 * Each step raises callaza_Inserting once per processed item, with a running counter that is
 * shared across calls through a ref parameter, and writes an aligned status line to a UTF-8 log.
 * The constructor opens that log and each entry point closes it in its finally block, so one
 * instance logs one entry call. The path handed back by ref lets a later instance append to the
 * same file.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;

using SAPbobsCOM;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.CodeListSql;
using CALLAZA.Base.AddOn;
using System.Collections.Generic;

namespace CALLAZA.Base.DBGenerSql
{
    /// <summary>
    /// CALLAZA_DBGenerSQL :: Creating add-on structure class.
    /// </summary>
    public class CALLAZA_DBGenerSQL
    {
        #region *** Deklarace promennych ***
        /// <summary>
        /// Add-on context read for the namespace prefixes, the language suffix of the
        /// cancel-condition column, the business helper that runs SQL, the message box and the
        /// reports directory. The constructor reads it straight away, so it must not be null.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// Key passed to CALLAZA_Lang for every localized text in this class, and the form name
        /// passed to each message box.
        /// </summary>
        private string callaza_i_sBaseFormName = "CALLAZA_DBGenerSQL";
        /// <summary>
        /// Company connection that supplies every metadata object and the last DI error written by
        /// CALLAZA_m_ErrorWriteLog.
        /// </summary>
        private Company callaza_i_sboCompany;
        /// <summary>
        /// Cancel flag, set only from outside through CALLAZA_p_Storno. Every creation loop checks
        /// it before each item and breaks out, and the entry point then logs and shows the cancel
        /// text once and returns false.
        /// </summary>
        private bool callaza_i_bStorno;
        /// <summary>
        /// A table name or object code that contains this prefix anywhere counts as belonging to
        /// the add-on. Such tables are created or updated and addressed with a leading @. Other
        /// tables are left alone, and their fields are addressed by the plain name.
        /// </summary>
        private string callaza_i_sPrefixNamespace = "";
        /// <summary>
        /// Second accepted prefix. It is tested only when non-empty, because IndexOf of an empty
        /// string returns 0 and would make every name match.
        /// </summary>
        private string callaza_i_sPrefixNamespace2 = "";
        /// <summary>
        /// Target width for status lines. CALLAZA_m_AlignMessage pads only messages shorter than
        /// this, so with the default of 0 no line is ever padded.
        /// </summary>
        private int callaza_i_iProcessMessageWidth;
        /// <summary>
        /// Separator placed between an item name and its status text. Alignment pads just before
        /// its first occurrence, so it must appear in a message for that message to be aligned.
        /// </summary>
        private string callaza_i_sDistance = "\t..... ";
        /// <summary>
        /// Localized status suffix used when an item is left as it is, or is updated without a
        /// separate "modified" report.
        /// </summary>
        private string callaza_i_sExist = "";
        /// <summary>
        /// Localized status suffix used after a successful Add or a successful DB object creation.
        /// </summary>
        private string callaza_i_sGenOK = "";
        /// <summary>
        /// Localized status suffix used when Add or Update returns a nonzero code, or creation
        /// throws.
        /// </summary>
        private string callaza_i_sGenChyba = "";
        /// <summary>
        /// Localized text logged and shown once when a run ends because the cancel flag was set.
        /// </summary>
        private string callaza_i_sStorno = "";
        /// <summary>
        /// Localized status suffix used after a successful Update of a user table or user field.
        /// </summary>
        private string callaza_i_sModOK = "";
        /// <summary>
        /// Full path of the log file. It is set to "" whenever opening, writing or closing the log
        /// fails, so later messages name no file.
        /// </summary>
        private string callaza_i_sLogFile = "";
        /// <summary>
        /// Log writer. When it is null, CALLAZA_m_WriteLog writes nothing, so a failed log never
        /// stops generation.
        /// </summary>
        private StreamWriter callaza_i_strWriter;

        /// <summary>
        /// CALLAZA_DBGenerSQL :: Udalost pri zpracovani polozky.
        /// </summary>
        public event callaza_InsertingEventHandler callaza_Inserting;
        #endregion

        #region *** Konstruktor ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Konstruktor.
        /// </summary>
        public CALLAZA_DBGenerSQL(CALLAZA_AddOn callaza_a_clsAddOn, Company callaza_a_sboCompany, ref string callaza_a_sLogFile, ArrayList callaza_a_alVersions)
        {
            // Priprava promennych
            callaza_i_clsAddOn = callaza_a_clsAddOn;
            // The prefixes are copied once here, so a change on the add-on object after
            // construction does not affect this instance.
            callaza_i_sboCompany = callaza_a_sboCompany;
            callaza_i_sPrefixNamespace = callaza_i_clsAddOn.CALLAZA_p_PrefixNamespace;
            callaza_i_sPrefixNamespace2 = callaza_i_clsAddOn.CALLAZA_p_PrefixNamespace2;

            // Sprava retezcu
            callaza_i_sExist = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_DBGenerSQL_01");
            callaza_i_sGenOK = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_DBGenerSQL_02");
            callaza_i_sGenChyba = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_DBGenerSQL_03");
            callaza_i_sStorno = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_DBGenerSQL_04");
            callaza_i_sModOK = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_DBGenerSQL_05");

            // Vytvoreni souboru LOG
            if (callaza_a_sLogFile == "")
            {
                // With no log path given, a new file with a version header is created. Its path
                // goes back to the caller through the ref parameter; it stays "" if creation
                // failed. Passing that path to the next instance makes it append instead of
                // writing a new header.
                CALLAZA_m_CreateLog(true, callaza_a_alVersions);
                callaza_a_sLogFile = callaza_i_sLogFile;
            }
            else
            {
                // With a log path given, the file is reopened for appending. callaza_a_alVersions
                // is not read on this path.
                callaza_i_sLogFile = callaza_a_sLogFile;
                CALLAZA_m_CreateLog(false, callaza_a_alVersions);
            }
        }
        #endregion

        #region *** Vlastnosti ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Set Storno.
        /// </summary>
        public bool CALLAZA_p_Storno
        {
            // Write-only. The loops read it before every item and the Inserting event is raised
            // synchronously, so a handler can set it during a run and stop the next item.
            set { callaza_i_bStorno = value; }
        }

        /// <summary>
        /// CALLAZA_DBGenerSQL :: Set CALLAZA_p_ProcessMessageWidth.
        /// </summary>
        public int CALLAZA_p_ProcessMessageWidth
        {
            // Must be set before a generation call to have any effect on padding, because each
            // message is aligned and logged when it is produced.
            set { callaza_i_iProcessMessageWidth = value; }
        }
        #endregion

        #region *** Metody ***

        #region *** CALLAZA_m_DBGenerCompany ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Volani genrace.
        /// </summary>
        public bool CALLAZA_m_DBGenerCompany(DataSet callaza_a_dsClassDataset, int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount)
        {
            // Nasteveni business logiky
            bool callaza_l_bOK;
            // Errors from the table and field steps arrive here as exceptions whose message starts
            // with the step name, because both steps rethrow with that prefix.
            try
            {
                // Uvolneni pameti
                GC.Collect();
                // A full collection plus waiting for pending finalizers runs before any metadata
                // object is requested. This lets finalizer-held objects from earlier work go
                // first.
                GC.WaitForPendingFinalizers();
                // The result starts true and is cleared when either step returns false. Fields are
                // created only when the table step returned true, because fields are added to
                // those tables.
                callaza_l_bOK = true;

                // Vytvoreni uzivatelskych tabulek
                if (CALLAZA_m_CreateUserTables(callaza_a_dsClassDataset, callaza_a_iMaxCounter, ref callaza_a_iIncrementCount))
                {
                    // Vytvoreni uzivatelskych poli
                    if (!CALLAZA_m_CreateUserFields(callaza_a_dsClassDataset, callaza_a_iMaxCounter, ref callaza_a_iIncrementCount))
                        callaza_l_bOK = false;
                }
                else
                    callaza_l_bOK = false;

                // Storno, zruseni create!
                if (callaza_i_bStorno)
                {
                    // Cancelled steps already broke out and returned false. Here the cancel text
                    // is logged and shown once for the whole call, not once per step.
                    callaza_l_bOK = false;
                    CALLAZA_m_WriteLog(callaza_i_sStorno);
                    // Zobrazeni chyby
                    callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_i_sStorno, 1, "", "", "");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception ends the whole call. Its message is logged and shown, and the log
                // is still closed by the finally block.
                callaza_l_bOK = false;
                CALLAZA_m_WriteLog(ex.Message);
                // Zobrazeni chyby
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, ex.Message, 1, "", "", "");
            }
            finally
            {
                // Nastaveni business logiky
                CALLAZA_m_CloseLog();
            }
            // True only when both steps succeeded without cancel or exception. Because the log
            // writer was closed in finally, a further entry call needs a new instance to get log
            // lines.
            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_DBGenerStoredProcedures ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Volani genrace.
        /// </summary>
        public bool CALLAZA_m_DBGenerStoredProcedures(DataSet callaza_a_dsClassDataset, int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount, out string callaza_a_sErrorMessage)
        {
            // Nasteveni business logiky
            bool callaza_l_bOK;
            // Starts empty, so a run where every step succeeds or is skipped returns "".
            callaza_a_sErrorMessage = "";
            // Each step's text goes out only when it failed, so a later step that succeeds does not clear it.
            string callaza_l_sErrorMessage;
            // Each of the three steps runs only if its table exists in the DataSet, and a later
            // step still runs after an earlier one failed.
            try
            {
                // Uvolneni pameti
                GC.Collect();
                GC.WaitForPendingFinalizers();
                // Cleared by any failing step. The steps catch and show their own errors, so one
                // failure does not stop the steps after it.
                callaza_l_bOK = true;

                // Vytvoreni systemovych procedur
                if (callaza_a_dsClassDataset.Tables.Contains("procedure"))
                {
                    // The procedure step writes into the out parameter directly. If it succeeds,
                    // the parameter holds the empty string it assigned.
                    if (!CALLAZA_m_CreateStoredProcedures(callaza_a_dsClassDataset, callaza_a_iMaxCounter, ref callaza_a_iIncrementCount, out callaza_a_sErrorMessage))
                        callaza_l_bOK = false;
                }

                // Vytvoreni systemovych funkci
                if (callaza_a_dsClassDataset.Tables.Contains("function"))
                {
                    // For example, procedures fail with text A and functions succeed: the caller
                    // still gets A. If indexes then fail with text B, the caller gets B.
                    if (!CALLAZA_m_CreateFunctions(callaza_a_dsClassDataset, callaza_a_iMaxCounter, ref callaza_a_iIncrementCount, out callaza_l_sErrorMessage))
                    {
                        callaza_l_bOK = false;
                        // Only a failing step overwrites the message, so the text returned is that
                        // of the last step that failed.
                        callaza_a_sErrorMessage = callaza_l_sErrorMessage;
                    }
                }

                // Vytvoreni systemovych indexu
                if (callaza_a_dsClassDataset.Tables.Contains("index"))
                {
                    // Indexes run last, so they may rely on procedures and functions created
                    // earlier in the same call.
                    if (!CALLAZA_m_CreateIndexes(callaza_a_dsClassDataset, callaza_a_iMaxCounter, ref callaza_a_iIncrementCount, out callaza_l_sErrorMessage))
                    {
                        callaza_l_bOK = false;
                        // Overwrites an earlier failure text, so only the index error reaches the
                        // caller when both fail.
                        callaza_a_sErrorMessage = callaza_l_sErrorMessage;
                    }
                }

                // Storno, zruseni create!
                if (callaza_i_bStorno)
                {
                    // Reports the cancel once for the call. The out message keeps whatever a
                    // failing step set before the cancel.
                    callaza_l_bOK = false;
                    CALLAZA_m_WriteLog(callaza_i_sStorno);
                    // Zobrazeni chyby
                    callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_i_sStorno, 1, "", "", "");
                }
            }
            catch (System.Exception ex)
            {
                // The step methods catch their own exceptions and return false, so this catch
                // receives only what escapes them, such as an error raised while showing a
                // message.
                callaza_l_bOK = false;
                CALLAZA_m_WriteLog(ex.Message);
                // Zobrazeni chyby
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, ex.Message, 1, "", "", "");
            }
            finally
            {
                // Nastaveni business logiky
                CALLAZA_m_CloseLog();
            }

            // The log was closed in finally before this return, on every path.
            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_DBGenerObjects ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Volani genrace.
        /// </summary>
        public bool CALLAZA_m_DBGenerObjects(DataSet callaza_a_dsClassDataset, int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount)
        {
            // Nasteveni business logiky
            bool callaza_l_bOK;
            // Only one step runs here, but the result follows the same rules as the other entry
            // points: cleared on step failure, cancel or exception.
            try
            {
                // Uvolneni pameti
                GC.Collect();
                GC.WaitForPendingFinalizers();
                // Starts true and stays so only if every object row was added or updated without a
                // nonzero return code.
                callaza_l_bOK = true;

                // Vytvoreni uzivatelskych objektu
                if (!CALLAZA_m_CreateUserObjects(callaza_a_dsClassDataset, callaza_a_iMaxCounter, ref callaza_a_iIncrementCount))
                    callaza_l_bOK = false;

                // Storno, zruseni create!
                if (callaza_i_bStorno)
                {
                    // The object loop broke on the flag; this logs and shows the cancel once.
                    callaza_l_bOK = false;
                    CALLAZA_m_WriteLog(callaza_i_sStorno);
                    // Zobrazeni chyby
                    callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_i_sStorno, 1, "", "", "");
                }
            }
            catch (System.Exception ex)
            {
                // CALLAZA_m_CreateUserObjects rethrows with its name as prefix, so the logged text
                // reads "CreateUserObjects :: <cause>".
                callaza_l_bOK = false;
                CALLAZA_m_WriteLog(ex.Message);
                // Zobrazeni chyby
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, ex.Message, 1, "", "", "");
            }
            finally
            {
                // Nastaveni business logiky
                CALLAZA_m_CloseLog();
            }

            // The caller gets false for failure, cancel or exception alike, and must read the log
            // or the shown message to tell them apart.
            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_CreateUserTables ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Vytvoreni uzivatelskych tabulek.
        /// </summary>
        private bool CALLAZA_m_CreateUserTables(DataSet callaza_a_dsClassDataset, int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount)
        {
            // Deklarace promennych
            bool callaza_l_bOK = true;
            // Rows of the DataSet table named "Table". Each row needs a Name and a Description
            // column; other columns are optional.
            DataRowCollection callaza_l_drTable = null;
            string callaza_l_sTableName = string.Empty;
            string callaza_l_sDescription = string.Empty;
            // Name of the localized description column. For example, a language suffix X gives
            // "DescriptionX", read in preference to "Description" when present and non-empty.
            string callaza_l_sAttDescription = "Description" + CALLAZA_Lang.CALLAZA_p_MessagesLng;
            // Name of the optional per-row condition column. A value of NO, compared
            // case-insensitively, skips the row completely: no action, no event and no counter
            // step.
            string callaza_l_sCondition = "CLCreate" + callaza_i_clsAddOn.CALLAZA_p_LngSpecCL;
            bool callaza_l_bFirst = true;
            // Table type used when the definition has no BoUTBTableType column.
            string callaza_l_sType = "bott_NoObject";
            string callaza_l_sIncomingType = string.Empty;
            UserTablesMD callaza_l_sboUserTablesMD = null;
            int callaza_l_iCode = 0;
            // Counters are widened to long only for the event arguments. The int passed by ref is
            // the one the caller keeps.
            long callaza_l_iMaxCounter = callaza_a_iMaxCounter;
            long callaza_l_iIncrementCount = callaza_a_iIncrementCount;
            string callaza_l_sProcessMessage = "";
            string callaza_l_sInsertingCurrentMessage = "";

            // One UserTablesMD object serves all rows. It is released in finally, whether the loop
            // ends normally, breaks on cancel or throws.
            try
            {
                // *** Vytvoreni objektu ***
                callaza_l_sboUserTablesMD = (UserTablesMD)callaza_i_sboCompany.GetBusinessObject(BoObjectTypes.oUserTables);

                // Nacitani radku
                callaza_l_drTable = callaza_a_dsClassDataset.Tables["Table"].Rows;

                // Pouziti u reportu v zavislosti na nastaven jazyka
                foreach (DataRow callaza_l_drTableRow in callaza_l_drTable)
                {
                    // Test na zruseni create
                    if (callaza_i_bStorno)
                    {
                        // Stops before the current row. Rows already added stay in the database,
                        // and the caller's counter reflects only the rows handled so far.
                        callaza_l_bOK = false;
                        break;
                    }

                    // Test na volitelnost vytvareni
                    callaza_l_bFirst = true;
                    // The condition column is optional. Without it every row is processed.
                    if (callaza_l_drTableRow.Table.Columns.Contains(callaza_l_sCondition))
                    {
                        // ToUpper makes "no", "No" and "NO" all skip the row. Any other value,
                        // including an empty one, lets it through.
                        if (callaza_l_drTableRow[callaza_l_sCondition].ToString().ToUpper() == "NO")
                            callaza_l_bFirst = false;
                    }

                    // Only rows that pass the condition are named, counted and reported below.
                    if (callaza_l_bFirst)
                    {
                        // Nacitani klicovych udaju
                        callaza_l_sTableName = callaza_l_drTableRow["Name"].ToString();
                        // The localized text is used only when its column exists and is non-empty.
                        // Otherwise the plain Description column is read, and that column must
                        // exist.
                        if (callaza_l_drTableRow.Table.Columns.Contains(callaza_l_sAttDescription) && callaza_l_drTableRow[callaza_l_sAttDescription].ToString() != "")
                            callaza_l_sDescription = callaza_l_drTableRow[callaza_l_sAttDescription].ToString();
                        else
                            callaza_l_sDescription = callaza_l_drTableRow["Description"].ToString();

                        // Reset to the default on every row, so a type read from an earlier row
                        // does not carry over when a column value is missing.
                        callaza_l_sIncomingType = callaza_l_sType;
                        if (callaza_l_drTableRow.Table.Columns.Contains("BoUTBTableType"))
                        {
                            // Read only when the column exists. An empty or unknown value leaves
                            // the table type unset, because CALLAZA_m_SetBoUTBTableType matches
                            // only its five names.
                            callaza_l_sIncomingType = callaza_l_drTableRow["BoUTBTableType"].ToString();
                        }

                        // The event's current item is the bare table name. The status line sent
                        // with it carries the braces and status text.
                        callaza_l_sInsertingCurrentMessage = callaza_l_sTableName;
                        // Only prefixed tables are touched. A missing table is added with name,
                        // description and type. An existing one has only its description compared
                        // and, when it differs, updated; its type is never changed here.
                        if ((callaza_l_sTableName.IndexOf(callaza_i_sPrefixNamespace) != -1) || ((callaza_i_sPrefixNamespace2 != "") && (callaza_l_sTableName.IndexOf(callaza_i_sPrefixNamespace2) != -1)))
                        {
                            // Test na existenci
                            if (!callaza_l_sboUserTablesMD.GetByKey(callaza_l_sTableName))
                            {
                                // Nastaveni hodnot
                                callaza_l_sboUserTablesMD.TableName = callaza_l_sTableName;
                                // The description is set before Add, so a new table gets the
                                // definition's text at once.
                                callaza_l_sboUserTablesMD.TableDescription = callaza_l_sDescription;

                                // Nastaveni typu tabulky 
                                CALLAZA_m_SetBoUTBTableType(callaza_l_sboUserTablesMD, callaza_l_sIncomingType);

                                // Vytvoreni tabulky v SAP
                                callaza_l_iCode = callaza_l_sboUserTablesMD.Add();
                                // Add returns 0 on success. A nonzero code marks the run failed,
                                // and CALLAZA_m_ErrorWriteLog records the company's last error,
                                // but the loop goes on with the next row.
                                if (callaza_l_iCode == 0)
                                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sTableName + "}" + callaza_i_sDistance + callaza_i_sGenOK, callaza_i_sDistance);
                                else
                                {
                                    // A failed Add does not stop the loop. The remaining rows are
                                    // still tried, and only the final result is false.
                                    callaza_l_bOK = false;
                                    // The status line carries the error text, while the DI error
                                    // code and description go to the log through
                                    // CALLAZA_m_ErrorWriteLog.
                                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sTableName + "}" + callaza_i_sDistance + callaza_i_sGenChyba, callaza_i_sDistance);
                                    // The label passed here is the prefix of the logged error
                                    // line, e.g. "CreateUserTables :: ErrorCode=<n>
                                    // Description=<text>".
                                    CALLAZA_m_ErrorWriteLog("CreateUserTables");
                                }
                            }
                            else // Modifikace UserTables
                            {
                                // Only the description is compared. An unchanged description leads
                                // to no Update call at all and the existing-status line.
                                if (callaza_l_sDescription != callaza_l_sboUserTablesMD.TableDescription)
                                {
                                    // Assigned only when it differs, so Update below writes just
                                    // this change.
                                    callaza_l_sboUserTablesMD.TableDescription = callaza_l_sDescription;

                                    // Modifikace tabulky v SAP
                                    callaza_l_iCode = callaza_l_sboUserTablesMD.Update();
                                    // A successful Update is reported with the modified-status
                                    // text, not the generated one.
                                    if (callaza_l_iCode == 0)
                                        callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sTableName + "}" + callaza_i_sDistance + callaza_i_sModOK, callaza_i_sDistance);
                                    else
                                    {
                                        // Failure is recorded but the loop continues.
                                        callaza_l_bOK = false;
                                        callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sTableName + "}" + callaza_i_sDistance + callaza_i_sGenChyba, callaza_i_sDistance);
                                        // Logged under "ModifyUserTables", which tells an update
                                        // failure apart from an add failure.
                                        CALLAZA_m_ErrorWriteLog("ModifyUserTables");
                                    }
                                }
                                else
                                {
                                    // The table exists with the same description, so nothing is
                                    // written.
                                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sTableName + "}" + callaza_i_sDistance + callaza_i_sExist, callaza_i_sDistance);
                                }
                            }
                        }
                        else
                        {
                            // Tables without either prefix are reported as existing without a
                            // lookup.
                            callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sTableName + "}" + callaza_i_sDistance + callaza_i_sExist, callaza_i_sDistance);
                        }

                        // Navyseni citace
                        callaza_a_iIncrementCount += 1;
                        // One step per processed row. For example, three rows with one marked NO
                        // raise the counter by two.
                        callaza_l_iIncrementCount = callaza_a_iIncrementCount;

                        // Obslueni Inserting
                        CALLAZA_InsertingEventArgs callaza_l_EventArgs = new CALLAZA_InsertingEventArgs(callaza_l_iMaxCounter, callaza_l_iIncrementCount, callaza_l_sInsertingCurrentMessage, callaza_l_sProcessMessage);
                        // Raised synchronously before the next row, so a handler can update
                        // progress or set the cancel flag.
                        CALLAZA_m_OnInserting(callaza_l_EventArgs);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception aborts the remaining rows. The DI last error is logged first,
                // because it may explain a COM failure.
                callaza_l_bOK = false;
                CALLAZA_m_ErrorWriteLog("CreateUserTables");
                // Rethrown with the method name as prefix so CALLAZA_m_DBGenerCompany can log and
                // show where it failed.
                throw new Exception("CreateUserTables" + " :: " + ex.Message);
            }
            finally
            {
                // *** Zruseni objektu ***
                if (callaza_l_sboUserTablesMD != null)
                {
                    // The COM wrapper is released explicitly rather than left to the garbage
                    // collector. It is nulled so the reference is not reused.
                    if (Marshal.IsComObject(callaza_l_sboUserTablesMD)) Marshal.ReleaseComObject(callaza_l_sboUserTablesMD);
                    callaza_l_sboUserTablesMD = null;
                }
            }

            // False when any row failed or the loop was cancelled; true when every processed row
            // succeeded or needed nothing.
            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_SetBoUTBTableType ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Set BoUTBTableType.
        /// </summary>
        private void CALLAZA_m_SetBoUTBTableType(UserTablesMD callaza_a_sboUserTablesMD, string callaza_a_sBoUTBTableType)
        {
            // Matching is case-insensitive and ignores surrounding spaces; for example "
            // bott_Document " becomes BOTT_DOCUMENT and selects bott_Document.
            string callaza_l_sTyp = callaza_a_sBoUTBTableType.ToUpper().Trim();
            // A value matching none of the five names leaves TableType as the object had it, with
            // no error raised.
            switch (callaza_l_sTyp)
            {
                case "BOTT_NOOBJECT":
                    callaza_a_sboUserTablesMD.TableType = BoUTBTableType.bott_NoObject;
                    break;

                case "BOTT_DOCUMENT":
                    callaza_a_sboUserTablesMD.TableType = BoUTBTableType.bott_Document;
                    break;

                case "BOTT_DOCUMENTLINES":
                    callaza_a_sboUserTablesMD.TableType = BoUTBTableType.bott_DocumentLines;
                    break;

                case "BOTT_MASTERDATA":
                    callaza_a_sboUserTablesMD.TableType = BoUTBTableType.bott_MasterData;
                    break;

                case "BOTT_MASTERDATALINES":
                    callaza_a_sboUserTablesMD.TableType = BoUTBTableType.bott_MasterDataLines;
                    break;
            }
        }
        #endregion

        #region *** CALLAZA_m_CreateUserFields ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Generovani uzivatelskych poli.
        /// </summary>
        private bool CALLAZA_m_CreateUserFields(DataSet callaza_a_dsClassDataset, int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount)
        {
            // Deklarace promennych
            bool callaza_l_bOK = true;
            // Existing field names of the current table, reloaded once per table and then checked
            // for each field row.
            ArrayList callaza_l_alFields = null;
            DataRowCollection callaza_l_drTable = null;
            DataRow[] callaza_l_drChildRows = null;
            UserFieldsMD callaza_l_sboUserFieldsMD = null;
            bool callaza_l_bCreateFirst;
            // Name of the DataSet relation from a Table row to its field rows. GetChildRows throws
            // if the DataSet has no relation of this name.
            string callaza_l_sParentTable = "Table_Column";
            string callaza_l_sParentTableName = string.Empty;
            string callaza_l_sUserFieldName = string.Empty;
            string callaza_l_sUserFieldColName = string.Empty;
            string callaza_l_sAttDescription = "Description" + CALLAZA_Lang.CALLAZA_p_MessagesLng;
            string callaza_l_sCondition = "CLCreate" + callaza_i_clsAddOn.CALLAZA_p_LngSpecCL;
            bool callaza_l_bFirst = true;
            long callaza_l_iMaxCounter = callaza_a_iMaxCounter;
            long callaza_l_iIncrementCount = callaza_a_iIncrementCount;
            string callaza_l_sProcessMessage = "";
            string callaza_l_sInsertingCurrentMessage = "";

            try
            {
                // Tabulka
                callaza_l_drTable = callaza_a_dsClassDataset.Tables["Table"].Rows;

                // Field rows are reached only through their table rows, so a table row marked NO
                // skips all of its fields as well.
                foreach (DataRow callaza_l_drTableRow in callaza_l_drTable)
                {
                    // Priprava promennych
                    callaza_l_bCreateFirst = true;

                    // Test na zruseni create
                    if (callaza_i_bStorno)
                    {
                        // Stops before the table. Fields already created stay in place.
                        callaza_l_bOK = false;
                        break;
                    }

                    // Test na volitelnost vytvareni
                    callaza_l_bFirst = true;
                    // Same condition rule as for tables. It is tested first on the table row and
                    // then on each field row.
                    if (callaza_l_drTableRow.Table.Columns.Contains(callaza_l_sCondition))
                    {
                        if (callaza_l_drTableRow[callaza_l_sCondition].ToString().ToUpper() == "NO")
                            callaza_l_bFirst = false;
                    }

                    if (callaza_l_bFirst)
                    {
                        // Nacitani nazvu tabulky
                        callaza_l_sParentTableName = callaza_l_drTableRow["Name"].ToString();
                        // Loaded once per table, so fields created later in this loop are not in
                        // the list. A duplicate field row would therefore take the create path
                        // twice.
                        callaza_l_alFields = CALLAZA_m_GetUserFields(callaza_l_sParentTableName);

                        // Dalsi tabulka
                        callaza_l_drChildRows = callaza_l_drTableRow.GetChildRows(callaza_l_sParentTable);

                        // Pouziti u reportu v zavislosti na nastaven jazyka
                        foreach (DataRow callaza_l_drChildRow in callaza_l_drChildRows)
                        {
                            // Test na zruseni create
                            if (callaza_i_bStorno)
                            {
                                // Leaves only the inner loop; the outer loop then sees the flag
                                // and breaks too.
                                callaza_l_bOK = false;
                                break;
                            }

                            // Test na volitelnost vytvareni
                            callaza_l_bFirst = true;
                            // A field row marked NO is skipped without being counted, even when
                            // its table is processed.
                            if (callaza_l_drChildRow.Table.Columns.Contains(callaza_l_sCondition))
                            {
                                if (callaza_l_drChildRow[callaza_l_sCondition].ToString().ToUpper() == "NO")
                                    callaza_l_bFirst = false;
                            }

                            // Every field that passes is created or modified, then counted and
                            // reported.
                            if (callaza_l_bFirst)
                            {
                                // Vytvoreni objektu
                                if (callaza_l_sboUserFieldsMD != null)
                                {
                                    // A new UserFieldsMD is requested for every field, and the one
                                    // used for the previous field is released first. No state from
                                    // an earlier Add or GetByKey reaches the next field.
                                    if (Marshal.IsComObject(callaza_l_sboUserFieldsMD)) Marshal.ReleaseComObject(callaza_l_sboUserFieldsMD);
                                    callaza_l_sboUserFieldsMD = null;
                                }
                                callaza_l_sboUserFieldsMD = (UserFieldsMD)callaza_i_sboCompany.GetBusinessObject(BoObjectTypes.oUserFields);

                                // Nacitani klicovych udaju
                                callaza_l_sUserFieldName = callaza_l_drChildRow["Name"].ToString();
                                // The column name is built as "U_" plus the trimmed field name, to
                                // match the names in the existing-fields list; e.g. "Amount "
                                // becomes "U_Amount". The untrimmed name is still passed on for
                                // creation.
                                callaza_l_sUserFieldColName = "U_" + callaza_l_sUserFieldName.Trim();
                                string callaza_l_sDescription = string.Empty;
                                string callaza_l_sBoFieldTypes = string.Empty;
                                string callaza_l_sBoFldSubTypes = string.Empty;
                                // Defaults for each field, used when the optional Size or
                                // DefaultValue column is missing or holds DBNull.
                                string callaza_l_sSize = "0";
                                string callaza_l_sDefaultValue = string.Empty;

                                // The event shows the field name alone, without its table.
                                callaza_l_sInsertingCurrentMessage = callaza_l_sUserFieldName;
                                // Jazykova verze popisu
                                if (callaza_l_drChildRow.Table.Columns.Contains(callaza_l_sAttDescription) && callaza_l_drChildRow[callaza_l_sAttDescription].ToString() != "")
                                    callaza_l_sDescription = callaza_l_drChildRow[callaza_l_sAttDescription].ToString();
                                else
                                    callaza_l_sDescription = callaza_l_drChildRow["Description"].ToString().Trim();

                                // Ostatni promenne
                                callaza_l_sBoFieldTypes = callaza_l_drChildRow["BoFieldType"].ToString();
                                // BoFieldType and BoFldSubType columns are required. A missing
                                // column throws and ends the whole field step.
                                callaza_l_sBoFldSubTypes = callaza_l_drChildRow["BoFldSubType"].ToString();
                                // A missing or DBNull size becomes "0". CALLAZA_m_SetSize parses
                                // it and applies it only to alphanumeric fields without a subtype
                                // and to numeric fields.
                                if (callaza_l_drChildRow.Table.Columns.Contains("Size") && callaza_l_drChildRow["Size"] != DBNull.Value)
                                    callaza_l_sSize = callaza_l_drChildRow["Size"].ToString();
                                else
                                    callaza_l_sSize = "0";
                                // A missing or DBNull default becomes "", which is assigned as an
                                // empty default on create and compared on modify.
                                if (callaza_l_drChildRow.Table.Columns.Contains("DefaultValue") && callaza_l_drChildRow["DefaultValue"] != DBNull.Value)
                                    callaza_l_sDefaultValue = callaza_l_drChildRow["DefaultValue"].ToString();
                                else
                                    callaza_l_sDefaultValue = string.Empty;

                                // Kontrola existence udaje
                                if (!callaza_l_alFields.Contains(callaza_l_sUserFieldColName))
                                {
                                    // A column name not in the list is created. One already
                                    // present is passed to the modify path, which changes only
                                    // description, default value and a size increase.
                                    bool callaza_l_bCreate = CALLAZA_m_CreateUserField(callaza_l_sboUserFieldsMD, callaza_l_sParentTableName, callaza_l_sUserFieldName, callaza_l_sDescription, callaza_l_sBoFieldTypes, callaza_l_sBoFldSubTypes, callaza_l_sSize, callaza_l_sDefaultValue, ref callaza_l_sProcessMessage);
                                    // A failure is remembered but does not stop the loop, so the
                                    // other fields still get created.
                                    if (!callaza_l_bCreate) callaza_l_bOK = false;
                                }
                                else
                                {
                                    // Modifikace
                                    bool callaza_l_bCreate = CALLAZA_m_ModifyUserField(callaza_l_sboUserFieldsMD, callaza_l_sParentTableName, callaza_l_sUserFieldName, callaza_l_sDescription, callaza_l_sBoFieldTypes, callaza_l_sBoFldSubTypes, callaza_l_sSize, callaza_l_sDefaultValue, ref callaza_l_sProcessMessage);
                                    // The modify path returns false only when Update returns a
                                    // nonzero code. Unchanged fields and refused shrinks count as
                                    // success.
                                    if (!callaza_l_bCreate) callaza_l_bOK = false;
                                }
                                // Exactly one field per table gets the leading "\r\n". Those two
                                // characters count toward the length that AlignMessage compares
                                // with the width.
                                if (callaza_l_bCreateFirst)
                                {
                                    // AlignMessage also writes the line to the log, so each field
                                    // status reaches the log here.
                                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("\r\n" + callaza_l_sProcessMessage, callaza_i_sDistance);
                                    callaza_l_bCreateFirst = false;
                                }
                                else
                                {
                                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage(callaza_l_sProcessMessage, callaza_i_sDistance);
                                }

                                // Navyseni citace
                                callaza_a_iIncrementCount += 1;
                                // Counts fields only. Table rows add nothing to the counter in
                                // this step, because they were counted by the table step.
                                callaza_l_iIncrementCount = callaza_a_iIncrementCount;

                                CALLAZA_InsertingEventArgs callaza_l_EventArgs = new CALLAZA_InsertingEventArgs(callaza_l_iMaxCounter, callaza_l_iIncrementCount, callaza_l_sInsertingCurrentMessage, callaza_l_sProcessMessage);
                                CALLAZA_m_OnInserting(callaza_l_EventArgs);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception ends the whole step, including tables not yet visited.
                callaza_l_bOK = false;
                CALLAZA_m_ErrorWriteLog("CreateUserFields");
                // Messages from the helper methods are wrapped again. A failed create therefore
                // reads "CreateUserFields :: CreateUserField :: {U_name} <cause>".
                throw new Exception("CreateUserFields" + " :: " + ex.Message);
            }
            finally
            {
                // *** Zruseni objektu ***
                if (callaza_l_sboUserFieldsMD != null)
                {
                    // Releases the object used for the last field. Earlier ones were released
                    // inside the loop before each new request.
                    if (Marshal.IsComObject(callaza_l_sboUserFieldsMD)) Marshal.ReleaseComObject(callaza_l_sboUserFieldsMD);
                    callaza_l_sboUserFieldsMD = null;
                }
            }

            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_CreateUserField ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Create User Field :: Zalozeni noveho UDF.
        /// </summary>
        private bool CALLAZA_m_CreateUserField(UserFieldsMD callaza_a_sboUserFieldsMD, string callaza_a_sTableName, string callaza_a_sUserFieldName, string callaza_a_sDescription, string callaza_a_sBoFieldTypes, string callaza_a_sBoFldSubTypes, string callaza_a_sSize, string callaza_a_sDefaultValue, ref string callaza_a_sProcessMessage)
        {
            // Deklarace promennych
            bool callaza_l_bOK = true;

            // The same prefix test as for tables chooses the table name. A prefixed table is a
            // user table and gets the @ sign its database name carries. Other names are passed as
            // given, for fields on existing tables.
            try
            {
                // Nastaveni parametru
                if ((callaza_a_sTableName.IndexOf(callaza_i_sPrefixNamespace) != -1) || ((callaza_i_sPrefixNamespace2 != "") && (callaza_a_sTableName.IndexOf(callaza_i_sPrefixNamespace2) != -1)))
                {
                    // Systemova tabulka
                    callaza_a_sboUserFieldsMD.TableName = "@" + callaza_a_sTableName;
                }
                else
                {
                    // Uzivatelska tabulka
                    callaza_a_sboUserFieldsMD.TableName = callaza_a_sTableName;
                }

                // Nastaveni parametru
                callaza_a_sboUserFieldsMD.Name = callaza_a_sUserFieldName;
                // The three plain properties come first. Type and subtype must then be set before
                // the size, because CALLAZA_m_SetSize decides from them whether EditSize is set.
                callaza_a_sboUserFieldsMD.Description = callaza_a_sDescription;
                // The default value is assigned as given, including "". No check against the field
                // type happens here.
                callaza_a_sboUserFieldsMD.DefaultValue = callaza_a_sDefaultValue;
                // Unknown type names leave the type unchanged. SetSize then reads whatever type
                // the new object has.
                CALLAZA_m_SetBoFieldTypes(callaza_a_sboUserFieldsMD, callaza_a_sBoFieldTypes);
                // The subtype has to be set before SetSize, because an alphanumeric field with a
                // subtype gets no EditSize.
                CALLAZA_m_SetBoFldSubTypes(callaza_a_sboUserFieldsMD, callaza_a_sBoFldSubTypes);
                // Throws if the size text is not an integer. The catch below wraps that error with
                // the field name.
                CALLAZA_m_SetSize(callaza_a_sboUserFieldsMD, callaza_a_sSize);

                // Vytvoreni UDF v SAP
                int callaza_l_iCode = callaza_a_sboUserFieldsMD.Add();

                // The status line has the form "{table} -> U_name<separator><status>". The caller
                // aligns it and writes it to the log.
                if (callaza_l_iCode == 0)
                    callaza_a_sProcessMessage = "{" + callaza_a_sTableName + "} -> U_" + callaza_a_sUserFieldName + callaza_i_sDistance + callaza_i_sGenOK;
                else
                {
                    // A nonzero Add code fails only this field. The DI last error is logged under
                    // "CreateUserField".
                    callaza_l_bOK = false;
                    callaza_a_sProcessMessage = "{" + callaza_a_sTableName + "} -> U_" + callaza_a_sUserFieldName + callaza_i_sDistance + callaza_i_sGenChyba;
                    CALLAZA_m_ErrorWriteLog("CreateUserField");
                }
            }
            catch (System.Exception ex)
            {
                // Logs the last DI error and rethrows with the field name, so the caller's catch
                // ends the whole field step.
                callaza_l_bOK = false;
                CALLAZA_m_ErrorWriteLog("CreateUserField");
                throw new Exception("CreateUserField" + " :: {U_" + callaza_a_sUserFieldName + "} " + ex.Message);
            }

            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_ModifyUserField ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Modify User Field :: Modifikace UDF.
        /// </summary>
        private bool CALLAZA_m_ModifyUserField(UserFieldsMD callaza_a_sboUserFieldsMD, string callaza_a_sTableName, string callaza_a_sUserFieldName, string callaza_a_sDescription, string callaza_a_sBoFieldTypes, string callaza_a_sBoFldSubTypes, string callaza_a_sSize, string callaza_a_sDefaultValue, ref string callaza_a_sProcessMessage)
        {
            // Deklarace promennych
            bool callaza_l_bOK = true;
            // Template that finds the field's numeric id in CUFD by table and alias. The alias has
            // its single quotes doubled so it stays inside the string literal, and the table
            // placeholder is filled below.
            string callaza_l_sQuery = "SELECT FieldID FROM CUFD WHERE TableID='callaza_parameter' AND AliasID='" + callaza_a_sUserFieldName.Replace("'", "''") + "'";
            // Set to the stored table name, with or without @, by the same prefix rule used when
            // creating.
            string callaza_l_sUserTableName = "";
            string callaza_l_sIDVal = "";
            // Becomes true when description, default value or size differs, and only then is
            // Update called.
            bool callaza_l_bMod = false;
            // Set when the definition asks for a smaller size than the stored one. The shrink is
            // refused and nothing at all is written for this field.
            bool callaza_l_bSizeErr = false;
            try
            {
                // Nastaveni parametru
                if ((callaza_a_sTableName.IndexOf(callaza_i_sPrefixNamespace) != -1) || ((callaza_i_sPrefixNamespace2 != "") && (callaza_a_sTableName.IndexOf(callaza_i_sPrefixNamespace2) != -1)))
                {
                    // Systemova tabulka
                    callaza_l_sUserTableName = "@" + callaza_a_sTableName;
                }
                else
                {
                    // Uzivatelska tabulka
                    callaza_l_sUserTableName = callaza_a_sTableName;
                }
                // The table name goes into the placeholder with its quotes doubled. For example,
                // prefixed table T gives TableID='@T'.
                callaza_l_sQuery = callaza_l_sQuery.Replace("callaza_parameter", callaza_l_sUserTableName.Replace("'", "''"));
                // First value of the first row, or an empty string when no row matched, as the
                // test below relies on.
                callaza_l_sIDVal = callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sQuery);
                // With no matching CUFD row, the field is reported as existing and not touched.
                if (callaza_l_sIDVal != "")
                {
                    // CALLAZA_m_ParseInt turns the id text into the FieldID that GetByKey needs
                    // together with the table name.
                    if (callaza_a_sboUserFieldsMD.GetByKey(callaza_l_sUserTableName, callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ParseInt(callaza_l_sIDVal)))
                    {
                        // Volny popis
                        if (callaza_a_sDescription != callaza_a_sboUserFieldsMD.Description)
                        {
                            callaza_a_sboUserFieldsMD.Description = callaza_a_sDescription;
                            callaza_l_bMod = true;
                        }
                        // Default hodnota
                        if (callaza_a_sDefaultValue != callaza_a_sboUserFieldsMD.DefaultValue)
                        {
                            callaza_a_sboUserFieldsMD.DefaultValue = callaza_a_sDefaultValue;
                            callaza_l_bMod = true;
                        }
                        // Size pouze u Alphanumeric
                        if ((callaza_a_sboUserFieldsMD.Type == BoFieldTypes.db_Alpha) || (callaza_a_sboUserFieldsMD.Type == BoFieldTypes.db_Numeric))
                        {
                            // The size is checked only for fields without a subtype, matching the
                            // rule in CALLAZA_m_SetSize for alphanumeric fields.
                            if (callaza_a_sboUserFieldsMD.SubType == BoFldSubTypes.st_None)
                            {
                                // For example, stored EditSize 50 and defined 30 refuses the
                                // shrink. Defined 80 sets the size and marks the field modified.
                                int callaza_l_iSize = callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ParseInt(callaza_a_sSize);
                                if (callaza_l_iSize != callaza_a_sboUserFieldsMD.EditSize)
                                {
                                    // A smaller size sets the refusal flag. The whole field then
                                    // gets no Update, even if its description or default changed.
                                    if (callaza_l_iSize < callaza_a_sboUserFieldsMD.EditSize)
                                        callaza_l_bSizeErr = true; 
                                    else
                                    {
                                        // Reparses the same size text, so a larger integer becomes
                                        // the new EditSize before Update.
                                        CALLAZA_m_SetSize(callaza_a_sboUserFieldsMD, callaza_a_sSize);
                                        callaza_l_bMod = true;
                                    }
                                }
                            }
                        }

                        // Modifikace UDF
                        if (callaza_l_bSizeErr)
                            callaza_a_sProcessMessage = "{" + callaza_a_sTableName + "} -> U_" + callaza_a_sUserFieldName + callaza_i_sDistance + callaza_i_sExist;
                        else if (callaza_l_bMod)
                        {
                            // Update runs only when something changed. A nonzero code logs the
                            // last DI error and fails this field.
                            int callaza_l_iCode = callaza_a_sboUserFieldsMD.Update();
                            if (callaza_l_iCode == 0)
                                callaza_a_sProcessMessage = "{" + callaza_a_sTableName + "} -> U_" + callaza_a_sUserFieldName + callaza_i_sDistance + callaza_i_sModOK;
                            else
                            {
                                callaza_l_bOK = false;
                                callaza_a_sProcessMessage = "{" + callaza_a_sTableName + "} -> U_" + callaza_a_sUserFieldName + callaza_i_sDistance + callaza_i_sGenChyba;
                                CALLAZA_m_ErrorWriteLog("ModifyUserField");
                            }
                        }
                        else
                            callaza_a_sProcessMessage = "{" + callaza_a_sTableName + "} -> U_" + callaza_a_sUserFieldName + callaza_i_sDistance + callaza_i_sExist;
                    }
                    else
                    {
                        // GetByKey found nothing for the id from CUFD, so the field is reported as
                        // existing and not written.
                        callaza_a_sProcessMessage = "{" + callaza_a_sTableName + "} -> U_" + callaza_a_sUserFieldName + callaza_i_sDistance + callaza_i_sExist;
                    }
                }
                else
                {
                    // No CUFD row for this table and alias; reported the same way as an unchanged
                    // field.
                    callaza_a_sProcessMessage = "{" + callaza_a_sTableName + "} -> U_" + callaza_a_sUserFieldName + callaza_i_sDistance + callaza_i_sExist;
                }
            }
            catch (System.Exception ex)
            {
                // The DI last error is logged first. The field name is added so the caller's
                // message points at it.
                callaza_l_bOK = false;
                CALLAZA_m_ErrorWriteLog("ModifyUserField");
                throw new Exception("ModifyUserField" + " :: {U_" + callaza_a_sUserFieldName + "} " + ex.Message);
            }

            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_GetUserFields ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Nacitani */ZUD z DB.
        /// </summary>
        private ArrayList CALLAZA_m_GetUserFields(string callaza_a_sTableName)
        {
            // Deklarace promennych
            ArrayList callaza_l_arlFields = null;
            // Query wrapper used for tables without prefix. It is disposed in finally.
            CALLAZA_DataSupply callaza_l_dsLastRecord = null;
            Fields callaza_l_sboFields = null;
            UserFields callaza_l_sboUserFields = null;
            UserTable callaza_l_sboUserTable = null;
            UserTables callaza_l_sboUserTables = null;

            // Two lookups fill the list. Prefixed tables are read through the company's UserTables
            // collection. Other tables are read from CUFD, where each AliasID gets "U_" in front
            // so it matches the names built by the caller.
            try
            {
                // The list is created first, so a table without fields yields an empty list, not
                // null.
                callaza_l_arlFields = new ArrayList();

                // Nacteni informaci
                if ((callaza_a_sTableName.IndexOf(callaza_i_sPrefixNamespace) != -1) || ((callaza_i_sPrefixNamespace2 != "") && (callaza_a_sTableName.IndexOf(callaza_i_sPrefixNamespace2) != -1)))
                {
                    // Chain of collection objects, each kept in its own variable so finally can
                    // release every level.
                    callaza_l_sboUserTables = callaza_i_sboCompany.UserTables;
                    // Looked up by the table name without @, as given in the definition.
                    callaza_l_sboUserTable = callaza_l_sboUserTables.Item(callaza_a_sTableName);
                    callaza_l_sboUserFields = callaza_l_sboUserTable.UserFields;
                    callaza_l_sboFields = callaza_l_sboUserFields.Fields;
                    foreach (Field callaza_l_sboField in callaza_l_sboFields)
                    {
                        // Field names are added as Field.Name returns them.
                        callaza_l_arlFields.Add(callaza_l_sboField.Name);
                    }
                }
                else
                {
                    // The table name has its quotes doubled and is compared with TableID as given,
                    // which for these tables is the name without @.
                    string callaza_l_sQuery = "SELECT TableID, FieldID, AliasID FROM CUFD WHERE TableID = '" + callaza_a_sTableName.Replace("'", "''") + "'";
                    callaza_l_dsLastRecord = new CALLAZA_DataSupply(callaza_i_sboCompany, callaza_l_sQuery);

                    // With no rows, the list stays empty and every field of this table goes to the
                    // create path.
                    if (callaza_l_dsLastRecord.CALLAZA_p_Rows.Count > 0)
                    {
                        foreach (CALLAZA_Row callaza_l_drRow in callaza_l_dsLastRecord.CALLAZA_p_Rows)
                        {
                            // For example, AliasID "Amount" is stored as "U_Amount", the form the
                            // caller tests with Contains.
                            callaza_l_arlFields.Add("U_" + callaza_l_drRow.CALLAZA_p_Columns["AliasID"].CALLAZA_p_Value);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors pass to the caller, whose catch logs and wraps them. The finally block
                // still releases every COM object.
                throw ex;
            }
            finally
            {
                // Released from the innermost object out: fields, user fields, table, tables. Each
                // is checked for null, because a failed lookup leaves the later ones unset.
                if (callaza_l_sboFields != null)
                {
                    if (Marshal.IsComObject(callaza_l_sboFields)) Marshal.ReleaseComObject(callaza_l_sboFields);
                    callaza_l_sboFields = null;
                }

                if (callaza_l_sboUserFields != null)
                {
                    if (Marshal.IsComObject(callaza_l_sboUserFields)) Marshal.ReleaseComObject(callaza_l_sboUserFields);
                    callaza_l_sboUserFields = null;
                }

                if (callaza_l_sboUserTable != null)
                {
                    if (Marshal.IsComObject(callaza_l_sboUserTable)) Marshal.ReleaseComObject(callaza_l_sboUserTable);
                    callaza_l_sboUserTable = null;
                }

                if (callaza_l_sboUserTables != null)
                {
                    if (Marshal.IsComObject(callaza_l_sboUserTables)) Marshal.ReleaseComObject(callaza_l_sboUserTables);
                    callaza_l_sboUserTables = null;
                }

                // The query wrapper is disposed whether or not its rows were read.
                if (callaza_l_dsLastRecord != null)
                {
                    callaza_l_dsLastRecord.Dispose();
                    callaza_l_dsLastRecord = null;
                }
            }

            // Names are compared case-sensitively by ArrayList.Contains in the caller.
            return callaza_l_arlFields;
        }
        #endregion

        #region *** CALLAZA_m_SetBoFieldTypes ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Set BoFieldTypes.
        /// </summary>
        private void CALLAZA_m_SetBoFieldTypes(UserFieldsMD callaza_a_sboUserFieldsMD, string callaza_a_sBoFieldTypes)
        {
            // Case-insensitive and trimmed; for example "db_alpha" selects db_Alpha. Any other
            // text leaves the type unchanged without error.
            string callaza_l_sType = callaza_a_sBoFieldTypes.ToUpper().Trim();
            switch (callaza_l_sType)
            {
                case "DB_ALPHA":
                    callaza_a_sboUserFieldsMD.Type = BoFieldTypes.db_Alpha;
                    break;

                case "DB_MEMO":
                    callaza_a_sboUserFieldsMD.Type = BoFieldTypes.db_Memo;
                    break;

                case "DB_NUMERIC":
                    callaza_a_sboUserFieldsMD.Type = BoFieldTypes.db_Numeric;
                    break;

                case "DB_DATE":
                    callaza_a_sboUserFieldsMD.Type = BoFieldTypes.db_Date;
                    break;

                case "DB_FLOAT":
                    callaza_a_sboUserFieldsMD.Type = BoFieldTypes.db_Float;
                    break;
            }
        }
        #endregion

        #region *** CALLAZA_m_SetBoFldSubTypes ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Set BoFldSubTypes.
        /// </summary>
        private void CALLAZA_m_SetBoFldSubTypes(UserFieldsMD callaza_a_sboUserFieldsMD, string callaza_a_sBoFldSubTypes)
        {
            // Twelve subtype names are recognised, matched case-insensitively after trimming.
            // Others leave the subtype as it was.
            string callaza_l_sSubType = callaza_a_sBoFldSubTypes.ToUpper().Trim();
            switch (callaza_l_sSubType)
            {
                case "ST_NONE":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_None;
                    break;

                case "ST_ADDRESS":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Address;
                    break;

                case "ST_PHONE":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Phone;
                    break;

                case "ST_TIME":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Time;
                    break;
                case "ST_RATE":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Rate;
                    break;

                case "ST_SUM":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Sum;
                    break;

                case "ST_PRICE":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Price;
                    break;

                case "ST_QUANTITY":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Quantity;
                    break;

                case "ST_PERCENTAGE":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Percentage;
                    break;

                case "ST_MEASUREMENT":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Measurement;
                    break;

                case "ST_LINK":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Link;
                    break;

                case "ST_IMAGE":
                    callaza_a_sboUserFieldsMD.SubType = BoFldSubTypes.st_Image;
                    break;
            }
        }
        #endregion

        #region *** CALLAZA_m_SetSize ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Set Size.
        /// </summary>
        private void CALLAZA_m_SetSize(UserFieldsMD callaza_a_sboUserFieldsMD, string callaza_a_sSize)
        {
            // The size must parse as a plain integer, so "", null text or "10.5" all fail here.
            // Callers pass "0" when no size is defined.
            int callaza_l_iSize = 0;
            try
            {
                // int.Parse rather than TryParse, so bad input reaches the catch below and is
                // turned into a message that names the value.
                callaza_l_iSize = int.Parse(callaza_a_sSize);
            }
            catch (System.Exception) // Unhandled Exception (Not NULLable)
            {
                // The rethrown text quotes the raw size in braces, e.g. "{abc}", so the log shows
                // which value failed.
                throw new Exception("CALLAZA_DBStructureGenerator :: CreateColumn :: SetSize" + " :: Invalid UserField size: {" + callaza_a_sSize + "}");
            }

            // Only two types take EditSize. Memo, date and float fields ignore the parsed value,
            // though it still has to parse.
            switch (callaza_a_sboUserFieldsMD.Type)
            {
                case BoFieldTypes.db_Alpha:
                    // An alphanumeric field with any subtype (address, phone, image and so on)
                    // keeps the EditSize the object already had.
                    if (callaza_a_sboUserFieldsMD.SubType != BoFldSubTypes.st_None) break;
                    callaza_a_sboUserFieldsMD.EditSize = callaza_l_iSize;
                    break;

                case BoFieldTypes.db_Numeric:
                    // Numeric fields take the size whatever their subtype.
                    callaza_a_sboUserFieldsMD.EditSize = callaza_l_iSize;
                    break;
            }
        }
        #endregion

        #region *** CALLAZA_m_CreateStoredProcedures ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Vytvoreni uzivatelskych sql procedur.
        /// </summary>
        private bool CALLAZA_m_CreateStoredProcedures(DataSet callaza_a_dsClassDataset, int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount, out string callaza_a_sErrorMessage)
        {
            // Deklarace promennych
            bool callaza_l_bOK = true;

            // Ostatni
            callaza_a_sErrorMessage = string.Empty;
            // Name of the procedure being handled. The catch below uses it to report the failing
            // item.
            string callaza_l_sProcedure = string.Empty;
            string callaza_l_sProcedureContent = string.Empty;
            // Condition column for the "procedure" table, built the same way as for tables and
            // fields.
            string callaza_l_sCondition = "CLCreate" + callaza_i_clsAddOn.CALLAZA_p_LngSpecCL;
            bool callaza_l_bFirst = true;
            long callaza_l_iMaxCounter = callaza_a_iMaxCounter;
            long callaza_l_iIncrementCount = callaza_a_iIncrementCount;
            string callaza_l_sProcessMessage = "";
            string callaza_l_sInsertingCurrentMessage = "";

            // The first exception aborts the loop. Later procedures are not created, and the error
            // is shown and logged without rethrow.
            try
            {
                // Nacteni informaci
                for (int callaza_l_iProcedureCount = callaza_a_dsClassDataset.Tables["procedure"].Rows.Count, callaza_l_iProcedureCounter = 1; callaza_l_iProcedureCounter <= callaza_l_iProcedureCount; callaza_l_iProcedureCounter++)
                {
                    // Test na zruseni create
                    if (callaza_i_bStorno)
                    {
                        // Cancel stops before the next procedure. Those already created stay in
                        // the database.
                        callaza_l_bOK = false;
                        break;
                    }

                    // Query
                    string callaza_l_sExpression = "uid='" + callaza_l_iProcedureCounter + "'";
                    // Only the first matching row is used when several rows share a uid.
                    DataRow[] callaza_l_drRow = callaza_a_dsClassDataset.Tables["procedure"].Select(callaza_l_sExpression);
                    // A uid that no row holds is skipped before its row is read.
                    if (callaza_l_drRow.Length == 0)
                        continue;

                    // The "name" and "content" columns are required. The content is the full
                    // creation statement run by CALLAZA_m_CreateDBObject.
                    callaza_l_sProcedure = callaza_l_drRow[0]["name"].ToString();
                    callaza_l_sProcedureContent = callaza_l_drRow[0]["content"].ToString();

                    // The name is set as the current item before the condition test, but a row
                    // skipped by the condition raises no event.
                    callaza_l_sInsertingCurrentMessage = callaza_l_sProcedure;
                    // Test na volitelnost vytvareni
                    callaza_l_bFirst = true;
                    // The column is tested on the table, and the value on the first matching row.
                    if (callaza_a_dsClassDataset.Tables["procedure"].Columns.Contains(callaza_l_sCondition))
                    {
                        // NO in any letter case skips the procedure without counting or reporting
                        // it.
                        if (callaza_l_drRow[0][callaza_l_sCondition].ToString().ToUpper() == "NO")
                            callaza_l_bFirst = false;
                    }

                    // Creation drops an existing procedure of this name first. Every processed
                    // procedure is therefore rebuilt from its content on every run.
                    if (callaza_l_bFirst)
                    {
                        // Vytvoreni uzivatelske procedury
                        CALLAZA_m_CreateDBObject("P", callaza_l_sProcedure, callaza_l_sProcedureContent, "");

                        // Success is reported only after CALLAZA_m_CreateDBObject returned without
                        // throwing.
                        callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sProcedure + "}" + callaza_i_sDistance + callaza_i_sGenOK, callaza_i_sDistance);

                        // Navyseni citace
                        callaza_a_iIncrementCount += 1;
                        // One step per created procedure. The same ref counter continues into
                        // functions and indexes.
                        callaza_l_iIncrementCount = callaza_a_iIncrementCount;

                        CALLAZA_InsertingEventArgs callaza_l_EventArgs = new CALLAZA_InsertingEventArgs(callaza_l_iMaxCounter, callaza_l_iIncrementCount, callaza_l_sInsertingCurrentMessage, callaza_l_sProcessMessage);
                        CALLAZA_m_OnInserting(callaza_l_EventArgs);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The failed item is still counted and reported with the error status, so the
                // progress total includes it.
                callaza_l_bOK = false;
                // Nothing is reported when the exception came before any procedure name was read.
                if (callaza_l_sProcedure != string.Empty)
                {
                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sProcedure + "}" + callaza_i_sDistance + callaza_i_sGenChyba, callaza_i_sDistance);

                    // Navyseni citace
                    callaza_a_iIncrementCount += 1;
                    callaza_l_iIncrementCount = callaza_a_iIncrementCount;

                    CALLAZA_InsertingEventArgs callaza_l_EventArgs = new CALLAZA_InsertingEventArgs(callaza_l_iMaxCounter, callaza_l_iIncrementCount, callaza_l_sInsertingCurrentMessage, callaza_l_sProcessMessage);
                    CALLAZA_m_OnInserting(callaza_l_EventArgs);
                }

                // Text up to and including the last "]" is removed. For example, "[A][B] Bad
                // syntax" becomes " Bad syntax"; a message without "]" stays whole, because
                // LastIndexOf returns -1.
                callaza_a_sErrorMessage = ex.Message;
                int callaza_l_iPos = callaza_a_sErrorMessage.LastIndexOf("]");
                callaza_a_sErrorMessage = callaza_a_sErrorMessage.Substring(callaza_l_iPos + 1);

                // Logged and shown here. The entry point then gets false and this text, but no
                // exception.
                CALLAZA_m_WriteLog(callaza_a_sErrorMessage);
                // Zobrazeni chyby
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_a_sErrorMessage, 1, "", "", "");
            }

            // False after an exception or cancel. Otherwise true, including when the table has no
            // rows.
            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_CreateFunctions ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Vytvoreni systemovych sql funkci.
        /// </summary>
        private bool CALLAZA_m_CreateFunctions(DataSet callaza_a_dsClassDataset, int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount, out string callaza_a_sErrorMessage)
        {
            // Deklarace promennych
            bool callaza_l_bOK = true;

            // Ostatni
            callaza_a_sErrorMessage = string.Empty;
            // Same flow as the procedure step, but over the "function" table and with object type
            // F.
            string callaza_l_sFunction = string.Empty;
            string callaza_l_sFunctionContent = string.Empty;
            string callaza_l_sCondition = "CLCreate" + callaza_i_clsAddOn.CALLAZA_p_LngSpecCL;
            bool callaza_l_bFirst = true;
            long callaza_l_iMaxCounter = callaza_a_iMaxCounter;
            long callaza_l_iIncrementCount = callaza_a_iIncrementCount;
            string callaza_l_sProcessMessage = "";
            string callaza_l_sInsertingCurrentMessage = "";

            // Any exception stops the remaining functions and is shown and logged here without
            // rethrow.
            try
            {
                // Nacteni informaci
                for (int callaza_l_iFunctionCount = callaza_a_dsClassDataset.Tables["function"].Rows.Count, callaza_l_iFunctionCounter = 1; callaza_l_iFunctionCounter <= callaza_l_iFunctionCount; callaza_l_iFunctionCounter++)
                {
                    // Test na zruseni create
                    if (callaza_i_bStorno)
                    {
                        // Cancel leaves the functions created so far in place.
                        callaza_l_bOK = false;
                        break;
                    }

                    // Query
                    string callaza_l_sExpression = "uid='" + callaza_l_iFunctionCounter + "'";
                    // Functions whose uid no row holds are skipped by the check below.
                    DataRow[] callaza_l_drRow = callaza_a_dsClassDataset.Tables["function"].Select(callaza_l_sExpression);
                    // A uid that no row holds is skipped before its row is read.
                    if (callaza_l_drRow.Length == 0)
                        continue;

                    // Requires "name" and "content" columns in the "function" table.
                    callaza_l_sFunction = callaza_l_drRow[0]["name"].ToString();
                    callaza_l_sFunctionContent = callaza_l_drRow[0]["content"].ToString();

                    callaza_l_sInsertingCurrentMessage = callaza_l_sFunction;
                    // Test na volitelnost vytvareni
                    callaza_l_bFirst = true;
                    // Same optional condition column rule as procedures.
                    if (callaza_a_dsClassDataset.Tables["function"].Columns.Contains(callaza_l_sCondition))
                    {
                        if (callaza_l_drRow[0][callaza_l_sCondition].ToString().ToUpper() == "NO")
                            callaza_l_bFirst = false;
                    }

                    // The existence check behind this call matches only scalar functions, so any
                    // other kind of function counts as absent there and is not dropped first.
                    if (callaza_l_bFirst)
                    {
                        // Vytvoreni systemove funkce
                        CALLAZA_m_CreateDBObject("F", callaza_l_sFunction, callaza_l_sFunctionContent, "");

                        // Status and event follow the same form as for procedures.
                        callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sFunction + "}" + callaza_i_sDistance + callaza_i_sGenOK, callaza_i_sDistance);

                        // Navyseni citace
                        callaza_a_iIncrementCount += 1;
                        // The shared counter moves on by one per created function.
                        callaza_l_iIncrementCount = callaza_a_iIncrementCount;

                        CALLAZA_InsertingEventArgs callaza_l_EventArgs = new CALLAZA_InsertingEventArgs(callaza_l_iMaxCounter, callaza_l_iIncrementCount, callaza_l_sInsertingCurrentMessage, callaza_l_sProcessMessage);
                        CALLAZA_m_OnInserting(callaza_l_EventArgs);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The failing function is counted and reported with the error status before the
                // error is trimmed and shown.
                callaza_l_bOK = false;
                if (callaza_l_sFunction != string.Empty)
                {
                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sFunction + "}" + callaza_i_sDistance + callaza_i_sGenChyba, callaza_i_sDistance);

                    // Navyseni citace
                    callaza_a_iIncrementCount += 1;
                    callaza_l_iIncrementCount = callaza_a_iIncrementCount;

                    CALLAZA_InsertingEventArgs callaza_l_EventArgs = new CALLAZA_InsertingEventArgs(callaza_l_iMaxCounter, callaza_l_iIncrementCount, callaza_l_sInsertingCurrentMessage, callaza_l_sProcessMessage);
                    CALLAZA_m_OnInserting(callaza_l_EventArgs);
                }

                // The same trimming after the last "]" as for procedures.
                callaza_a_sErrorMessage = ex.Message;
                int callaza_l_iPos = callaza_a_sErrorMessage.LastIndexOf("]");
                callaza_a_sErrorMessage = callaza_a_sErrorMessage.Substring(callaza_l_iPos + 1);

                CALLAZA_m_WriteLog(callaza_a_sErrorMessage);
                // Zobrazeni chyby
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_a_sErrorMessage, 1, "", "", "");
            }

            // The caller receives the trimmed text through the out parameter only when this
            // returns false.
            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_CreateIndexes ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Vytvoreni uzivatelskych sql indexu.
        /// </summary>
        private bool CALLAZA_m_CreateIndexes(DataSet callaza_a_dsClassDataset, int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount, out string callaza_a_sErrorMessage)
        {
            // Deklarace promennych
            bool callaza_l_bOK = true;

            // Ostatni
            callaza_a_sErrorMessage = string.Empty;
            // Table the index belongs to. It is needed because the DROP INDEX statement names the
            // index as table.index.
            string callaza_l_sTable = string.Empty;
            string callaza_l_sIndex = string.Empty;
            string callaza_l_sIndexContent = string.Empty;
            long callaza_l_iMaxCounter = callaza_a_iMaxCounter;
            long callaza_l_iIncrementCount = callaza_a_iIncrementCount;
            string callaza_l_sProcessMessage = "";
            string callaza_l_sInsertingCurrentMessage = "";

            // Indexes have no condition column; every row found by uid is dropped if present and
            // then created.
            try
            {
                // Nacteni informaci
                for (int callaza_l_iIndexCount = callaza_a_dsClassDataset.Tables["index"].Rows.Count, callaza_l_iIndexCounter = 1; callaza_l_iIndexCounter <= callaza_l_iIndexCount; callaza_l_iIndexCounter++)
                {
                    // Test na zruseni create
                    if (callaza_i_bStorno)
                    {
                        // Cancel stops before the next index.
                        callaza_l_bOK = false;
                        break;
                    }

                    // Query
                    string callaza_l_sExpression = "uid='" + callaza_l_iIndexCounter + "'";
                    // Requires "tablename", "name" and "content" columns.
                    DataRow[] callaza_l_drRow = callaza_a_dsClassDataset.Tables["index"].Select(callaza_l_sExpression);
                    // A uid that no row holds is skipped before its row is read.
                    if (callaza_l_drRow.Length == 0)
                        continue;

                    // The table name is trimmed inside CALLAZA_m_CreateDBObject when the DROP
                    // statement is built.
                    callaza_l_sTable = callaza_l_drRow[0]["tablename"].ToString();
                    callaza_l_sIndex = callaza_l_drRow[0]["name"].ToString();
                    callaza_l_sIndexContent = callaza_l_drRow[0]["content"].ToString();

                    // The event names the index only, not its table.
                    callaza_l_sInsertingCurrentMessage = callaza_l_sIndex;
                    // Vytvoreni uzivatelskeho indexu
                    CALLAZA_m_CreateDBObject("I", callaza_l_sIndex, callaza_l_sIndexContent, callaza_l_sTable);

                    // Reached only when creation did not throw.
                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sIndex + "}" + callaza_i_sDistance + callaza_i_sGenOK, callaza_i_sDistance);

                    // Navyseni citace
                    callaza_a_iIncrementCount += 1;
                    // Every index row found is counted.
                    callaza_l_iIncrementCount = callaza_a_iIncrementCount;

                    CALLAZA_InsertingEventArgs callaza_l_EventArgs = new CALLAZA_InsertingEventArgs(callaza_l_iMaxCounter, callaza_l_iIncrementCount, callaza_l_sInsertingCurrentMessage, callaza_l_sProcessMessage);
                    CALLAZA_m_OnInserting(callaza_l_EventArgs);
                }
            }
            catch (System.Exception ex)
            {
                // The failed index is counted and reported, then the error text is trimmed, logged
                // and shown.
                callaza_l_bOK = false;
                if (callaza_l_sIndex != string.Empty)
                {
                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sIndex + "}" + callaza_i_sDistance + callaza_i_sGenChyba, callaza_i_sDistance);

                    // Navyseni citace
                    callaza_a_iIncrementCount += 1;
                    callaza_l_iIncrementCount = callaza_a_iIncrementCount;

                    CALLAZA_InsertingEventArgs callaza_l_EventArgs = new CALLAZA_InsertingEventArgs(callaza_l_iMaxCounter, callaza_l_iIncrementCount, callaza_l_sInsertingCurrentMessage, callaza_l_sProcessMessage);
                    CALLAZA_m_OnInserting(callaza_l_EventArgs);
                }

                // Same trimming after the last "]" as the other two object steps.
                callaza_a_sErrorMessage = ex.Message;
                int callaza_l_iPos = callaza_a_sErrorMessage.LastIndexOf("]");
                callaza_a_sErrorMessage = callaza_a_sErrorMessage.Substring(callaza_l_iPos + 1);

                CALLAZA_m_WriteLog(callaza_a_sErrorMessage);
                // Zobrazeni chyby
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_a_sErrorMessage, 1, "", "", "");
            }

            // False after the first failure or a cancel.
            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_VerifyDBObject ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Overeni existence objektu v DB.
        /// </summary>
        private bool CALLAZA_m_VerifyDBObject(string callaza_a_sType, string callaza_a_sName)
        {
            // Deklarace promennych
            bool callaza_l_bReturn = false;
            // Each template holds a placeholder that is replaced by the object name with quotes
            // doubled. The procedure query counts dbo objects with the given name that are
            // procedures.
            string callaza_l_sQueryProcedure = "SELECT COUNT(*) AS cnt FROM dbo.sysobjects WHERE id=OBJECT_ID(N'[dbo].[callaza_parameter]') AND OBJECTPROPERTY(id, N'IsProcedure')=1";
            // Counts only objects that are scalar functions.
            string callaza_l_sQueryFunction = "SELECT COUNT(*) AS cnt FROM dbo.sysobjects WHERE id=OBJECT_ID(N'[dbo].[callaza_parameter]') AND OBJECTPROPERTY(id, N'IsScalarFunction')=1";
            // Matches an index by name alone, without regard to letter case and on any table. An
            // index of the same name on another table also counts as present.
            string callaza_l_sQueryIndex = "SELECT COUNT(*) AS cnt FROM dbo.sysindexes WHERE UPPER(name)=UPPER(N'callaza_parameter')";
            string callaza_l_sNewQuery = "";
            // Holds the count as text. Only "0" means the object is absent.
            string callaza_l_sExists = "";

            try
            {
                // Zvoleni query
                switch (callaza_a_sType)
                {
                    case "P":
                        // The name has its single quotes doubled before it goes into the N''
                        // literal.
                        callaza_l_sNewQuery = callaza_l_sQueryProcedure.Replace("callaza_parameter", callaza_a_sName.Replace("'", "''"));
                        break;

                    case "F":
                        callaza_l_sNewQuery = callaza_l_sQueryFunction.Replace("callaza_parameter", callaza_a_sName.Replace("'", "''"));
                        break;

                    case "I":
                        callaza_l_sNewQuery = callaza_l_sQueryIndex.Replace("callaza_parameter", callaza_a_sName.Replace("'", "''"));
                        break;
                }

                // Nacteni obsahu tabulky
                callaza_l_sExists = callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sNewQuery);
                // For example, a count of "1" returns true, which makes the caller drop the object
                // before creating it.
                if (callaza_l_sExists != "0")
                {
                    callaza_l_bReturn = true;
                }
            }
            catch (System.Exception ex)
            {
                // Adds the type code to the message, e.g. "VerifyDBObject ::(P) <cause>".
                throw new Exception("VerifyDBObject" + " ::(" + callaza_a_sType + ") " + ex.Message);
            }

            // False means the caller creates the object without dropping anything first.
            return callaza_l_bReturn;
        }
        #endregion

        #region *** CALLAZA_m_CreateDBObject ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Create DBObject :: Zalozeni noveho objektu v DB.
        /// </summary>
        private void CALLAZA_m_CreateDBObject(string callaza_a_sType, string callaza_a_sName, string callaza_a_sContent, string callaza_a_sTableName)
        {
            // Deklarace promennych
            string callaza_l_sName = string.Empty;
            string callaza_l_sProcedureContent = string.Empty;
            string callaza_l_sNewQuery = string.Empty;
            // Run through EXEC before and after each creation, so the setting is in effect for the
            // creation batch.
            string callaza_l_sAnsiNullsQuery = "EXEC ('SET ANSI_NULLS ON')";
            // DROP templates in the same [dbo] form as the existence queries. The placeholder is
            // replaced by the trimmed name.
            string callaza_l_sOldQueryProcedure = "DROP PROCEDURE [dbo].[callaza_parameter]";
            string callaza_l_sOldQueryFunction = "DROP FUNCTION [dbo].[callaza_parameter]";
            // The index DROP is prefixed by the trimmed table name, giving "DROP INDEX
            // table.name".
            string callaza_l_sOldQueryIndex = "DROP INDEX " + callaza_a_sTableName.Trim() + ".callaza_parameter";

            try
            {
                // Zvoleni Query
                string callaza_l_sQueryOld = "";
                // An unknown type code leaves the DROP text empty.
                switch (callaza_a_sType)
                {
                    case "P":
                        callaza_l_sQueryOld = callaza_l_sOldQueryProcedure;
                        break;

                    case "F":
                        callaza_l_sQueryOld = callaza_l_sOldQueryFunction;
                        break;

                    case "I":
                        callaza_l_sQueryOld = callaza_l_sOldQueryIndex;
                        break;
                }

                // Nacitani parametru
                callaza_l_sProcedureContent = callaza_a_sContent.Trim();
                callaza_l_sName = callaza_a_sName.Trim();

                // Smazani procedury
                if (CALLAZA_m_VerifyDBObject(callaza_a_sType, callaza_l_sName))
                {
                    // For example, name p1 gives "DROP PROCEDURE [dbo].[p1]", which becomes "EXEC
                    // ('DROP PROCEDURE [dbo].[p1]')" after quote doubling and wrapping.
                    callaza_l_sQueryOld = callaza_l_sQueryOld.Replace("callaza_parameter", callaza_l_sName);
                    // Single quotes are doubled so the statement survives inside the EXEC string
                    // literal.
                    callaza_l_sQueryOld = "('" + callaza_l_sQueryOld.Replace("'", "''") + "')";
                    callaza_l_sNewQuery = "EXEC " + callaza_l_sQueryOld;
                    callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sNewQuery);
                }
                // Runs even when nothing was dropped, before the creation statement.
                callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sAnsiNullsQuery);

                // Vytvoreni procedury
                callaza_l_sProcedureContent = callaza_l_sProcedureContent.Replace("'", "''");
                callaza_l_sProcedureContent = "('" + callaza_l_sProcedureContent + "')";

                // The content must be a single complete creation statement; it is executed as
                // given.
                callaza_l_sNewQuery = "EXEC " + callaza_l_sProcedureContent;
                callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sNewQuery);
                // Repeated after creation.
                callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sAnsiNullsQuery);
            }
            catch (System.Exception ex)
            {
                // Failures from the check, the drop or the creation all come out with the type
                // code; the step's catch then trims the text after the last "]".
                throw new Exception("CreateDBObject" + " ::(" + callaza_a_sType + ") " + ex.Message);
            }
        }
        #endregion

        #region *** CALLAZA_m_CreateUserObjects ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Vytvoreni uzivatelskych objektu.
        /// </summary>
        private bool CALLAZA_m_CreateUserObjects(DataSet callaza_a_dsClassDataset, int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount)
        {
            // Deklarace promennych
            bool callaza_l_bOK = true;
            bool callaza_l_bEnhancedForm = false;
            // The object steps look for a table named UDO4. Its presence turns on enhanced form,
            // archive, menu and Editable settings below; without it those settings are never
            // assigned.
            string callaza_l_sQueryExists = "SELECT COUNT(*) FROM sysobjects WHERE name='UDO4' AND type='U'";
            // Exactly "1" enables the extra settings; any other result leaves them off.
            bool callaza_l_bMaxVersion = callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sQueryExists) == "1";

            DataRowCollection callaza_l_drTable = null;
            DataRow[] callaza_l_drChildTables = null;
            DataRow[] callaza_l_drFindColumns = null;
            DataRow[] callaza_l_drFormColumns = null;
            DataRow[] callaza_l_drEnhancedFormColumns = null;
            // Relation names from an Object row to its child tables, find columns, form columns
            // and enhanced form columns. Each relation must exist in the DataSet, because
            // GetChildRows throws otherwise.
            string callaza_l_sParentChildTables = "Object_ChildTables";
            string callaza_l_sParentFindColumns = "Object_FindColumns";
            string callaza_l_sParentFormColumns = "Object_FormColumns";
            string callaza_l_sParentEnhancedFormColumns = "Object_EnhancedFormColumns";
            // Localized name column, preferred over Name when present and non-empty.
            string callaza_l_sAttName = "Name" + CALLAZA_Lang.CALLAZA_p_MessagesLng;
            // Localized find-column description column, preferred over ColumnDescription in the
            // same way.
            string callaza_l_sAttColumnDescription = "ColumnDescription" + CALLAZA_Lang.CALLAZA_p_MessagesLng;
            string callaza_l_sCode = "";
            string callaza_l_sName = "";
            string callaza_l_sObjectType = "";
            string callaza_l_sTableName = "";
            string callaza_l_sLogTableName = "";
            // Defaults are overwritten for every object row from its own columns, so these initial
            // values are never used for an object.
            string callaza_l_sCanCancel = "N";
            string callaza_l_sCanClose = "N";
            string callaza_l_sCanCreateDefaultForm = "N";
            string callaza_l_sCanDelete = "N";
            string callaza_l_sCanFind = "N";
            string callaza_l_sCanLog = "N";
            string callaza_l_sCanYearTransfer = "N";
            string callaza_l_sManageSeries = "N";
            string callaza_l_sExtensionName = "";
            string callaza_l_sOverwriteDllfile = "N";
            string callaza_l_sCanArchive = "N";
            string callaza_l_sEnableEnhancedForm = "N";
            string callaza_l_sRebuildEnhancedForm = "N";
            string callaza_l_sUseUniqueFormType = "N";
            string callaza_l_sFormSRF = "";
            string callaza_l_sMenuItem = "N";
            string callaza_l_sMenuUID = "";
            string callaza_l_sMenuCaption = "";
            string callaza_l_sFatherMenuID = "";
            string callaza_l_sPosition = "";
            // One UserObjectsMD per object row, released before the next is requested and in
            // finally.
            UserObjectsMD callaza_l_sboUserObjectsMD = null;
            UserObjectMD_ChildTables callaza_l_sboUserObjectMD_ChildTables = null;
            UserObjectMD_FindColumns callaza_l_sboUserObjectMD_FindColumns = null;
            UserObjectMD_FormColumns callaza_l_sboUserObjectMD_FormColumns = null;
            UserObjectMD_EnhancedFormColumns callaza_l_sboUserObjectMD_EnhancedFormColumns = null;
            int callaza_l_iCode;
            // Line index shared by the four line collections, reset to 0 before each.
            int callaza_l_iIndex = 0;
            long callaza_l_iMaxCounter = callaza_a_iMaxCounter;
            long callaza_l_iIncrementCount = callaza_a_iIncrementCount;
            string callaza_l_sProcessMessage = "";
            string callaza_l_sInsertingCurrentMessage = "";

            try
            {
                // Nacitani radku
                callaza_l_drTable = callaza_a_dsClassDataset.Tables["Object"].Rows;

                // Pouziti u reportu v zavislosti na nastaven jazyka
                foreach (DataRow callaza_l_drTableRow in callaza_l_drTable)
                {
                    // Pouziti pri Enhanced Form
                    callaza_l_bEnhancedForm = false;

                    // Test na zruseni create
                    if (callaza_i_bStorno)
                    {
                        // Objects handled before the cancel stay in the database.
                        callaza_l_bOK = false;
                        break;
                    }

                    // Nacitani klicovych udaju
                    callaza_l_sCode = callaza_l_drTableRow["Code"].ToString();

                    // Volba nazvu UDO
                    if (callaza_l_drTableRow.Table.Columns.Contains(callaza_l_sAttName) && callaza_l_drTableRow[callaza_l_sAttName].ToString() != "")
                        callaza_l_sName = callaza_l_drTableRow[callaza_l_sAttName].ToString();
                    else
                        callaza_l_sName = callaza_l_drTableRow["Name"].ToString();

                    // All of the following columns must exist in the Object table, or the indexer
                    // throws and the whole step ends.
                    callaza_l_sObjectType = callaza_l_drTableRow["ObjectType"].ToString();
                    callaza_l_sTableName = callaza_l_drTableRow["TableName"].ToString();
                    callaza_l_sLogTableName = callaza_l_drTableRow["LogTableName"].ToString();
                    // Flags are upper-cased, so "y" and "Y" both mean yes. Anything else,
                    // including "", means no.
                    callaza_l_sCanCancel = callaza_l_drTableRow["CanCancel"].ToString().ToUpper();
                    callaza_l_sCanClose = callaza_l_drTableRow["CanClose"].ToString().ToUpper();
                    callaza_l_sCanCreateDefaultForm = callaza_l_drTableRow["CanCreateDefaultForm"].ToString().ToUpper();
                    callaza_l_sCanDelete = callaza_l_drTableRow["CanDelete"].ToString().ToUpper();
                    callaza_l_sCanFind = callaza_l_drTableRow["CanFind"].ToString().ToUpper();
                    callaza_l_sCanLog = callaza_l_drTableRow["CanLog"].ToString().ToUpper();
                    callaza_l_sCanYearTransfer = callaza_l_drTableRow["CanYearTransfer"].ToString().ToUpper();
                    callaza_l_sManageSeries = callaza_l_drTableRow["ManageSeries"].ToString().ToUpper();
                    callaza_l_sExtensionName = callaza_l_drTableRow["ExtensionName"].ToString();
                    callaza_l_sOverwriteDllfile = callaza_l_drTableRow["OverwriteDllfile"].ToString().ToUpper();
                    callaza_l_sCanArchive = callaza_l_drTableRow["CanArchive"].ToString().ToUpper();
                    callaza_l_sEnableEnhancedForm = callaza_l_drTableRow["EnableEnhancedForm"].ToString().ToUpper();
                    callaza_l_sRebuildEnhancedForm = callaza_l_drTableRow["RebuildEnhancedForm"].ToString().ToUpper();
                    callaza_l_sUseUniqueFormType = callaza_l_drTableRow["UseUniqueFormType"].ToString().ToUpper();
                    // The form XML is stored entity-encoded in the definition, so &lt; and &gt;
                    // are turned back into angle brackets.
                    callaza_l_sFormSRF = callaza_l_drTableRow["FormSRF"].ToString().Replace("&lt;", "<").Replace("&gt;", ">");
                    // The menu flag decides below whether MenuUID, caption, parent menu and
                    // position are read.
                    callaza_l_sMenuItem = callaza_l_drTableRow["MenuItem"].ToString().ToUpper();
                    callaza_l_sMenuUID = callaza_l_drTableRow["MenuUID"].ToString();
                    callaza_l_sMenuCaption = callaza_l_drTableRow["MenuCaption"].ToString();
                    callaza_l_sFatherMenuID = callaza_l_drTableRow["FatherMenuID"].ToString();
                    callaza_l_sPosition = callaza_l_drTableRow["Position"].ToString();

                    // The event names the object by its code.
                    callaza_l_sInsertingCurrentMessage = callaza_l_sCode;
                    // Only codes containing a prefix are added or updated. Others are reported as
                    // existing and counted without any lookup.
                    if ((callaza_l_sCode.IndexOf(callaza_i_sPrefixNamespace) != -1) || ((callaza_i_sPrefixNamespace2 != "") && (callaza_l_sCode.IndexOf(callaza_i_sPrefixNamespace2) != -1)))
                    {
                        // Vytvoreni objektu
                        if (callaza_l_sboUserObjectsMD != null)
                        {
                            // The previous object's metadata object is released first. Each object
                            // starts from a fresh one, with no lines left from the last object.
                            if (Marshal.IsComObject(callaza_l_sboUserObjectsMD)) Marshal.ReleaseComObject(callaza_l_sboUserObjectsMD);
                            callaza_l_sboUserObjectsMD = null;
                        }
                        // GetByKey decides the path. An unknown code builds and adds a new object;
                        // a known code takes the modify path, which first clears part of the
                        // stored definition by SQL.
                        callaza_l_sboUserObjectsMD = (UserObjectsMD)callaza_i_sboCompany.GetBusinessObject(BoObjectTypes.oUserObjectsMD);

                        // Test existence
                        if (!callaza_l_sboUserObjectsMD.GetByKey(callaza_l_sCode))
                        {
                            // Nastaveni hlavni tabulky
                            callaza_l_sboUserObjectsMD.Code = callaza_l_sCode;
                            // The name comes from the localized column when filled, otherwise from
                            // Name.
                            callaza_l_sboUserObjectsMD.Name = callaza_l_sName;
                            CALLAZA_m_SetUserObjectType(callaza_l_sboUserObjectsMD, callaza_l_sObjectType);
                            callaza_l_sboUserObjectsMD.TableName = callaza_l_sTableName;
                            // LogTableName is assigned only when non-empty, leaving the object's
                            // own value otherwise.
                            if (callaza_l_sLogTableName != null && callaza_l_sLogTableName != "")
                                callaza_l_sboUserObjectsMD.LogTableName = callaza_l_sLogTableName;
                            callaza_l_sboUserObjectsMD.CanCancel = callaza_l_sCanCancel == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                            callaza_l_sboUserObjectsMD.CanClose = callaza_l_sCanClose == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                            callaza_l_sboUserObjectsMD.CanCreateDefaultForm = callaza_l_sCanCreateDefaultForm == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                            callaza_l_sboUserObjectsMD.CanDelete = callaza_l_sCanDelete == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                            callaza_l_sboUserObjectsMD.CanFind = callaza_l_sCanFind == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                            callaza_l_sboUserObjectsMD.CanLog = callaza_l_sCanLog == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                            callaza_l_sboUserObjectsMD.CanYearTransfer = callaza_l_sCanYearTransfer == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                            callaza_l_sboUserObjectsMD.ManageSeries = callaza_l_sManageSeries == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                            callaza_l_sboUserObjectsMD.OverwriteDllfile = callaza_l_sOverwriteDllfile == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                            // The archive flag is set only when an extension name is given and
                            // UDO4 exists.
                            if (!string.IsNullOrEmpty(callaza_l_sExtensionName))
                            {
                                callaza_l_sboUserObjectsMD.ExtensionName = callaza_l_sExtensionName;
                                if (callaza_l_bMaxVersion)
                                    callaza_l_sboUserObjectsMD.CanArchive = callaza_l_sCanArchive == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                            }
                            // The remaining settings are applied only when UDO4 exists.
                            if (callaza_l_bMaxVersion)
                            {
                                callaza_l_sboUserObjectsMD.EnableEnhancedForm = callaza_l_sEnableEnhancedForm == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                callaza_l_sboUserObjectsMD.RebuildEnhancedForm = callaza_l_sRebuildEnhancedForm == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                callaza_l_sboUserObjectsMD.UseUniqueFormType = callaza_l_sUseUniqueFormType == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                // The SRF is written after Add, and only when the enhanced form is
                                // enabled and the definition carries SRF text.
                                if (callaza_l_sEnableEnhancedForm == "Y" && callaza_l_sFormSRF != "")
                                    callaza_l_bEnhancedForm = true;
                                callaza_l_sboUserObjectsMD.MenuItem = callaza_l_sMenuItem == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                if (callaza_l_sMenuItem == "Y")
                                {
                                    callaza_l_sboUserObjectsMD.MenuUID = callaza_l_sMenuUID;
                                    callaza_l_sboUserObjectsMD.MenuCaption = callaza_l_sMenuCaption;
                                    // With the menu flag set, FatherMenuID and Position must be
                                    // integers. Empty or other text throws and ends the whole
                                    // object step.
                                    callaza_l_sboUserObjectsMD.FatherMenuID = int.Parse(callaza_l_sFatherMenuID);
                                    callaza_l_sboUserObjectsMD.Position = int.Parse(callaza_l_sPosition);
                                }
                            }

                            // Nacitani tabulek
                            callaza_l_drChildTables = callaza_l_drTableRow.GetChildRows(callaza_l_sParentChildTables);

                            // Zalozeni dalsich tabulek
                            if (callaza_l_drChildTables.Length > 0)
                            {
                                callaza_l_sboUserObjectMD_ChildTables = callaza_l_sboUserObjectsMD.ChildTables;
                                string callaza_l_sCALLAZAColChildTableName = "";
                                string callaza_l_sCALLAZAColChildLogTableName = "";
                                callaza_l_iIndex = 0;
                                foreach (DataRow callaza_l_drChildTableRow in callaza_l_drChildTables)
                                {
                                    if (callaza_l_iIndex > 0)
                                    {
                                        callaza_l_sboUserObjectMD_ChildTables.Add();
                                    }
                                    // Selects the line the following assignments write to.
                                    callaza_l_sboUserObjectMD_ChildTables.SetCurrentLine(callaza_l_iIndex);

                                    // Nastaveni hlavni tabulky
                                    callaza_l_sCALLAZAColChildTableName = callaza_l_drChildTableRow["TableName"].ToString();
                                    callaza_l_sCALLAZAColChildLogTableName = callaza_l_drChildTableRow["LogTableName"].ToString();

                                    callaza_l_sboUserObjectMD_ChildTables.TableName = callaza_l_sCALLAZAColChildTableName;
                                    callaza_l_sboUserObjectMD_ChildTables.LogTableName = callaza_l_sCALLAZAColChildLogTableName;
                                    // The index advances after each row, so it equals the number
                                    // of lines filled.
                                    callaza_l_iIndex++;
                                }
                            }

                            // Nastaveni Sloupcu ve vyhledavani
                            callaza_l_drFindColumns = callaza_l_drTableRow.GetChildRows(callaza_l_sParentFindColumns);
                            if (callaza_l_drFindColumns.Length > 0)
                            {
                                callaza_l_sboUserObjectMD_FindColumns = callaza_l_sboUserObjectsMD.FindColumns;
                                string callaza_l_sCALLAZAColFindColumnAlias = "";
                                string callaza_l_sCALLAZAColFindColumnDescription = "";
                                callaza_l_iIndex = 0;
                                foreach (DataRow callaza_l_drFindColumnRow in callaza_l_drFindColumns)
                                {
                                    if (callaza_l_iIndex > 0)
                                    {
                                        callaza_l_sboUserObjectMD_FindColumns.Add();
                                    }
                                    callaza_l_sboUserObjectMD_FindColumns.SetCurrentLine(callaza_l_iIndex);

                                    // Nastaveni hlavni tabulky
                                    callaza_l_sCALLAZAColFindColumnAlias = callaza_l_drFindColumnRow["ColumnAlias"].ToString();

                                    // Localized description used when its column exists and is
                                    // non-empty.
                                    if (callaza_l_drFindColumnRow.Table.Columns.Contains(callaza_l_sAttColumnDescription) && callaza_l_drFindColumnRow[callaza_l_sAttColumnDescription].ToString() != "")
                                        callaza_l_sCALLAZAColFindColumnDescription = callaza_l_drFindColumnRow[callaza_l_sAttColumnDescription].ToString();
                                    else
                                        callaza_l_sCALLAZAColFindColumnDescription = callaza_l_drFindColumnRow["ColumnDescription"].ToString();

                                    callaza_l_sboUserObjectMD_FindColumns.ColumnAlias = callaza_l_sCALLAZAColFindColumnAlias;
                                    callaza_l_sboUserObjectMD_FindColumns.ColumnDescription = callaza_l_sCALLAZAColFindColumnDescription;
                                    callaza_l_iIndex++;
                                }
                            }

                            // Nastaveni Sloupcu ve Form Columns
                            callaza_l_drFormColumns = callaza_l_drTableRow.GetChildRows(callaza_l_sParentFormColumns);
                            if (callaza_l_drFormColumns.Length > 0)
                            {
                                callaza_l_sboUserObjectMD_FormColumns = callaza_l_sboUserObjectsMD.FormColumns;
                                callaza_l_iIndex = 0;
                                foreach (DataRow callaza_l_drFormColumnRow in callaza_l_drFormColumns)
                                {
                                    if (callaza_l_iIndex > 0)
                                    {
                                        callaza_l_sboUserObjectMD_FormColumns.Add();
                                    }
                                    callaza_l_sboUserObjectMD_FormColumns.SetCurrentLine(callaza_l_iIndex);

                                    // SonNumber must parse as an integer, or the whole step ends.
                                    callaza_l_sboUserObjectMD_FormColumns.SonNumber = int.Parse(callaza_l_drFormColumnRow["SonNumber"].ToString());
                                    callaza_l_sboUserObjectMD_FormColumns.FormColumnAlias = callaza_l_drFormColumnRow["FormColumnAlias"].ToString();
                                    callaza_l_sboUserObjectMD_FormColumns.FormColumnDescription = callaza_l_drFormColumnRow["FormColumnDescription"].ToString();
                                    // The Editable flag for form columns is set only when UDO4
                                    // exists.
                                    if (callaza_l_bMaxVersion)
                                        callaza_l_sboUserObjectMD_FormColumns.Editable = callaza_l_drFormColumnRow["Editable"].ToString() == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                    callaza_l_iIndex++;
                                }
                            }

                            // Enhanced form columns are read only when UDO4 exists, from the
                            // "Object_EnhancedFormColumns" relation.
                            if (callaza_l_bMaxVersion)
                            {
                                // Nastaveni Sloupcu ve Manage UDO Tables
                                callaza_l_drEnhancedFormColumns = callaza_l_drTableRow.GetChildRows(callaza_l_sParentEnhancedFormColumns);
                                if (callaza_l_drEnhancedFormColumns.Length > 0)
                                {
                                    callaza_l_sboUserObjectMD_EnhancedFormColumns = callaza_l_sboUserObjectsMD.EnhancedFormColumns;
                                    callaza_l_iIndex = 0;
                                    foreach (DataRow callaza_l_drEnhancedFormColumnRow in callaza_l_drEnhancedFormColumns)
                                    {
                                        if (callaza_l_iIndex > 0)
                                        {
                                            callaza_l_sboUserObjectMD_EnhancedFormColumns.Add();
                                        }
                                        callaza_l_sboUserObjectMD_EnhancedFormColumns.SetCurrentLine(callaza_l_iIndex);

                                        // ChildNumber must be an integer. ColumnNumber is set only
                                        // when its text is non-empty.
                                        callaza_l_sboUserObjectMD_EnhancedFormColumns.ChildNumber = int.Parse(callaza_l_drEnhancedFormColumnRow["ChildNumber"].ToString());
                                        callaza_l_sboUserObjectMD_EnhancedFormColumns.ColumnAlias = callaza_l_drEnhancedFormColumnRow["ColumnAlias"].ToString();
                                        callaza_l_sboUserObjectMD_EnhancedFormColumns.ColumnDescription = callaza_l_drEnhancedFormColumnRow["ColumnDescription"].ToString();
                                        callaza_l_sboUserObjectMD_EnhancedFormColumns.Editable = callaza_l_drEnhancedFormColumnRow["Editable"].ToString() == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                        // Flags compare with "Y" exactly, with no upper-casing, so
                                        // "y" means no here.
                                        callaza_l_sboUserObjectMD_EnhancedFormColumns.ColumnIsUsed = callaza_l_drEnhancedFormColumnRow["ColumnIsUsed"].ToString() == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                        if (callaza_l_drEnhancedFormColumnRow["ColumnNumber"].ToString() != "")
                                        {
                                            callaza_l_sboUserObjectMD_EnhancedFormColumns.ColumnNumber = int.Parse(callaza_l_drEnhancedFormColumnRow["ColumnNumber"].ToString());
                                        }
                                        callaza_l_iIndex++;
                                    }
                                }
                            }

                            // Vytvoreni tabulek v SAP
                            callaza_l_iCode = callaza_l_sboUserObjectsMD.Add();
                            if (callaza_l_iCode == 0)
                            {
                                // After a successful form update, the new object is reported as
                                // generated, as one without an enhanced form is.
                                if (callaza_l_bEnhancedForm)
                                {
                                    // The SRF is written by SQL after Add, because it needs the
                                    // stored object row. A non-empty return is its error text.
                                    string callaza_l_sFormSrfError = CALLAZA_m_UpdateFormSrf(callaza_l_sCode, callaza_l_sFormSRF);
                                    // Any text from the form update marks this object failed even
                                    // though Add succeeded.
                                    if (callaza_l_sFormSrfError != "")
                                    {
                                        callaza_l_bOK = false;
                                        callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sCode + "}" + callaza_i_sDistance + callaza_i_sGenChyba, callaza_i_sDistance);
                                        callaza_l_sProcessMessage = CALLAZA_m_AlignMessage(" (" + callaza_l_sFormSrfError + ")", callaza_i_sDistance);
                                    }
                                    else
                                        callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sCode + "}" + callaza_i_sDistance + callaza_i_sGenOK, callaza_i_sDistance);
                                }
                                else
                                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sCode + "}" + callaza_i_sDistance + callaza_i_sGenOK, callaza_i_sDistance);
                            }
                            else
                            {
                                // The object was not added; the loop continues with the next row.
                                callaza_l_bOK = false;
                                callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sCode + "}" + callaza_i_sDistance + callaza_i_sGenChyba, callaza_i_sDistance);
                                CALLAZA_m_ErrorWriteLog("CreateUserObjects");
                            }
                        }
                        else // Modifikace UserObjects
                        {
                            // Uvolneni objektu
                            if (Marshal.IsComObject(callaza_l_sboUserObjectsMD)) Marshal.ReleaseComObject(callaza_l_sboUserObjectsMD);
                            callaza_l_sboUserObjectsMD = null;

                            string callaza_l_sQueryDelete = "DELETE FROM UDO2 WHERE Code='" + callaza_l_sCode.Replace("'", "''") + "'";
                            // UDO2 is cleared by building a query wrapper with the DELETE
                            // statement, which is then disposed straight away.
                            CALLAZA_DataSupply callaza_l_dsRecord = new CALLAZA_DataSupply(callaza_i_sboCompany, callaza_l_sQueryDelete);
                            callaza_l_dsRecord.Dispose();
                            callaza_l_dsRecord = null;

                            // UDO3 and UDO4 are cleared through the business helper, with the code
                            // as an N'' literal.
                            string callaza_l_sNewQuery = "DELETE FROM UDO3 WHERE Code=N'" + callaza_l_sCode.Replace("'", "''") + "'";
                            callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sNewQuery);
                            if (callaza_l_bMaxVersion)
                            {
                                callaza_l_sNewQuery = "DELETE FROM UDO4 WHERE Code=N'" + callaza_l_sCode.Replace("'", "''") + "'";
                                callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sNewQuery);
                            }

                            // Reloaded after the deletes, so the object reflects their effect.
                            callaza_l_sboUserObjectsMD = (UserObjectsMD)callaza_i_sboCompany.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
                            // If the reload finds nothing, no update is tried and the status line
                            // from the previous object, if any, is sent again with the event.
                            if (callaza_l_sboUserObjectsMD.GetByKey(callaza_l_sCode))
                            {
                                // Each property is assigned only when the stored value differs
                                // from the definition.
                                if (callaza_l_sboUserObjectsMD.Name != callaza_l_sName)
                                {
                                    callaza_l_sboUserObjectsMD.Name = callaza_l_sName;
                                }
                                // A flag is changed when the stored value is yes and the
                                // definition is not "Y", or the stored value is no and the
                                // definition is "Y".
                                if ((callaza_l_sboUserObjectsMD.CanCancel == BoYesNoEnum.tYES && callaza_l_sCanCancel != "Y") || (callaza_l_sboUserObjectsMD.CanCancel == BoYesNoEnum.tNO & callaza_l_sCanCancel == "Y"))
                                {
                                    callaza_l_sboUserObjectsMD.CanCancel = callaza_l_sCanCancel == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                }
                                if ((callaza_l_sboUserObjectsMD.CanClose == BoYesNoEnum.tYES && callaza_l_sCanClose != "Y") || (callaza_l_sboUserObjectsMD.CanClose == BoYesNoEnum.tNO & callaza_l_sCanClose == "Y"))
                                {
                                    callaza_l_sboUserObjectsMD.CanClose = callaza_l_sCanClose == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                }
                                if ((callaza_l_sboUserObjectsMD.CanCreateDefaultForm == BoYesNoEnum.tYES && callaza_l_sCanCreateDefaultForm != "Y") || (callaza_l_sboUserObjectsMD.CanCreateDefaultForm == BoYesNoEnum.tNO & callaza_l_sCanCreateDefaultForm == "Y"))
                                {
                                    callaza_l_sboUserObjectsMD.CanCreateDefaultForm = callaza_l_sCanCreateDefaultForm == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                }
                                if ((callaza_l_sboUserObjectsMD.CanDelete == BoYesNoEnum.tYES && callaza_l_sCanDelete != "Y") || (callaza_l_sboUserObjectsMD.CanDelete == BoYesNoEnum.tNO & callaza_l_sCanDelete == "Y"))
                                {
                                    callaza_l_sboUserObjectsMD.CanDelete = callaza_l_sCanDelete == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                }
                                if ((callaza_l_sboUserObjectsMD.CanFind == BoYesNoEnum.tYES && callaza_l_sCanFind != "Y") || (callaza_l_sboUserObjectsMD.CanFind == BoYesNoEnum.tNO & callaza_l_sCanFind == "Y"))
                                {
                                    callaza_l_sboUserObjectsMD.CanFind = callaza_l_sCanFind == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                }
                                if ((callaza_l_sboUserObjectsMD.CanLog == BoYesNoEnum.tYES && callaza_l_sCanLog != "Y") || (callaza_l_sboUserObjectsMD.CanLog == BoYesNoEnum.tNO & callaza_l_sCanLog == "Y"))
                                {
                                    callaza_l_sboUserObjectsMD.CanLog = callaza_l_sCanLog == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                }
                                if ((callaza_l_sboUserObjectsMD.CanYearTransfer == BoYesNoEnum.tYES && callaza_l_sCanYearTransfer != "Y") || (callaza_l_sboUserObjectsMD.CanYearTransfer == BoYesNoEnum.tNO & callaza_l_sCanYearTransfer == "Y"))
                                {
                                    callaza_l_sboUserObjectsMD.CanYearTransfer = callaza_l_sCanYearTransfer == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                }
                                if ((callaza_l_sboUserObjectsMD.OverwriteDllfile == BoYesNoEnum.tYES && callaza_l_sOverwriteDllfile != "Y") || (callaza_l_sboUserObjectsMD.OverwriteDllfile == BoYesNoEnum.tNO & callaza_l_sOverwriteDllfile == "Y"))
                                {
                                    callaza_l_sboUserObjectsMD.OverwriteDllfile = callaza_l_sOverwriteDllfile == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                }
                                // The extension name is compared as a string, so an empty
                                // definition clears a stored name. The archive flag is set only
                                // along with a change here.
                                if (callaza_l_sboUserObjectsMD.ExtensionName != callaza_l_sExtensionName)
                                {
                                    callaza_l_sboUserObjectsMD.ExtensionName = callaza_l_sExtensionName;
                                    if (callaza_l_bMaxVersion)
                                        callaza_l_sboUserObjectsMD.CanArchive = callaza_l_sCanArchive == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                }
                                // These settings are assigned on every update when UDO4 exists,
                                // without comparing.
                                if (callaza_l_bMaxVersion)
                                {
                                    callaza_l_sboUserObjectsMD.EnableEnhancedForm = callaza_l_sEnableEnhancedForm == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                    callaza_l_sboUserObjectsMD.RebuildEnhancedForm = callaza_l_sRebuildEnhancedForm == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                    callaza_l_sboUserObjectsMD.UseUniqueFormType = callaza_l_sUseUniqueFormType == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                    if (callaza_l_sEnableEnhancedForm == "Y" && callaza_l_sFormSRF != "")
                                        callaza_l_bEnhancedForm = true;
                                    callaza_l_sboUserObjectsMD.MenuItem = callaza_l_sMenuItem == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                    if (callaza_l_sMenuItem == "Y")
                                    {
                                        callaza_l_sboUserObjectsMD.MenuUID = callaza_l_sMenuUID;
                                        callaza_l_sboUserObjectsMD.MenuCaption = callaza_l_sMenuCaption;
                                        // Same parse rule as on create: the menu fields must hold
                                        // integers when the menu flag is Y.
                                        callaza_l_sboUserObjectsMD.FatherMenuID = int.Parse(callaza_l_sFatherMenuID);
                                        callaza_l_sboUserObjectsMD.Position = int.Parse(callaza_l_sPosition);
                                    }
                                }

                                // Nacitani tabulek
                                callaza_l_drChildTables = callaza_l_drTableRow.GetChildRows(callaza_l_sParentChildTables);

                                // Zalozeni dalsich tabulek
                                if (callaza_l_drChildTables.Length > 0)
                                {
                                    callaza_l_sboUserObjectMD_ChildTables = callaza_l_sboUserObjectsMD.ChildTables;
                                    string callaza_l_sCALLAZAColChildTableName = "";
                                    string callaza_l_sCALLAZAColChildLogTableName = "";
                                    callaza_l_iIndex = 0;
                                    foreach (DataRow callaza_l_drChildTableRow in callaza_l_drChildTables)
                                    {
                                        if (callaza_l_iIndex > 0)
                                        {
                                            callaza_l_sboUserObjectMD_ChildTables.Add();
                                        }
                                        callaza_l_sboUserObjectMD_ChildTables.SetCurrentLine(callaza_l_iIndex);

                                        // Nastaveni hlavni tabulky
                                        callaza_l_sCALLAZAColChildTableName = callaza_l_drChildTableRow["TableName"].ToString();
                                        callaza_l_sCALLAZAColChildLogTableName = callaza_l_drChildTableRow["LogTableName"].ToString();

                                        callaza_l_sboUserObjectMD_ChildTables.TableName = callaza_l_sCALLAZAColChildTableName;
                                        callaza_l_sboUserObjectMD_ChildTables.LogTableName = callaza_l_sCALLAZAColChildLogTableName;
                                        callaza_l_iIndex++;
                                    }
                                }

                                // Nastaveni Sloupcu ve vyhledavani
                                callaza_l_drFindColumns = callaza_l_drTableRow.GetChildRows(callaza_l_sParentFindColumns);
                                if (callaza_l_drFindColumns.Length > 0)
                                {
                                    callaza_l_sboUserObjectMD_FindColumns = callaza_l_sboUserObjectsMD.FindColumns;
                                    string callaza_l_sCALLAZAColFindColumnAlias = "";
                                    string callaza_l_sCALLAZAColFindColumnDescription = "";
                                    callaza_l_iIndex = 0;
                                    foreach (DataRow callaza_l_drFindColumnRow in callaza_l_drFindColumns)
                                    {
                                        if (callaza_l_iIndex > 0)
                                        {
                                            callaza_l_sboUserObjectMD_FindColumns.Add();
                                        }
                                        callaza_l_sboUserObjectMD_FindColumns.SetCurrentLine(callaza_l_iIndex);

                                        // Nastaveni hlavni tabulky
                                        callaza_l_sCALLAZAColFindColumnAlias = callaza_l_drFindColumnRow["ColumnAlias"].ToString();

                                        if (callaza_l_drFindColumnRow.Table.Columns.Contains(callaza_l_sAttColumnDescription) && callaza_l_drFindColumnRow[callaza_l_sAttColumnDescription].ToString() != "")
                                            callaza_l_sCALLAZAColFindColumnDescription = callaza_l_drFindColumnRow[callaza_l_sAttColumnDescription].ToString();
                                        else
                                            callaza_l_sCALLAZAColFindColumnDescription = callaza_l_drFindColumnRow["ColumnDescription"].ToString();

                                        callaza_l_sboUserObjectMD_FindColumns.ColumnAlias = callaza_l_sCALLAZAColFindColumnAlias;
                                        callaza_l_sboUserObjectMD_FindColumns.ColumnDescription = callaza_l_sCALLAZAColFindColumnDescription;
                                        callaza_l_iIndex++;
                                    }
                                }

                                // Nastaveni Sloupcu ve Form Columns
                                callaza_l_drFormColumns = callaza_l_drTableRow.GetChildRows(callaza_l_sParentFormColumns);
                                if (callaza_l_drFormColumns.Length > 0)
                                {
                                    callaza_l_sboUserObjectMD_FormColumns = callaza_l_sboUserObjectsMD.FormColumns;
                                    callaza_l_iIndex = 0;
                                    foreach (DataRow callaza_l_drFormColumnRow in callaza_l_drFormColumns)
                                    {
                                        if (callaza_l_iIndex > 0)
                                        {
                                            callaza_l_sboUserObjectMD_FormColumns.Add();
                                        }
                                        callaza_l_sboUserObjectMD_FormColumns.SetCurrentLine(callaza_l_iIndex);

                                        callaza_l_sboUserObjectMD_FormColumns.SonNumber = int.Parse(callaza_l_drFormColumnRow["SonNumber"].ToString());
                                        callaza_l_sboUserObjectMD_FormColumns.FormColumnAlias = callaza_l_drFormColumnRow["FormColumnAlias"].ToString();
                                        callaza_l_sboUserObjectMD_FormColumns.FormColumnDescription = callaza_l_drFormColumnRow["FormColumnDescription"].ToString();
                                        if (callaza_l_bMaxVersion)
                                            callaza_l_sboUserObjectMD_FormColumns.Editable = callaza_l_drFormColumnRow["Editable"].ToString() == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                        callaza_l_iIndex++;
                                    }
                                }

                                if (callaza_l_bMaxVersion)
                                {
                                    // Nastaveni Sloupcu ve Manage UDO Tables
                                    callaza_l_drEnhancedFormColumns = callaza_l_drTableRow.GetChildRows(callaza_l_sParentEnhancedFormColumns);
                                    if (callaza_l_drEnhancedFormColumns.Length > 0)
                                    {
                                        callaza_l_sboUserObjectMD_EnhancedFormColumns = callaza_l_sboUserObjectsMD.EnhancedFormColumns;
                                        callaza_l_iIndex = 0;
                                        foreach (DataRow callaza_l_drEnhancedFormColumnRow in callaza_l_drEnhancedFormColumns)
                                        {
                                            if (callaza_l_iIndex > 0)
                                            {
                                                callaza_l_sboUserObjectMD_EnhancedFormColumns.Add();
                                            }
                                            callaza_l_sboUserObjectMD_EnhancedFormColumns.SetCurrentLine(callaza_l_iIndex);

                                            callaza_l_sboUserObjectMD_EnhancedFormColumns.ChildNumber = int.Parse(callaza_l_drEnhancedFormColumnRow["ChildNumber"].ToString());
                                            callaza_l_sboUserObjectMD_EnhancedFormColumns.ColumnAlias = callaza_l_drEnhancedFormColumnRow["ColumnAlias"].ToString();
                                            callaza_l_sboUserObjectMD_EnhancedFormColumns.ColumnDescription = callaza_l_drEnhancedFormColumnRow["ColumnDescription"].ToString();
                                            callaza_l_sboUserObjectMD_EnhancedFormColumns.Editable = callaza_l_drEnhancedFormColumnRow["Editable"].ToString() == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                            callaza_l_sboUserObjectMD_EnhancedFormColumns.ColumnIsUsed = callaza_l_drEnhancedFormColumnRow["ColumnIsUsed"].ToString() == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                            if (callaza_l_drEnhancedFormColumnRow["ColumnNumber"].ToString() != "")
                                            {
                                                callaza_l_sboUserObjectMD_EnhancedFormColumns.ColumnNumber = int.Parse(callaza_l_drEnhancedFormColumnRow["ColumnNumber"].ToString());
                                            }
                                            callaza_l_iIndex++;
                                        }
                                    }
                                }

                                // Modifikace UserObjects v SAP
                                callaza_l_iCode = callaza_l_sboUserObjectsMD.Update();
                                if (callaza_l_iCode == 0)
                                {
                                    if (callaza_l_bEnhancedForm)
                                    {
                                        // The form SRF is rewritten after every successful update
                                        // that has an enhanced form and SRF text.
                                        string callaza_l_sFormSrfError = CALLAZA_m_UpdateFormSrf(callaza_l_sCode, callaza_l_sFormSRF);
                                        if (callaza_l_sFormSrfError != "")
                                        {
                                            callaza_l_bOK = false;
                                            callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sCode + "}" + callaza_i_sDistance + callaza_i_sGenChyba, callaza_i_sDistance);
                                            callaza_l_sProcessMessage = CALLAZA_m_AlignMessage(" (" + callaza_l_sFormSrfError + ")", callaza_i_sDistance);
                                        }
                                        else
                                            callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sCode + "}" + callaza_i_sDistance + callaza_i_sExist, callaza_i_sDistance);
                                    }
                                    else
                                        callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sCode + "}" + callaza_i_sDistance + callaza_i_sExist, callaza_i_sDistance);
                                }
                                else
                                {
                                    // The update failed; the DI last error is logged under
                                    // "CreateUserObjects".
                                    callaza_l_bOK = false;
                                    callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sCode + "}" + callaza_i_sDistance + callaza_i_sGenChyba, callaza_i_sDistance);
                                    CALLAZA_m_ErrorWriteLog("CreateUserObjects");
                                }
                            }
                        }                      
                    }
                    else
                    {
                        // Codes without a prefix are reported as existing without any lookup.
                        callaza_l_sProcessMessage = CALLAZA_m_AlignMessage("{" + callaza_l_sCode + "}" + callaza_i_sDistance + callaza_i_sExist, callaza_i_sDistance);
                    }

                    // Navyseni citace
                    callaza_a_iIncrementCount += 1;
                    // Every Object row counts, prefixed or not, because this step has no condition
                    // column.
                    callaza_l_iIncrementCount = callaza_a_iIncrementCount;

                    CALLAZA_InsertingEventArgs callaza_l_EventArgs = new CALLAZA_InsertingEventArgs(callaza_l_iMaxCounter, callaza_l_iIncrementCount, callaza_l_sInsertingCurrentMessage, callaza_l_sProcessMessage);
                    CALLAZA_m_OnInserting(callaza_l_EventArgs);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception ends the remaining objects; it is rethrown with the step name for
                // the entry point.
                callaza_l_bOK = false;
                CALLAZA_m_ErrorWriteLog("CreateUserObjects");
                throw new Exception("CreateUserObjects" + " :: " + ex.Message);
            }
            finally
            {
                // *** Zruseni objektu ***
                if (callaza_l_sboUserObjectsMD != null)
                {
                    // Releases the last object's metadata object on every exit path.
                    if (Marshal.IsComObject(callaza_l_sboUserObjectsMD)) Marshal.ReleaseComObject(callaza_l_sboUserObjectsMD);
                    callaza_l_sboUserObjectsMD = null;
                }
            }

            return callaza_l_bOK;
        }
        #endregion

        #region *** CALLAZA_m_SetUserObjectType ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Set UserObjectType.
        /// </summary>
        private void CALLAZA_m_SetUserObjectType(UserObjectsMD callaza_a_sboUserObjectsMD, string callaza_a_sObjectType)
        {
            // Case-insensitive and trimmed; only master data and document types are recognised,
            // and others leave the type unset.
            string callaza_l_sType = callaza_a_sObjectType.ToUpper().Trim();
            switch (callaza_l_sType)
            {
                case "BOUD_MASTERDATA":
                    callaza_a_sboUserObjectsMD.ObjectType = BoUDOObjType.boud_MasterData;
                    break;
                case "BOUD_DOCUMENT":
                    callaza_a_sboUserObjectsMD.ObjectType = BoUDOObjType.boud_Document;
                    break;
            }
        }
        #endregion

        #region *** CALLAZA_m_UpdateFormSrf ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Zmena ulozeni Form SRF.
        /// </summary>
        private string CALLAZA_m_UpdateFormSrf(string callaza_a_sCode, string callaza_a_sFormSRF)
        {
            // Empty means success. Otherwise the text comes from the helper's out parameter or
            // from an exception.
            string callaza_l_sErrorDescription = "";

            try
            {
                // Writes the form XML into the NewFormSrf column of the OUDO row with this code.
                // Both values have their quotes doubled inside N'' literals, so Unicode text is
                // kept.
                string callaza_l_sQuery = "UPDATE OUDO SET NewFormSrf=N'" + callaza_a_sFormSRF.Replace("'", "''") + "' WHERE Code=N'" + callaza_a_sCode.Replace("'", "''") + "'";
                callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sQuery, out callaza_l_sErrorDescription);
            }
            catch (System.Exception ex)
            {
                // Nastala chyba a proces nebyl ukoncen uspesne
                callaza_l_sErrorDescription = ex.Message;
            }

            // The caller treats any non-empty text as failure of the object.
            return callaza_l_sErrorDescription;
        }
        #endregion

        #region *** SPECIALNI METODY ***

        #region *** CALLAZA_m_OnInserting ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: OnInserting.
        /// </summary>
        private void CALLAZA_m_OnInserting(CALLAZA_InsertingEventArgs callaza_a_EventArgs)
        {
            // Without subscribers nothing happens. With subscribers the handlers run synchronously
            // on the generating thread before the next item.
            if (callaza_Inserting != null)
            {
                callaza_Inserting(this, callaza_a_EventArgs);
            }
        }
        #endregion

        #region *** CALLAZA_m_AlignMessage ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Nastaví a zarovná ProcessMessage.
        /// </summary>
        private string CALLAZA_m_AlignMessage(string callaza_a_sMessage, string callaza_a_sAlignString)
        {
            // Pads the text before the first separator so the status starts at a fixed column. The
            // result is also written to the log, so every aligned status line is logged from here.
            string callaza_l_sAlignedString = "";
            int callaza_l_iLength = callaza_a_sMessage.Length;
            if (callaza_l_iLength < callaza_i_iProcessMessageWidth)
            {
                // Messages without the separator, such as the line-break-only text or the extra
                // error line, are logged unchanged.
                int callaza_l_iIndex = callaza_a_sMessage.IndexOf(callaza_a_sAlignString, 0);
                if (callaza_l_iIndex > -1)
                {
                    callaza_l_sAlignedString = callaza_a_sMessage.Substring(0, callaza_l_iIndex);
                    // For example, with width 20, "{T1}" + the seven-character separator + a
                    // two-character status is 13 long. The prefix "{T1}" is padded to 4 + 20 - 13
                    // = 11 characters, and the result is exactly 20 long.
                    callaza_l_sAlignedString = callaza_l_sAlignedString.PadRight(callaza_l_iIndex + callaza_i_iProcessMessageWidth - callaza_l_iLength);
                    callaza_l_sAlignedString += callaza_a_sMessage.Substring(callaza_l_iIndex);
                }
                else
                {
                    callaza_l_sAlignedString = callaza_a_sMessage;
                }
            }
            else
            {
                // Messages at or over the width are not cut, only left unpadded.
                callaza_l_sAlignedString = callaza_a_sMessage;
            }

            // Writing here means callers need no separate log call for status lines.
            CALLAZA_m_WriteLog(callaza_l_sAlignedString);

            return callaza_l_sAlignedString;
        }
        #endregion

        #region *** CALLAZA_m_CreateLog ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Create Standard Log File.
        /// </summary>
        private void CALLAZA_m_CreateLog(bool callaza_a_bCreate, ArrayList callaza_a_alVersions)
        {
            // Width of the "Old Version" column in the header.
            int callaza_l_iSpace;
            int callaza_l_iHalf;
            string callaza_l_sErrMsg;

            try
            {
                // Create writes a new file with a header. Append reopens an existing path and
                // writes only a blank separator line.
                if (callaza_a_bCreate)
                {
                    callaza_l_iSpace = 23;
                    // The version list holds old values in its first half and new values in its
                    // second. For example, 10 entries give half 5, so entry 0 pairs with 5 and
                    // entry 4 with 9.
                    callaza_l_iHalf = callaza_a_alVersions.Count / 2;
                    // The Log Files should be placed at this location
                    callaza_i_sLogFile = callaza_i_clsAddOn.CALLAZA_p_ReportsDirectoryPath;
                    callaza_i_sLogFile += "DBGENER";
                    callaza_i_sLogFile += "_" + callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false);
                    callaza_i_sLogFile += "_" + callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentTimeForSQL();
                    callaza_i_sLogFile += ".log";

                    // false means overwrite, so a file with the same name is replaced.
                    callaza_i_strWriter = new StreamWriter(callaza_i_sLogFile, false, System.Text.Encoding.UTF8);

                    callaza_i_strWriter.WriteLine("This Log File        = " + callaza_i_sLogFile);
                    callaza_i_strWriter.WriteLine("Add-on Name          = " + callaza_i_clsAddOn.CALLAZA_p_AddOnName);
                    callaza_i_strWriter.WriteLine("");
                    callaza_i_strWriter.WriteLine("                       " + "Old Version".PadRight(callaza_l_iSpace, ' ') + "New Version");
                    // Entries 0 to 3 are always read, so the list needs at least eight entries.
                    // With fewer, the indexer throws, the catch shows the error and logging is
                    // turned off.
                    callaza_i_strWriter.WriteLine("Add-on               = " + callaza_a_alVersions[0].ToString().PadRight(callaza_l_iSpace, ' ') + callaza_a_alVersions[callaza_l_iHalf].ToString());
                    callaza_i_strWriter.WriteLine("Structure            = " + callaza_a_alVersions[1].ToString().PadRight(callaza_l_iSpace, ' ') + callaza_a_alVersions[1 + callaza_l_iHalf].ToString());
                    callaza_i_strWriter.WriteLine("Stored Procedures    = " + callaza_a_alVersions[2].ToString().PadRight(callaza_l_iSpace, ' ') + callaza_a_alVersions[2 + callaza_l_iHalf].ToString());
                    callaza_i_strWriter.WriteLine("User-Defined Objects = " + callaza_a_alVersions[3].ToString().PadRight(callaza_l_iSpace, ' ') + callaza_a_alVersions[3 + callaza_l_iHalf].ToString());
                    // The Code List row is written only when half exceeds 4, that is with ten or
                    // more entries.
                    if (callaza_l_iHalf > 4)
                    {
                        callaza_i_strWriter.WriteLine("Code List            = " + callaza_a_alVersions[4].ToString().PadRight(callaza_l_iSpace, ' ') + callaza_a_alVersions[4 + callaza_l_iHalf].ToString());
                    }
                    callaza_i_strWriter.WriteLine("");
                    // Company, user and server details come from the live connection, so the
                    // constructor needs a connected company.
                    callaza_i_strWriter.WriteLine("Company Name         = " + callaza_i_sboCompany.CompanyName);
                    callaza_i_strWriter.WriteLine("User SAP             = " + callaza_i_sboCompany.UserName);
                    callaza_i_strWriter.WriteLine("Company Version      = " + callaza_i_sboCompany.Version.ToString());
                    callaza_i_strWriter.WriteLine("");
                    callaza_i_strWriter.WriteLine("Server Type          = " + callaza_i_sboCompany.DbServerType.ToString());
                    callaza_i_strWriter.WriteLine("Server Name          = " + callaza_i_sboCompany.Server);
                    callaza_i_strWriter.WriteLine("User DB              = " + callaza_i_sboCompany.DbUserName);
                    callaza_i_strWriter.WriteLine("UseTrusted           = " + callaza_i_sboCompany.UseTrusted.ToString());
                    callaza_i_strWriter.WriteLine("Database             = " + callaza_i_sboCompany.CompanyDB);
                }
                else
                {
                    // true means append, so an earlier instance's lines stay in place.
                    callaza_i_strWriter = new StreamWriter(callaza_i_sLogFile, true, System.Text.Encoding.UTF8);
                }
                callaza_i_strWriter.WriteLine("");

                // Flushed so the header is on disk even if a later step fails before the log is
                // closed.
                callaza_i_strWriter.Flush();
            }
            catch
            {
                // Nepodarilo se zalozit soubor LOG
                callaza_l_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_CreateLog_01");
                // Zobrazeni chyby
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_l_sErrMsg + callaza_i_sLogFile, 1, "", "", "");
                // A failed open turns logging off for this instance. In the create path the
                // constructor hands "" back, and the next instance creates its own file.
                callaza_i_sLogFile = "";
                callaza_i_strWriter = null;
            }
        }
        #endregion

        #region *** CALLAZA_m_WriteLog ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Write Standard Log File.
        /// </summary>
        private void CALLAZA_m_WriteLog(string callaza_a_sMessage)
        {
            // Lines are buffered and not flushed here. They reach the file when CALLAZA_m_CloseLog
            // flushes and closes.
            try
            {
                // Does nothing when logging is off, so callers never need to check.
                if (callaza_i_strWriter != null)
                {
                    callaza_i_strWriter.WriteLine(callaza_a_sMessage);
                }
            }
            catch
            {
                // Nepodarilo se zapsat do souboru LOG
                string callaza_l_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_WriteLog_01");
                // Zobrazeni chyby
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_l_sErrMsg + callaza_i_sLogFile, 1, "", "", "");
                // A failed write turns logging off. Later messages are then dropped without
                // further message boxes.
                callaza_i_sLogFile = "";
                callaza_i_strWriter = null;
            }
        }
        #endregion

        #region *** CALLAZA_m_ErrorWriteLog ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Write and error Standard Log File.
        /// </summary>
        private void CALLAZA_m_ErrorWriteLog(string callaza_a_sSource)
        {
            // Reads the company's last DI error code and text, which tell most about the Add or
            // Update call just before this one.
            string callaza_l_sErrMsg = "";
            int callaza_l_iErrCode;
            callaza_i_sboCompany.GetLastError(out callaza_l_iErrCode, out callaza_l_sErrMsg);
            // Produces lines such as "CreateUserField :: ErrorCode=<n> Description=<text>" through
            // the normal write path.
            CALLAZA_m_WriteLog(callaza_a_sSource + " :: ErrorCode=" + callaza_l_iErrCode.ToString() + " Description=" + callaza_l_sErrMsg);
        }
        #endregion

        #region *** CALLAZA_m_CloseLog ***
        /// <summary>
        /// CALLAZA_DBGenerSQL :: Close Standard Log File.
        /// </summary>
        private void CALLAZA_m_CloseLog()
        {
            // Called from each entry point's finally block, so the buffered lines are written out
            // at the end of every call.
            try
            {
                if (callaza_i_strWriter != null)
                {
                    // Flushed before closing, so buffered status lines reach the file.
                    callaza_i_strWriter.Flush();
                    callaza_i_strWriter.Close();
                }
            }
            catch
            {
                // Nepodarilo se uzavrit soubor LOG
                string callaza_l_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_CloseLog_01");
                // Zobrazeni chyby
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_l_sErrMsg + callaza_i_sLogFile, 1, "", "", "");
                // A failed close shows the error and turns logging off for this instance.
                callaza_i_sLogFile = "";
                callaza_i_strWriter = null;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
