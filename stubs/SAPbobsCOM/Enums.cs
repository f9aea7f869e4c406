// Stand-in for the SAP Business One DI API (SAPbobsCOM) over a SQLite company database,
// written from the callers in src/: the enumerations they name.
namespace SAPbobsCOM
{
    public enum BoObjectTypes
    {
        BoRecordset, oUserTables, oUserFields, oUserObjectsMD, oQueryCategories, oUserQueries, oFormattedSearches
    }

    public enum BoYesNoEnum
    {
        tNO, tYES
    }

    public enum BoWfTransOpt
    {
        wf_RollBack, wf_Commit
    }

    public enum BoDataServerTypes
    {
        dst_SQLite
    }

    // Stored in CUFD.TypeID as the letter at the same position of "AMNDB".
    public enum BoFieldTypes
    {
        db_Alpha, db_Memo, db_Numeric, db_Date, db_Float
    }

    // Each value is the character stored in CUFD.EditType.
    public enum BoFldSubTypes
    {
        st_None = 0, st_Address = 'A', st_Phone = '#', st_Time = 'T', st_Rate = 'R', st_Sum = 'S', st_Price = 'P',
        st_Quantity = 'Q', st_Percentage = '%', st_Measurement = 'M', st_Link = 'B', st_Image = 'I'
    }

    public enum BoUTBTableType
    {
        bott_NoObject, bott_Document, bott_DocumentLines, bott_MasterData, bott_MasterDataLines
    }

    public enum BoUDOObjType
    {
        boud_MasterData, boud_Document
    }

    public enum BoFormattedSearchActionEnum
    {
        bofsaNone, bofsaQuery
    }

    public enum BoDateTemplate
    {
        dt_DDMMYY = 0, dt_DDMMCCYY = 1, dt_MMDDYY = 2, dt_MMDDCCYY = 3, dt_CCYYMMDD = 4, dt_DDMonthYYYY = 5, dt_YYMMDD = 6
    }

    public enum BoTimeTemplate
    {
        tt_24H = 0, tt_12H = 1
    }
}
