/*
 * Calls the upgrade service's version check and cleanup script on a reset web database, reached
 * through a connection string that names it.
 */
using System;
using NxGenKeystone.DatabaseUpgrade;
using Xunit;

namespace RDMExport.Tests
{
    public class ServiceTests
    {
        private const string WebDatabase = Sql.Server + ";Initial Catalog=KeystoneWeb";

        [Fact]
        public void UpgradeIsRequiredOnlyBelowTheToolsVersion()
        {
            Sql.ResetWebDatabase();
            Assert.False(Service.IsUpgradeRequired(WebDatabase));
            Sql.Scalar("KeystoneWeb", "UPDATE DatabaseVersion SET Version = '1.4.9.0'");
            Assert.True(Service.IsUpgradeRequired(WebDatabase));
            Sql.ResetWebDatabase();
        }

        [Fact]
        public void CleanupRemovesWhatTheWebProductCannotUseOrReturnsItsError()
        {
            Sql.ResetWebDatabase();
            Sql.Scalar("KeystoneWeb", "INSERT INTO Users (UserLogin, IsDeleted) VALUES ('', 0); INSERT INTO FacilityUser (FacilityID, UserID) VALUES (99, 1);");

            // "0" means success. After it, the inserted blank login and the FacilityUser row are
            // gone, leaving one row in each table.
            Assert.Equal("0", Service.ApplyKS600CleanupScript(WebDatabase));
            Assert.Equal(1, Convert.ToInt32(Sql.Scalar("KeystoneWeb", "SELECT COUNT(*) FROM Users")));
            Assert.Equal(1, Convert.ToInt32(Sql.Scalar("KeystoneWeb", "SELECT COUNT(*) FROM FacilityUser")));
            // A database that does not exist gives back a value other than "0" rather than
            // throwing.
            Assert.NotEqual("0", Service.ApplyKS600CleanupScript(Sql.Server + ";Initial Catalog=NoSuchDatabase"));
        }
    }
}
