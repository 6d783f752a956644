/*
 * Checks the reading side against the RDMDatabases folder: exporting one record type, listing the
 * facility databases, and a failed login. xUnit creates a new instance for each test, so every
 * test runs between the constructor's login and the logout in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using RDMServices;
using Xunit;

namespace RDMExport.Tests
{
    public class RdmTests : IDisposable
    {
        public RdmTests()
        {
            // A nonzero return means the login failed, which fails the test before it starts.
            Assert.Equal(0, RDMServer.LoginRDMServer());
        }

        public void Dispose()
        {
            RDMServer.LogoutRDMServer();
        }

        [Fact]
        public void ExportKeepsEveryRecordOfItsTypeWithItsFields()
        {
            RDMFacilityDb.DOORS.Export(RDMServer.OpenDatabase("North_Campus"));

            // After exporting North_Campus only its doors 201 and 202 are present. The second
            // export puts 101 first, so each export replaces the earlier rows rather than adding
            // to them.
            Assert.Equal(new[] { "201", "202" }, RDMFacilityDb.DOORS.Rows.Select(r => r[Array.IndexOf(RDMFacilityDb.DOORS.Fields, "DoorNumber")]));
            Assert.All(RDMFacilityDb.DOORS.Rows, r => Assert.Equal(RDMFacilityDb.DOORS.Fields.Length, r.Length));

            RDMFacilityDb.DOORS.Export(RDMServer.OpenDatabase("Main_Campus"));
            Assert.Equal("101", RDMFacilityDb.DOORS.Rows[0][Array.IndexOf(RDMFacilityDb.DOORS.Fields, "DoorNumber")]);
        }

        [Fact]
        public void LoadedFacilityDatabasesLeaveOutTheSiteAndProductDatabases()
        {
            Assert.Equal(new[] { "Main_Campus", "North_Campus", "West_Campus" }, RDMServer.GetLoadedFacilityDbs());
        }

        [Fact]
        public void LoginToAServerThatIsNotThereFails()
        {
            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RDMDatabases");
            // Moving the folder away makes the login fail. The finally block moves it back so that
            // later tests can log in.
            Directory.Move(server, server + ".away");
            try
            {
                Assert.NotEqual(0, RDMServer.LoginRDMServer());
            }
            finally
            {
                Directory.Move(server + ".away", server);
            }
        }
    }
}
