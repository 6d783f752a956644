/*
 * Drives the server-details window through one connect attempt and checks what it reports. Connect
 * fills the server, password and database fields, then invokes the connect handler. It waits until
 * the connect button is enabled again and returns the messages collected once the form is
 * disposed. Every test here expects exactly one message.
 */
using System.Windows.Forms;
using Xunit;

namespace RDMExport.Tests
{
    public class ConnectTests
    {
        private const string ConnectionError = "There was an error connecting to the database. Please check the connection string and try again.";

        private static string[] Connect(string server, string password, string database)
        {
            Ui.Run(() =>
            {
                using (var form = new ServerDetails())
                {
                    // Reading Handle creates the window handle, so the controls exist before their
                    // text is set and the handler runs.
                    Assert.NotEqual(System.IntPtr.Zero, form.Handle);
                    Ui.Field<ComboBox>(form, "comboServerName").Text = server;
                    Ui.Field<TextBox>(form, "txtboxPassword").Text = password;
                    Ui.Field<TextBox>(form, "txt_DBName").Text = database;
                    Ui.Click(form, "btnConnectToServer_Click");
                    // Waiting on the button's Enabled state instead of a fixed delay means the
                    // messages are taken only after the attempt has ended.
                    Ui.PumpUntil(() => Ui.Field<Button>(form, "btnConnectToServer").Enabled);
                }
            });
            return Ui.TakeMessages();
        }

        [Fact]
        public void ConnectStopsAtTheDemoLicenceBeforeTheStagingDatabase()
        {
            // Dropping the staging database first gives the final check its meaning: RDMDB must
            // still be absent, so the connect stopped before creating it.
            Sql.Scalar("master", "IF EXISTS(select * from sys.databases where name='RDMDB') DROP DATABASE [RDMDB];");

            string message = Assert.Single(Connect("localhost", "Stand1n!", "KeystoneWeb"));

            Assert.StartsWith("The KeystoneWeb software is running in the Demo version", message);
            Assert.False(Sql.DatabaseExists("RDMDB"));
        }

        [Theory]
        [InlineData("", "Stand1n!", "KeystoneWeb", "Please select a SQL server instance or type in a valid SQL server instance name.")]
        [InlineData("localhost", "wrong", "KeystoneWeb", ConnectionError)]
        [InlineData("localhost", "Stand1n!", "NoSuchDatabase", ConnectionError)]
        public void ConnectReportsWhatStopsIt(string server, string password, string database, string expected)
        {
            Assert.Equal(new[] { expected }, Connect(server, password, database));
        }
    }
}
