using System;
using System.Data.SqlClient;
using System.Reflection;

namespace NxGenKeystone.DatabaseUpgrade
{
    /// <summary>
    /// The web database's version check, and the cleanup that follows a migration into it.
    /// </summary>
    public static class Service
    {
        /// <summary>
        /// Removes what the migration leaves in the web database that the web product cannot use:
        /// users without a login, and facility memberships whose user or facility is gone.
        /// </summary>
        private const string KS600CleanupScript =
            "DELETE FROM [Users] WHERE UserLogin IS NULL OR UserLogin = '';" +
            "DELETE FROM [FacilityUser] WHERE FacilityID NOT IN (SELECT ID FROM [Facility]) OR UserID NOT IN (SELECT ID FROM [Users]);";

        /// <summary>True when the web database's version is below this tool's version.</summary>
        public static bool IsUpgradeRequired(string connectionString)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand("SELECT [Version] FROM [DatabaseVersion]", conn))
            {
                conn.Open();
                var databaseVersion = new Version(Convert.ToString(cmd.ExecuteScalar()));
                return databaseVersion < Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        /// <summary>Runs the cleanup; returns "0" when it succeeds, else the error text.</summary>
        public static string ApplyKS600CleanupScript(string connectionString)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand(KS600CleanupScript, conn))
                {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
                return "0";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
