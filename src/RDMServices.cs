using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using RdmClient;

namespace RDMServices
{
    /// <summary>
    /// The program's session with the RDM database server named by the RDMServer setting.
    /// </summary>
    public static class RDMServer
    {
        public const string SiteDbName = "ksnet_SITE";
        public const string ProductDbName = "ksnet_PRODUCT";

        private static RdmSession session;
        private static readonly List<Database> openDatabases = new List<Database>();

        /// <summary>Returns 0 when the server accepts the login, else the server's error code.</summary>
        public static int LoginRDMServer()
        {
            return RdmSession.Login(ConfigurationManager.AppSettings["RDMServer"], out session);
        }

        /// <summary>The loaded databases that hold a facility: all but the site and product databases.</summary>
        public static List<string> GetLoadedFacilityDbs()
        {
            return session.LoadedDatabases()
                .Where(n => !n.Equals(SiteDbName, StringComparison.OrdinalIgnoreCase) && !n.Equals(ProductDbName, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        public static Database OpenDatabase(string name, Database.DBType type = Database.DBType.eFacilityDB)
        {
            var database = new Database(session.Open(name), type);
            openDatabases.Add(database);
            return database;
        }

        public static void CloseDatabase(Database database)
        {
            openDatabases.Remove(database);
        }

        public static void CloseAllDatabases()
        {
            openDatabases.Clear();
        }

        public static void LogoutRDMServer()
        {
            CloseAllDatabases();
            session = null;
        }
    }

    /// <summary>An open RDM database.</summary>
    public class Database
    {
        public enum DBType { eFacilityDB, eSiteDB, eProductDB }

        private readonly RdmDatabase handle;

        internal Database(RdmDatabase handle, DBType type)
        {
            this.handle = handle;
            Type = type;
        }

        public string Name => handle.Name;

        public DBType Type { get; }

        /// <summary>Every record of the type, as the values of the given fields.</summary>
        public List<object[]> ReadRecords(string recordType, IList<string> fields)
        {
            return handle.ReadRecords(recordType, fields);
        }
    }
}
