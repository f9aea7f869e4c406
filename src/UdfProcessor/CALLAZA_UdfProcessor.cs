/*
 * Reads a code list of user-defined fields from an XML file, using an XSD schema for its layout,
 * and applies it to an SAP Business One company through the SAPbobsCOM DI API. The work runs in
 * two passes over the UDF rows. The first pass deletes the stored valid values of each field that
 * already exists, including the same field in its alias tables. The second pass handles each row
 * in one of three ways: it creates or removes formatted searches, creates or removes a stand-alone
 * user query, or rebuilds the field's valid values. Query categories and user queries are matched
 * through their U_CALLAZA_CODE user field. Exceptions rise to the public entry method, which shows
 * them in a message box.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Collections;
using System.Runtime.InteropServices;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.Bussiness;

namespace CALLAZA.Base.UdfProcessor
{
    /// <summary>
    /// Holds one business-layer object and uses it for every company call, SQL lookup and message
    /// box. Callers start processing through CALLAZA_m_StartUdfProcessing; every other method is
    /// private.
    /// </summary>
    public class CALLAZA_UdfProcessor
    {
        #region declarations

        /// <summary>
        /// Shared business layer. It supplies the DI company (directly and through
        /// CALLAZA_p_AddOn), field-ID lookup, single-value and table queries, integer parsing and
        /// the company's last error text.
        /// </summary>
        CALLAZA_Bussiness callaza_i_clsBusiness;
        /// <summary>
        /// Passed as the first argument of the message box when an error is shown.
        /// </summary>
        string callaza_i_sBaseFormName = "CALLAZA_UdfProcessor";

        #endregion
        /// <summary>
        /// Keeps the given business object without checking it; a null here only fails at the first
        /// call that uses it.
        /// </summary>
        public CALLAZA_UdfProcessor(CALLAZA_Bussiness callaza_a_clsBusiness)
        {
            callaza_i_clsBusiness = callaza_a_clsBusiness;
        }

        /// <summary>
        /// Only the XML path is checked for existence; a missing XML file means nothing happens and
        /// no message appears. A missing or broken XSD throws inside the try and is shown as a
        /// message.
        /// </summary>
        public void CALLAZA_m_StartUdfProcessing(string callaza_a_sCodeListUdfPathAndNameXML, string callaza_a_sCodeListUdfPathAndNameXSD)
        {
            DataSet callaza_loc_dsCodeListUdfs = null;

            try
            {
                if (System.IO.File.Exists(callaza_a_sCodeListUdfPathAndNameXML) == true)
                {
                    callaza_loc_dsCodeListUdfs = new System.Data.DataSet();
                    // The schema is read before the data, so the tables, columns and parent-child
                    // relations come from the XSD rather than being inferred from the XML. The
                    // relations looked up later by names such as UDF_FormId depend on this.
                    callaza_loc_dsCodeListUdfs.ReadXmlSchema(callaza_a_sCodeListUdfPathAndNameXSD);
                    callaza_loc_dsCodeListUdfs.ReadXml(callaza_a_sCodeListUdfPathAndNameXML);

                    // The DataSet is only needed while this call runs and is disposed in the
                    // finally below.
                    CALLAZA_m_ProcessCodeListUdf(callaza_loc_dsCodeListUdfs);
                }
            }
            catch (Exception exc)
            {
                // Any exception from reading or processing ends here as a message and is not
                // rethrown. Processing stops at the failing row. Transactions already committed
                // for earlier rows, and the valid-value deletes of the first pass, are not undone.
                callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName, exc.Message, 1, "", "", "");
            }
            finally
            {
                // The DataSet stays null when the XML file does not exist, so the dispose is
                // skipped in that case.
                if (callaza_loc_dsCodeListUdfs != null)
                {
                    callaza_loc_dsCodeListUdfs.Dispose();
                }
            }
        }



        /// <summary>
        /// Requires a table named UDF. If it is missing, Tables returns null and Select throws.
        /// Each UDF row supplies TableName and FieldName, and may also supply QCode, CatName,
        /// QName, QString, Item and QueryId, which are read in the branches below.
        /// </summary>
        private void CALLAZA_m_ProcessCodeListUdf(DataSet callaza_a_dsCodeListUdf)
        {
            // Name of the parent table. It is also the prefix of every relation name built below,
            // for example UDF + "_" + ValidValues gives "UDF_ValidValues".
            string callaza_loc_sUdf = "UDF";
            string callaza_loc_sValidValues = "ValidValues";
            string callaza_loc_sValidValuesDB = "ValidValuesDB";
            // Name of the child table that lists form IDs for formatted searches. Its relation is
            // used without a Contains check, so the schema must define it.
            string callaza_loc_sFormattedSearches = "FormId";
            // Name of the child table with extra table names that share the field ID when valid
            // values are deleted. This relation is also used without a check.
            string callaza_loc_sAliasTables = "AliasTableName";
            // A column of the UDF row itself, not a child table. A non-empty value selects the
            // stand-alone query branch.
            string callaza_loc_sQuery = "QueryId";
            // Both valid-value child tables are optional. These flags guard GetChildRows, which
            // throws for a relation name that does not exist.
            bool callaza_loc_bValidValues = false;
            bool callaza_loc_bValidValuesDB = false;
            string callaza_loc_sTableName = "";
            string callaza_loc_sFieldName = "";
            // -1 is treated as "field not found" by both passes.
            int callaza_loc_iFieldId = -1;
            string callaza_loc_sValue = "";
            string callaza_loc_sDesc = "";
            string callaza_loc_sFormId = "";
            string callaza_loc_sQCode = "";
            string callaza_loc_sCatName = "";
            string callaza_loc_sQName = "";
            string callaza_loc_sQString = "";
            string callaza_loc_sItemId = "";
            // These two COM references belong to the field currently being rebuilt. They are
            // released per field and again in the finally if an exception leaves them set.
            SAPbobsCOM.UserFieldsMD callaza_loc_sboUserFieldsMD = null;
            SAPbobsCOM.ValidValuesMD callaza_loc_sboValidValuesMD = null;

            try
            {
                // Select with no filter returns every row of the UDF table, in table order. Both
                // passes walk this same array.
                System.Data.DataRow[] callaza_rc_drcCodeListUdf = callaza_a_dsCodeListUdf.Tables[callaza_loc_sUdf].Select();
                if (callaza_a_dsCodeListUdf.Tables.Contains(callaza_loc_sValidValues) == true)
                {
                    callaza_loc_bValidValues = true;
                }
                if (callaza_a_dsCodeListUdf.Tables.Contains(callaza_loc_sValidValuesDB) == true)
                {
                    callaza_loc_bValidValuesDB = true;
                }
                DataRow[] callaza_rc_drcAliasTables = null;
                // First pass: every existing field is cleared before any field is rebuilt. A field
                // listed in two rows is therefore cleared once, and the second pass adds the
                // values of both rows to it.
                foreach (DataRow callaza_loc_drrCodeListUdf in callaza_rc_drcCodeListUdf)
                {
                    callaza_loc_sTableName = callaza_loc_drrCodeListUdf["TableName"].ToString();
                    callaza_loc_sFieldName = callaza_loc_drrCodeListUdf["FieldName"].ToString();
                    // The lookup uses the table and field name exactly as given in the row,
                    // without adding a prefix.
                    callaza_loc_iFieldId = callaza_i_clsBusiness.CALLAZA_m_GetFieldUID(callaza_loc_sTableName, callaza_loc_sFieldName);

                    #region remove existing Valid Values
                    // Fields that do not exist yet (-1) have no stored valid values, so no delete
                    // is issued for them.
                    if (callaza_loc_iFieldId != -1)
                    {
                        // The first column of each alias row names another table. The same numeric
                        // field ID is deleted there as well.
                        callaza_rc_drcAliasTables = callaza_loc_drrCodeListUdf.GetChildRows(callaza_loc_sUdf + "_" + callaza_loc_sAliasTables);
                        CALLAZA_m_RemoveValidValues(callaza_loc_sTableName, callaza_loc_iFieldId, callaza_rc_drcAliasTables);
                    }
                    #endregion
                }
                DataRow[] callaza_rc_drcFormId;
                ArrayList callaza_loc_alFormId;
                // Second pass: each row is handled by one branch only. Form IDs come first, then a
                // non-empty QueryId, and otherwise the valid-value rebuild.
                foreach (DataRow callaza_loc_drrCodeListUdf in callaza_rc_drcCodeListUdf)
                {
                    #region process user value
                    callaza_loc_sTableName = callaza_loc_drrCodeListUdf["TableName"].ToString();
                    callaza_loc_sFieldName = callaza_loc_drrCodeListUdf["FieldName"].ToString();
                    // The field ID is looked up again because the first pass kept no per-row
                    // results.
                    callaza_loc_iFieldId = callaza_i_clsBusiness.CALLAZA_m_GetFieldUID(callaza_loc_sTableName, callaza_loc_sFieldName);
                    // A UDF row with at least one FormId child row is treated as a
                    // formatted-search definition, whatever its QueryId column holds.
                    callaza_rc_drcFormId = callaza_loc_drrCodeListUdf.GetChildRows(callaza_loc_sUdf + "_" + callaza_loc_sFormattedSearches);
                    if (callaza_rc_drcFormId.Length != 0)
                    {
                        callaza_loc_sQCode = callaza_loc_drrCodeListUdf["QCode"].ToString();
                        callaza_loc_sCatName = callaza_loc_drrCodeListUdf["CatName"].ToString();
                        callaza_loc_sQName = callaza_loc_drrCodeListUdf["QName"].ToString();
                        callaza_loc_sQString = callaza_loc_drrCodeListUdf["QString"].ToString();
                        callaza_loc_sItemId = callaza_loc_drrCodeListUdf["Item"].ToString();
                        string callaza_loc_sUdfFieldName = callaza_loc_sFieldName;
                        // The U_ prefix is added only for a field that was found and lacks it. For
                        // example, a found field "Color" becomes "U_Color", while "U_Color" stays
                        // unchanged. A name whose ID was -1 is used exactly as written.
                        if (callaza_loc_iFieldId != -1 && callaza_loc_sUdfFieldName.StartsWith("U_") == false)
                        {
                            callaza_loc_sUdfFieldName = "U_" + callaza_loc_sUdfFieldName;
                        }

                        // An empty QString means the formatted searches and their query are to be
                        // removed rather than created or updated.
                        if (callaza_loc_sQString == "")
                        {
                            // All form IDs are collected first so that the removal of every listed
                            // form, and of the query, happens in one transaction.
                            callaza_loc_alFormId = new ArrayList();
                            foreach (DataRow callaza_loc_drrFormId in callaza_rc_drcFormId)
                            {
                                // The form ID is taken from the first column of the FormId row,
                                // whatever that column is named.
                                callaza_loc_alFormId.Add(callaza_loc_drrFormId.ItemArray.GetValue(0).ToString());
                            }
                            CALLAZA_m_RemoveFormattedSearches(callaza_loc_sQCode, callaza_loc_alFormId, callaza_loc_sUdfFieldName, callaza_loc_sCatName, callaza_loc_sQName, callaza_loc_sQString, callaza_loc_sItemId);
                        }
                        else
                        {
                            // When setting, each form gets its own call and its own transaction.
                            // The category and query are written on the first call and found and
                            // updated again on later calls.
                            foreach (DataRow callaza_loc_drrFormId in callaza_rc_drcFormId)
                            {
                                callaza_loc_sFormId = callaza_loc_drrFormId.ItemArray.GetValue(0).ToString();
                                CALLAZA_m_SetFormattedSearches(callaza_loc_sQCode, callaza_loc_sFormId, callaza_loc_sUdfFieldName, callaza_loc_sCatName, callaza_loc_sQName, callaza_loc_sQString, callaza_loc_sItemId);
                            }
                        }
                    }
                    else if (callaza_loc_drrCodeListUdf[callaza_loc_sQuery].ToString() != "")
                    {
                        callaza_loc_sQCode = callaza_loc_drrCodeListUdf["QCode"].ToString();
                        callaza_loc_sCatName = callaza_loc_drrCodeListUdf["CatName"].ToString();
                        callaza_loc_sQName = callaza_loc_drrCodeListUdf["QName"].ToString();
                        callaza_loc_sQString = callaza_loc_drrCodeListUdf["QString"].ToString();
                        // As with formatted searches, an empty QString turns this into a removal
                        // of every matching query.
                        if (callaza_loc_sQString == "")
                        {
                            CALLAZA_m_RemoveQuery(callaza_loc_sQCode, callaza_loc_sCatName, callaza_loc_sQName, callaza_loc_sQString);
                        }
                        else
                        {
                            CALLAZA_m_SetQuery(callaza_loc_sQCode, callaza_loc_sCatName, callaza_loc_sQName, callaza_loc_sQString);
                        }
                    }
                    else
                    {
                        // Valid-value branch: a fresh UserFieldsMD object is created for every
                        // such row and released at the end of the branch.
                        callaza_loc_sboUserFieldsMD = (SAPbobsCOM.UserFieldsMD)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
                        CALLAZA_m_SetUserFieldsMD(callaza_loc_sboUserFieldsMD, callaza_loc_sTableName, callaza_loc_iFieldId);
                        // The collection taken here belongs to the loaded field. Values added to
                        // it are saved by the single Update further down.
                        callaza_loc_sboValidValuesMD = callaza_loc_sboUserFieldsMD.ValidValues;
                        // Static values come from the ValidValues child rows, with the value in
                        // column "value" and its description in column "dsc".
                        if (callaza_loc_bValidValues == true)
                        {
                            #region process Valid Values table
                            DataRow[] callaza_rc_drcValidValues = callaza_loc_drrCodeListUdf.GetChildRows(callaza_loc_sUdf + "_" + callaza_loc_sValidValues);
                            if (callaza_rc_drcValidValues.Length != 0)
                            {

                                foreach (DataRow callaza_loc_drrValidValues in callaza_rc_drcValidValues)
                                {
                                    callaza_loc_sValue = callaza_loc_drrValidValues["value"].ToString();
                                    callaza_loc_sDesc = callaza_loc_drrValidValues["dsc"].ToString();
                                    CALLAZA_m_SetValidValuesMD(callaza_loc_sboValidValuesMD, callaza_loc_sValue, callaza_loc_sDesc);
                                }
                            }
                            #endregion
                        }
                        // Values from the database: each ValidValuesDB child row carries a SQL
                        // text in its "select" column. The result of that query must have columns
                        // named Kod and Popis, used as value and description.
                        if (callaza_loc_bValidValuesDB == true)
                        {
                            #region process Valid Values DB table
                            // Both child sources can apply to the same field; static values are
                            // added before values from the database.
                            DataRow[] callaza_rc_drcValidValuesDB = callaza_loc_drrCodeListUdf.GetChildRows(callaza_loc_sUdf + "_" + callaza_loc_sValidValuesDB);
                            if (callaza_rc_drcValidValuesDB.Length != 0)
                            {

                                foreach (DataRow callaza_loc_drrValidValuesDB in callaza_rc_drcValidValuesDB)
                                {
                                    // One data supply per child row; the finally below disposes it
                                    // even if adding a value throws.
                                    CALLAZA_DataSupply callaza_loc_dsDataSupply = callaza_i_clsBusiness.CALLAZA_m_GetDataSupply(callaza_loc_drrValidValuesDB["select"].ToString());
                                    try
                                    {
                                        foreach (CALLAZA_Row callaza_loc_rwDataSupply in callaza_loc_dsDataSupply.CALLAZA_p_Rows)
                                        {
                                            CALLAZA_m_SetValidValuesMD(callaza_loc_sboValidValuesMD, callaza_loc_rwDataSupply.CALLAZA_p_Columns["Kod"].CALLAZA_p_Value, callaza_loc_rwDataSupply.CALLAZA_p_Columns["Popis"].CALLAZA_p_Value);
                                        }
                                    }
                                    finally
                                    {
                                        if (callaza_loc_dsDataSupply != null)
                                        {
                                            callaza_loc_dsDataSupply.Dispose();
                                        }
                                    }
                                }
                            }

                            #endregion
                        }
                        // The field is updated once, after every value from both sources has been
                        // added.
                        CALLAZA_m_UpdateUserFieldsMD(callaza_loc_sboUserFieldsMD);
                        // The field's objects are released before the next field fetches its own.
                        if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboValidValuesMD)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboValidValuesMD);
                        if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboUserFieldsMD)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboUserFieldsMD);
                    }
                    // Clearing the references keeps the finally from releasing the same objects a
                    // second time after a normal pass. In the other two branches they are still
                    // null.
                    callaza_loc_sboValidValuesMD = null;
                    callaza_loc_sboUserFieldsMD = null;

                    #endregion

                }
            }
            catch (Exception exc)
            {
                // The exception goes up to CALLAZA_m_StartUdfProcessing, which shows its message.
                // The finally still runs first.
                throw exc;
            }
            finally
            {
                // Covers an exception in the middle of a field, when the references were not yet
                // cleared at the end of the loop body.
                if (callaza_loc_sboValidValuesMD != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboValidValuesMD)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboValidValuesMD);
                    callaza_loc_sboValidValuesMD = null;
                }
                if (callaza_loc_sboUserFieldsMD != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboUserFieldsMD)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboUserFieldsMD);
                    callaza_loc_sboUserFieldsMD = null;
                }
            }
        }

        /// <summary>
        /// Builds the list of tables to clear: the field's own table first, then each alias table
        /// from the first column of its row. For example, table T1 with alias rows T2 and T3 gives
        /// [T1, T2, T3]. The list is never empty.
        /// </summary>
        private void CALLAZA_m_RemoveValidValues(string callaza_a_sTableID, int callaza_a_iFieldID, System.Data.DataRow[] callaza_a_drcAliasTables)
        {
            System.Collections.ArrayList callaza_loc_alTables = new System.Collections.ArrayList();
            callaza_loc_alTables.Add(callaza_a_sTableID);
            foreach (DataRow callaza_loc_drrAliasTables in callaza_a_drcAliasTables)
            {
                callaza_loc_alTables.Add(callaza_loc_drrAliasTables.ItemArray.GetValue(0).ToString());
            }
            CALLAZA_m_RemoveValidValues(callaza_loc_alTables, callaza_a_iFieldID.ToString());
        }

        /// <summary>
        /// Deletes the valid-value rows of one field ID in all listed tables with a single SQL
        /// statement on UFD1, outside any DI object and outside a transaction.
        /// </summary>
        private void CALLAZA_m_RemoveValidValues(System.Collections.ArrayList callaza_a_alTables, string callaza_a_sFieldID)
        {
            CALLAZA_DataSupply callaza_loc_dsDeleteValidValues = null;
            try
            {
                // Example for tables [T1, T2] and field 5: the loop builds "... IN (N'T1',N'T2',"
                // and the next steps give "... IN (N'T1',N'T2') AND FieldID=5".
                string callaza_loc_sValidValuesDeleteQuery = "DELETE FROM UFD1 WHERE TableID IN (";
                for (int callaza_loc_iCountTables = 0; callaza_loc_iCountTables < callaza_a_alTables.Count; callaza_loc_iCountTables++)
                {
                    // Single quotes in table names are doubled so that each name stays one N'...'
                    // literal.
                    callaza_loc_sValidValuesDeleteQuery = callaza_loc_sValidValuesDeleteQuery + "N'" + callaza_a_alTables[callaza_loc_iCountTables].ToString().Replace("'", "''") + "',";
                }
                // The field ID comes from an int, so it is inserted without quotes.
                callaza_loc_sValidValuesDeleteQuery = callaza_loc_sValidValuesDeleteQuery + ") AND FieldID=" + callaza_a_sFieldID;
                // Removes the comma left after the last table name by turning ",)" into ")".
                callaza_loc_sValidValuesDeleteQuery = callaza_loc_sValidValuesDeleteQuery.Replace(",)", ")");

                // The statement is handed to a CALLAZA_DataSupply created with the company; no
                // other member of it is called before it is disposed.
                callaza_loc_dsDeleteValidValues = new CALLAZA_DataSupply(callaza_i_clsBusiness.CALLAZA_p_SboCompany, callaza_loc_sValidValuesDeleteQuery);
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                if (callaza_loc_dsDeleteValidValues != null)
                {
                    callaza_loc_dsDeleteValidValues.Dispose();

                }

            }

        }

        /// <summary>
        /// Saves the field metadata. A return of 0 or -5002 counts as success; any other code
        /// becomes an exception carrying the company's last error message.
        /// </summary>
        private void CALLAZA_m_UpdateUserFieldsMD(SAPbobsCOM.UserFieldsMD callaza_a_sboUserFieldsMD)
        {
            int callaza_loc_iUpdateResult = 0;
            try
            {
                callaza_loc_iUpdateResult = callaza_a_sboUserFieldsMD.Update();
                if (callaza_loc_iUpdateResult != 0 && callaza_loc_iUpdateResult != -5002)
                {
                    throw new Exception(callaza_i_clsBusiness.CALLAZA_m_CompanyGetLastErrorMessage());
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Writes the value and the description, then calls Add on the collection. Entries are
        /// added in the order of the calls, which follows the child rows or query rows.
        /// </summary>
        private void CALLAZA_m_SetValidValuesMD(SAPbobsCOM.ValidValuesMD callaza_a_sboValidValuesMD, string callaza_a_sValue, string callaza_a_sDesc)
        {
            try
            {
                callaza_a_sboValidValuesMD.Value = callaza_a_sValue;
                callaza_a_sboValidValuesMD.Description = callaza_a_sDesc;
                callaza_a_sboValidValuesMD.Add();
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Loads the field identified by table name and numeric field ID into the metadata object,
        /// so that later valid-value changes and Update apply to that field.
        /// </summary>
        private void CALLAZA_m_SetUserFieldsMD(SAPbobsCOM.UserFieldsMD callaza_a_sboUserFieldsMD, string callaza_a_sTableName, int callaza_a_iFieldId)
        {
            try
            {
                callaza_a_sboUserFieldsMD.GetByKey(callaza_a_sTableName, callaza_a_iFieldId);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Creates or updates, in one company transaction, three linked records: a query category,
        /// a user query in that category, and a formatted search that runs the query on one form
        /// item or column. The whole transaction is committed only if every step returned 0;
        /// otherwise it is rolled back and an exception is thrown.
        /// </summary>
        private void CALLAZA_m_SetFormattedSearches(string callaza_a_sQCode, string callaza_a_sFormId, string callaza_a_sFieldName, string callaza_a_sCatName, string callaza_a_sQName, string callaza_a_sQString, string callaza_a_sItemId)
        {
            // The category is matched by the first seven characters of the code and the query by
            // the full code. For example, QCode "ABCDEFG12" gives category code "ABCDEFG". A code
            // shorter than seven characters makes Substring throw, and the catch then rolls back.
            int callaza_loc_iQCodeLength = 7;
            int callaza_loc_iRes = 0;
            bool callaza_loc_bFind = false;
            string callaza_loc_sQuery = "";
            string callaza_loc_sResult;
            int callaza_loc_iCategoryId = 0;
            int callaza_loc_iQueryId = 0;
            int callaza_loc_iFormattedSearchesId = 0;
            SAPbobsCOM.QueryCategories callaza_loc_sboqco = null;
            SAPbobsCOM.UserQueries callaza_loc_sboqre = null;
            SAPbobsCOM.FormattedSearches callaza_loc_sbofrm = null;
            SAPbobsCOM.UserFields callaza_loc_sboUserFlds1 = null;
            SAPbobsCOM.UserFields callaza_loc_sboUserFlds2 = null;
            try
            {
                // The transaction starts before any lookup, so every exit path below must either
                // commit or roll back.
                callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
                // The result code starts at 0, so the category step always runs. Each later step
                // runs only if the step before it returned 0.
                if (callaza_loc_iRes == 0)
                {
                    callaza_loc_sboqco = (SAPbobsCOM.QueryCategories)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQueryCategories);
                    callaza_loc_bFind = false;
                    callaza_loc_sQuery = "SELECT CategoryId FROM OQCN WHERE U_CALLAZA_CODE='" + callaza_a_sQCode.Substring(0, callaza_loc_iQCodeLength).Replace("'", "''") + "'";
                    callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                    // An empty result means no category carries this code yet. Find then stays
                    // false and a new category is added.
                    if (callaza_loc_sResult != "")
                    {
                        callaza_loc_iCategoryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                        callaza_loc_bFind = callaza_loc_sboqco.GetByKey(callaza_loc_iCategoryId);
                    }
                    // The same permissions string is written whether the category is new or
                    // already exists.
                    callaza_loc_sboqco.Permissions = "YYYYYYYYYYYYYYYYYYYY";
                    callaza_loc_sboUserFlds1 = callaza_loc_sboqco.UserFields;
                    if (callaza_loc_bFind == false)
                    {
                        // A new category gets both its name and its code. An existing one found by
                        // code only gets its name refreshed.
                        callaza_loc_sboqco.Name = callaza_a_sCatName;
                        callaza_loc_sboUserFlds1.Fields.Item("U_CALLAZA_CODE").Value = callaza_a_sQCode.Substring(0, callaza_loc_iQCodeLength);
                        callaza_loc_iRes = callaza_loc_sboqco.Add();
                    }
                    else
                    {
                        callaza_loc_sboqco.Name = callaza_a_sCatName;
                        callaza_loc_iRes = callaza_loc_sboqco.Update();
                    }
                    // Add does not return the new key, so the same lookup query is run again to
                    // get the new category's ID for the query step.
                    if (callaza_loc_iRes == 0 && callaza_loc_bFind == false)
                    {
                        callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                        callaza_loc_iCategoryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                    }
                }
                if (callaza_loc_iRes == 0)
                {
                    callaza_loc_sboqre = (SAPbobsCOM.UserQueries)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserQueries);
                    callaza_loc_bFind = false;
                    // The query is looked up inside the category found above and by the full code,
                    // so the same code in another category is not matched.
                    callaza_loc_sQuery = "SELECT IntrnalKey FROM OUQR WHERE QCategory=" + callaza_loc_iCategoryId.ToString() + " AND U_CALLAZA_CODE='" + callaza_a_sQCode.Replace("'", "''") + "'";
                    callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                    if (callaza_loc_sResult != "")
                    {
                        callaza_loc_iQueryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                        // GetByKey needs both the query key and the category. If it fails, Find
                        // stays false and a new query is added.
                        callaza_loc_bFind = callaza_loc_sboqre.GetByKey(callaza_loc_iQueryId, callaza_loc_iCategoryId);
                    }
                    // The SQL text is set before the branch, so both a new query and an existing
                    // one get the current QString.
                    callaza_loc_sboqre.Query = callaza_a_sQString;
                    callaza_loc_sboUserFlds2 = callaza_loc_sboqre.UserFields;
                    if (callaza_loc_bFind == false)
                    {
                        // Category, description and code are written only for a new query. An
                        // update changes the text and the description.
                        callaza_loc_sboqre.QueryCategory = callaza_loc_iCategoryId;
                        callaza_loc_sboqre.QueryDescription = callaza_a_sQName;
                        callaza_loc_sboUserFlds2.Fields.Item("U_CALLAZA_CODE").Value = callaza_a_sQCode;
                        callaza_loc_iRes = callaza_loc_sboqre.Add();
                    }
                    else
                    {
                        callaza_loc_sboqre.QueryDescription = callaza_a_sQName;
                        callaza_loc_iRes = callaza_loc_sboqre.Update();
                    }
                    // As with the category, the new query's key is read back with the same lookup,
                    // because the formatted search needs it.
                    if (callaza_loc_iRes == 0 && callaza_loc_bFind == false)
                    {
                        callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                        callaza_loc_iQueryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                    }
                }
                if (callaza_loc_iRes == 0)
                {
                    string callaza_loc_sItemId;
                    string callaza_loc_sFieldId;
                    // With an Item value, the formatted search targets column FieldName of item
                    // Item. Without one, the field name is the item and the column is "-1". For
                    // example, Item "38" with field U_X gives item 38, column U_X; an empty Item
                    // gives item U_X, column -1.
                    if (callaza_a_sItemId != "")
                    {
                        callaza_loc_sItemId = callaza_a_sItemId;
                        callaza_loc_sFieldId = callaza_a_sFieldName;
                    }
                    else
                    {
                        callaza_loc_sItemId = callaza_a_sFieldName;
                        callaza_loc_sFieldId = "-1";
                    }
                    callaza_loc_sbofrm = (SAPbobsCOM.FormattedSearches)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oFormattedSearches);
                    callaza_loc_bFind = false;
                    // An existing formatted search is found by form, item and column together. Its
                    // index ID is then loaded through GetByKey.
                    callaza_loc_sQuery = "SELECT IndexID FROM CSHS WHERE FormID='" + callaza_a_sFormId.Replace("'", "''") + "' AND ItemID='" + callaza_loc_sItemId.Replace("'", "''") + "' AND ColID='" + callaza_loc_sFieldId.Replace("'", "''") + "'";
                    callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                    if (callaza_loc_sResult != "")
                    {
                        callaza_loc_iFormattedSearchesId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                        callaza_loc_bFind = callaza_loc_sbofrm.GetByKey(callaza_loc_iFormattedSearchesId);
                    }
                    callaza_loc_sbofrm.Action = SAPbobsCOM.BoFormattedSearchActionEnum.bofsaQuery;
                    // ByField is set to yes only for the column "-1" case, which is the case
                    // without an Item value.
                    if (callaza_loc_sFieldId == "-1")
                    {
                        callaza_loc_sbofrm.ByField = SAPbobsCOM.BoYesNoEnum.tYES;
                    }
                    else
                    {
                        callaza_loc_sbofrm.ByField = SAPbobsCOM.BoYesNoEnum.tNO;
                    }
                    // Points the formatted search at the query ID found or created in the step
                    // above.
                    callaza_loc_sbofrm.QueryID = callaza_loc_iQueryId;
                    // Form, item and column are only written on Add; on Update the matched record
                    // keeps them and only the action, by-field flag and query change.
                    if (callaza_loc_bFind == false)
                    {
                        callaza_loc_sbofrm.FormID = callaza_a_sFormId;
                        callaza_loc_sbofrm.ItemID = callaza_loc_sItemId;
                        callaza_loc_sbofrm.ColumnID = callaza_loc_sFieldId;
                        callaza_loc_iRes = callaza_loc_sbofrm.Add();
                    }
                    else
                    {
                        callaza_loc_iRes = callaza_loc_sbofrm.Update();
                    }
                }
                // All three steps must have returned 0 to commit.
                if (callaza_loc_iRes == 0)
                {
                    callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                }
                else
                {
                    // The rollback happens before the throw. The catch below checks InTransaction
                    // again and so does not roll back a second time.
                    if (callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                    {
                        callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }
                    throw new Exception(callaza_i_clsBusiness.CALLAZA_m_CompanyGetLastErrorMessage());
                }
            }
            catch (Exception exc)
            {
                // Covers exceptions thrown by DI calls, by the lookups and by Substring, so that
                // no transaction stays open.
                if (callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                throw exc;
            }
            finally
            {
                // Every COM object this call created is released, whether the call ended in a
                // commit, a rollback or an exception.
                if (callaza_loc_sboUserFlds1 != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboUserFlds1)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboUserFlds1);
                    callaza_loc_sboUserFlds1 = null;
                }
                if (callaza_loc_sboUserFlds2 != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboUserFlds2)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboUserFlds2);
                    callaza_loc_sboUserFlds2 = null;
                }
                if (callaza_loc_sboqco != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboqco)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboqco);
                    callaza_loc_sboqco = null;
                }
                if (callaza_loc_sboqre != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboqre)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboqre);
                    callaza_loc_sboqre = null;
                }
                if (callaza_loc_sbofrm != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sbofrm)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sbofrm);
                    callaza_loc_sbofrm = null;
                }
            }
        }

        /// <summary>
        /// Removes, in one transaction, every user query whose code equals QCode inside the
        /// category found by the first seven characters. It first removes the formatted searches on
        /// the listed forms that use the derived item and column. The category itself is kept. If
        /// nothing matches, the empty transaction is committed.
        /// </summary>
        private void CALLAZA_m_RemoveFormattedSearches(string callaza_a_sQCode, System.Collections.ArrayList callaza_a_alFormId, string callaza_a_sFieldName, string callaza_a_sCatName, string callaza_a_sQName, string callaza_a_sQString, string callaza_a_sItemId)
        {
            int callaza_loc_iQCodeLength = 7;
            int callaza_loc_iRes = 0;
            bool callaza_loc_bFind = false;
            bool callaza_loc_bRemoveFailed = false;
            string callaza_loc_sQuery = "";
            string callaza_loc_sResult;
            int callaza_loc_iCategoryId = 0;
            int callaza_loc_iQueryId = 0;
            int callaza_loc_iFormattedSearchesId = 0;
            System.Data.DataTable callaza_loc_dctSearch = null;
            SAPbobsCOM.QueryCategories callaza_loc_sboqco = null;
            SAPbobsCOM.UserQueries callaza_loc_sboqre = null;
            SAPbobsCOM.FormattedSearches callaza_loc_sbofrm = null;
            try
            {
                callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
                callaza_loc_sboqco = (SAPbobsCOM.QueryCategories)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQueryCategories);
                callaza_loc_bFind = false;
                // The category lookup is the same as in CALLAZA_m_SetFormattedSearches, so both
                // methods resolve the same category for a given code.
                callaza_loc_sQuery = "SELECT CategoryId FROM OQCN WHERE U_CALLAZA_CODE='" + callaza_a_sQCode.Substring(0, callaza_loc_iQCodeLength).Replace("'", "''") + "'";
                callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                if (callaza_loc_sResult != "")
                {
                    callaza_loc_iCategoryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                    callaza_loc_bFind = callaza_loc_sboqco.GetByKey(callaza_loc_iCategoryId);
                }


                // A category ID of 0 means no category was found. In that case nothing is removed
                // and the transaction is committed empty.
                if (callaza_loc_iCategoryId != 0)
                {
                    callaza_loc_sboqre = (SAPbobsCOM.UserQueries)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserQueries);
                    callaza_loc_bFind = false;
                    // The SQL matches the code across all categories. The category filter is
                    // applied by the GetByKey call below, which only succeeds for queries in the
                    // found category.
                    callaza_loc_sQuery = "SELECT IntrnalKey FROM OUQR WHERE U_CALLAZA_CODE=N'" + callaza_a_sQCode.Replace("'", "''") + "'";
                    callaza_loc_dctSearch = callaza_i_clsBusiness.CALLAZA_m_GetDataTable(callaza_loc_sQuery);
                    if (callaza_loc_dctSearch.Rows.Count > 0)
                    {
                        callaza_loc_sbofrm = (SAPbobsCOM.FormattedSearches)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oFormattedSearches);
                        string callaza_loc_sItemId;
                        string callaza_loc_sFieldId;
                        // The item and column are chosen exactly as in
                        // CALLAZA_m_SetFormattedSearches, so the lookups hit the records that
                        // method created.
                        if (callaza_a_sItemId != "")
                        {
                            callaza_loc_sItemId = callaza_a_sItemId;
                            callaza_loc_sFieldId = callaza_a_sFieldName;
                        }
                        else
                        {
                            callaza_loc_sItemId = callaza_a_sFieldName;
                            callaza_loc_sFieldId = "-1";
                        }
                        foreach (System.Data.DataRow callaza_loc_drrSearch in callaza_loc_dctSearch.Rows)
                        {
                            callaza_loc_sResult = callaza_loc_drrSearch["IntrnalKey"].ToString();
                            callaza_loc_iQueryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                            // Queries with this code that sit in another category fail to load
                            // here and are left untouched.
                            callaza_loc_bFind = callaza_loc_sboqre.GetByKey(callaza_loc_iQueryId, callaza_loc_iCategoryId);
                            if (callaza_loc_bFind == true)
                            {
                                // Every listed form is checked. Forms without a matching formatted
                                // search are skipped without error.
                                foreach (string callaza_loc_sFormId in callaza_a_alFormId)
                                {
                                    callaza_loc_sQuery = "SELECT IndexID FROM CSHS WHERE FormID=N'" + callaza_loc_sFormId.Replace("'", "''") + "' AND ItemID=N'" + callaza_loc_sItemId.Replace("'", "''") + "' AND ColID=N'" + callaza_loc_sFieldId.Replace("'", "''") + "'";
                                    callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                                    if (callaza_loc_sResult != "")
                                    {
                                        callaza_loc_iFormattedSearchesId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                                        if (callaza_loc_sbofrm.GetByKey(callaza_loc_iFormattedSearchesId) == true)
                                        {
                                            callaza_loc_iRes = callaza_loc_sbofrm.Remove();
                                            // A failed Remove does not stop the loops. The failure
                                            // is remembered, and the whole transaction is rolled
                                            // back at the end.
                                            callaza_loc_bRemoveFailed = callaza_loc_bRemoveFailed || callaza_loc_iRes != 0;
                                        }
                                    }
                                }
                                // The query is removed only after the formatted searches that
                                // could point to it on the listed forms.
                                callaza_loc_iRes = callaza_loc_sboqre.Remove();
                                callaza_loc_bRemoveFailed = callaza_loc_bRemoveFailed || callaza_loc_iRes != 0;
                            }
                        }
                    }


                }
                // Commit only if no Remove failed. Otherwise the transaction is rolled back and
                // the company's last error message is thrown.
                if (callaza_loc_bRemoveFailed == false)
                {
                    callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                }
                else
                {
                    if (callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                    {
                        callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }
                    throw new Exception(callaza_i_clsBusiness.CALLAZA_m_CompanyGetLastErrorMessage());
                }
            }
            catch (Exception exc)
            {
                // Rolls back when a lookup or a DI call throws. The rollback from the failure
                // branch above has already closed the transaction, so it is not repeated.
                if (callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                throw exc;
            }
            finally
            {
                // The category object is only used for the lookup here but is released like the
                // others.
                if (callaza_loc_sboqco != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboqco)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboqco);
                    callaza_loc_sboqco = null;
                }
                if (callaza_loc_sboqre != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboqre)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboqre);
                    callaza_loc_sboqre = null;
                }
                if (callaza_loc_sbofrm != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sbofrm)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sbofrm);
                    callaza_loc_sbofrm = null;
                }


            }
        }

        /// <summary>
        /// Creates or updates a query category and a user query in one transaction, with the same
        /// steps and matching rules as the first two steps of CALLAZA_m_SetFormattedSearches, but
        /// without a formatted search. The code must be at least seven characters long.
        /// </summary>
        private void CALLAZA_m_SetQuery(string callaza_a_sQCode, string callaza_a_sCatName, string callaza_a_sQName, string callaza_a_sQString)
        {
            int callaza_loc_iQCodeLength = 7;
            int callaza_loc_iRes = 0;
            bool callaza_loc_bFind = false;
            string callaza_loc_sQuery = "";
            string callaza_loc_sResult;
            int callaza_loc_iCategoryId = 0;
            int callaza_loc_iQueryId = 0;
            SAPbobsCOM.QueryCategories callaza_loc_sboqco = null;
            SAPbobsCOM.UserQueries callaza_loc_sboqre = null;
            SAPbobsCOM.UserFields callaza_loc_sboUserFlds1 = null;
            SAPbobsCOM.UserFields callaza_loc_sboUserFlds2 = null;
            try
            {
                callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
                // Always true on entry. It keeps the chained shape in which each step runs only
                // after a 0 result.
                if (callaza_loc_iRes == 0)
                {
                    callaza_loc_sboqco = (SAPbobsCOM.QueryCategories)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQueryCategories);
                    callaza_loc_bFind = false;
                    // The category is matched by the first seven characters of the code.
                    callaza_loc_sQuery = "SELECT CategoryId FROM OQCN WHERE U_CALLAZA_CODE='" + callaza_a_sQCode.Substring(0, callaza_loc_iQCodeLength).Replace("'", "''") + "'";
                    callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                    if (callaza_loc_sResult != "")
                    {
                        callaza_loc_iCategoryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                        callaza_loc_bFind = callaza_loc_sboqco.GetByKey(callaza_loc_iCategoryId);
                    }
                    // Written on both the add path and the update path.
                    callaza_loc_sboqco.Permissions = "YYYYYYYYYYYYYYYYYYYY";
                    callaza_loc_sboUserFlds1 = callaza_loc_sboqco.UserFields;
                    if (callaza_loc_bFind == false)
                    {
                        callaza_loc_sboqco.Name = callaza_a_sCatName;
                        callaza_loc_sboUserFlds1.Fields.Item("U_CALLAZA_CODE").Value = callaza_a_sQCode.Substring(0, callaza_loc_iQCodeLength);
                        callaza_loc_iRes = callaza_loc_sboqco.Add();
                    }
                    else
                    {
                        callaza_loc_sboqco.Name = callaza_a_sCatName;
                        callaza_loc_iRes = callaza_loc_sboqco.Update();
                    }
                    // A newly added category's ID is read back with the same lookup so that the
                    // query can be placed in it.
                    if (callaza_loc_iRes == 0 && callaza_loc_bFind == false)
                    {
                        callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                        callaza_loc_iCategoryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                    }
                }
                if (callaza_loc_iRes == 0)
                {
                    callaza_loc_sboqre = (SAPbobsCOM.UserQueries)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserQueries);
                    callaza_loc_bFind = false;
                    // Lookup limited to the resolved category and the full code.
                    callaza_loc_sQuery = "SELECT IntrnalKey FROM OUQR WHERE QCategory=" + callaza_loc_iCategoryId.ToString() + " AND U_CALLAZA_CODE='" + callaza_a_sQCode.Replace("'", "''") + "'";
                    callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                    if (callaza_loc_sResult != "")
                    {
                        callaza_loc_iQueryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                        callaza_loc_bFind = callaza_loc_sboqre.GetByKey(callaza_loc_iQueryId, callaza_loc_iCategoryId);
                    }
                    // The text is set for both new and existing queries; category and code are
                    // only set for new ones.
                    callaza_loc_sboqre.Query = callaza_a_sQString;
                    callaza_loc_sboUserFlds2 = callaza_loc_sboqre.UserFields;
                    if (callaza_loc_bFind == false)
                    {
                        callaza_loc_sboqre.QueryCategory = callaza_loc_iCategoryId;
                        callaza_loc_sboqre.QueryDescription = callaza_a_sQName;
                        callaza_loc_sboUserFlds2.Fields.Item("U_CALLAZA_CODE").Value = callaza_a_sQCode;
                        callaza_loc_iRes = callaza_loc_sboqre.Add();
                    }
                    else
                    {
                        callaza_loc_sboqre.QueryDescription = callaza_a_sQName;
                        callaza_loc_iRes = callaza_loc_sboqre.Update();
                    }
                    // The read-back of the new query ID is not used by anything after it in this
                    // method.
                    if (callaza_loc_iRes == 0 && callaza_loc_bFind == false)
                    {
                        callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                        callaza_loc_iQueryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                    }
                }
                // Commit only when both steps returned 0; otherwise roll back and throw the
                // company's last error message.
                if (callaza_loc_iRes == 0)
                {
                    callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                }
                else
                {
                    if (callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                    {
                        callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }
                    throw new Exception(callaza_i_clsBusiness.CALLAZA_m_CompanyGetLastErrorMessage());
                }
            }
            catch (Exception exc)
            {
                // Ensures that no transaction stays open after any exception in the steps above.
                if (callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                throw exc;
            }
            finally
            {
                // Releases the user-field collections and both business objects created by this
                // call.
                if (callaza_loc_sboUserFlds1 != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboUserFlds1)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboUserFlds1);
                    callaza_loc_sboUserFlds1 = null;
                }
                if (callaza_loc_sboUserFlds2 != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboUserFlds2)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboUserFlds2);
                    callaza_loc_sboUserFlds2 = null;
                }
                if (callaza_loc_sboqco != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboqco)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboqco);
                    callaza_loc_sboqco = null;
                }
                if (callaza_loc_sboqre != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboqre)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboqre);
                    callaza_loc_sboqre = null;
                }
            }
        }

        /// <summary>
        /// Removes, in one transaction, every user query with this code that belongs to the
        /// category found by the first seven characters. The category itself is kept. If no
        /// category or query matches, the empty transaction is committed.
        /// </summary>
        private void CALLAZA_m_RemoveQuery(string callaza_a_sQCode, string callaza_a_sCatName, string callaza_a_sQName, string callaza_a_sQString)
        {
            int callaza_loc_iQCodeLength = 7;
            int callaza_loc_iRes = 0;
            bool callaza_loc_bFind = false;
            bool callaza_loc_bRemoveFailed = false;
            string callaza_loc_sQuery = "";
            string callaza_loc_sResult;
            int callaza_loc_iCategoryId = 0;
            int callaza_loc_iQueryId = 0;
            System.Data.DataTable callaza_loc_dctQueryList = null;
            SAPbobsCOM.QueryCategories callaza_loc_sboqco = null;
            SAPbobsCOM.UserQueries callaza_loc_sboqre = null;
            try
            {
                callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
                callaza_loc_sboqco = (SAPbobsCOM.QueryCategories)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQueryCategories);
                callaza_loc_bFind = false;
                // Same category lookup as in the set methods; a code shorter than seven characters
                // throws here and is rolled back.
                callaza_loc_sQuery = "SELECT CategoryId FROM OQCN WHERE U_CALLAZA_CODE='" + callaza_a_sQCode.Substring(0, callaza_loc_iQCodeLength).Replace("'", "''") + "'";
                callaza_loc_sResult = callaza_i_clsBusiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                if (callaza_loc_sResult != "")
                {
                    callaza_loc_iCategoryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                    callaza_loc_bFind = callaza_loc_sboqco.GetByKey(callaza_loc_iCategoryId);
                }


                // 0 means no category carries the code, so there is nothing to remove.
                if (callaza_loc_iCategoryId != 0)
                {
                    callaza_loc_sboqre = (SAPbobsCOM.UserQueries)callaza_i_clsBusiness.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserQueries);
                    callaza_loc_bFind = false;
                    // Matches the code in all categories; only queries that load with the found
                    // category in GetByKey are removed.
                    callaza_loc_sQuery = "SELECT IntrnalKey FROM OUQR WHERE U_CALLAZA_CODE=N'" + callaza_a_sQCode.Replace("'", "''") + "'";
                    callaza_loc_dctQueryList = callaza_i_clsBusiness.CALLAZA_m_GetDataTable(callaza_loc_sQuery);
                    if (callaza_loc_dctQueryList.Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow callaza_loc_drrQueryList in callaza_loc_dctQueryList.Rows)
                        {
                            callaza_loc_sResult = callaza_loc_drrQueryList["IntrnalKey"].ToString();
                            callaza_loc_iQueryId = callaza_i_clsBusiness.CALLAZA_m_ParseInt(callaza_loc_sResult);
                            // Each matching key is loaded and, if it belongs to the category,
                            // removed.
                            callaza_loc_bFind = callaza_loc_sboqre.GetByKey(callaza_loc_iQueryId, callaza_loc_iCategoryId);
                            if (callaza_loc_bFind == true)
                            {
                                callaza_loc_iRes = callaza_loc_sboqre.Remove();
                                // Failures are collected instead of stopping the loop, so every
                                // matching query is attempted before the single commit-or-rollback
                                // decision.
                                callaza_loc_bRemoveFailed = callaza_loc_bRemoveFailed || callaza_loc_iRes != 0;
                            }
                        }
                    }


                }
                // Commit when every attempted Remove returned 0, including the case where nothing
                // was attempted.
                if (callaza_loc_bRemoveFailed == false)
                {
                    callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                }
                else
                {
                    if (callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                    {
                        callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }
                    throw new Exception(callaza_i_clsBusiness.CALLAZA_m_CompanyGetLastErrorMessage());
                }
            }
            catch (Exception exc)
            {
                // Rolls back on any exception unless the failure branch above has already ended
                // the transaction.
                if (callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    callaza_i_clsBusiness.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                throw exc;
            }
            finally
            {
                // Both DI objects are released on every exit path.
                if (callaza_loc_sboqco != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboqco)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboqco);
                    callaza_loc_sboqco = null;
                }
                if (callaza_loc_sboqre != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(callaza_loc_sboqre)) System.Runtime.InteropServices.Marshal.ReleaseComObject(callaza_loc_sboqre);
                    callaza_loc_sboqre = null;
                }


            }
        }


    }
}
