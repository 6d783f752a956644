/*
 * Describes, for each of the three kinds of RDM database, which record types are exported, which
 * of their fields are read and which staging table receives them, and holds each type's records
 * between reading and writing. Export asks an open Database for every record of the type, with its
 * values in the order of Fields. StagingWriter later inserts those rows into the staging table
 * under the same column names in the same order, putting FacilityID first for a facility database.
 * The instances are static and shared, so each Export replaces what the previous one kept, and one
 * facility's rows must be written before the next facility is exported.
 */
using System.Collections.Generic;
using RDMServices;

namespace RDMExport
{
    /// <summary>
    /// One record type of an RDM database: its fields, which are the columns of the staging table
    /// it is written to, and the records of the last Export.
    /// </summary>
    public class RDMRecordType
    {
        /// <summary>
        /// The fields come as one comma-separated list. Split neither trims nor drops entries, so
        /// "ID, Name" gives the field " Name" and a trailing comma gives an empty field name.
        /// Either reaches ReadRecords and the bracketed INSERT column list unchanged.
        /// </summary>
        public RDMRecordType(string recordType, string stagingTable, string fields)
        {
            RecordType = recordType;
            StagingTable = stagingTable;
            Fields = fields.Split(',');
        }

        public string RecordType { get; }

        /// <summary>
        /// This name goes inside square brackets in the INSERT. It need not match the record type's
        /// name, as COREMARK_SELS, written to control_sel, shows.
        /// </summary>
        public string StagingTable { get; }

        /// <summary>
        /// This order is both the order of each row's values and the order of the staging INSERT's
        /// columns. StagingWriter.FacilityID also finds the Site_FacilityID value of FACILITIES by
        /// its position in this array.
        /// </summary>
        public string[] Fields { get; }

        /// <summary>
        /// The list starts empty, so writing a record type that was never exported inserts nothing
        /// and logs 0 rows.
        /// </summary>
        public List<object[]> Rows { get; private set; } = new List<object[]>();

        /// <summary>Reads every record of this type from the database and keeps them for the writers.</summary>
        public void Export(Database database)
        {
            // Export replaces the list rather than appending to it, so only the latest export's
            // records are kept. Each object[] holds one record's values in Fields order; for
            // example, FACILITY_ZONES gives rows of two values, ID then FacilityZoneName. If
            // ReadRecords throws, Rows is not reassigned and the earlier rows stay.
            Rows = database.ReadRecords(RecordType, Fields);
        }
    }

    /// <summary>The record types of a facility database.</summary>
    public static class RDMFacilityDb
    {
        /// <summary>
        /// The first exported record's Site_FacilityID is the facility's ID in the site database.
        /// StagingWriter.FacilityID reads it and places it in front of every facility row, and
        /// throws when there is no record or the value is null.
        /// </summary>
        public static readonly RDMRecordType FACILITIES = new RDMRecordType("FACILITIES", "facility", "ID,Site_FacilityID,DescriptionID,BackupRetention,BackupFrequency,BuildingDefault,CabinetDefault,CoreDefault,CoremarkDefault,DepartmentDefault,DisplacedDefault,DoorDefault,EmployeeDefault,FacilityDefault,HookDefault,KeyDefault,KeymarkDefault,KeyringDefault,LockDefault,MasterkeyDefault,ProductDefault,ReportDefault,SiteDefault,UnassignedDefault,UserDefault,KeySerial,CoreSerial,LockSerial");
        public static readonly RDMRecordType FACILITY_ZONES = new RDMRecordType("FACILITY_ZONES", "facility_zones", "ID,FacilityZoneName");
        public static readonly RDMRecordType BUILDINGS = new RDMRecordType("BUILDINGS", "buildings", "ID,FacilityZoneID,DescriptionID,BuildingName");
        public static readonly RDMRecordType FACILITY_DESCRIPTIONS = new RDMRecordType("FACILITY_DESCRIPTIONS", "facility_description", "ID,Description");
        public static readonly RDMRecordType DEPARTMENTS = new RDMRecordType("DEPARTMENTS", "departments", "ID,DepartmentName,DescriptionID");
        public static readonly RDMRecordType EMPLOYEES = new RDMRecordType("EMPLOYEES", "employees", "ID,EmployeeTypeID,EmployeeTitleID,DescriptionID,LastName,FirstName,MiddleInit,EmployeeID,DepartmentID,EmployeeUID");
        public static readonly RDMRecordType EMPLOYEE_TITLES = new RDMRecordType("EMPLOYEE_TITLES", "employee_titles", "ID,EmployeeTitleName");
        public static readonly RDMRecordType EMPLOYEE_TYPES = new RDMRecordType("EMPLOYEE_TYPES", "employee_types", "ID,EmployeeTypeName");
        public static readonly RDMRecordType BEST_SYSTEMS = new RDMRecordType("BEST_SYSTEMS", "best_system", "ID,KeywayID,GmMasterKeyID,SystemName,SystemTypeIx,PinSizeIx,MarkIx,KeyStamp");
        public static readonly RDMRecordType KEYMARK_SELS = new RDMRecordType("KEYMARK_SELS", "keymark_sel", "ID,SelMasterKeyID,SelOperKeyIDID");
        public static readonly RDMRecordType BEST_KEYS = new RDMRecordType("BEST_KEYS", "best_key", "ID,KeymarkID,KeyDispositonID,KeyProductID,DescriptionID,KeySerialNo,KeySerialize,KeyUID,KeyDispositionUID,KeyDispositionTypeID,KeyOosDate,KeyFinalDispUID,KeyFinalDispTypeID");
        public static readonly RDMRecordType CONTROL_KEYS = new RDMRecordType("CONTROL_KEYS", "control_key", "ID,ControlKeymarkID,SeriesKeymarkID");
        public static readonly RDMRecordType COREMARK_SELS = new RDMRecordType("COREMARK_SELS", "control_sel", "ID,SelMasterCoreID,SelOperCoreID");
        public static readonly RDMRecordType KEYWAYS = new RDMRecordType("KEYWAYS", "keyways", "ID,KeywayName");
        public static readonly RDMRecordType CORES = new RDMRecordType("CORES", "cores", "ID,CoremarkID,DispositionID,ProductID,CoreSerialNo,CoreSerialize,CoreUID,CoreDispositionUID,CoreDispositionTypeID,CoreOosDate,CoreFinalDispUID,CoreFinalDispTypeID");
        public static readonly RDMRecordType KEYRINGS = new RDMRecordType("KEYRINGS", "keyrings", "ID,DescriptionID,DispositionID,KeyringID,KeyringUID,DispostionUID,DispositionType,KeyringOosDate");
        public static readonly RDMRecordType BEST_LOCKS = new RDMRecordType("BEST_LOCKS", "best_locks", "ID,DescriptionID,DispositionID,ProductID,LockSerialNo,LockSerialize,DispositionUID,DispositionTypeID,OosDate,lock_uid");
        public static readonly RDMRecordType DOORS = new RDMRecordType("DOORS", "doors", "ID,DescriptionID,DoorTypeID,DoorNumber,Area,DoorUID,BuildingID");
        public static readonly RDMRecordType DOOR_TYPES = new RDMRecordType("DOOR_TYPES", "door_types", "ID,DoorTypeName");
        public static readonly RDMRecordType FACILITY_PRODUCTS = new RDMRecordType("FACILITY_PRODUCTS", "facility_products", "ID,ProductName");
        public static readonly RDMRecordType FACILITY_USERS = new RDMRecordType("FACILITY_USERS", "facility_users", "ID,UserLogin");
        public static readonly RDMRecordType LOSTS = new RDMRecordType("LOSTS", "losts", "ID,DescriptionID");
        public static readonly RDMRecordType STOLENS = new RDMRecordType("STOLENS", "stolens", "ID,DescriptionID");
        public static readonly RDMRecordType DESTROYEDS = new RDMRecordType("DESTROYEDS", "destroyeds", "ID,DescriptionID");
        public static readonly RDMRecordType UNASSIGNEDS = new RDMRecordType("UNASSIGNEDS", "unassigned", "ID,DescriptionID");
        public static readonly RDMRecordType HISTORY_RECS = new RDMRecordType("HISTORY_RECS", "histories", "ID,ItemID,ToID,UserID,DatetimeWhen,DateReturn,DateDue,Comment,ItemParentID,ItemParentType,ToParentID,ToParentType");
        public static readonly RDMRecordType EMPLOYEES_DELETED = new RDMRecordType("EMPLOYEES_DELETED", "employees_deleted", "ID,EmployeeTypeIDDel,EmployeeTitleIDDel,DescriptionIDDel,LastNameDel,FirstNameDel,MiddleInitDel,EmployeeIDDel,EmployeeUIDDel,EmployeeDeletedDate,DepartmentIDDel,EmployeeUID");
        public static readonly RDMRecordType DOORS_DELETED = new RDMRecordType("DOORS_DELETED", "doors_deleted", "ID,DescriptionIDDel,DoorTypeIDDel,DoorNumberDel,AreaDel,DoorUIDDel,DoorDeletedDate,BuildingID");
        public static readonly RDMRecordType MASTERKEYS = new RDMRecordType("MASTERKEYS", "masterkeys", "ID,BestSystemID,IsMasterID");
        public static readonly RDMRecordType KEYMARKS = new RDMRecordType("KEYMARKS", "keymarks", "ID,KeymarkStatusID,KeymarkSystemID,Keymark,Keycut,LevelIx,MasterkeyID");
        public static readonly RDMRecordType COREMARKS = new RDMRecordType("COREMARKS", "coremarks", "ID,Coremark,KeymarkID");
        public static readonly RDMRecordType CABINETS = new RDMRecordType("CABINETS", "cabinets", "ID,DescriptionID,CabinetName");
        public static readonly RDMRecordType HOOKS = new RDMRecordType("HOOKS", "hooks", "ID,HookName,HookDescription,HookUID,CabinetID");
        public static readonly RDMRecordType HOOKS_DELETED = new RDMRecordType("HOOKS_DELETED", "hooks_deleted", "ID,HookNameDel,HookDescriptionDel,HookUIDDel,HookDeletedDate,CabinetID");
        /// <summary>
        /// Static fields are initialized in the order they are written, which is why All, declared
        /// after these fields, can list them. A record type declared below All would appear in the
        /// array as null.
        /// </summary>
        public static readonly RDMRecordType KEYMARK_STATUSES = new RDMRecordType("KEYMARK_STATUSES", "keymark_statuses", "ID,KeymarkStatusName");

        /// <summary>Every record type of the database, in export order.</summary>
        public static readonly RDMRecordType[] All = { FACILITIES, FACILITY_ZONES, BUILDINGS, FACILITY_DESCRIPTIONS, DEPARTMENTS, EMPLOYEES, EMPLOYEE_TITLES, EMPLOYEE_TYPES, BEST_SYSTEMS, KEYMARK_SELS, BEST_KEYS, CONTROL_KEYS, COREMARK_SELS, KEYWAYS, CORES, KEYRINGS, BEST_LOCKS, DOORS, DOOR_TYPES, FACILITY_PRODUCTS, FACILITY_USERS, LOSTS, STOLENS, DESTROYEDS, UNASSIGNEDS, HISTORY_RECS, EMPLOYEES_DELETED, DOORS_DELETED, MASTERKEYS, KEYMARKS, COREMARKS, CABINETS, HOOKS, HOOKS_DELETED, KEYMARK_STATUSES };
    }

    /// <summary>The record types of the site database (ksnet_SITE).</summary>
    public static class RDMSiteDb
    {
        public static readonly RDMRecordType SITES = new RDMRecordType("SITES", "sites", "ID,SiteName,DescriptionID");
        public static readonly RDMRecordType SITE_DESCRIPTIONS = new RDMRecordType("SITE_DESCRIPTIONS", "site_descriptions", "ID,Description");
        public static readonly RDMRecordType SITE_AUDITS = new RDMRecordType("SITE_AUDITS", "site_audits", "ID,UserID,AuditDate,AuditText");
        public static readonly RDMRecordType SITE_FACILITIES = new RDMRecordType("SITE_FACILITIES", "facilities", "ID,FacilityName,DatabasePath");
        /// <summary>
        /// Each of these names becomes a bracketed column of the INSERT into users, so the staging
        /// table needs a column for every one. Site and product types are written without a
        /// FacilityID column.
        /// </summary>
        public static readonly RDMRecordType SITE_USERS = new RDMRecordType("SITE_USERS", "users", "ID,Privileges,ToolUse,DescriptionID,CurrentFacilityID,Login,Password,UseColor,PERMIT_BUILDING,PERMIT_CABINET,PERMIT_CORE,PERMIT_COREMARK,PERMIT_DEPT,PERMIT_DISPLACED,PERMIT_DOOR,PERMIT_EMPLOYEE,PERMIT_FACILITY,PERMIT_HOOK,PERMIT_KEY_CARD,PERMIT_KEYMARK,PERMIT_KEYRING,PERMIT_LOCK,PERMIT_MASTERKEY,PERMIT_PRODUCT,PERMIT_REPORTS,PERMIT_SITE,PERMIT_UNASSIGNED,PERMIT_USER,PERMIT_SUPER_USER,PERMIT_VIEW_CODES,PERMIT_UPDATE,PERMIT_TRANSACTIONS,PERMIT_PIN_CALC,PERMIT_VIEW_MASTER_CODES,PERMIT_UPDATE_SOME,PERMIT_TRANSACTIONS_SOME,PERMIT_TRANS_RPT,PERMIT_UPDATE_BUILDING,PERMIT_UPDATE_CABINET,PERMIT_UPDATE_CORE,PERMIT_UPDATE_COREMARK,PERMIT_UPDATE_DEPT,PERMIT_UPDATE_DISPLACED,PERMIT_UPDATE_DOOR,PERMIT_UPDATE_EMPLOYEE,PERMIT_UPDATE_FACILITY,PERMIT_UPDATE_HOOK,PERMIT_UPDATE_KEY,PERMIT_UPDATE_KEYMARK,PERMIT_UPDATE_KEYRING,PERMIT_UPDATE_LOCK,PERMIT_UPDATE_MASTERKEY,PERMIT_UPDATE_PRODUCT,PERMIT_UPDATE_REPORTS,PERMIT_UPDATE_SITE,PERMIT_UPDATE_UNASSIGNED,PERMIT_UPDATE_USER,PERMIT_TRANS_BUILDING,PERMIT_TRANS_CABINET,PERMIT_TRANS_CORE,PERMIT_TRANS_COREMARK,PERMIT_TRANS_DEPT,PERMIT_TRANS_DISPLACED,PERMIT_TRANS_DOOR,PERMIT_TRANS_EMPLOYEE,PERMIT_TRANS_FACILITY,PERMIT_TRANS_HOOK,PERMIT_TRANS_KEY,PERMIT_TRANS_KEYMARK,PERMIT_TRANS_KEYRING,PERMIT_TRANS_LOCK,PERMIT_TRANS_MASTERKEY,PERMIT_TRANS_PRODUCT,PERMIT_TRANS_REPORTS,PERMIT_TRANS_SITE,PERMIT_TRANS_UNASSIGNED,PERMIT_TRANS_USER");
        public static readonly RDMRecordType REPORTS = new RDMRecordType("REPORTS", "reports", "ID,ReportName,ReportQuery");

        /// <summary>Every record type of the database, in export order.</summary>
        public static readonly RDMRecordType[] All = { SITES, SITE_DESCRIPTIONS, SITE_AUDITS, SITE_FACILITIES, SITE_USERS, REPORTS };
    }

    /// <summary>The record types of the product database (ksnet_PRODUCT).</summary>
    public static class RDMProductDb
    {
        /// <summary>
        /// These product types are written by Product_Site_DatabaseToSQL in the same pass as the
        /// site types, after them, over one connection.
        /// </summary>
        public static readonly RDMRecordType PRODUCTS = new RDMRecordType("PRODUCTS", "products", "ID,ManufacturerID,DescriptionID,NumCores,ProductName,ProductTypeIX");
        public static readonly RDMRecordType PRODUCT_DESCRIPTIONS = new RDMRecordType("PRODUCT_DESCRIPTIONS", "product_descriptions", "ID,Description");
        public static readonly RDMRecordType MANUFACTURERS = new RDMRecordType("MANUFACTURERS", "manufacturers", "ID,ManufacturerName");

        /// <summary>Every record type of the database, in export order.</summary>
        public static readonly RDMRecordType[] All = { PRODUCTS, PRODUCT_DESCRIPTIONS, MANUFACTURERS };
    }
}
