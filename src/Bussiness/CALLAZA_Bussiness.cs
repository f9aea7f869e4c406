using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using SAPbobsCOM;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.DataSupply;

namespace CALLAZA.Base.Bussiness
{
    #region  Bussiness
    /// <summary>
    /// Business layer of one add-on: SQL through the DI company, the settings and licence rows of
    /// the settings table, the version table, the company's formats, item values of client forms
    /// and the encryption of the stored licence record. The add-on creates it before it connects
    /// the DI company, so the company is read from the add-on at each call.
    /// </summary>
    public class CALLAZA_Bussiness
    {
        #region  Constructor
        public CALLAZA_Bussiness(CALLAZA_AddOn callaza_a_clsAddOn)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;
        }
        #endregion
        // private
        #region  Variables
        private string callaza_i_sBaseFormName = "CALLAZA_Bussiness";
        private CALLAZA_AddOn callaza_i_clsAddOn = null;
        /// <summary>
        /// Localized text put in front of a failed statement's message (CALLAZA_m_ReadStandardMessages).
        /// </summary>
        private string callaza_i_sMsgSqlError = "";
        /// <summary>
        /// The date templates of the company (BoDateTemplate order) as .NET formats, '#' standing
        /// for the company's date separator.
        /// </summary>
        private static string[] callaza_i_asDateFormats = { "dd#MM#yy", "dd#MM#yyyy", "MM#dd#yy", "MM#dd#yyyy", "yyyy#MM#dd", "dd#MMMM#yyyy", "yy#MM#dd" };
        private static byte[] callaza_i_CryptSalt = Encoding.ASCII.GetBytes("CALLAZA.Base.Crypting");
        #endregion
        // public
        #region  Properties
        public CALLAZA_AddOn CALLAZA_p_AddOn { get { return callaza_i_clsAddOn; } }
        public Company CALLAZA_p_SboCompany { get { return callaza_i_clsAddOn.CALLAZA_p_SboCompany; } }
        /// <summary>
        /// The business layer does the licence record's encryption itself.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_GlobalCrypting { get { return this; } }
        private AdminInfo CALLAZA_p_AdminInfo { get { return CALLAZA_p_SboCompany.GetCompanyService().GetAdminInfo(); } }
        private string CALLAZA_p_TableNAS { get { return "[@" + callaza_i_clsAddOn.CALLAZA_p_TableNAS + "]"; } }
        #endregion
        #region  SQL
        /// <summary>
        /// The one place where values enter SQL: every @name in the statement that has a value in
        /// the name/value pairs becomes a typed literal (string N'...' with quotes doubled, number
        /// in invariant form, DateTime 'yyyyMMdd', null NULL). Other @ texts, such as [@TABLE],
        /// stay as they are. For example ("WHERE Code = @code", "code", "O'K") gives
        /// "WHERE Code = N'O''K'".
        /// </summary>
        private string CALLAZA_m_BindSql(string callaza_a_sSql, params object[] callaza_a_aParams)
        {
            Hashtable callaza_l_htParams = new Hashtable();
            for (int callaza_l_i = 0; callaza_l_i + 1 < callaza_a_aParams.Length; callaza_l_i += 2)
            {
                callaza_l_htParams[callaza_a_aParams[callaza_l_i]] = callaza_a_aParams[callaza_l_i + 1];
            }
            return Regex.Replace(callaza_a_sSql, @"@(\w+)", callaza_l_m =>
            {
                if (!callaza_l_htParams.ContainsKey(callaza_l_m.Groups[1].Value))
                {
                    return callaza_l_m.Value;
                }
                object callaza_l_Value = callaza_l_htParams[callaza_l_m.Groups[1].Value];
                if (callaza_l_Value == null)
                {
                    return "NULL";
                }
                if (callaza_l_Value is DateTime)
                {
                    return "'" + CALLAZA_m_ConvertDateTimeToSql((DateTime)callaza_l_Value) + "'";
                }
                if (callaza_l_Value is string)
                {
                    return "N'" + ((string)callaza_l_Value).Replace("'", "''") + "'";
                }
                return Convert.ToString(callaza_l_Value, CultureInfo.InvariantCulture);
            });
        }

        /// <summary>
        /// Runs the statement and returns its rows, every column as a string.
        /// </summary>
        public DataTable CALLAZA_m_GetDataTable(string callaza_a_sSql)
        {
            try
            {
                return CALLAZA_DataSupply.CALLAZA_m_GetDataTable(CALLAZA_p_SboCompany, callaza_a_sSql);
            }
            catch (Exception callaza_a_e)
            {
                throw new Exception(callaza_i_sBaseFormName + " :: GetDataTable :: " + callaza_i_sMsgSqlError + " " + callaza_a_e.Message);
            }
        }

        public CALLAZA_DataSupply CALLAZA_m_GetDataSupply(string callaza_a_sSql)
        {
            try
            {
                return new CALLAZA_DataSupply(CALLAZA_p_SboCompany, callaza_a_sSql);
            }
            catch (Exception callaza_a_e)
            {
                throw new Exception(callaza_i_sBaseFormName + " :: GetDataSupply :: " + callaza_i_sMsgSqlError + " " + callaza_a_e.Message);
            }
        }

        /// <summary>
        /// The first column of the first row, or "" when there is no row.
        /// </summary>
        public string CALLAZA_m_GetFirstValueFromRecord(string callaza_a_sSql)
        {
            DataTable callaza_l_dt = CALLAZA_m_GetDataTable(callaza_a_sSql);
            return callaza_l_dt.Rows.Count > 0 ? callaza_l_dt.Rows[0][0].ToString() : "";
        }

        /// <summary>
        /// Runs a statement without a result; a failure throws.
        /// </summary>
        public void CALLAZA_m_ExecSQLCommand(string callaza_a_sSql)
        {
            try
            {
                ((Recordset)CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(callaza_a_sSql);
            }
            catch (Exception callaza_a_e)
            {
                throw new Exception(callaza_i_sBaseFormName + " :: ExecSQLCommand :: " + callaza_i_sMsgSqlError + " " + callaza_a_e.Message);
            }
        }

        /// <summary>
        /// As above, but a failure comes back as the error text; "" means success.
        /// </summary>
        public void CALLAZA_m_ExecSQLCommand(string callaza_a_sSql, out string callaza_a_sErrorDescription)
        {
            callaza_a_sErrorDescription = "";
            try
            {
                CALLAZA_m_ExecSQLCommand(callaza_a_sSql);
            }
            catch (Exception callaza_a_e)
            {
                callaza_a_sErrorDescription = callaza_a_e.Message;
            }
        }

        public int CALLAZA_m_ParseInt(string callaza_a_sValue)
        {
            return callaza_i_clsAddOn.CALLAZA_m_ParseInt(callaza_a_sValue);
        }

        public string CALLAZA_m_CompanyGetLastErrorMessage()
        {
            return callaza_i_clsAddOn.CALLAZA_m_CompanyGetLastErrorMessage();
        }
        #endregion
        #region  Dates and formats
        /// <summary>
        /// Today as "yyyyMMdd", for example "20240131", which compares as an integer in date
        /// order; with true it is quoted for SQL ("'20240131'").
        /// </summary>
        public string CALLAZA_m_GetCurrentDateForSQL(bool callaza_a_bQuoted)
        {
            string callaza_l_sDate = CALLAZA_m_ConvertDateTimeToSql(DateTime.Now);
            return callaza_a_bQuoted ? "'" + callaza_l_sDate + "'" : callaza_l_sDate;
        }

        /// <summary>
        /// Now as "HHmmss", for example "134501".
        /// </summary>
        public string CALLAZA_m_GetCurrentTimeForSQL()
        {
            return DateTime.Now.ToString("HHmmss", CultureInfo.InvariantCulture);
        }

        public string CALLAZA_m_ConvertDateTimeToSql(DateTime callaza_a_daDate)
        {
            return callaza_a_daDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        public DateTime CALLAZA_m_ConvertDateSqlToDateTime(string callaza_a_sDate)
        {
            return DateTime.ParseExact(callaza_a_sDate, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "yyyyMMdd" in the company's date format, for example "20240131" as "31.01.2024".
        /// </summary>
        public string CALLAZA_m_ConvertDateSqlToSap(string callaza_a_sDate)
        {
            string callaza_l_sFormat = "";
            string callaza_l_sSeparator = "";
            CALLAZA_m_GetDateFormat(ref callaza_l_sFormat, ref callaza_l_sSeparator);
            return CALLAZA_m_ConvertDateSqlToDateTime(callaza_a_sDate).ToString(callaza_l_sFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The company's date format as a .NET format with its separator in place (template
        /// dt_DDMMCCYY with "." gives "dd.MM.yyyy"), and the separator.
        /// </summary>
        public void CALLAZA_m_GetDateFormat(ref string callaza_a_sDateFormat, ref string callaza_a_sDateSeparator)
        {
            AdminInfo callaza_l_sboAdminInfo = CALLAZA_p_AdminInfo;
            callaza_a_sDateSeparator = callaza_l_sboAdminInfo.DateSeparator;
            callaza_a_sDateFormat = callaza_i_asDateFormats[(int)callaza_l_sboAdminInfo.DateTemplate].Replace("#", callaza_a_sDateSeparator);
        }

        /// <summary>
        /// "HH:mm" for the 24-hour template, "hh:mm tt" for the 12-hour one.
        /// </summary>
        public string CALLAZA_m_GetTimeFormat()
        {
            return CALLAZA_p_AdminInfo.TimeTemplate == BoTimeTemplate.tt_24H ? "HH:mm" : "hh:mm tt";
        }

        public string CALLAZA_m_GetThousandSeparator()
        {
            return CALLAZA_p_AdminInfo.ThousandsSeparator;
        }

        public string CALLAZA_m_GetDecimalSeparator()
        {
            return CALLAZA_p_AdminInfo.DecimalSeparator;
        }

        /// <summary>
        /// Reads one property of the company's admin info by its name, for example
        /// "AdditionalIdNumber" (the company's ICO), as a string.
        /// </summary>
        public void CALLAZA_m_GetAdminInfo(string callaza_a_sPropertyName, ref string callaza_a_sValue)
        {
            try
            {
                AdminInfo callaza_l_sboAdminInfo = CALLAZA_p_AdminInfo;
                callaza_a_sValue = Convert.ToString(callaza_l_sboAdminInfo.GetType().GetProperty(callaza_a_sPropertyName).GetValue(callaza_l_sboAdminInfo, null), CultureInfo.InvariantCulture);
            }
            catch (Exception callaza_a_e)
            {
                throw new Exception(callaza_i_sBaseFormName + " :: GetAdminInfo :: " + callaza_a_sPropertyName + " :: " + callaza_a_e.Message);
            }
        }
        #endregion
        #region  Settings and licences
        /// <summary>
        /// True when the settings table has the user field (alias without "U_"). A missing table
        /// has no fields, so it gives false.
        /// </summary>
        public bool CALLAZA_m_ExistLic(string callaza_a_sAlias)
        {
            return CALLAZA_m_GetFieldUID("@" + callaza_i_clsAddOn.CALLAZA_p_TableNAS, callaza_a_sAlias) != -1;
        }

        /// <summary>
        /// The field ("U_..." name) of the current settings row (Code '1'), or "" when the table,
        /// the field or the row is missing.
        /// </summary>
        public string CALLAZA_m_GetNastavenia(string callaza_a_sField)
        {
            if (!CALLAZA_m_ExistLic(callaza_a_sField.Substring(2)))
            {
                return "";
            }
            return CALLAZA_m_GetFirstValueFromRecord(CALLAZA_m_BindSql("SELECT [" + callaza_a_sField + "] FROM " + CALLAZA_p_TableNAS + " WHERE Code = @code", "code", "1"));
        }

        /// <summary>
        /// Writes the value into the field ("U_..." name) of the current settings row (Code '1').
        /// </summary>
        public void CALLAZA_m_UpdateLic(string callaza_a_sValue, string callaza_a_sField)
        {
            CALLAZA_m_ExecSQLCommand(CALLAZA_m_BindSql("UPDATE " + CALLAZA_p_TableNAS + " SET [" + callaza_a_sField + "] = @value WHERE Code = @code", "value", callaza_a_sValue, "code", "1"));
        }

        /// <summary>
        /// The settings rows with licences: typ 'N' for the current row (Code '1') and 'L' for
        /// each earlier licence, with U_CALLAZA_LICF and U_CALLAZA_LIC, plus the empty columns
        /// LFROM, LTO and LIC that CALLAZA_m_VerifyLicences fills. No rows when the table or one of
        /// the two fields is missing.
        /// </summary>
        public DataTable CALLAZA_m_GetHistLicences()
        {
            DataTable callaza_l_dt = new DataTable();
            if (CALLAZA_m_ExistLic("CALLAZA_LICF") && CALLAZA_m_ExistLic("CALLAZA_LIC"))
            {
                callaza_l_dt = CALLAZA_m_GetDataTable(CALLAZA_m_BindSql("SELECT CASE WHEN Code = @code THEN 'N' ELSE 'L' END AS typ, U_CALLAZA_LICF, U_CALLAZA_LIC FROM " + CALLAZA_p_TableNAS, "code", "1"));
            }
            callaza_l_dt.Columns.Add("LFROM");
            callaza_l_dt.Columns.Add("LTO");
            callaza_l_dt.Columns.Add("LIC");
            return callaza_l_dt;
        }

        public void CALLAZA_m_ReleaseDataTable(DataTable callaza_a_dt)
        {
            if (callaza_a_dt != null)
            {
                callaza_a_dt.Dispose();
            }
        }
        #endregion
        #region  Items
        /// <summary>
        /// The value of an edit text or the caption of a static text of a client form.
        /// </summary>
        public object CALLAZA_m_GetItemValue(SAPbouiCOM.Form callaza_a_sboForm, string callaza_a_sItemUID)
        {
            try
            {
                object callaza_l_Specific = callaza_a_sboForm.Items.Item(callaza_a_sItemUID).Specific;
                if (callaza_l_Specific is SAPbouiCOM.EditText)
                {
                    return ((SAPbouiCOM.EditText)callaza_l_Specific).Value;
                }
                return ((SAPbouiCOM.StaticText)callaza_l_Specific).Caption;
            }
            catch (Exception callaza_a_e)
            {
                throw new Exception(callaza_i_sBaseFormName + " :: GetItemValue :: " + callaza_a_sItemUID + " :: " + callaza_a_e.Message);
            }
        }

        public void CALLAZA_m_SetItemValue(SAPbouiCOM.Form callaza_a_sboForm, string callaza_a_sItemUID, string callaza_a_sValue)
        {
            try
            {
                object callaza_l_Specific = callaza_a_sboForm.Items.Item(callaza_a_sItemUID).Specific;
                if (callaza_l_Specific is SAPbouiCOM.EditText)
                {
                    ((SAPbouiCOM.EditText)callaza_l_Specific).Value = callaza_a_sValue;
                }
                else
                {
                    ((SAPbouiCOM.StaticText)callaza_l_Specific).Caption = callaza_a_sValue;
                }
            }
            catch (Exception callaza_a_e)
            {
                throw new Exception(callaza_i_sBaseFormName + " :: SetItemValue :: " + callaza_a_sItemUID + " :: " + callaza_a_e.Message);
            }
        }
        #endregion
        #region  Structure
        /// <summary>
        /// The "U_..." names of a table's user fields, as CALLAZA_DBGenerSQL reads them: from the DI
        /// table for add-on tables (name holds one of the namespaces, given without '@'), from
        /// CUFD for any other table.
        /// </summary>
        public ArrayList CALLAZA_m_GetUserFields(Company callaza_a_sboCompany, string callaza_a_sTableName, string callaza_a_sPrefixNamespace, string callaza_a_sPrefixNamespace2)
        {
            ArrayList callaza_l_arlFields = new ArrayList();
            if ((callaza_a_sTableName.IndexOf(callaza_a_sPrefixNamespace) != -1) || ((callaza_a_sPrefixNamespace2 != "") && (callaza_a_sTableName.IndexOf(callaza_a_sPrefixNamespace2) != -1)))
            {
                foreach (Field callaza_l_sboField in callaza_a_sboCompany.UserTables.Item(callaza_a_sTableName).UserFields.Fields)
                {
                    callaza_l_arlFields.Add(callaza_l_sboField.Name);
                }
            }
            else
            {
                foreach (DataRow callaza_l_dr in CALLAZA_DataSupply.CALLAZA_m_GetDataTable(callaza_a_sboCompany, CALLAZA_m_BindSql("SELECT AliasID FROM CUFD WHERE TableID = @table", "table", callaza_a_sTableName)).Rows)
                {
                    callaza_l_arlFields.Add("U_" + callaza_l_dr[0]);
                }
            }
            return callaza_l_arlFields;
        }

        /// <summary>
        /// The CUFD FieldID of a user field (name with or without "U_") of a table ("@NAME" for
        /// user tables), or -1 when there is no such field.
        /// </summary>
        public int CALLAZA_m_GetFieldUID(string callaza_a_sTableName, string callaza_a_sFieldName)
        {
            string callaza_l_sAlias = callaza_a_sFieldName.StartsWith("U_") ? callaza_a_sFieldName.Substring(2) : callaza_a_sFieldName;
            string callaza_l_sFieldID = CALLAZA_m_GetFirstValueFromRecord(CALLAZA_m_BindSql("SELECT FieldID FROM CUFD WHERE TableID = @table AND AliasID = @alias", "table", callaza_a_sTableName, "alias", callaza_l_sAlias));
            return callaza_l_sFieldID == "" ? -1 : CALLAZA_m_ParseInt(callaza_l_sFieldID);
        }

        /// <summary>
        /// A field of the add-on's row of the version table (name without '@'), or "" without
        /// that row. Layout "2007" finds the row by U_CALLAZA_VER = add-on code, the older "2004"
        /// by Code = add-on code.
        /// </summary>
        public string CALLAZA_m_GetVerAttribute(string callaza_a_sLayout, string callaza_a_sTableName, string callaza_a_sField)
        {
            string callaza_l_sKey = callaza_a_sLayout == "2007" ? "U_CALLAZA_VER" : "Code";
            return CALLAZA_m_GetFirstValueFromRecord(CALLAZA_m_BindSql("SELECT [" + callaza_a_sField + "] FROM [@" + callaza_a_sTableName + "] WHERE " + callaza_l_sKey + " = @code", "code", callaza_i_clsAddOn.CALLAZA_p_AddOnCode));
        }

        /// <summary>
        /// True when the company has stored procedures of the add-on, that is procedures named
        /// with the add-on's table stem (the settings table's name without "NAS", for example
        /// "CALLAZA_AB...").
        /// </summary>
        public bool CALLAZA_m_ExistAddonSP()
        {
            string callaza_l_sTableNAS = callaza_i_clsAddOn.CALLAZA_p_TableNAS;
            string callaza_l_sStem = callaza_l_sTableNAS.Substring(0, callaza_l_sTableNAS.Length - 3);
            return CALLAZA_m_GetFirstValueFromRecord(CALLAZA_m_BindSql("SELECT COUNT(*) FROM sysobjects WHERE type = 'P' AND name LIKE @name", "name", callaza_l_sStem + "%")) != "0";
        }
        #endregion
        #region  Messages
        /// <summary>
        /// Reloads the texts that this layer shows, in the language CALLAZA_Lang has just set.
        /// </summary>
        public void CALLAZA_m_ReadStandardMessages()
        {
            callaza_i_sMsgSqlError = CALLAZA_Lang.CALLAZA_m_GetErrMsgBaseBusiness(callaza_i_sBaseFormName, "CALLAZA_m_ExecSQLCommand_01");
        }
        #endregion
        #region  Crypting
        /// <summary>
        /// AES with a 256-bit key derived from the key name (Rfc2898DeriveBytes). The output is
        /// Base64 of a fresh IV followed by the cipher text, so the same text encrypts differently
        /// each time and still decrypts with the same key name.
        /// </summary>
        public string CALLAZA_m_EncryptDataG(string callaza_a_sKeyName, string callaza_a_sText)
        {
            using (Aes callaza_l_Aes = CALLAZA_m_GetAes(callaza_a_sKeyName))
            {
                byte[] callaza_l_Text = Encoding.UTF8.GetBytes(callaza_a_sText);
                byte[] callaza_l_Cipher = callaza_l_Aes.CreateEncryptor().TransformFinalBlock(callaza_l_Text, 0, callaza_l_Text.Length);
                return Convert.ToBase64String(callaza_l_Aes.IV.Concat(callaza_l_Cipher).ToArray());
            }
        }

        public string CALLAZA_m_DecryptDataG(string callaza_a_sKeyName, string callaza_a_sText)
        {
            byte[] callaza_l_Data = Convert.FromBase64String(callaza_a_sText);
            using (Aes callaza_l_Aes = CALLAZA_m_GetAes(callaza_a_sKeyName))
            {
                callaza_l_Aes.IV = callaza_l_Data.Take(16).ToArray();
                return Encoding.UTF8.GetString(callaza_l_Aes.CreateDecryptor().TransformFinalBlock(callaza_l_Data, 16, callaza_l_Data.Length - 16));
            }
        }

        private Aes CALLAZA_m_GetAes(string callaza_a_sKeyName)
        {
            Aes callaza_l_Aes = Aes.Create();
            callaza_l_Aes.Key = new Rfc2898DeriveBytes(callaza_a_sKeyName, callaza_i_CryptSalt, 1000).GetBytes(32);
            return callaza_l_Aes;
        }
        #endregion
    }
    #endregion
}
