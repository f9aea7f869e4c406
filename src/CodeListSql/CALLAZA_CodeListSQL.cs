/*
 * Loads code-list rows from an XML file into user tables of the SAP Business One company database,
 * and can empty those tables again. The XSD given at construction decides which tables exist and
 * how their columns are typed. A table is handled only when its name contains one of the add-on's
 * two prefixes. The parameterless overloads read the schema, collect every such table name and
 * pass the list to the list overloads, which do the work. Those build SQL statements as text, run
 * them one at a time through a single Recordset, and raise an Inserting event after each row
 * written and a Deleting event after each table cleared. An optional language check, set through
 * CALLAZA_p_SelectVERLanguage before inserting, decides whether any row is written.
 */
using System;
using System.Data;
using System.Collections;
using SAPbobsCOM;

using CALLAZA.Base.CodeListSql;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.Record;

namespace CALLAZA.Base.CodeListSql
{
    #region EventArgs
    /// <summary>
    /// Progress data for one inserted row. It holds the overall position across all selected tables
    /// and the position inside the current table. The maximum is the total row count of the
    /// selected tables, but the current value counts only rows actually written, so a pass that
    /// skips rows already stored can end below the maximum.
    /// </summary>
    public class CALLAZA_InsertingEventArgs : EventArgs
    {
        private long callaza_i_lInsertingProgressMaxValue = 0;
        private long callaza_i_lInsertingProgressCurrentValue = 0;
        private long callaza_i_lInsertingTableRowsCount = 0;
        private long callaza_i_lInsertingTableCurrentRow = 0;
        private string callaza_i_sInsertingCurrentTable = "";
        private string callaza_i_sProcessMessage = "";


        /// <summary>
        /// Passes zero as the table row count and current row to the full constructor, then sets
        /// the message. The insert pass in this file calls only the five-argument constructor, so
        /// its events always carry an empty message.
        /// </summary>
        public CALLAZA_InsertingEventArgs(long callaza_a_lInsertingProgressMaxValue
                                           , long callaza_a_lInsertingProgressCurrentValue
                                           , string callaza_a_sInsertingCurrentTable
                                           , string callaza_a_sProcessMessage)
            : this(callaza_a_lInsertingProgressMaxValue, callaza_a_lInsertingProgressCurrentValue, callaza_a_sInsertingCurrentTable, 0, 0)
        {
            callaza_i_sProcessMessage = callaza_a_sProcessMessage;
        }

        /// <summary>
        /// The process message keeps its empty initial value on this path.
        /// </summary>
        public CALLAZA_InsertingEventArgs(long callaza_a_lInsertingProgressMaxValue
                                           , long callaza_a_lInsertingProgressCurrentValue
                                           , string callaza_a_sInsertingCurrentTable
                                           , long callaza_a_lInsertingTableRowsCount
                                           , long callaza_a_lInsertingTableCurrentRow)
        {
            callaza_i_lInsertingProgressMaxValue = callaza_a_lInsertingProgressMaxValue;
            callaza_i_lInsertingProgressCurrentValue = callaza_a_lInsertingProgressCurrentValue;
            callaza_i_sInsertingCurrentTable = callaza_a_sInsertingCurrentTable;
            callaza_i_lInsertingTableRowsCount = callaza_a_lInsertingTableRowsCount;
            callaza_i_lInsertingTableCurrentRow = callaza_a_lInsertingTableCurrentRow;
        }

        public long CALLAZA_p_InsertingProgressMaxValue
        {
            get { return callaza_i_lInsertingProgressMaxValue; }
        }
        public long CALLAZA_p_InsertingProgressCurrentValue
        {
            get { return callaza_i_lInsertingProgressCurrentValue; }
        }
        public string CALLAZA_p_InsertingCurrentTable
        {
            get { return callaza_i_sInsertingCurrentTable; }
        }
        public long CALLAZA_p_InsertingTableRowsCount
        {
            get { return callaza_i_lInsertingTableRowsCount; }
        }
        public long CALLAZA_p_InsertingTableCurrentRow
        {
            get { return callaza_i_lInsertingTableCurrentRow; }
        }
        public string CALLAZA_p_ProcessMessage
        {
            get { return callaza_i_sProcessMessage; }
        }
    }

    /// <summary>
    /// Progress data for table deletion, which counts in whole tables. The maximum is the number of
    /// selected tables. The current value is the 1-based position of the table just cleared. For
    /// example, with three tables it goes 1, 2, 3.
    /// </summary>
    public class CALLAZA_DeletingEventArgs : EventArgs
    {
        private long callaza_i_lDeletingProgressMaxValue = 0;
        private long callaza_i_lDeletingProgressCurrentValue = 0;
        private string callaza_i_sDeletingCurrentTable = "";


        public CALLAZA_DeletingEventArgs(long callaza_a_lDeletingProgressMaxValue
                                           , long callaza_a_lDeletingProgressCurrentValue
                                           , string callaza_a_sDeletingCurrentTable)
        {
            callaza_i_lDeletingProgressMaxValue = callaza_a_lDeletingProgressMaxValue;
            callaza_i_lDeletingProgressCurrentValue = callaza_a_lDeletingProgressCurrentValue;
            callaza_i_sDeletingCurrentTable = callaza_a_sDeletingCurrentTable;
        }

        public long CALLAZA_p_DeletingProgressMaxValue
        {
            get { return callaza_i_lDeletingProgressMaxValue; }
        }
        public long CALLAZA_p_DeletingProgressCurrentValue
        {
            get { return callaza_i_lDeletingProgressCurrentValue; }
        }
        public string CALLAZA_p_DeletingCurrentTable
        {
            get { return callaza_i_sDeletingCurrentTable; }
        }
    }

    public delegate void callaza_InsertingEventHandler(object sender, CALLAZA_InsertingEventArgs e);
    public delegate void callaza_DeletingEventHandler(object sender, CALLAZA_DeletingEventArgs e);
    #endregion

    /// <summary>
    /// One instance is bound to one add-on, one company connection and one XSD path for its whole
    /// life, and each insert call names its own XML file. The result of an insert pass is left in
    /// instance fields that the caller reads through properties afterwards, so overlapping passes
    /// on the same instance would overwrite each other's results.
    /// </summary>
    public class CALLAZA_CodeListSQL
    {
        /// <summary>
        /// Chooses how CALLAZA_m_GetProgressMaxValue counts: by rows for Insert, by tables for
        /// Delete.
        /// </summary>
        private enum callaza_EnumSqlOperation
        {
            Insert = 0,
            Delete = 1
        }

        private CALLAZA_AddOn callaza_i_clsAddOn = null;
        private Company callaza_i_sboCompany;
        /// <summary>
        /// Reset to false at the start of every insert pass, and set to true only when the pass
        /// reaches its end.
        /// </summary>
        private bool callaza_i_bInsertCodeListOK = false;
        /// <summary>
        /// Replaced only when the language check passes and is never cleared at the start of a
        /// pass. After a failed check it still holds the record from an earlier pass on this
        /// instance, or null if there was none.
        /// </summary>
        private CALLAZA_Record callaza_i_clsUpdateVERRecord = null;

        /// <summary>
        /// The add-on must not be null, because its prefixes are read here. They are copied once,
        /// so later changes on the add-on object do not reach this instance.
        /// </summary>
        public CALLAZA_CodeListSQL(CALLAZA_AddOn callaza_a_clsAddOn
                                    , Company callaza_a_sboCompany
                                    , string callaza_a_sCodeListPathAndNameXSD)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;
            callaza_i_sboCompany = callaza_a_sboCompany;
            callaza_i_sPrefixNamespace = callaza_i_clsAddOn.CALLAZA_p_PrefixNamespace ;
			callaza_i_sPrefixNamespace2 = callaza_i_clsAddOn.CALLAZA_p_PrefixNamespace2 ;
            callaza_i_sCodeListPathAndNameXSD = callaza_a_sCodeListPathAndNameXSD;
        }

        #region EventHandler
        /// <summary>
        /// Raised synchronously on the calling thread between two INSERT statements. A handler that
        /// throws stops the pass.
        /// </summary>
        public event callaza_InsertingEventHandler callaza_Inserting;
        public event callaza_DeletingEventHandler callaza_Deleting;
        #endregion

        #region Properties

        //######################################################################################

        private string callaza_i_sPrefixNamespace = "";
        /// <summary>
        /// When this is empty, every prefix filter in the class ignores it, and only the first
        /// prefix selects tables.
        /// </summary>
        private string callaza_i_sPrefixNamespace2 = "";
        private string callaza_i_sCodeListPathAndNameXSD = "";
        /// <summary>
        /// Used both as the key for looking up message texts and as the form name for the message
        /// boxes.
        /// </summary>
        private string callaza_i_sBaseFormName = "CALLAZA_CodeListSQL";

        /// <summary>
        /// The query text run through CALLAZA_m_GetDataTable. It must return exactly one row, with
        /// the columns "ln", "Code" and "pk".
        /// </summary>
        private string callaza_i_sSelectVERLanguage = "";

        /// <summary>
        /// Holds the text of the last message shown. Nothing in this class reads it back.
        /// </summary>
        private string callaza_i_sErrMsg = String.Empty;

        /// <summary>
        /// Set only when the language check passes, and, like the VER record, never reset, so it
        /// keeps an earlier pass's value after a failed check.
        /// </summary>
        private string callaza_i_sImportedCodeListLng = "";

        public string CALLAZA_p_SelectVERLanguage
        {
            set { callaza_i_sSelectVERLanguage = value; }
        }

        /// <summary>
        /// True only after the last insert pass got past the language check.
        /// </summary>
        public bool CALLAZA_p_InsertCodeListOK
        {
            get { return callaza_i_bInsertCodeListOK; }
        }

        /// <summary>
        /// Built with Code and Name both taken from the query's "Code" column, U_CALLAZA_VER from
        /// "pk", U_CALLAZA_LNGM from the file language and U_CALLAZA_VRCL from the file version.
        /// </summary>
        public CALLAZA_Record CALLAZA_p_UpdateVERRecord
        {
            get { return callaza_i_clsUpdateVERRecord; }
        }

        public string CALLAZA_p_ImportedCodeListLng
        {
            get { return callaza_i_sImportedCodeListLng; }
        }


        //######################################################################################

        #endregion

        #region Public

        //######################################################################################

        public void CALLAZA_m_InsertCodeListToSQL(string callaza_a_sCodeListPathAndNameXML)
        {
            ArrayList callaza_loc_alTablesToInsert = new ArrayList();

            try
            {                
                DataSet callaza_loc_ds = new DataSet();

                // Only the schema is read here. Its table list is enough to collect names, and the
                // data file is not needed until the list overload runs.
                callaza_loc_ds.ReadXmlSchema(callaza_i_sCodeListPathAndNameXSD); 

                foreach (DataTable callaza_loc_dt in callaza_loc_ds.Tables)
                {
                    // A table passes when its name contains the first prefix anywhere, or, when
                    // the second prefix is not empty, contains that one. With prefixes "ABC" and
                    // "XYZ", "XYZ_ITEM" passes through the second test and "OTHER" is skipped. The
                    // same test is repeated in every loop of this class.
                    if (callaza_loc_dt.TableName.IndexOf(callaza_i_sPrefixNamespace) == -1 )
					{
						if ( !(callaza_i_sPrefixNamespace2 != "" ? callaza_loc_dt.TableName.IndexOf(callaza_i_sPrefixNamespace2) != -1 : false) )
						{
							continue;
						}
					}

					callaza_loc_alTablesToInsert.Add(callaza_loc_dt.TableName);									
                }

                // The list overload builds its own DataSet from the schema again, so this one is
                // released before that call.
                callaza_loc_ds.Dispose(); callaza_loc_ds = null;


                // Because every table found here is on the list, every prefixed table of the
                // schema is loaded.
                CALLAZA_m_InsertCodeListToSQL(callaza_a_sCodeListPathAndNameXML, callaza_loc_alTablesToInsert);

            }
            catch (Exception ex)
            {
                throw(ex);
            }
            finally
            {
                // Forces a full collection after every call, on success and on failure alike.
                GC.Collect();
            }
        }



        /// <summary>
        /// Works only on tables that appear in the schema, pass the prefix filter and are named in
        /// the list. Names on the list that are not in the schema are ignored. Tables are processed
        /// in schema order, not in list order.
        /// </summary>
        public void CALLAZA_m_InsertCodeListToSQL(string callaza_a_sCodeListPathAndNameXML
                                        , ArrayList callaza_a_alTablesToInsert)
       {
           long callaza_loc_lInsertingProgressMaxValue = 0;
           long callaza_loc_lInsertingProgressCurrentValue = 0;

           string callaza_loc_sSqlCode = "";
           string callaza_loc_sSqlCode2 = "";
           string callaza_loc_sSelectCommand = "";

           CALLAZA_DataSupply callaza_loc_clsDataSupply  = null;
           

           bool callaza_loc_bHaveFlag = false;

           bool callaza_loc_bVerOK = false;

           string callaza_loc_sCurrentTableName = "";
           string callaza_loc_sSqlHeader = "";

           long callaza_loc_lInsertingTableRowsCount = 0;
           long callaza_loc_lInsertingTableCurrentRow= 0;

           Recordset callaza_loc_oRecordset = null;


           DataSet callaza_loc_dsCodeList = new DataSet();

           // Cleared before any work, so an exception or a failed language check leaves it false.
           callaza_i_bInsertCodeListOK = false;

           try
           {
               // Reading the schema first gives the columns their XSD types before ReadXml fills
               // the rows. CALLAZA_m_GetValueFromColumn chooses quoting by those types.
               callaza_loc_dsCodeList.ReadXmlSchema(callaza_i_sCodeListPathAndNameXSD);
           
               callaza_loc_dsCodeList.ReadXml( callaza_a_sCodeListPathAndNameXML);

               // The maximum is computed up front from every row of every selected table,
               // including rows that will later be skipped as already stored.
               callaza_loc_lInsertingProgressMaxValue = CALLAZA_m_GetProgressMaxValue( callaza_loc_dsCodeList
                                                                                    , callaza_a_alTablesToInsert
                                                                                    , callaza_EnumSqlOperation.Insert);

               // One Recordset serves every INSERT of the pass and is released in the finally
               // block.
               callaza_loc_oRecordset = (Recordset)callaza_i_sboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

               // The language check runs only when a query was set through
               // CALLAZA_p_SelectVERLanguage. With no query set, loading proceeds without any
               // check.
               if (callaza_i_sSelectVERLanguage != "")
               {
                   string callaza_loc_sLanguageAddOn = "";
                   string callaza_loc_sLanguageMultilingual = "";
                   string callaza_loc_sVersion = "";

                   // Zero or several result rows both end in message 01 and no insert.
                   DataTable callaza_loc_dtVER = callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_i_sSelectVERLanguage);

                   if (callaza_loc_dtVER.Rows.Count == 1)
                   {
                       // The add-on language. When it is empty, any file language is accepted.
                       callaza_loc_sLanguageAddOn = callaza_loc_dtVER.Rows[0]["ln"].ToString();
                       
                       if (callaza_loc_dsCodeList.Tables.Contains("CodeList"))
                       {
                           if (callaza_loc_dsCodeList.Tables["CodeList"].Columns.Contains("LngSpec") && callaza_loc_dsCodeList.Tables["CodeList"].Rows.Count > 0)
                           {
                               // The file language comes from the first row of the CodeList table.
                               // A missing table, a missing LngSpec column, no rows or an empty
                               // value all lead to message 02.
                               callaza_loc_sLanguageMultilingual = callaza_loc_dsCodeList.Tables["CodeList"].Rows[0]["LngSpec"].ToString();

                               if (callaza_loc_sLanguageMultilingual != "")
                               {
                                   // With add-on language "es", a file marked "es" passes and one
                                   // marked "en" fails with message 03. With an empty add-on
                                   // language, a file marked "en" passes.
                                   if (callaza_loc_sLanguageMultilingual == callaza_loc_sLanguageAddOn || callaza_loc_sLanguageAddOn == "")
                                   {
                                       if (callaza_loc_dsCodeList.Tables["CodeList"].Columns.Contains("Version"))
                                       {
                                           // Version is optional. Without the column,
                                           // U_CALLAZA_VRCL is set to an empty text.
                                           callaza_loc_sVersion = callaza_loc_dsCodeList.Tables["CodeList"].Rows[0]["Version"].ToString();
                                       }


                                       // Only prepares the VER record for the caller through
                                       // CALLAZA_p_UpdateVERRecord. Nothing is saved here.
                                       callaza_i_clsUpdateVERRecord = new CALLAZA_Record(callaza_i_clsAddOn.CALLAZA_p_SboCompany, "CALLAZA_VER");
                                       callaza_i_clsUpdateVERRecord.CALLAZA_p_Code = callaza_loc_dtVER.Rows[0]["Code"].ToString();
                                       callaza_i_clsUpdateVERRecord.CALLAZA_p_Name = callaza_i_clsUpdateVERRecord.CALLAZA_p_Code;
                                       callaza_i_clsUpdateVERRecord.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VER", callaza_loc_dtVER.Rows[0]["pk"].ToString());
                                       callaza_i_clsUpdateVERRecord.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_LNGM", callaza_loc_sLanguageMultilingual);
                                       callaza_i_clsUpdateVERRecord.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VRCL", callaza_loc_sVersion);

                                       callaza_i_sImportedCodeListLng = callaza_loc_sLanguageMultilingual;


                                       callaza_loc_bVerOK = true;
                                   }
                                   else
                                   {
                                       callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_InsertCodeListToSQL_03");
                                       // The message placeholder %par1% receives the add-on
                                       // language, not the file language.
                                       callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_loc_sLanguageAddOn);
                                       callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_i_sErrMsg, 1, "", "", "");
                                   }
                               }
                               else
                               {
                                   callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_InsertCodeListToSQL_02");
                                   callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_i_sErrMsg, 1, "", "", "");
                               }
                           }
                           else
                           {
                               callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_InsertCodeListToSQL_02");
                               callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_i_sErrMsg, 1, "", "", "");
                           }
                       }
                       else
                       {
                           callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_InsertCodeListToSQL_02");
                           callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_i_sErrMsg, 1, "", "", "");
                       }
                   }
                   else
                   {
                       callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_InsertCodeListToSQL_01");
                       callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, callaza_i_sErrMsg, 1, "", "", "");
                   }
               }
               else
               {
                   callaza_loc_bVerOK = true;
               }

               // When the check fails, the method returns normally with CALLAZA_p_InsertCodeListOK
               // still false, so callers must read that flag rather than rely on an exception.
               if (callaza_loc_bVerOK)
               {
                   // Tables are visited in schema order. The list only decides membership.
                   foreach (DataTable callaza_loc_dtTable in callaza_loc_dsCodeList.Tables)
                   {
                       if (callaza_loc_dtTable.TableName.IndexOf(callaza_i_sPrefixNamespace) == -1)
                       {
                           if (!(callaza_i_sPrefixNamespace2 != "" ? callaza_loc_dtTable.TableName.IndexOf(callaza_i_sPrefixNamespace2) != -1 : false))
                           {
                               continue;
                           }
                       }

                       if ( callaza_a_alTablesToInsert.Contains(callaza_loc_dtTable.TableName) )
                       {
                           // The header depends only on the table's columns, so it is built once
                           // and each row's VALUES part is appended to it.
                           callaza_loc_sSqlHeader = CALLAZA_m_GetSqlInsertHeader(callaza_loc_dtTable);

                           callaza_loc_sCurrentTableName = callaza_loc_dtTable.TableName;
                           // The row count sent in the events includes rows that may be skipped,
                           // so the per-table position can also end below this count.
                           callaza_loc_lInsertingTableRowsCount = callaza_loc_dtTable.Rows.Count;
                           callaza_loc_lInsertingTableCurrentRow = 0;

                           // Comprobar si la plantilla tiene el campo para el flag para discriminar la codificación del addon

                           // The previous table's DataSupply is disposed before the next one
                           // is read. The last one is disposed in the finally block.
                           if (callaza_loc_clsDataSupply != null)
                           {
                               callaza_loc_clsDataSupply.Dispose();
                               callaza_loc_clsDataSupply = null;
                           }

                           // The first prefix's flag column is checked before the second prefix's.
                           // The stored keys loaded here are the rows whose flag column holds
                           // 'DFD', selected by CALLAZA_m_GetSqlSelectCommand.
                           if (callaza_loc_dtTable.Columns.Contains("U_" + callaza_i_sPrefixNamespace + "CALLAZA"))
                           {
                               callaza_loc_bHaveFlag = true;

                               callaza_loc_sSelectCommand = CALLAZA_m_GetSqlSelectCommand(callaza_loc_dtTable
                                                                                     , "U_" + callaza_i_sPrefixNamespace + "CALLAZA"
                                                                                     , "DFD");

                               callaza_loc_clsDataSupply = callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_loc_sSelectCommand);
                           }
                           else if (callaza_i_sPrefixNamespace2 != "" && callaza_loc_dtTable.Columns.Contains("U_" + callaza_i_sPrefixNamespace2 + "CALLAZA"))
                           {
                               callaza_loc_bHaveFlag = true;

                               callaza_loc_sSelectCommand = CALLAZA_m_GetSqlSelectCommand(callaza_loc_dtTable
                                                                                     , "U_" + callaza_i_sPrefixNamespace2 + "CALLAZA"
                                                                                     , "DFD");

                               callaza_loc_clsDataSupply = callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_loc_sSelectCommand);
   
                           }
                           else
                           {
                               // Without a flag column, no existence check is made and every row
                               // of the table is inserted.
                               callaza_loc_bHaveFlag = false;
                               callaza_loc_sSelectCommand = "";
                               callaza_loc_clsDataSupply = null;
                           }

                           foreach (DataRow callaza_loc_drRow in callaza_loc_dtTable.Rows)
                           {
                               // CALLAZA_m_ExistRecord runs only when a flag column was found, and
                               // in that case the DataSupply was just assigned, so it is never
                               // handed a null.
                               if ((!callaza_loc_bHaveFlag) ||
                                   (callaza_loc_bHaveFlag && !CALLAZA_m_ExistRecord(ref callaza_loc_clsDataSupply, callaza_loc_dtTable, callaza_loc_drRow)))
                               {
                                   callaza_loc_sSqlCode2 = CALLAZA_m_GetSqlInsertValues(callaza_loc_drRow);

                                   // For example, header "INSERT INTO [@ABC_ITEM] ( [Code],
                                   // [Name])" plus " VALUES ( N'A1', N'First')" gives one complete
                                   // statement.
                                   callaza_loc_sSqlCode = callaza_loc_sSqlHeader + callaza_loc_sSqlCode2;

                                   // A failing statement throws out of the loop at once. Rows
                                   // written before it remain, the OK flag stays false, and the
                                   // exception reaches the caller after the finally block has run.
                                   callaza_loc_oRecordset.DoQuery(callaza_loc_sSqlCode);

                                   // Both counters advance only for rows actually inserted.
                                   callaza_loc_lInsertingTableCurrentRow ++;

                                   callaza_loc_lInsertingProgressCurrentValue ++;

                                   CALLAZA_InsertingEventArgs callaza_loc_eInsertingArgs = new CALLAZA_InsertingEventArgs(callaza_loc_lInsertingProgressMaxValue
                                                                                                                , callaza_loc_lInsertingProgressCurrentValue
                                                                                                                , callaza_loc_sCurrentTableName
                                                                                                                , callaza_loc_lInsertingTableRowsCount
                                                                                                                , callaza_loc_lInsertingTableCurrentRow);                                       

                                   // The event is raised after the INSERT, so a handler sees the
                                   // row already written.
                                   CALLAZA_m_OnInserting(callaza_loc_eInsertingArgs);
                               }
                           }
                       }
                   }

                   // Also set when no table matched the list, so true means the pass completed,
                   // not that rows were written.
                   callaza_i_bInsertCodeListOK = true;
               }

           }
           catch (Exception ex)
           {
               throw(ex);
           }
           finally
           {
               // Releases everything the pass held: the DataSet, the last DataSupply and the COM
               // Recordset.
               callaza_loc_dsCodeList.Dispose();callaza_loc_dsCodeList = null;

			   if (callaza_loc_clsDataSupply != null)
			   {
				   callaza_loc_clsDataSupply.Dispose();
			   }

               // Releasing the runtime wrapper frees the Recordset's COM object without waiting
               // for garbage collection.
               if (callaza_loc_oRecordset != null && System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_oRecordset)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_oRecordset);

               GC.Collect();
           }
        }



        /// <summary>
        /// Empties every prefixed table of the schema completely, with one DELETE without a WHERE
        /// clause per table.
        /// </summary>
        public void CALLAZA_m_DeleteCodeListFromSQL()
        {
            ArrayList callaza_loc_alTablesToDelete = new ArrayList();

            try
            {
                DataSet callaza_loc_ds = new DataSet();

                callaza_loc_ds.ReadXmlSchema(callaza_i_sCodeListPathAndNameXSD);

                foreach (DataTable callaza_loc_dt in callaza_loc_ds.Tables)
                {
                    if (callaza_loc_dt.TableName.IndexOf(callaza_i_sPrefixNamespace) == -1)
					{
						if ( !(callaza_i_sPrefixNamespace2 != "" ? callaza_loc_dt.TableName.IndexOf(callaza_i_sPrefixNamespace2) != -1 : false) )
						{
							continue;
						}
					}

                    callaza_loc_alTablesToDelete.Add(callaza_loc_dt.TableName);
                }

                callaza_loc_ds.Dispose(); callaza_loc_ds = null;


                CALLAZA_m_DeleteCodeListFromSQL(callaza_loc_alTablesToDelete);

            }
            catch (Exception ex)
            {
                throw(ex);
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Like the parameterless overload, but passes the field name and flag on, so that tables
        /// having that field lose only the rows whose field holds the flag.
        /// </summary>
        public void CALLAZA_m_DeleteCodeListFromSQL(string callaza_a_sUserFieldName
                                                , string callaza_a_sOnlyWithFlag)
        {
            ArrayList callaza_loc_alTablesToDelete = new ArrayList();

            try
            {
                DataSet callaza_loc_ds = new DataSet();

                callaza_loc_ds.ReadXmlSchema(callaza_i_sCodeListPathAndNameXSD);

                foreach (DataTable callaza_loc_dt in callaza_loc_ds.Tables)
                {
                    if (callaza_loc_dt.TableName.IndexOf(callaza_i_sPrefixNamespace) == -1)
					{
						if ( !(callaza_i_sPrefixNamespace2 != "" ? callaza_loc_dt.TableName.IndexOf(callaza_i_sPrefixNamespace2) != -1 : false) )
						{
							continue;
						}
					}

                    callaza_loc_alTablesToDelete.Add(callaza_loc_dt.TableName);
                }

                callaza_loc_ds.Dispose(); callaza_loc_ds = null;


                CALLAZA_m_DeleteCodeListFromSQL(callaza_loc_alTablesToDelete
                                                , callaza_a_sUserFieldName
                                                , callaza_a_sOnlyWithFlag);

            }
            catch (Exception ex)
            {
                throw(ex);
            }
            finally
            {
                GC.Collect();
            }
        }


        /// <summary>
        /// The statements depend only on table names, so only the schema is read and no XML data
        /// file is needed.
        /// </summary>
        public void CALLAZA_m_DeleteCodeListFromSQL(ArrayList callaza_a_alTablesToDelete)
        {
            long callaza_loc_lDeletingProgressMaxValue = 0;
            long callaza_loc_lDeletingProgressCurrentValue = 0;

            string callaza_loc_sSqlCode = "";

            string callaza_loc_sCurrentTableName = "";

            DataSet callaza_loc_dsCodeList = new DataSet();

            Recordset callaza_loc_oRecordset = null;

            try
            {
                callaza_loc_dsCodeList.ReadXmlSchema(callaza_i_sCodeListPathAndNameXSD);

                // For deletion the maximum is the number of selected tables, one step each.
                callaza_loc_lDeletingProgressMaxValue = CALLAZA_m_GetProgressMaxValue(callaza_loc_dsCodeList
                                                                                    , callaza_a_alTablesToDelete
                                                                                    , callaza_EnumSqlOperation.Delete);

                callaza_loc_oRecordset = (Recordset)callaza_i_sboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);


                foreach (DataTable callaza_loc_dtTable in callaza_loc_dsCodeList.Tables)
                {
                    if (callaza_loc_dtTable.TableName.IndexOf(callaza_i_sPrefixNamespace) == -1)
                    {
                        if (!(callaza_i_sPrefixNamespace2 != "" ? callaza_loc_dtTable.TableName.IndexOf(callaza_i_sPrefixNamespace2) != -1 : false))
                        {
                            continue;
                        }
                    }

                    if (callaza_a_alTablesToDelete.Contains(callaza_loc_dtTable.TableName))
                    {
                        callaza_loc_sCurrentTableName = callaza_loc_dtTable.TableName;

                        // Several schema tables that cut to the same name each send a DELETE to
                        // the same table. For example, "ABCITEM_1" and "ABCITEM_2" both target
                        // [@ABCITEM], and the second statement finds it already empty.
                        callaza_loc_sSqlCode = CALLAZA_m_GetSqlDeleteCommand(callaza_loc_dtTable);

                        // Each DELETE runs on its own. When one fails, tables cleared before it
                        // stay empty and the exception propagates.
                        callaza_loc_oRecordset.DoQuery(callaza_loc_sSqlCode);

                        callaza_loc_lDeletingProgressCurrentValue++;

                        CALLAZA_DeletingEventArgs callaza_loc_eDeletingArgs = new CALLAZA_DeletingEventArgs(callaza_loc_lDeletingProgressMaxValue
                                                                                                     , callaza_loc_lDeletingProgressCurrentValue
                                                                                                     , callaza_loc_sCurrentTableName);                      

                        CALLAZA_m_OnDeleting(callaza_loc_eDeletingArgs);  
                    }
                }


            }
            catch (Exception ex)
            {
                throw(ex);
            }
            finally
            {
                callaza_loc_dsCodeList.Dispose(); callaza_loc_dsCodeList = null;

                if (callaza_loc_oRecordset != null && System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_oRecordset)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_oRecordset);

                GC.Collect();
            }
        }



        /// <summary>
        /// A table whose schema has no column named callaza_a_sUserFieldName is emptied completely.
        /// Only tables that have the column are filtered by the flag.
        /// </summary>
        public void CALLAZA_m_DeleteCodeListFromSQL(ArrayList callaza_a_alTablesToDelete
                                                 , string callaza_a_sUserFieldName
                                                 , string callaza_a_sOnlyWithFlag)
        {
            long callaza_loc_lDeletingProgressMaxValue = 0;
            long callaza_loc_lDeletingProgressCurrentValue = 0;

            string callaza_loc_sSqlCode = "";

            string callaza_loc_sCurrentTableName = "";

            DataSet callaza_loc_dsCodeList = new DataSet();

            Recordset callaza_loc_oRecordset = null;

            try
            {
                callaza_loc_dsCodeList.ReadXmlSchema(callaza_i_sCodeListPathAndNameXSD);

                callaza_loc_lDeletingProgressMaxValue = CALLAZA_m_GetProgressMaxValue(callaza_loc_dsCodeList
                                                                                    , callaza_a_alTablesToDelete
                                                                                    , callaza_EnumSqlOperation.Delete);

                callaza_loc_oRecordset = (Recordset)callaza_i_sboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);


                foreach (DataTable callaza_loc_dtTable in callaza_loc_dsCodeList.Tables)
                {
                    if (callaza_loc_dtTable.TableName.IndexOf(callaza_i_sPrefixNamespace) == -1)
                    {
                        if (!(callaza_i_sPrefixNamespace2 != "" ? callaza_loc_dtTable.TableName.IndexOf(callaza_i_sPrefixNamespace2) != -1 : false))
                        {
                            continue;
                        }
                    }

                    if (callaza_a_alTablesToDelete.Contains(callaza_loc_dtTable.TableName))
                    {
                        callaza_loc_sCurrentTableName = callaza_loc_dtTable.TableName;

                        // Whether a WHERE clause is added is decided from the schema columns, not
                        // from the database table.
                        callaza_loc_sSqlCode = CALLAZA_m_GetSqlDeleteCommand(callaza_loc_dtTable
                                                                         , callaza_a_sUserFieldName
                                                                         , callaza_a_sOnlyWithFlag);

                        callaza_loc_oRecordset.DoQuery(callaza_loc_sSqlCode);

                        callaza_loc_lDeletingProgressCurrentValue++;

                        CALLAZA_DeletingEventArgs callaza_loc_eDeletingArgs = new CALLAZA_DeletingEventArgs(callaza_loc_lDeletingProgressMaxValue
                                                                                                     , callaza_loc_lDeletingProgressCurrentValue
                                                                                                     , callaza_loc_sCurrentTableName);

                        CALLAZA_m_OnDeleting(callaza_loc_eDeletingArgs);
                    }
                }


            }
            catch (Exception ex)
            {
                throw(ex);
            }
            finally
            {
                callaza_loc_dsCodeList.Dispose(); callaza_loc_dsCodeList = null;

                if (callaza_loc_oRecordset != null && System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_oRecordset)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_oRecordset);

                GC.Collect();
            }
        }
        //######################################################################################

        #endregion


        #region Private

        //######################################################################################

        private void CALLAZA_m_OnInserting(CALLAZA_InsertingEventArgs callaza_EventArgs)
        {
            // Raised only when at least one handler is attached. With none, progress is silently
            // dropped.
            if (callaza_Inserting != null)
            {
                callaza_Inserting(this, callaza_EventArgs);
            }
        }

        private void CALLAZA_m_OnDeleting(CALLAZA_DeletingEventArgs callaza_EventArgs)
        {
            if (callaza_Deleting != null)
            {
                callaza_Deleting(this, callaza_EventArgs);
            }
        }

        /// <summary>
        /// Builds a SQL Server CONVERT with style 120, which reads 'yyyy-MM-dd HH:mm:ss', so the
        /// time part is kept to the second.
        /// </summary>
        private string CALLAZA_m_ConvertToSqlDateTime(DateTime callaza_a_dtDateTime)
        {           
            string callaza_loc_sRetVal = callaza_a_dtDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            callaza_loc_sRetVal = "CONVERT(DATETIME,'" + callaza_loc_sRetVal + "',120)";
            return callaza_loc_sRetVal;
        }


        /// <summary>
        /// Style 112 reads 'yyyyMMdd', so any time of day is dropped and the value becomes midnight
        /// of that date.
        /// </summary>
        private string CALLAZA_m_ConvertToSqlDate(DateTime callaza_a_dtDateTime)
        {
            string callaza_loc_sRetVal = callaza_a_dtDateTime.ToString("yyyyMMdd");
            callaza_loc_sRetVal = "CONVERT(DATETIME,'" + callaza_loc_sRetVal + "',112)";
            return callaza_loc_sRetVal;
        }


        /// <summary>
        /// With two selected tables of 10 and 5 rows, an Insert gives 15 and a Delete gives 2. Only
        /// tables that also pass the prefix filter are counted, matching the loops that do the
        /// work.
        /// </summary>
        private long CALLAZA_m_GetProgressMaxValue(DataSet callaza_a_dsCodeList
                                                , ArrayList callaza_a_alTablesToProcessing
                                                , callaza_EnumSqlOperation callaza_a_SqlOperation)
        {
            long callaza_loc_lRetVal = 0;

            foreach (DataTable callaza_loc_dtTable in callaza_a_dsCodeList.Tables)
            {
                if (callaza_loc_dtTable.TableName.IndexOf(callaza_i_sPrefixNamespace) == -1)
                {
                    if (!(callaza_i_sPrefixNamespace2 != "" ? callaza_loc_dtTable.TableName.IndexOf(callaza_i_sPrefixNamespace2) != -1 : false))
                    {
                        continue;
                    }
                }

                if (callaza_a_alTablesToProcessing.Contains(callaza_loc_dtTable.TableName))
                {
                    if (callaza_a_SqlOperation == callaza_EnumSqlOperation.Insert)
                    {
                        callaza_loc_lRetVal = callaza_loc_lRetVal + callaza_loc_dtTable.Rows.Count;
                    }
                    else if (callaza_a_SqlOperation == callaza_EnumSqlOperation.Delete)
                    {
                        callaza_loc_lRetVal = callaza_loc_lRetVal + 1;
                    }
                    
                }
            }

            return callaza_loc_lRetVal;
        }




        private string CALLAZA_m_GetSqlInsertHeader(DataTable callaza_a_dtCodeList)
        {
            String q = "";

            try
            {                
                string callaza_loc_sTableName = callaza_a_dtCodeList.TableName;
                // The SQL table name is the schema table name cut at its last underscore, then
                // given the "@" mark used for Business One user tables.
                CALLAZA_m_GetValidTableName(ref callaza_loc_sTableName);

                q = "INSERT INTO [@" + callaza_loc_sTableName + "] (";


                // Columns are listed in DataTable order, which is the same order
                // CALLAZA_m_GetSqlInsertValues walks, so names and values line up.
                foreach (DataColumn callaza_loc_dcColumn in callaza_a_dtCodeList.Columns)
                {
                    // The position test closes the list with ")" after the last column instead of
                    // a comma. A table with no columns leaves the list unclosed.
                    if (callaza_a_dtCodeList.Columns.IndexOf(callaza_loc_dcColumn.ColumnName) < callaza_a_dtCodeList.Columns.Count-1)
                    {
                        q = q + " [" + callaza_loc_dcColumn.ColumnName + "],";
                    }
                    else
                    {
                        q = q + " [" + callaza_loc_dcColumn.ColumnName + "])";
                    }
                }
            }

           catch (Exception ex)
           {
               throw(ex);
           }

            return q;
        }



        private string CALLAZA_m_GetSqlInsertValues(DataRow callaza_a_drCodeList)
        {
            // Each column's rendering carries its own separator, and the last one carries the
            // closing parenthesis. For example, Code "A1" and Qty 5 give " VALUES ( N'A1', 5)".
            String q = " VALUES (";

            try
            {
                foreach (DataColumn callaza_loc_dcColumn in callaza_a_drCodeList.Table.Columns)
                {
                    q = q + CALLAZA_m_GetValueFromColumn(callaza_a_drCodeList, callaza_loc_dcColumn);
                }
            }

           catch (Exception ex)
            {
                throw(ex);
            }

            return q;
        }


        /// <summary>
        /// Renders one cell as a SQL literal followed by "," or, for the last column, ")". Text
        /// becomes an N'' literal, a number is written as it is, a boolean as 1 or 0 and a date
        /// through CALLAZA_m_ConvertToSqlDate.
        /// </summary>
        private string CALLAZA_m_GetValueFromColumn(DataRow callaza_a_drCodeList, DataColumn callaza_a_dcCodeList)
        {
            string q = "";

            try
            {
                // Called before any value becomes text, because the numbers below are rendered
                // with ToString in the current culture, and the decimal separator must suit SQL.
                callaza_i_clsAddOn.CALLAZA_m_SetCultureInfoUS();

                // Every numeric type of the schema (int, long, short, double, decimal, ...) and a
                // boolean are written without quotes.
                TypeCode callaza_loc_tcType = Type.GetTypeCode(callaza_a_dcCodeList.DataType);
                // The range SByte through Decimal covers every integral and floating type. Boolean
                // is added so it can be written as 1 or 0.
                bool callaza_loc_bNumber = callaza_loc_tcType == TypeCode.Boolean || (callaza_loc_tcType >= TypeCode.SByte && callaza_loc_tcType <= TypeCode.Decimal);

                // DBNull becomes the SQL literal null, whatever the column type.
                if (callaza_a_drCodeList[callaza_a_dcCodeList.ColumnName] != System.DBNull.Value)
                {
                   if (callaza_a_dcCodeList.DataType == System.Type.GetType("System.String"))
                   {
                       q = callaza_a_drCodeList[callaza_a_dcCodeList.ColumnName].ToString();

                       if (q.IndexOf("\'") != -1)
                       {
                           // Doubling single quotes keeps the text inside its literal. For
                           // example, it's becomes it''s and is written as N'it''s'.
                           q = q.Replace("\'", "\'\'");
                       }
                   }
                   else if (callaza_loc_bNumber)
                   {
                       // True becomes "1" and false "0". Other numbers keep their default ToString
                       // form.
                       q = callaza_loc_tcType == TypeCode.Boolean ? Convert.ToInt32(callaza_a_drCodeList[callaza_a_dcCodeList.ColumnName]).ToString()
                                                                  : callaza_a_drCodeList[callaza_a_dcCodeList.ColumnName].ToString();
                   }
                   else if (callaza_a_dcCodeList.DataType == System.Type.GetType("System.DateTime"))
                   {
                       DateTime callaza_loc_dt = (DateTime)callaza_a_drCodeList[callaza_a_dcCodeList.ColumnName];
                       q = CALLAZA_m_ConvertToSqlDate(callaza_loc_dt);
                   }

                   // As in the header, the column's position decides whether a comma or the
                   // closing parenthesis follows.
                   if (callaza_a_drCodeList.Table.Columns.IndexOf(callaza_a_dcCodeList.ColumnName) < callaza_a_drCodeList.Table.Columns.Count - 1)
                   {
                       if (callaza_a_dcCodeList.DataType == System.Type.GetType("System.String"))
                       {
                           // The N prefix makes the literal Unicode, so characters outside the
                           // server's code page survive.
                           q = " N\'" + q + "',";
                       }
                       else if (callaza_loc_bNumber)
                       {
                           q = " " + q + ",";
                       }
                       else if (callaza_a_dcCodeList.DataType == System.Type.GetType("System.DateTime"))
                       {
                           q = " " + q + ",";
                       }
                   }
                   else
                   {
                       if (callaza_a_dcCodeList.DataType == System.Type.GetType("System.String"))
                       {
                           q = " N\'" + q + "\')";
                       }
                       else if (callaza_loc_bNumber)
                       {
                           q = " " + q + ")";
                       }
                       else if (callaza_a_dcCodeList.DataType == System.Type.GetType("System.DateTime"))
                       {
                           q = " " + q + ")";
                       }
                   }
                }
                else
                {
                    // The null literal also follows the comma-or-parenthesis rule, so a row of
                    // nulls still closes its VALUES list.
                    if (callaza_a_drCodeList.Table.Columns.IndexOf(callaza_a_dcCodeList.ColumnName) < callaza_a_drCodeList.Table.Columns.Count - 1)
                   {
                       q = " null,";
                   }
                   else
                   {
                       q = " null)";
                   }
                }
                

            }

            catch (Exception ex)
            {
                throw(ex);
            }

            return q;
        }




        private string CALLAZA_m_GetSqlDeleteCommand(DataTable callaza_a_dtCodeList)
        {
            String q = "";

            try
            {                
                string callaza_loc_sTableName = callaza_a_dtCodeList.TableName;
                CALLAZA_m_GetValidTableName(ref callaza_loc_sTableName);

                // No WHERE clause, so every row of the cut table name is removed.
                q = "DELETE FROM [@" + callaza_loc_sTableName + "] ";
            }

           catch (Exception ex)
           {
               throw(ex);
           }

            return q;
        }




        private string CALLAZA_m_GetSqlDeleteCommand(DataTable callaza_a_dtCodeList
                                                    , string callaza_a_sUserFieldName
                                                    , string callaza_a_sOnlyWithFlag)
        {
            String q = "";

            try
            {                
                string callaza_loc_sTableName = callaza_a_dtCodeList.TableName;
                CALLAZA_m_GetValidTableName(ref callaza_loc_sTableName);

                // For example, field "U_ABCCALLAZA" and flag "DFD" on table "ABC_ITEM_1" give
                // "DELETE FROM [@ABC_ITEM] WHERE  U_ABCCALLAZA = N'DFD'". A null flag is treated
                // as empty text, and quotes in the flag are doubled.
                if (callaza_a_dtCodeList.Columns.Contains(callaza_a_sUserFieldName))
                {
                    q = "DELETE FROM [@" + callaza_loc_sTableName + "] WHERE  " + callaza_a_sUserFieldName 
                                                                                + " = N\'" + (callaza_a_sOnlyWithFlag ?? "").Replace("\'", "\'\'") + "\'";
                }
                else
                {
                    q = "DELETE FROM [@" + callaza_loc_sTableName + "]";
                }
            }

           catch (Exception ex)
           {
               throw(ex);
           }

            return q;
        }


         private string CALLAZA_m_GetSqlSelectCommand(DataTable callaza_a_dtCodeList
                                                    , string callaza_a_sUserFieldName
                                                    , string callaza_a_sOnlyWithFlag)
        {
            String q = "";

            try
            {
                string callaza_loc_sTableName = callaza_a_dtCodeList.TableName;
                CALLAZA_m_GetValidTableName(ref callaza_loc_sTableName);

                // The key column name is derived from the cut table name, not taken from the
                // schema columns.
                string callaza_loc_sColumnName = CALLAZA_m_GetValidColumnName(callaza_loc_sTableName); 


                // With prefix "ABC", table "ABC_ITEM_1" and flag "DFD", this gives "SELECT
                // U_ABCITEM AS U_ABCITEM FROM  [@ABC_ITEM] WHERE U_ABCCALLAZA='DFD'". The alias
                // keeps the result column under the same name that CALLAZA_m_ExistRecord looks up.
                q = "SELECT " 
                        + callaza_loc_sColumnName + " AS " + callaza_loc_sColumnName 
                        + " FROM  [@" + callaza_loc_sTableName + "] WHERE " + callaza_a_sUserFieldName 
                        + "=\'" + callaza_a_sOnlyWithFlag + "\'";
            }

           catch (Exception ex)
            {
                throw(ex);
            }

            return q;
        }



        /// <summary>
        /// Scans the stored keys in order and returns true at the first one equal to the XML row's
        /// value in the same column. The comparison is on text, so "A1" and "a1" differ and the row
        /// would be inserted. The cost is one scan of the stored keys per XML row.
        /// </summary>
        private bool CALLAZA_m_ExistRecord(ref CALLAZA_DataSupply callaza_a_clsDataSupply
                                        , DataTable callaza_a_dtCodeList
                                        , DataRow callaza_a_drCodeList)
        {
            bool callaza_loc_bRetVal = false;

			// With no stored keys, the answer is false at once, and the column lookups below are
			// never made.
			if (callaza_a_clsDataSupply.CALLAZA_p_Rows.Count > 0)
			{
				// The key column is derived from the cut table name, as in the SELECT of the stored
				// keys, and the same name must exist as a column in the XML table, or the lookup on
				// the next lines fails.
				string callaza_loc_sTableName = callaza_a_dtCodeList.TableName;
				CALLAZA_m_GetValidTableName(ref callaza_loc_sTableName);
				string callaza_loc_sColumnName = CALLAZA_m_GetValidColumnName(callaza_loc_sTableName);

				foreach (CALLAZA_Row callaza_loc_oRow in callaza_a_clsDataSupply.CALLAZA_p_Rows)
				{
					// Each stored row is read by the same derived column name that the SELECT used
					// as its alias.
					string callaza_loc_sValue =  callaza_loc_oRow.CALLAZA_p_Columns[callaza_loc_sColumnName].CALLAZA_p_Value  ;

					DataColumn callaza_loc_clsColumn = callaza_a_drCodeList.Table.Columns[callaza_loc_sColumnName];

					// The XML value is taken as text, so a number or date column is compared
					// through its ToString form.
					string callaza_loc_sIdioma = callaza_a_drCodeList[callaza_loc_clsColumn.ColumnName].ToString();

					if (callaza_loc_sValue == callaza_loc_sIdioma)
					{
						callaza_loc_bRetVal = true;
						return callaza_loc_bRetVal;
					}
				}
			}
            
            return callaza_loc_bRetVal;
        }


        /// <summary>
        /// Cuts the table name at its last underscore, but only when that underscore lies past the
        /// prefix length. With a prefix of length 3, "ABCITEM_1" becomes "ABCITEM", while "AB_ABC"
        /// stays unchanged because the underscore sits at index 2, which is not greater than 2.
        /// </summary>
        private void CALLAZA_m_GetValidTableName(ref string callaza_a_sTableName)
        {
            try
            {
                // With no underscore, LastIndexOf returns -1, which is never greater than the
                // prefix length minus one, so the name stays unchanged.
                int callaza_loc_iPosUnderline = callaza_a_sTableName.LastIndexOf("_");

                

                // When the name contains both prefixes, the first prefix's length decides the cut.
                if (callaza_a_sTableName.IndexOf(callaza_i_sPrefixNamespace) != -1)
                {
                    if (callaza_loc_iPosUnderline > callaza_i_sPrefixNamespace.Length - 1)
                    {
                        callaza_a_sTableName = callaza_a_sTableName.Substring(0, callaza_loc_iPosUnderline);
                    }
                }
                else if (callaza_a_sTableName.IndexOf(callaza_i_sPrefixNamespace2) != -1)
                {
                    if (callaza_loc_iPosUnderline > callaza_i_sPrefixNamespace2.Length - 1)
                    {
                        callaza_a_sTableName = callaza_a_sTableName.Substring(0, callaza_loc_iPosUnderline);
                    }
                }                
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }



        /// <summary>
        /// Skips the prefix length plus one separator character from the start of the name,
        /// wherever the prefix was actually found, and writes "U_" plus the prefix before the rest.
        /// For example, with prefix "ABC", "ABC_ITEM" becomes "U_ABCITEM". A name no longer than
        /// the prefix makes Substring throw ArgumentOutOfRangeException, and a name containing
        /// neither prefix gives an empty result.
        /// </summary>
        private string CALLAZA_m_GetValidColumnName(string callaza_a_sTableName)
        {
            string callaza_loc_sRetVal = "";

            try
            {
                if (callaza_a_sTableName.IndexOf(callaza_i_sPrefixNamespace) != -1)
                {
                    callaza_loc_sRetVal = "U_" + callaza_i_sPrefixNamespace + callaza_a_sTableName.Substring(callaza_i_sPrefixNamespace.Length + 1);
                }
                else if (callaza_a_sTableName.IndexOf(callaza_i_sPrefixNamespace2) != -1)
                {
                    callaza_loc_sRetVal = "U_" + callaza_i_sPrefixNamespace2 + callaza_a_sTableName.Substring(callaza_i_sPrefixNamespace2.Length + 1);
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return callaza_loc_sRetVal;
        }

        //######################################################################################

        #endregion
    }
}
