/*
 * Returns translated message texts held in static ADO.NET DataSets. CALLAZA_m_Initialize must run
 * first. It stores the add-on object, loads a built-in set from an embedded resource unless one is
 * already held, reads the add-on's schema and XML file, and files that set under the add-on code.
 * CALLAZA_m_SetLanguageSpec maps the client language to one of three codes, and every lookup
 * filters on that code. Each lookup walks an owner table (form, menu or business) through two
 * relations and then returns one of three results: the text; an empty string plus a warning box
 * when the entry is missing; or the message id when no set is available.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.IO;
using CALLAZA.Base.AddOn;
using System.Collections;

namespace CALLAZA.Base
{
	/// <summary>
	/// Resources for Translation 
	/// </summary>
	public class CALLAZA_Lang
	{
        //========================================================================================================
        #region Members...
        //========================================================================================================
        private static string callaza_i_sBaseFormName = "CALLAZA_Lang";

        /// <summary>
        /// The add-on object given to CALLAZA_m_Initialize. It supplies the file paths, the add-on
        /// code, the client application read by the language switch and the message box that every
        /// warning goes through. It stays null until Initialize runs, so calling
        /// CALLAZA_m_SetLanguageSpec before that throws a NullReferenceException.
        /// </summary>
        private static CALLAZA_AddOn callaza_i_AddOn = null;

        /// <summary>
        /// Current language code. It is used in every lookup's lng filter and to pick which warning
        /// text to show. Only CALLAZA_m_SetLanguageSpec changes it, and it writes only SK, CZ or
        /// EN, so the three-case switches below always match a case. The sets keep rows for all
        /// languages, so a change takes effect on the next lookup without reloading any file.
        /// </summary>
        private static string callaza_i_sLng = "SK";

        /// <summary>
        /// Manifest resource name of the built-in message set, passed to GetManifestResourceStream.
        /// The lookup is by exact name in the executing assembly. A name that matches no resource
        /// leaves the built-in set null, and the base lookup then returns plain ids.
        /// </summary>
        private static string callaza_i_sBaseMessagesFileXML = "CALLAZA.Base.ValbeZaMessages.xml";

        /// <summary>
        /// Built-in message set shared by all add-ons; only CALLAZA_m_GetErrMsgBaseBusiness reads
        /// it. It is loaded by the first CALLAZA_m_Initialize that finds the resource and is never
        /// replaced after that.
        /// </summary>
        private static DataSet callaza_i_dsBaseDataset = null;

        /// <summary>
        /// Paths of the add-on's message XML and its schema. They are copied from the add-on object
        /// on every CALLAZA_m_Initialize, and the XML path also appears in the invalid-file
        /// warning.
        /// </summary>
        private static string callaza_i_sMessagesFileXML = "";
        private static string callaza_i_sMessagesFileXSD = "";

        /// <summary>
        /// This is the message set from the add-on's own file for the most recent Initialize. The
        /// form, menu and business overloads without an add-on code read from it.
        /// </summary>
        private static DataSet callaza_i_dsDataSet = null;

        /// <summary>
        /// This is true only after both the schema and the XML of the add-on file were read without
        /// an exception. The form, menu and business lookups without an add-on code return the
        /// message id unchanged while it is false.
        /// </summary>
        private static bool callaza_i_bIsLoaded = false;

        /// <summary>
        /// Maps an add-on code to the message set read for it; the overloads that take an add-on
        /// code read only this table. An entry is added once per code and never removed or
        /// replaced, so the coded lookups for a code always see the first set loaded for it.
        /// Hashtable keys compare as ordinary case-sensitive strings, so the code passed to a
        /// lookup must match the registered code exactly.
        /// </summary>
        private static Hashtable callaza_i_htMainModuleDatasets = new Hashtable();
        #endregion
        //========================================================================================================
        #region Properties...
        //========================================================================================================
        public static string CALLAZA_p_MessagesLng
        {
            // Exposes the current code (SK, CZ or EN) read-only. It reads SK until
            // CALLAZA_m_SetLanguageSpec has run, because that is the field's starting value.
            get { return callaza_i_sLng; }
        }
        #endregion
        //========================================================================================================
        #region Methods...
        //========================================================================================================
        //-------------------------------------------------------------------------
        // Rutina nastavi jazykovy file
        //-------------------------------------------------------------------------
        public static void CALLAZA_m_SetLanguageSpec()
        {
            // Reads the client's language from the add-on's application object and reduces it to
            // the code stored in the lng column of the message tables. The whole class depends on
            // callaza_i_AddOn, so CALLAZA_m_Initialize must have been called before this method.
            switch (callaza_i_AddOn.CALLAZA_p_SboApplication.Language)
            {
                // Czech and Slovak clients get their own codes. For example, ln_Czech_Cz stores
                // CZ, and from then on only rows with lng='CZ' can be found by any lookup.
                case(SAPbouiCOM.BoLanguages.ln_Czech_Cz):
                    {
                        callaza_i_sLng = "CZ";
                        break;
                    }
                case(SAPbouiCOM.BoLanguages.ln_Slovak_Sk):
                    {
                        callaza_i_sLng = "SK";
                        break;
                    }
                // Four English variants (ln_English, ln_English_Gb, ln_English_Cy, ln_English_Sg)
                // all map to the single EN code, so a message file needs only one English row per
                // entry.
                case (SAPbouiCOM.BoLanguages.ln_English):
                    {
                        callaza_i_sLng = "EN";
                        break;
                    }
                case (SAPbouiCOM.BoLanguages.ln_English_Gb):
                    {
                        callaza_i_sLng = "EN";
                        break;
                    }
                case (SAPbouiCOM.BoLanguages.ln_English_Cy ):
                    {
                        callaza_i_sLng = "EN";
                        break;
                    }
                case (SAPbouiCOM.BoLanguages.ln_English_Sg ):
                    {
                        callaza_i_sLng = "EN";
                        break;
                    }
                // Every other client language falls back to SK, the same as the field's starting
                // value. For example, a German client reads SK texts. This is why lookups only
                // ever filter on SK, CZ or EN.
                default:
                    {
                        callaza_i_sLng = "SK"; 
                        break;
                    }
            }

            // Runs only after the new code is stored, so the standard messages are read while the
            // field already holds the new language. The call goes through the add-on object and
            // therefore also needs Initialize to have run.
            callaza_i_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ReadStandardMessages();
        }
        //----------------------------------------------------------------------
        // Rutina inicializuje CALLAZA_Lang
        //----------------------------------------------------------------------
        public static void CALLAZA_m_Initialize(CALLAZA_AddOn callaza_a_AddOn)
        {
            //========================================================================================================
            // Hlavne telo...
            //========================================================================================================
            callaza_i_AddOn = callaza_a_AddOn;

            // The paths are taken anew on every call, so a second Initialize with another add-on
            // object switches the files read below.
            callaza_i_sMessagesFileXML = callaza_i_AddOn.CALLAZA_p_MessagesFileXML;
            callaza_i_sMessagesFileXSD = callaza_i_AddOn.CALLAZA_p_MessagesFileXSD;

            // A fresh empty set and a false flag are put in place before any reading. If the file
            // is missing or unreadable, the uncoded lookups therefore answer with the plain
            // message id instead of searching the previous add-on's set. That earlier set stays
            // reachable through the hashtable under its own code.
            callaza_i_dsDataSet = new DataSet();
            callaza_i_bIsLoaded = false;

            //-------------------------------------------------------
            // Nacitanie defaultnych hlasok pre kniznicu CALLAZA.Base
            //-------------------------------------------------------
            if (callaza_i_dsBaseDataset == null)
            {
                // Loaded only while the field is null, so once one Initialize gets the resource,
                // later calls skip this read. An exception from the helper is rethrown and not
                // caught here. It leaves Initialize before the add-on file is read, with the flag
                // still false and the paths already replaced.
                callaza_i_dsBaseDataset = CALLAZA_m_GetBaseResourceDataset(callaza_i_sBaseMessagesFileXML);
            }
            //-------------------------------------------------------

            //----------------------------------------
            // Ak subor existuje
            //----------------------------------------
            if (File.Exists(callaza_i_sMessagesFileXML))
            {
                // A missing XML file is not reported: the set stays empty and the flag stays
                // false. Inside the try, the schema is read first, so the XML rows are loaded into
                // the tables and named relations it defines. The lookups depend on those exact
                // table and relation names.
                try
                {
                    //----------------------------------------
                    // Nacitanie a overenie schemy
                    //----------------------------------------
                    callaza_i_dsDataSet.ReadXmlSchema(callaza_i_sMessagesFileXSD);
                    //----------------------------------------

                    callaza_i_dsDataSet.ReadXml(callaza_i_sMessagesFileXML);

                    // A code that is already registered keeps its first set. The set just read is
                    // then reachable only through the uncoded lookups, which use the latest
                    // Initialize. A null add-on code makes Hashtable.ContainsKey throw, and the
                    // catch below shows that as an invalid-file warning.
                    if ( !callaza_i_htMainModuleDatasets.ContainsKey(callaza_i_AddOn.CALLAZA_p_AddOnCode) )
                    {
                        callaza_i_htMainModuleDatasets.Add(callaza_i_AddOn.CALLAZA_p_AddOnCode, callaza_i_dsDataSet);
                    }

                    // Set last, after both reads and the registration, so a failure in any of them
                    // leaves it false. The schema or some rows may already be in the set by then.
                    // The flag, not the set's contents, decides whether the uncoded lookups search
                    // the set.
                    callaza_i_bIsLoaded = true;
                }
                catch
                {
                    // Any exception from the schema read, the XML read or the registration lands
                    // here. It is shown as one invalid-file warning naming the XML path, in the
                    // current language. Nothing is rethrown and Initialize returns normally, so
                    // from then on the uncoded lookups return message ids.
                    switch (callaza_i_sLng)
                    {
                        case "SK":
                            //----------------------------------------
                            // Neplatny formát súboru
                            //----------------------------------------
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                          "Neplatný súbor " + callaza_i_sMessagesFileXML + " !",
                                                          1, "", "", "");
                            break;
                        case "CZ":
                            //----------------------------------------
                            // Neplatny formát souboru
                            //----------------------------------------
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                          "Neplatný soubor " + callaza_i_sMessagesFileXML + " !",
                                                          1, "", "", "");
                            break;
                        case "EN":
                            //----------------------------------------
                            // Neplatny formát súboru
                            //----------------------------------------
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                          "Invalid file " + callaza_i_sMessagesFileXML + " !",
                                                          1, "", "", "");
                            break;
                    }
                }
            }
            //----------------------------------------
        }
        //------------------------------------------------------------------------
        // Rutina nacita z resources DataSet
        //------------------------------------------------------------------------
        private static DataSet CALLAZA_m_GetBaseResourceDataset(string callaza_a_sResourceName)
        {
            //---------------------------------------------------
            // Lokalne premenne
            //---------------------------------------------------
            DataSet callaza_v_dsBaseDataset = null;
            Stream callaza_v_stInFileStream = null;
            Assembly callaza_v_asmRes = null;
            //---------------------------------------------------

            try
            {
                //-----------------------------------------------
                // Nacita executing assembly
                //-----------------------------------------------
                callaza_v_asmRes = Assembly.GetExecutingAssembly();
                //-----------------------------------------------


                //-----------------------------------------------
                // Nacitanie XML file z resources
                //-----------------------------------------------
                callaza_v_stInFileStream = callaza_v_asmRes.GetManifestResourceStream(callaza_a_sResourceName);
                //-----------------------------------------------

                //-----------------------------------------------
                // Uistenie sa, ze stream nie je prazdny
                //-----------------------------------------------
                if (callaza_v_stInFileStream != null)
                {
                    // GetManifestResourceStream returns null when no resource has that name. The
                    // method then returns null, the built-in set stays unloaded, and the next
                    // Initialize tries again.
                    callaza_v_dsBaseDataset = new DataSet();
                    // XmlReadMode.Auto uses an inline schema if the resource carries one and
                    // otherwise infers the tables from the elements. Either way, the resulting
                    // tables, columns and relations must carry the names the base lookup uses:
                    // business, bmsg, business_bmessages and bmessages_bmsg.
                    callaza_v_dsBaseDataset.ReadXml(callaza_v_stInFileStream, XmlReadMode.Auto);
                    callaza_v_stInFileStream.Close();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are passed on to the caller instead of being handled here. For
                // CALLAZA_m_Initialize, a malformed built-in resource therefore ends the whole
                // call.
                throw ex;
            }
            finally 
            {
                callaza_v_asmRes = null;
            }
            // Null when the resource is absent, otherwise the filled set. The caller stores
            // whatever comes back.
            return callaza_v_dsBaseDataset;
        }
        //----------------------------------------------------------------------
        //----------------------------------------------------------------------
        // Metoda vráti chybovú hlášku na základe uid formulára 
        //                          a internej hlášky clfroma
        //----------------------------------------------------------------------
        public static string CALLAZA_m_GetErrMsgForm(string callaza_a_sAddOnCode, string callaza_a_sForm, string callaza_a_sMsg ) 
        {
            //=============================================================================
            // GUID: 1a29831b-8bc4-4bd7-9984-d279f8c5902d
            // Taken from: CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm()
            //-----------------------------------------------------------------------------
            // Parameters:
            //   Name:           Type:       Description:
            //   ----------------------------------------------------------------------------
            //    callaza_a_sAddOnCode   String  Unikatny kod pre AddOn.
            //    callaza_a_sForm   String  Uid formulara pre ktory zadavam hlasky
            //    callaza_a_sMsg    String  Uid hlasky ktoru chcem zobrazit
            //-----------------------------------------------------------------------------
            // Function return value:
            //   Name:           Description:
            //   ----------------------------------------------------------------------------
            //    callaza_v_sReturn   Sk. hlaska pre danu callaza_a_sMsg
            //-----------------------------------------------------------------------------
            //-----------------------------------------------------------------------------
            // Description:
            //   Metoda vrati hlasku na zaklade uid formulara a internej hlasky.
            //-----------------------------------------------------------------------------
            // Example:
            //        String LOG_v_sReturn = CALLAZA_Lang.
            //                                    CALLAZA_m_GetErrMsgForm("ADDON",
            //                                                        "FA600",
            //                                                        "BAR_CANCEL");
            //=============================================================================
            if (!callaza_i_htMainModuleDatasets.ContainsKey(callaza_a_sAddOnCode))
            {
                // No set is registered under this add-on code, so the message id itself comes back
                // and no warning is shown. For example, a call with an unregistered code and
                // BAR_CANCEL returns BAR_CANCEL, and callers display that id as the text.
                return callaza_a_sMsg;
            }

            // Retazec ktory vratim ako vysledok
            string callaza_v_sReturn = "";

            //-------------------------------------------------------------
            // Vyhladanim uid formu a hlasky dopatram
            //   hlasku pre sk
            //-------------------------------------------------------------
            // Nazvy tabuliek a vazieb medzi nimi
            string callaza_v_sTable1 = "form";
            // The walk runs in three steps: the form row by uid, then its first child through
            // form_fmessages, then that row's children in fmsg through fmessages_fmsg. Each
            // relation name must exist in the set's schema. GetChildRows with an unknown relation
            // name throws, and the catch reports that as an invalid file format.
            string callaza_v_sRelation1 = "form_fmessages";
            string callaza_v_sRelation2 = "fmessages_fmsg";
            string callaza_v_sTable2 = "fmsg";
            // True ak sa zle vykonal Select        
            bool callaza_v_bError = false;
            // String ktory vyskladam ak sa 
            //   nenajde nejaky zaznam
            string callaza_v_sErrRet = "";

            try
            {
                // The Hashtable returns object, so the set is cast back. The ContainsKey check
                // above guarantees an entry, and Initialize stores only DataSets under a code.
                DataSet callaza_v_dsMainModuleDataSet = (DataSet)callaza_i_htMainModuleDatasets[callaza_a_sAddOnCode];

                // rst1 = tabulka form
                DataRow[] callaza_v_rst1 = callaza_v_dsMainModuleDataSet.Tables[callaza_v_sTable1].Select("uid='" + callaza_a_sForm + "'");
                // Select matches uid against the form id. String comparison follows the table's
                // CaseSensitive setting, which is false unless the schema sets it, so FA600 and
                // fa600 find the same row. A missing form table makes Tables[...] return null, and
                // the Select call then throws into the catch.
                if (callaza_v_rst1.Length > 0)
                {
                    // rst1(0) = prvy najdeny riadok okna
                    DataRow callaza_v_dr1 = callaza_v_rst1[0];
                    // Only the first form row and its first messages row are followed. Duplicate
                    // uids, or several messages blocks under one form, change nothing in the
                    // result.
                    DataRow[] callaza_v_dr2 = callaza_v_dr1.GetChildRows(callaza_v_sRelation1);
                    if (callaza_v_dr2.Length > 0)
                    {
                        DataRow callaza_v_dr3 = callaza_v_dr2[0];
                        // Najdenie vsetkych hlasok ku riadku okna
                        DataRow[] callaza_v_dr4 = callaza_v_dr3.GetChildRows(callaza_v_sRelation2);
                        // The fmsg child rows serve only as a check that the messages block is not
                        // empty. The text itself comes from a separate Select over the whole fmsg
                        // table, so a row is accepted by its formuid column even if it sits under
                        // a different messages block.
                        if (callaza_v_dr4.Length > 0)
                        {
                            // Tabulka fmsg
                            DataTable tdfx_v_table3 = callaza_v_dsMainModuleDataSet.Tables[callaza_v_sTable2];
                            // Example: form FA600, message BAR_CANCEL and language CZ build the
                            // filter msguid='BAR_CANCEL' AND formuid='FA600' AND lng='CZ'. All
                            // three columns must exist in fmsg, and a row must exist for the
                            // current language. A text present only with lng='SK' is not used when
                            // the code is CZ.
                            DataRow[] callaza_v_rst2 = tdfx_v_table3.Select("msguid='" + callaza_a_sMsg + "' AND formuid='" + callaza_a_sForm + "' AND lng='" + callaza_i_sLng + "'");
                            if (callaza_v_rst2.Length > 0)
                            {
                                DataRow callaza_v_dr5 = callaza_v_rst2[0];
                                // The first matching row wins when several rows share the same
                                // form, message and language. A DBNull in txt becomes an empty
                                // string through ToString, which looks the same as a missing entry
                                // but shows no warning.
                                callaza_v_sReturn = callaza_v_dr5["txt"].ToString();
                            }
                            else
                            {
                                callaza_v_bError = true;
                            }
                        }
                        else
                        {
                            callaza_v_bError = true;
                        }
                    }
                    else
                    {
                        callaza_v_bError = true;
                    }
                }
                else
                {
                    callaza_v_bError = true;
                }

                //------------------------------------------
                // V pripade neuspechu vrati hlasku
                // typu: NEENAJDENA HLASKA: form/msg
                //------------------------------------------
                if (callaza_v_bError)
                {
                    // Any break in the chain ends here with one warning naming
                    // form/message/language, for example FA600/BAR_CANCEL/CZ. A break is a missing
                    // form row, no messages block, no fmsg children or no text for this language.
                    // The method still returns the empty string, not the id.
                    switch (callaza_i_sLng)
                    {
                        case "SK":
                            callaza_v_sErrRet = "Správa: form/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " sa nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "CZ":
                            callaza_v_sErrRet = "Zpráva: form/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " se nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "EN":
                            callaza_v_sErrRet = "Message: form/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " not found !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                    }
                }
            }
            catch
            {
                // Reached by any exception in the walk: a missing table, relation or column, or a
                // filter the expression parser rejects. One format warning is shown, and the
                // return value keeps its empty starting value.
                switch (callaza_i_sLng)
                {
                    case "SK":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávny formát súboru správ",
                                                1, "", "", "");
                        break;
                    case "CZ":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávný formát souboru zprav",
                                                1, "", "", "");
                        break;
                    case "EN":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Messages file format invalid",
                                                1, "", "", "");
                        break;
                }
            }
            // Three outcomes are possible: the found text; the empty string after a warning; or,
            // through the early return, the raw message id.
            return callaza_v_sReturn;
        }
        //----------------------------------------------------------------------
        //----------------------------------------------------------------------
        // Metoda vráti chybovú hlášku na základe uid formulára 
        //                          a internej hlášky clfroma
        //----------------------------------------------------------------------
        public static string CALLAZA_m_GetErrMsgForm(string callaza_a_sForm,
                                                   string callaza_a_sMsg) 
        {
            //=============================================================================
            // GUID: 1a29831b-8bc4-4bd7-9984-d279f8c5902d
            // Taken from: CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm()
            //-----------------------------------------------------------------------------
            // Parameters:
            //   Name:           Type:       Description:
            //   ----------------------------------------------------------------------------
            //    callaza_a_sForm   String  Uid formulara pre ktory zadavam hlasky
            //    callaza_a_sMsg    String  Uid hlasky ktoru chcem zobrazit
            //-----------------------------------------------------------------------------
            // Function return value:
            //   Name:           Description:
            //   ----------------------------------------------------------------------------
            //    callaza_v_sReturn   Sk. hlaska pre danu callaza_a_sMsg
            //-----------------------------------------------------------------------------
            //-----------------------------------------------------------------------------
            // Description:
            //   Metoda vrati hlasku na zaklade uid formulara a internej hlasky.
            //-----------------------------------------------------------------------------
            // Example:
            //        String LOG_v_sReturn = CALLAZA_Lang.
            //                                    CALLAZA_m_GetErrMsgForm("fa600", 
            //                                                        "BAR_CANCEL");
            //=============================================================================

            //------------------------------------------------------------------------------
            // Ak sa nepodarilo nacitat hlasky zo XML
            //------------------------------------------------------------------------------
            if (!callaza_i_bIsLoaded)
            {
                // Uses the flag from the most recent Initialize instead of an add-on code. When
                // that read failed or found no file, the id comes back unchanged and no warning is
                // shown.
                return callaza_a_sMsg;
            }
            //------------------------------------------------------------------------------

            // Retazec ktory vratim ako vysledok
            string callaza_v_sReturn = "";

            //-------------------------------------------------------------
            // Vyhladanim uid formu a hlasky dopatram
            //   hlasku pre sk
            //-------------------------------------------------------------
            // Nazvy tabuliek a vazieb medzi nimi
            string callaza_v_sTable1 = "form";
            // Same names and walk as the coded overload, but against callaza_i_dsDataSet. The
            // result therefore follows whichever add-on was initialized last, even when the
            // hashtable keeps an older set for that add-on's code.
            string callaza_v_sRelation1 = "form_fmessages";
            string callaza_v_sRelation2 = "fmessages_fmsg";
            string callaza_v_sTable2 = "fmsg";
            // True ak sa zle vykonal Select        
            bool callaza_v_bError = false;
            // String ktory vyskladam ak sa 
            //   nenajde nejaky zaznam
            string callaza_v_sErrRet = "";

            try
            {
                // rst1 = tabulka form
                DataRow[] callaza_v_rst1 = callaza_i_dsDataSet.Tables[callaza_v_sTable1].Select("uid='" + callaza_a_sForm + "'");
                if (callaza_v_rst1.Length > 0)
                {
                    // rst1(0) = prvy najdeny riadok okna
                    DataRow callaza_v_dr1 = callaza_v_rst1[0];
                    DataRow[] callaza_v_dr2 = callaza_v_dr1.GetChildRows(callaza_v_sRelation1);
                    if (callaza_v_dr2.Length > 0)
                    {
                        DataRow callaza_v_dr3 = callaza_v_dr2[0];
                        // Najdenie vsetkych hlasok ku riadku okna
                        DataRow[] callaza_v_dr4 = callaza_v_dr3.GetChildRows(callaza_v_sRelation2);
                        if (callaza_v_dr4.Length > 0)
                        {
                            // Tabulka fmsg
                            DataTable tdfx_v_table3 = callaza_i_dsDataSet.Tables[callaza_v_sTable2];
                            // Same filter as the coded overload. For example, fa600 and BAR_CANCEL
                            // under SK build msguid='BAR_CANCEL' AND formuid='fa600' AND lng='SK',
                            // which still matches an FA600 row unless the schema makes the table
                            // case-sensitive.
                            DataRow[] callaza_v_rst2 = tdfx_v_table3.Select("msguid='" + callaza_a_sMsg + "' AND formuid='" + callaza_a_sForm + "' AND lng='" + callaza_i_sLng + "'");
                            if (callaza_v_rst2.Length > 0)
                            {
                                DataRow callaza_v_dr5 = callaza_v_rst2[0];
                                // First matching row wins; a DBNull txt turns into an empty
                                // string.
                                callaza_v_sReturn = callaza_v_dr5["txt"].ToString();
                            }
                            else
                            {
                                callaza_v_bError = true;
                            }
                        }
                        else
                        {
                            callaza_v_bError = true;
                        }
                    }
                    else
                    {
                        callaza_v_bError = true;
                    }
                }
                else
                {
                    callaza_v_bError = true;
                }

                //------------------------------------------
                // V pripade neuspechu vrati hlasku
                // typu: NEENAJDENA HLASKA: form/msg
                //------------------------------------------
                if (callaza_v_bError)
                {
                    // Same warning path as the coded form lookup. The label text depends on the
                    // current code, and the returned value stays empty.
                    switch (callaza_i_sLng)
                    {
                        case "SK":
                            callaza_v_sErrRet = "Správa: form/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " sa nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "CZ":
                            callaza_v_sErrRet = "Zpráva: form/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " se nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "EN":
                            callaza_v_sErrRet = "Message: form/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " not found !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                    }
                }
            }
            catch
            {
                // Any exception in the walk is reported once as a format error, and the empty
                // string is returned. An example is a set whose schema has no fmsg table or no txt
                // column.
                switch (callaza_i_sLng)
                {
                    case "SK":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávny formát súboru správ",
                                                1, "", "", "");
                        break;
                    case "CZ":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávný formát souboru zprav",
                                                1, "", "", "");
                        break;
                    case "EN":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Messages file format invalid",
                                                1, "", "", "");
                        break;
                }
            }
            // Found text or empty string; the raw id comes only from the flag check at the top.
            return callaza_v_sReturn;
        }
        //----------------------------------------------------------------------
        //----------------------------------------------------------------------
        // Metoda vráti chybovú hlášku na základe uid menu 
        //                          a internej hlášky
        //----------------------------------------------------------------------
        public static string CALLAZA_m_GetErrMsgMenu(string callaza_a_sAddOnCode, 
                                                   string callaza_a_sForm,
                                                   string callaza_a_sMsg) 
        {
            //=============================================================================
            // GUID: 1a29831b-8bc4-4bd7-9984-d279f8c5902d
            // Taken from: CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm()
            //-----------------------------------------------------------------------------
            // Parameters:
            //   Name:           Type:       Description:
            //   ----------------------------------------------------------------------------
            //    callaza_a_sAddOnCode   String  Unikatny kod pre AddOn.
            //    callaza_a_sForm   String  Uid menu pre ktore zadavam hlasky
            //    callaza_a_sMsg    String  Uid hlasky ktoru chcem zobrazit
            //-----------------------------------------------------------------------------
            // Function return value:
            //   Name:           Description:
            //   ----------------------------------------------------------------------------
            //    callaza_v_sReturn   Sk. hlaska pre danu callaza_a_sMsg
            //-----------------------------------------------------------------------------
            //-----------------------------------------------------------------------------
            // Description:
            //   Metoda vrati hlasku na zaklade uid menu a internej hlasky.
            //-----------------------------------------------------------------------------
            // Example:
            //        String LOG_v_sReturn = CALLAZA_Lang.
            //                                    CALLAZA_m_GetErrMsgMenu("ADDON",
            //                                                        "FA600_MENU",
            //                                                        "ADD_CANCEL");
            //=============================================================================
            if (!callaza_i_htMainModuleDatasets.ContainsKey(callaza_a_sAddOnCode))
            {
                // Same gate as the form lookup: an unknown add-on code returns the message id with
                // no warning.
                return callaza_a_sMsg;
            }
           
            // Retazec ktory vratim ako vysledok
            string callaza_v_sReturn = "";

            //-------------------------------------------------------------
            // Vyhladanim uid formu a hlasky dopatram
            //   hlasku pre sk
            //-------------------------------------------------------------
            // Nazvy tabuliek a vazieb medzi nimi
            string callaza_v_sTable1 = "menu";
            // Menu messages use their own tables and relations: menu, then menu_mmessages, then
            // mmessages_mmsg into mmsg. The parameter named for a form carries the menu uid here
            // and is matched against both menu.uid and mmsg.formuid.
            string callaza_v_sRelation1 = "menu_mmessages";
            string callaza_v_sRelation2 = "mmessages_mmsg";
            string callaza_v_sTable2 = "mmsg";
            // True ak sa zle vykonal Select           
            bool callaza_v_bError = false;
            // String ktory vyskladam ak sa 
            //   nenajde nejaky zaznam
            string callaza_v_sErrRet = "";

            try
            {
                // Cast of the set registered for this code; the check above guarantees it exists.
                DataSet callaza_v_dsMainModuleDataSet = (DataSet)callaza_i_htMainModuleDatasets[callaza_a_sAddOnCode];

                // rst1 = tabulka menu
                DataRow[] callaza_v_rst1 = callaza_v_dsMainModuleDataSet.Tables[callaza_v_sTable1].Select("uid='" + callaza_a_sForm + "'");
                if (callaza_v_rst1.Length > 0)
                {
                    // rst1(0) = prvy najdeny riadok menu
                    DataRow callaza_v_dr1 = callaza_v_rst1[0];
                    DataRow[] callaza_v_dr2 = callaza_v_dr1.GetChildRows(callaza_v_sRelation1);
                    if (callaza_v_dr2.Length > 0)
                    {
                        DataRow callaza_v_dr3 = callaza_v_dr2[0];
                        // Najdenie vsetkych hlasok ku riadku menu
                        DataRow[] callaza_v_dr4 = callaza_v_dr3.GetChildRows(callaza_v_sRelation2);
                        if (callaza_v_dr4.Length > 0)
                        {
                            // Tabulka mmsg
                            DataTable tdfx_v_table3 = callaza_v_dsMainModuleDataSet.Tables[callaza_v_sTable2];
                            // Example: menu FA600_MENU, message ADD_CANCEL and language EN build
                            // msguid='ADD_CANCEL' AND formuid='FA600_MENU' AND lng='EN'. The mmsg
                            // table therefore needs a formuid column even though its owner is a
                            // menu.
                            DataRow[] callaza_v_rst2 = tdfx_v_table3.Select("msguid='" + callaza_a_sMsg + "' AND formuid='" + callaza_a_sForm + "' AND lng='" + callaza_i_sLng + "'");
                            if (callaza_v_rst2.Length > 0)
                            {
                                DataRow callaza_v_dr5 = callaza_v_rst2[0];
                                callaza_v_sReturn = callaza_v_dr5["txt"].ToString();
                            }
                            else
                            {
                                callaza_v_bError = true;
                            }
                        }
                        else
                        {
                            callaza_v_bError = true;
                        }
                    }
                    else
                    {
                        callaza_v_bError = true;
                    }
                }
                else
                {
                    callaza_v_bError = true;
                }

                //------------------------------------------
                // V pripade neuspechu vrati hlasku
                // typu: NEENAJDENA HLASKA: menu/msg
                //------------------------------------------
                if (callaza_v_bError)
                {
                    // Missing-entry warnings label the triple as menu/msg/lng, for example
                    // FA600_MENU/ADD_CANCEL/EN, so they can be told apart from form and business
                    // warnings.
                    switch (callaza_i_sLng)
                    {
                        case "SK":
                            callaza_v_sErrRet = "Správa: menu/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " sa nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "CZ":
                            callaza_v_sErrRet = "Zpráva: menu/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " se nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "EN":
                            callaza_v_sErrRet = "Message: menu/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " not found !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                    }
                }
            }
            catch
            {
                // Exceptions, such as a set with no menu table or no mmessages_mmsg relation, get
                // the shared format warning, and the empty string is returned.
                switch (callaza_i_sLng)
                {
                    case "SK":
                        callaza_i_AddOn.CALLAZA_m_MessageBox( callaza_i_sBaseFormName,
                                                "Nesprávny formát súboru správ",
                                                1, "", "", "");
                        break;
                    case "CZ":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávný formát souboru zprav",
                                                1, "", "", "");
                        break;
                    case "EN":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Messages file format invalid",
                                                1, "", "", "");
                        break;
                }
            }
            // Returns the menu text, or the empty string after either warning.
            return callaza_v_sReturn;
        }
        //----------------------------------------------------------------------
        //----------------------------------------------------------------------
        // Metoda vráti chybovú hlášku na základe uid menu 
        //                          a internej hlášky
        //----------------------------------------------------------------------
        public static string CALLAZA_m_GetErrMsgMenu(string callaza_a_sForm,
                                                   string callaza_a_sMsg) 
        {
            //=============================================================================
            // GUID: 1a29831b-8bc4-4bd7-9984-d279f8c5902d
            // Taken from: CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm()
            //-----------------------------------------------------------------------------
            // Parameters:
            //   Name:           Type:       Description:
            //   ----------------------------------------------------------------------------
            //    callaza_a_sForm   String  Uid menu pre ktore zadavam hlasky
            //    callaza_a_sMsg    String  Uid hlasky ktoru chcem zobrazit
            //-----------------------------------------------------------------------------
            // Function return value:
            //   Name:           Description:
            //   ----------------------------------------------------------------------------
            //    callaza_v_sReturn   Sk. hlaska pre danu callaza_a_sMsg
            //-----------------------------------------------------------------------------
            //-----------------------------------------------------------------------------
            // Description:
            //   Metoda vrati hlasku na zaklade uid menu a internej hlasky.
            //-----------------------------------------------------------------------------
            // Example:
            //        String LOG_v_sReturn = CALLAZA_Lang.
            //                                    CALLAZA_m_GetErrMsgMenu("FA600_MENU",
            //                                                        "ADD_CANCEL");
            //=============================================================================

            //------------------------------------------------------------------------------
            // Ak sa nepodarilo nacitat hlasky zo XML
            //------------------------------------------------------------------------------
            if (!callaza_i_bIsLoaded)
            {
                // Gated on the flag from the last Initialize. When it is false, the id is returned
                // with no warning.
                return callaza_a_sMsg;
            }
            //------------------------------------------------------------------------------

            // Retazec ktory vratim ako vysledok
            string callaza_v_sReturn = "";

            //-------------------------------------------------------------
            // Vyhladanim uid formu a hlasky dopatram
            //   hlasku pre sk
            //-------------------------------------------------------------
            // Nazvy tabuliek a vazieb medzi nimi
            string callaza_v_sTable1 = "menu";
            // Walks the menu tables of the most recently loaded add-on set, with the same relation
            // names as the coded menu overload.
            string callaza_v_sRelation1 = "menu_mmessages";
            string callaza_v_sRelation2 = "mmessages_mmsg";
            string callaza_v_sTable2 = "mmsg";
            // True ak sa zle vykonal Select           
            bool callaza_v_bError = false;
            // String ktory vyskladam ak sa 
            //   nenajde nejaky zaznam
            string callaza_v_sErrRet = "";

            try
            {
                // rst1 = tabulka menu
                DataRow[] callaza_v_rst1 = callaza_i_dsDataSet.Tables[callaza_v_sTable1].Select("uid='" + callaza_a_sForm + "'");
                if (callaza_v_rst1.Length > 0)
                {
                    // rst1(0) = prvy najdeny riadok menu
                    DataRow callaza_v_dr1 = callaza_v_rst1[0];
                    DataRow[] callaza_v_dr2 = callaza_v_dr1.GetChildRows(callaza_v_sRelation1);
                    if (callaza_v_dr2.Length > 0)
                    {
                        DataRow callaza_v_dr3 = callaza_v_dr2[0];
                        // Najdenie vsetkych hlasok ku riadku menu
                        DataRow[] callaza_v_dr4 = callaza_v_dr3.GetChildRows(callaza_v_sRelation2);
                        if (callaza_v_dr4.Length > 0)
                        {
                            // Tabulka mmsg
                            DataTable tdfx_v_table3 = callaza_i_dsDataSet.Tables[callaza_v_sTable2];
                            // Filter on message id, menu uid and current language code. The first
                            // of any duplicate rows is taken further down.
                            DataRow[] callaza_v_rst2 = tdfx_v_table3.Select("msguid='" + callaza_a_sMsg + "' AND formuid='" + callaza_a_sForm + "' AND lng='" + callaza_i_sLng + "'");
                            if (callaza_v_rst2.Length > 0)
                            {
                                DataRow callaza_v_dr5 = callaza_v_rst2[0];
                                callaza_v_sReturn = callaza_v_dr5["txt"].ToString();
                            }
                            else
                            {
                                callaza_v_bError = true;
                            }
                        }
                        else
                        {
                            callaza_v_bError = true;
                        }
                    }
                    else
                    {
                        callaza_v_bError = true;
                    }
                }
                else
                {
                    callaza_v_bError = true;
                }

                //------------------------------------------
                // V pripade neuspechu vrati hlasku
                // typu: NEENAJDENA HLASKA: menu/msg
                //------------------------------------------
                if (callaza_v_bError)
                {
                    // Warns with the menu/msg/lng label when any step found nothing; the method
                    // still returns the empty string.
                    switch (callaza_i_sLng)
                    {
                        case "SK":
                            callaza_v_sErrRet = "Správa: menu/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " sa nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "CZ":
                            callaza_v_sErrRet = "Zpráva: menu/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " se nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "EN":
                            callaza_v_sErrRet = "Message: menu/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " not found !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                    }
                }
            }
            catch
            {
                switch (callaza_i_sLng)
                {
                    case "SK":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávny formát súboru správ",
                                                1, "", "", "");
                        break;
                    case "CZ":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávný formát souboru zprav",
                                                1, "", "", "");
                        break;
                    case "EN":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Messages file format invalid",
                                                1, "", "", "");
                        break;
                }
            }
            // Menu text, or the empty string after a warning.
            return callaza_v_sReturn;
        }
        //----------------------------------------------------------------------
        //----------------------------------------------------------------------
        // Metoda vráti chybovú hlášku na základe uid business objektu 
        //                          a internej hlášky
        //----------------------------------------------------------------------
        public static string CALLAZA_m_GetErrMsgBusiness(string callaza_a_sAddOnCode,
                                                        string callaza_a_sForm,
                                                        string callaza_a_sMsg) 
        {
            //=============================================================================
            // GUID: 1a29831b-8bc4-4bd7-9984-d279f8c5902d
            // Taken from: CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm()
            //-----------------------------------------------------------------------------
            // Parameters:
            //   Name:           Type:       Description:
            //   ----------------------------------------------------------------------------
            //    callaza_a_sAddOnCode   String  Unikatny kod pre AddOn.
            //    callaza_a_sForm   String  Uid business objektu pre ktory zadavam hlasky
            //    callaza_a_sMsg    String  Uid hlasky ktoru chcem zobrazit
            //-----------------------------------------------------------------------------
            // Function return value:
            //   Name:           Description:
            //   ----------------------------------------------------------------------------
            //    callaza_v_sReturn   Sk. hlaska pre danu callaza_a_sMsg
            //-----------------------------------------------------------------------------
            //-----------------------------------------------------------------------------
            // Description:
            //   Metoda vrati hlasku na zaklade uid business objektu a internej hlasky.
            //-----------------------------------------------------------------------------
            // Example:
            //        String LOG_v_sReturn = CALLAZA_Lang.
            //                                    CALLAZA_m_GetErrMsgBusiness("ADDON",
            //                                                            "FA600_BUS",
            //                                                            "ADD_CANCEL");
            //=============================================================================
            if (!callaza_i_htMainModuleDatasets.ContainsKey(callaza_a_sAddOnCode))
            {
                // An unknown add-on code returns the message id with no warning, as in the form
                // and menu lookups.
                return callaza_a_sMsg;
            }
            
            // Retazec ktory vratim ako vysledok
            string callaza_v_sReturn = "";

            //-------------------------------------------------------------
            // Vyhladanim uid formu a hlasky dopatram
            //   hlasku pre sk
            //-------------------------------------------------------------
            // Nazvy tabuliek a vazieb medzi nimi
            string callaza_v_sTable1 = "business";
            // Business messages walk business, then business_bmessages, then bmessages_bmsg into
            // bmsg. The owner id is matched against business.uid and bmsg.formuid, so the column
            // keeps the name formuid for business entries too.
            string callaza_v_sRelation1 = "business_bmessages";
            string callaza_v_sRelation2 = "bmessages_bmsg";
            string callaza_v_sTable2 = "bmsg";
            // True ak sa zle vykonal Select           
            bool callaza_v_bError = false;
            // String ktory vyskladam ak sa 
            //   nenajde nejaky zaznam
            string callaza_v_sErrRet = "";

            try
            {
                // Cast of the registered set for this code; the ContainsKey check above guarantees
                // an entry.
                DataSet callaza_v_dsMainModuleDataSet = (DataSet)callaza_i_htMainModuleDatasets[callaza_a_sAddOnCode];

                // rst1 = tabulka business
                DataRow[] callaza_v_rst1 = callaza_v_dsMainModuleDataSet.Tables[callaza_v_sTable1].Select("uid='" + callaza_a_sForm + "'");
                if (callaza_v_rst1.Length > 0)
                {
                    // rst1(0) = prvy najdeny riadok business
                    DataRow callaza_v_dr1 = callaza_v_rst1[0];
                    DataRow[] callaza_v_dr2 = callaza_v_dr1.GetChildRows(callaza_v_sRelation1);
                    if (callaza_v_dr2.Length > 0)
                    {
                        DataRow callaza_v_dr3 = callaza_v_dr2[0];
                        // Najdenie vsetkych hlasok ku riadku business
                        DataRow[] callaza_v_dr4 = callaza_v_dr3.GetChildRows(callaza_v_sRelation2);
                        if (callaza_v_dr4.Length > 0)
                        {
                            // Tabulka bmsg
                            DataTable tdfx_v_table3 = callaza_v_dsMainModuleDataSet.Tables[callaza_v_sTable2];
                            // Example: FA600_BUS, ADD_CANCEL and SK build msguid='ADD_CANCEL' AND
                            // formuid='FA600_BUS' AND lng='SK'. The first matching row's txt
                            // becomes the result.
                            DataRow[] callaza_v_rst2 = tdfx_v_table3.Select("msguid='" + callaza_a_sMsg + "' AND formuid='" + callaza_a_sForm + "' AND lng='" + callaza_i_sLng + "'");
                            if (callaza_v_rst2.Length > 0)
                            {
                                DataRow callaza_v_dr5 = callaza_v_rst2[0];
                                callaza_v_sReturn = callaza_v_dr5["txt"].ToString();
                            }
                            else
                            {
                                callaza_v_bError = true;
                            }
                        }
                        else
                        {
                            callaza_v_bError = true;
                        }
                    }
                    else
                    {
                        callaza_v_bError = true;
                    }
                }
                else
                {
                    callaza_v_bError = true;
                }

                //------------------------------------------
                // V pripade neuspechu vrati hlasku
                // typu: NEENAJDENA HLASKA: business/msg
                //------------------------------------------
                if (callaza_v_bError)
                {
                    // Any break in the business chain shows one warning labelled business/msg/lng,
                    // for example FA600_BUS/ADD_CANCEL/SK, and the empty string is returned.
                    switch (callaza_i_sLng)
                    {
                        case "SK":
                            callaza_v_sErrRet = "Správa: business/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " sa nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "CZ":
                            callaza_v_sErrRet = "Zpráva: business/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " se nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "EN":
                            callaza_v_sErrRet = "Message: business/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " not found !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                    }
                }
            }
            catch
            {
                // A missing business table, relation or column throws into this catch, which shows
                // the shared format warning.
                switch (callaza_i_sLng)
                {
                    case "SK":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávny formát súboru správ",
                                                1, "", "", "");
                        break;
                    case "CZ":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávný formát souboru zprav",
                                                1, "", "", "");
                        break;
                    case "EN":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Messages file format invalid",
                                                1, "", "", "");
                        break;
                }
            }
            // Business text, empty string after a warning, or the raw id from the early return.
            return callaza_v_sReturn;
        }
        //----------------------------------------------------------------------
        //----------------------------------------------------------------------
        // Metoda vráti chybovú hlášku na základe uid business objektu 
        //                          a internej hlášky
        //----------------------------------------------------------------------
        public static string CALLAZA_m_GetErrMsgBusiness(string callaza_a_sForm,
                                                       string callaza_a_sMsg) 
        {
            //=============================================================================
            // GUID: 1a29831b-8bc4-4bd7-9984-d279f8c5902d
            // Taken from: CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm()
            //-----------------------------------------------------------------------------
            // Parameters:
            //   Name:           Type:       Description:
            //   ----------------------------------------------------------------------------
            //    callaza_a_sForm   String  Uid business objektu pre ktory zadavam hlasky
            //    callaza_a_sMsg    String  Uid hlasky ktoru chcem zobrazit
            //-----------------------------------------------------------------------------
            // Function return value:
            //   Name:           Description:
            //   ----------------------------------------------------------------------------
            //    callaza_v_sReturn   Sk. hlaska pre danu callaza_a_sMsg
            //-----------------------------------------------------------------------------
            //-----------------------------------------------------------------------------
            // Description:
            //   Metoda vrati hlasku na zaklade uid business objektu a internej hlasky.
            //-----------------------------------------------------------------------------
            // Example:
            //        String LOG_v_sReturn = CALLAZA_Lang.
            //                                    CALLAZA_m_GetErrMsgBusiness("FA600_BUS",
            //                                                            "ADD_CANCEL");
            //=============================================================================

            //------------------------------------------------------------------------------
            // Ak sa nepodarilo nacitat hlasky zo XML
            //------------------------------------------------------------------------------
            if (!callaza_i_bIsLoaded)
            {
                // Gated on the flag from the last Initialize rather than on an add-on code. When
                // it is false, the id is returned and nothing is shown.
                return callaza_a_sMsg;
            }
            //------------------------------------------------------------------------------

            // Retazec ktory vratim ako vysledok
            string callaza_v_sReturn = "";

            //-------------------------------------------------------------
            // Vyhladanim uid formu a hlasky dopatram
            //   hlasku pre sk
            //-------------------------------------------------------------
            // Nazvy tabuliek a vazieb medzi nimi
            string callaza_v_sTable1 = "business";
            // Same business tables and relations as the coded overload, searched in the set loaded
            // by the most recent Initialize.
            string callaza_v_sRelation1 = "business_bmessages";
            string callaza_v_sRelation2 = "bmessages_bmsg";
            string callaza_v_sTable2 = "bmsg";
            // True ak sa zle vykonal Select           
            bool callaza_v_bError = false;
            // String ktory vyskladam ak sa 
            //   nenajde nejaky zaznam
            string callaza_v_sErrRet = "";

            try
            {
                // rst1 = tabulka business
                DataRow[] callaza_v_rst1 = callaza_i_dsDataSet.Tables[callaza_v_sTable1].Select("uid='" + callaza_a_sForm + "'");
                if (callaza_v_rst1.Length > 0)
                {
                    // rst1(0) = prvy najdeny riadok business
                    DataRow callaza_v_dr1 = callaza_v_rst1[0];
                    DataRow[] callaza_v_dr2 = callaza_v_dr1.GetChildRows(callaza_v_sRelation1);
                    if (callaza_v_dr2.Length > 0)
                    {
                        DataRow callaza_v_dr3 = callaza_v_dr2[0];
                        // Najdenie vsetkych hlasok ku riadku business
                        DataRow[] callaza_v_dr4 = callaza_v_dr3.GetChildRows(callaza_v_sRelation2);
                        if (callaza_v_dr4.Length > 0)
                        {
                            // Tabulka bmsg
                            DataTable tdfx_v_table3 = callaza_i_dsDataSet.Tables[callaza_v_sTable2];
                            // Filter on message id, owner id and language code. For example,
                            // FA600_BUS with ADD_CANCEL under CZ needs a bmsg row with lng='CZ'.
                            DataRow[] callaza_v_rst2 = tdfx_v_table3.Select("msguid='" + callaza_a_sMsg + "' AND formuid='" + callaza_a_sForm + "' AND lng='" + callaza_i_sLng + "'");
                            if (callaza_v_rst2.Length > 0)
                            {
                                DataRow callaza_v_dr5 = callaza_v_rst2[0];
                                callaza_v_sReturn = callaza_v_dr5["txt"].ToString();
                            }
                            else
                            {
                                callaza_v_bError = true;
                            }
                        }
                        else
                        {
                            callaza_v_bError = true;
                        }
                    }
                    else
                    {
                        callaza_v_bError = true;
                    }
                }
                else
                {
                    callaza_v_bError = true;
                }

                //------------------------------------------
                // V pripade neuspechu vrati hlasku
                // typu: NEENAJDENA HLASKA: business/msg
                //------------------------------------------
                if (callaza_v_bError)
                {
                    // Warns with the business/msg/lng label in the current language and leaves the
                    // result empty.
                    switch (callaza_i_sLng)
                    {
                        case "SK":
                            callaza_v_sErrRet = "Správa: business/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " sa nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "CZ":
                            callaza_v_sErrRet = "Zpráva: business/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " se nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "EN":
                            callaza_v_sErrRet = "Message: business/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " not found !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                    }
                }
            }
            catch
            {
                switch (callaza_i_sLng)
                {
                    case "SK":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávny formát súboru správ",
                                                1, "", "", "");
                        break;
                    case "CZ":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávný formát souboru zprav",
                                                1, "", "", "");
                        break;
                    case "EN":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Messages file format invalid",
                                                1, "", "", "");
                        break;
                }
            }
            // Business text, or the empty string after either warning.
            return callaza_v_sReturn;
        }
        //----------------------------------------------------------------------
        //----------------------------------------------------------------------
        // Metoda vráti chybovú hlášku z CALLAZA.Base kniznice na základe 
        //              uid business objektu a internej hlášky
        //----------------------------------------------------------------------
        public static string CALLAZA_m_GetErrMsgBaseBusiness(string callaza_a_sForm,
                                                           string callaza_a_sMsg) 
        {
            //=============================================================================
            // GUID: 1a29831b-8bc4-4bd7-9984-d279f8c5902d
            // Taken from: CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm()
            //-----------------------------------------------------------------------------
            // Parameters:
            //   Name:           Type:       Description:
            //   ----------------------------------------------------------------------------
            //    callaza_a_sForm   String  Uid business objektu pre ktory zadavam hlasky z CALLAZA.Base kniznice
            //    callaza_a_sMsg    String  Uid hlasky ktoru chcem zobrazit
            //-----------------------------------------------------------------------------
            // Function return value:
            //   Name:           Description:
            //   ----------------------------------------------------------------------------
            //    callaza_v_sReturn   Sk. hlaska pre danu callaza_a_sMsg
            //-----------------------------------------------------------------------------
            //-----------------------------------------------------------------------------
            // Description:
            //   Metoda vrati hlasku na zaklade uid business objektu a internej hlasky.
            //-----------------------------------------------------------------------------
            // Example:
            //        String LOG_v_sReturn = CALLAZA_Lang.
            //                                    CALLAZA_m_GetErrMsgBaseBusiness("FA600_BUS",
            //                                                                "ADD_CANCEL");
            //=============================================================================

            //------------------------------------------------------------------------------
            // Ak sa nepodarilo nacitat hlasky zo XML
            //------------------------------------------------------------------------------
            if (callaza_i_dsBaseDataset == null)
            {
                // The gate is the built-in set, not the add-on's file: without the built-in
                // set the id is returned.
                return callaza_a_sMsg;
            }
            //------------------------------------------------------------------------------

            // Retazec ktory vratim ako vysledok
            string callaza_v_sReturn = "";

            //-------------------------------------------------------------
            // Vyhladanim uid formu a hlasky dopatram
            //   hlasku pre sk
            //-------------------------------------------------------------
            // Nazvy tabuliek a vazieb medzi nimi
            string callaza_v_sTable1 = "business";
            // Same business walk, run over the built-in set loaded from the assembly resource
            // rather than an add-on file. Its schema must provide the business_bmessages and
            // bmessages_bmsg relations.
            string callaza_v_sRelation1 = "business_bmessages";
            string callaza_v_sRelation2 = "bmessages_bmsg";
            string callaza_v_sTable2 = "bmsg";
            // True ak sa zle vykonal Select           
            bool callaza_v_bError = false;
            // String ktory vyskladam ak sa 
            //   nenajde nejaky zaznam
            string callaza_v_sErrRet = "";

            try
            {
                // rst1 = tabulka business
                DataRow[] callaza_v_rst1 = callaza_i_dsBaseDataset.Tables[callaza_v_sTable1].Select("uid='" + callaza_a_sForm + "'");
                // The owner id is looked up in the built-in business table. Only the first row
                // with that uid and its first messages block are followed.
                if (callaza_v_rst1.Length > 0)
                {
                    // rst1(0) = prvy najdeny riadok business
                    DataRow callaza_v_dr1 = callaza_v_rst1[0];
                    DataRow[] callaza_v_dr2 = callaza_v_dr1.GetChildRows(callaza_v_sRelation1);
                    if (callaza_v_dr2.Length > 0)
                    {
                        DataRow callaza_v_dr3 = callaza_v_dr2[0];
                        // Najdenie vsetkych hlasok ku riadku business
                        DataRow[] callaza_v_dr4 = callaza_v_dr3.GetChildRows(callaza_v_sRelation2);
                        if (callaza_v_dr4.Length > 0)
                        {
                            // Tabulka bmsg
                            DataTable tdfx_v_table3 = callaza_i_dsBaseDataset.Tables[callaza_v_sTable2];
                            // The current code still applies. After CALLAZA_m_SetLanguageSpec
                            // picks EN, the built-in set needs lng='EN' rows, or the not-found
                            // warning follows.
                            DataRow[] callaza_v_rst2 = tdfx_v_table3.Select("msguid='" + callaza_a_sMsg + "' AND formuid='" + callaza_a_sForm + "' AND lng='" + callaza_i_sLng + "'");
                            if (callaza_v_rst2.Length > 0)
                            {
                                DataRow callaza_v_dr5 = callaza_v_rst2[0];
                                callaza_v_sReturn = callaza_v_dr5["txt"].ToString();
                            }
                            else
                            {
                                callaza_v_bError = true;
                            }
                        }
                        else
                        {
                            callaza_v_bError = true;
                        }
                    }
                    else
                    {
                        callaza_v_bError = true;
                    }
                }
                else
                {
                    callaza_v_bError = true;
                }

                //------------------------------------------
                // V pripade neuspechu vrati hlasku
                // typu: NEENAJDENA HLASKA: business/msg
                //------------------------------------------
                if (callaza_v_bError)
                {
                    // Warnings go through the add-on object. That object is always set when this
                    // point is reached, because only Initialize loads the built-in set, and it
                    // stores the add-on first.
                    switch (callaza_i_sLng)
                    {
                        case "SK":
                            callaza_v_sErrRet = "Správa: business/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " sa nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "CZ":
                            callaza_v_sErrRet = "Zpráva: business/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " se nenašla !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                        case "EN":
                            callaza_v_sErrRet = "Message: business/msg/lng: " + callaza_a_sForm + "/" + callaza_a_sMsg + "/" + callaza_i_sLng + " not found !";
                            callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                        callaza_v_sErrRet,
                                                        1, "", "", "");
                            break;
                    }
                }
            }
            catch
            {
                // One generic warning is shown for every exception, such as a missing table or relation.
                switch (callaza_i_sLng)
                {
                    case "SK":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávny formát súboru správ",
                                                1, "", "", "");
                        break;
                    case "CZ":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Nesprávný formát souboru zprav",
                                                1, "", "", "");
                        break;
                    case "EN":
                        callaza_i_AddOn.CALLAZA_m_MessageBox(callaza_i_sBaseFormName,
                                                "Messages file format invalid",
                                                1, "", "", "");
                        break;
                }
            }
            // Built-in text, the empty string after a warning, or the raw id when no built-in set
            // was loaded.
            return callaza_v_sReturn;
        }
        #endregion
    }
}
