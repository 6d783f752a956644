using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using RDMExport;
using Serilog;

namespace RDMExporterWriters
{
    /// <summary>
    /// Inserts the records that the last Export of each record type kept into its staging table,
    /// every value as a parameter.
    /// </summary>
    internal static class StagingWriter
    {
        public static void Write(string partialConnectionString, string stagingDBName, IEnumerable<RDMRecordType> recordTypes, object facilityID = null)
        {
            string connectionString = partialConnectionString + ";Initial Catalog=" + stagingDBName;
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                foreach (RDMRecordType recordType in recordTypes)
                {
                    var columns = recordType.Fields.ToList();
                    if (facilityID != null)
                        columns.Insert(0, "FacilityID");
                    string sql = "INSERT INTO [" + recordType.StagingTable + "] (" + string.Join(",", columns.Select(c => "[" + c + "]")) +
                                 ") VALUES (" + string.Join(",", columns.Select((c, i) => "@p" + i)) + ")";
                    foreach (object[] row in recordType.Rows)
                    {
                        var values = facilityID != null ? new[] { facilityID }.Concat(row).ToArray() : row;
                        using (SqlCommand cmd = new SqlCommand(sql, conn))
                        {
                            for (int i = 0; i < values.Length; i++)
                                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    Log.Information("Wrote " + recordType.Rows.Count + " rows to " + recordType.StagingTable);
                }
            }
        }

        /// <summary>The facility's ID in the site database, which its own FACILITIES record carries.</summary>
        public static object FacilityID(string facilityName)
        {
            int column = Array.IndexOf(RDMFacilityDb.FACILITIES.Fields, "Site_FacilityID");
            object[] facility = RDMFacilityDb.FACILITIES.Rows.FirstOrDefault();
            if (facility == null || facility[column] == null)
                throw new InvalidOperationException("Facility database " + facilityName + " has no FACILITIES record with its Site_FacilityID.");
            return facility[column];
        }
    }

    /// <summary>Writes the exported site and product databases into the staging database.</summary>
    public class Product_Site_DatabaseToSQL
    {
        public void WriteDataToSQL(string stagingDBName, string partialConnectionString)
        {
            Log.Information("Product_Site_DatabaseToSQL :: " + stagingDBName);
            StagingWriter.Write(partialConnectionString, stagingDBName, RDMSiteDb.All.Concat(RDMProductDb.All));
        }
    }

    /// <summary>Writes one exported facility database into the staging database.</summary>
    public class FacilityDatabaseToSQL
    {
        public void WriteDataToSQL(string facilityName, string partialConnectionString)
        {
            Log.Information("FacilityDatabaseToSQL :: " + facilityName);
            StagingWriter.Write(partialConnectionString, ConfigurationManager.AppSettings["FacilityDB"], RDMFacilityDb.All, StagingWriter.FacilityID(facilityName));
        }
    }

    /// <summary>
    /// Writes one exported facility database into the staging database as part of a merged
    /// location, and records in facility_master how its records are told apart.
    /// </summary>
    public class FacilityDatabaseToSQL_Merge
    {
        /// <param name="demarcation">The facility's demarcation with its separator ("A_" or "_A"), empty for none.</param>
        /// <param name="prefix">True when the demarcation goes before the names, false after.</param>
        /// <param name="mergeFacilityName">The name of the merged location.</param>
        public void WriteDataToSQL(string facilityName, string partialConnectionString, string demarcation, bool prefix, string mergeFacilityName)
        {
            Log.Information("FacilityDatabaseToSQL_Merge :: " + facilityName);
            object facilityID = StagingWriter.FacilityID(facilityName);
            string stagingDBName = ConfigurationManager.AppSettings["FacilityDB"];
            StagingWriter.Write(partialConnectionString, stagingDBName, RDMFacilityDb.All, facilityID);
            string connectionString = partialConnectionString + ";Initial Catalog=" + stagingDBName;
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand("INSERT INTO facility_master (FacilityName, Demarcation, Prefix, MergeFacilityName, separator) VALUES (@FacilityName, @Demarcation, @Prefix, @MergeFacilityName, @separator)", conn))
            {
                conn.Open();
                cmd.Parameters.AddWithValue("@FacilityName", facilityName);
                cmd.Parameters.AddWithValue("@Demarcation", demarcation ?? string.Empty);
                cmd.Parameters.AddWithValue("@Prefix", prefix);
                cmd.Parameters.AddWithValue("@MergeFacilityName", mergeFacilityName);
                // The facility's ID separates its records from those of the other merged facilities.
                cmd.Parameters.AddWithValue("@separator", Convert.ToInt32(facilityID));
                cmd.ExecuteNonQuery();
            }
        }
    }
}
