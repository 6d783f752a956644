/*
 * Exercises the two migration windows, RDM_DBList and MergeLocations, against a freshly seeded web
 * database. Each test first sets the ServerDetails static globals that the windows read. It then
 * either lets CreateDB open its window and runs steps on it from a timer (InMigrationWindow), or
 * shows the window itself and clicks migrate until the background worker stops (RunMigration).
 * Results are checked by querying the web and staging databases and by the messages collected.
 * Both helpers reset the web database first, because the tests share it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RDMExport.Tests
{
    public class MigrationTests
    {
        /// <summary>Sets the globals as ConnectingToServer sets them past its checks, logging first as Program.Main does.</summary>
        private static void SetGlobals<T>(bool plainMigration)
        {
            // Each test's log starts with the window type's name, which marks where that test's
            // lines begin.
            LoggingHelper.Info("Test: " + typeof(T).Name);
            // Sql.Server names no Initial Catalog; the target database goes separately into
            // Global_Destination_DBName.
            ServerDetails.Global_Partial_Connection_String = Sql.Server;
            ServerDetails.Global_Destination_DBName = "KeystoneWeb";
            // Every test here passes true with RDM_DBList and false with MergeLocations.
            ServerDetails.Global_PlainMigration = plainMigration;
        }

        /// <summary>
        /// Sets the globals as ConnectingToServer sets them past its checks, runs CreateDB on the
        /// seeded web database, and runs the steps on the migration window that it opens; the
        /// window is closed after them.
        /// </summary>
        internal static void InMigrationWindow<T>(bool plainMigration, Action<T> steps, DialogResult answer = DialogResult.OK) where T : Form
        {
            SetGlobals<T>(plainMigration);
            Sql.ResetWebDatabase();
            // The timer callback fills in failure and window, and they are read after Run returns.
            // Exceptions from the steps are caught inside the callback so the window still closes,
            // and they are rethrown below.
            Exception failure = null;
            T window = null;
            Ui.Run(() =>
            {
                // A Windows Forms timer ticks on the thread pumping messages, so it runs while
                // CreateDB's window is up. Polling every 100 ms finds that window once it is open.
                var watch = new Timer { Interval = 100 };
                watch.Tick += (s, e) =>
                {
                    // No open form of type T yet means waiting for the next tick.
                    T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                    if (form == null)
                        return;
                    // The timer is stopped before the steps run, so a tick during their own
                    // message pumping cannot start them a second time.
                    watch.Stop();
                    window = form;
                    try { steps(form); }
                    catch (Exception ex) { failure = ex; }
                    // The window is closed whether the steps passed or threw, so the dialog
                    // CreateDB opened ends and the call below can return.
                    form.Close();
                };
                watch.Start();
                // CreateDB does not return while its window is open; meanwhile the timer above is
                // what drives that window.
                using (var server = new ServerDetails())
                    server.CreateDB("RDMDB", Sql.Server + ";Initial Catalog=master");
                // The timer is disposed only after CreateDB returns, because it has to keep
                // ticking until then.
                watch.Dispose();
                // The program leaves the closed window to the end of its process; the next test opens its own.
                window?.Dispose();
            }, answer);
            // The original exception is kept as the inner exception, so its stack trace survives
            // the rethrow.
            if (failure != null)
                throw new Exception("The steps failed: " + failure.Message, failure);
            // A null window means no tick ever found a T form. The collected messages go into the
            // failure text to show what stopped CreateDB instead.
            if (window == null)
                Assert.Fail("no " + typeof(T).Name + " window opened: " + string.Join("; ", Ui.TakeMessages()));
        }

        /// <summary>
        /// Runs a migration window as CreateDB opens it, on a fresh staging database, but not as a
        /// modal dialog: the migration ends with Application.Exit, which under Mono disposes the
        /// window yet leaves a modal loop waiting. Returns the messages shown.
        /// </summary>
        internal static string[] RunMigration<T>(bool plainMigration, Action<T> setUp) where T : Form
        {
            SetGlobals<T>(plainMigration);
            Sql.ResetWebDatabase();
            // The staging database is recreated empty on every run, so rows from an earlier
            // migration cannot carry into this one. CreateTables then gives it the schema the
            // windows read.
            Sql.Scalar("master", "IF EXISTS(select * from sys.databases where name='RDMDB') DROP DATABASE [RDMDB]; CREATE DATABASE [RDMDB];");
            Ui.Run(() =>
            {
                using (var server = new ServerDetails())
                    server.CreateTables("RDMDB");
                // Both window types are built through their public parameterless constructors.
                var form = (T)Activator.CreateInstance(typeof(T));
                // Show, not ShowDialog, leaves the window modeless, so this thread keeps control
                // and drives it directly.
                form.Show();
                // setUp runs after Show, by which time the form's Load has run; whatever Load sets
                // up is in place before setUp changes it.
                setUp(form);
                Migrate(form);
                form.Dispose();
            });
            return Ui.TakeMessages();
        }

        /// <summary>Clicks the migrate button and waits until the migration is over.</summary>
        internal static void Migrate(Form form)
        {
            // The worker is fetched before the click so that the wait below can poll its IsBusy.
            var worker = Ui.Field<System.ComponentModel.BackgroundWorker>(form, "backgroundWorkerProcess");
            Ui.Click(form, "btn_Load2SQL_Click");
            // Polling IsBusy ends the wait when the worker's run ends, whether the migration
            // succeeded or failed. If the click did not start the worker at all, IsBusy is already
            // false and the wait ends at once.
            Ui.PumpUntil(() => !worker.IsBusy);
        }

        internal static string[] DoorsOf(string facility)
        {
            // FOR XML PATH('') joins the door numbers, each with a leading comma, and STUFF
            // removes the first character. For example, doors 101 and 102 give ',101,102' and then
            // '101,102'. With no doors the query gives NULL, which Scalar returns as null.
            var doors = (string)Sql.Scalar("KeystoneWeb", "SELECT STUFF((SELECT ','+d.DoorNumber FROM Door d JOIN Facility f ON f.ID = d.FacilityID WHERE f.FacilityName = '" + facility + "' FOR XML PATH('')),1,1,'')");
            // A null result becomes a single empty entry, so a facility with no doors yields one
            // empty string, not an empty array. Sorting makes the comparison independent of row
            // order.
            return (doors ?? "").Split(',').OrderBy(d => d).ToArray();
        }

        [Fact]
        public void FacilityListLeavesOutWhatTheWebDatabaseHoldsAndChecksAll()
        {
            InMigrationWindow<RDM_DBList>(true, form =>
            {
                var list = Ui.Field<CheckedListBox>(form, "chb_lst_FacilityDB");
                var all = Ui.Field<CheckBox>(form, "chkbox_MigrateAll");
                // West_Campus, which the seeded web database already holds, is not offered. The
                // staging database's Web_Facility table holds it instead.
                Assert.Equal(new[] { "Main_Campus", "North_Campus" }, list.Items.Cast<string>());
                // Both offered facilities start checked.
                Assert.Equal(2, list.CheckedItems.Count);
                Assert.Equal("West_Campus", Sql.Scalar("RDMDB", "SELECT FacilityName FROM Web_Facility"));

                // Clearing Migrate All unchecks every item. A click then stops with a message
                // before any migration starts.
                all.Checked = false;
                Assert.Empty(list.CheckedItems);
                Ui.Click(form, "btn_Load2SQL_Click");
                Assert.Equal(new[] { "Select at least one Facility to proceed." }, Ui.TakeMessages());
                // Checking Migrate All again checks both items back.
                all.Checked = true;
                Assert.Equal(2, list.CheckedItems.Count);
            });
        }

        [Fact]
        public void StandardMigrationCarriesTheCheckedFacilitiesIntoTheWebDatabase()
        {
            // An empty setUp migrates with the window's default selection, which is both
            // facilities checked.
            Assert.Contains("Data migrated to Keystone Web from KS600n5.", RunMigration<RDM_DBList>(true, form => { }));
            Assert.Equal(new[] { "101", "102" }, DoorsOf("Main_Campus"));
            Assert.Equal(new[] { "201", "202" }, DoorsOf("North_Campus"));
            // Each of these tables must hold at least one row after the migration; the failure
            // message names the table that is empty.
            foreach (string table in new[] { "FacilitySetting", "FacilityZone", "Building", "FacilityDescription", "Department", "Employee", "EmployeeTitle", "EmployeeType",
                "BestSystem", "KeymarkSelection", "BestKey", "ControlKey", "CoremarkSelection", "Keyway", "Core", "Keyring", "BestLock", "Door", "DoorType", "FacilityProduct",
                "FacilityUser", "LostItem", "StolenItem", "DestroyedItem", "UnassignedItem", "History", "EmployeeDeleted", "DoorDeleted", "MasterKey", "Keymark", "Coremark",
                "Cabinet", "Hook", "HookDeleted", "KeymarkStatus", "Site", "SiteDescription", "SiteAudit", "Report", "Product", "ProductDescription", "Manufacturer" })
                Assert.True(Convert.ToInt32(Sql.Scalar("KeystoneWeb", "SELECT COUNT(*) FROM " + table)) > 0, table + " is empty");
            // The site user whose login the web database has is not migrated again; the other is, with its password encrypted.
            Assert.Equal(1, Convert.ToInt32(Sql.Scalar("KeystoneWeb", "SELECT COUNT(*) FROM Users WHERE UserLogin = 'admin'")));
            // The expected value comes from the window's own private AES helper, with its key and
            // IV. It is compared as the UTF-8 decoding of those bytes, which is the form the
            // Password column is expected to hold.
            var encrypted = (byte[])Ui.Call(typeof(RDM_DBList), "EncryptStringToBytes_Aes", "PASSWORD2", RDM_DBList.myKey, RDM_DBList.myIV);
            Assert.Equal(System.Text.Encoding.UTF8.GetString(encrypted), Sql.Scalar("KeystoneWeb", "SELECT Password FROM Users WHERE UserLogin = 'JSMITH'"));
            // The OPBY procedure ran: a coremark is operated by its keymark and the master selected over it.
            var opby = (string)Sql.Scalar("KeystoneWeb", "SELECT OPBY FROM Coremark WHERE KS600FacilityID = 1 AND KS600ID = 2");
            // OPBY is a comma-separated list; sorting removes any dependence on its order.
            Assert.Equal(new[] { "AA1", "AB1" }, opby.Split(',').OrderBy(k => k));
            // After a completed migration the staging database is gone.
            Assert.False(Sql.DatabaseExists("RDMDB"));
        }

        [Fact]
        public void ShowDetailsSwapsTheLoadingPictureForTheLogText()
        {
            InMigrationWindow<RDM_DBList>(true, form =>
            {
                // The migration's display as btn_Load2SQL_Click starts it, without the worker.
                Ui.Call(form, "StartTimer");
                var picture = Ui.Field<PictureBox>(form, "pictureBox_Loading");
                var details = Ui.Field<TextBox>(form, "StatusText");
                var showDetails = Ui.Field<CheckBox>(form, "checkShowDetails");
                // Before details are shown, only the loading picture is visible.
                Assert.True(picture.Visible);
                // Checking Show details swaps the two: the log text box appears and the picture
                // hides.
                showDetails.Checked = true;
                Assert.True(details.Visible);
                Assert.False(picture.Visible);
                // The timer's refresh brings in what the log gains, on the window's own thread only:
                // while that thread is busy, the text stays as it was.
                const string line = "Show details: a line logged during the migration";
                LoggingHelper.Info(line);
                // Sleeping holds the window's thread for 1.5 seconds, so no timer tick can run and
                // the text box cannot have the new line yet.
                System.Threading.Thread.Sleep(1500);
                Assert.DoesNotContain(line, details.Text);
                // Once messages are pumped, the timer's refresh runs and brings the line in.
                Ui.PumpUntil(() => details.Text.Contains(line), 30);
                showDetails.Checked = false;
                Assert.False(details.Visible);
                Assert.True(picture.Visible);
                // The timer is stopped before the window closes, so no refresh runs against a
                // closed window.
                Ui.Call(form, "StopTimer");
            });
        }

        [Theory]
        [InlineData(true, "A_101,A_102,201,202")]
        [InlineData(false, "101_A,102_A,201,202")]
        public void MergeMigrationMakesOneLocationWithItsRecordsToldApart(bool prefix, string doors)
        {
            string[] messages = RunMigration<MergeLocations>(false, form =>
            {
                // Only Main_Campus gets a demarcation (A), so only its records are marked. Door
                // 101 becomes A_101 with prefix and 101_A with suffix, while 201 and 202 keep
                // their numbers.
                SelectFacilities(form, ("Main_Campus", "A"), ("North_Campus", ""));
                Ui.Field<RadioButton>(form, prefix ? "rb_Prefix" : "rb_Suffix").Checked = true;
                Ui.Field<TextBox>(form, "txt_MergeLocation").Text = "Merged Location";
            });

            Assert.Contains("Data migrated to Keystone Web from KS600n5.", messages);
            Assert.Equal(doors.Split(',').OrderBy(d => d), DoorsOf("Merged Location"));
            // Neither source facility survives under its own name; only the merged location holds
            // their doors.
            Assert.Equal(0, Convert.ToInt32(Sql.Scalar("KeystoneWeb", "SELECT COUNT(*) FROM Facility WHERE FacilityName IN ('Main_Campus', 'North_Campus')")));
        }

        [Fact]
        public void MigrationThatFailsSaysSoAndDoesNotCarryHalfOfItIntoTheWebDatabase()
        {
            // A web database without the Hook table: the last script fails part way through, while
            // the log text is shown.
            string[] Fail<T>(bool plainMigration, Action<T> setUp) where T : Form => RunMigration<T>(plainMigration, form =>
            {
                Sql.Scalar("KeystoneWeb", "DROP TABLE Hook");
                Ui.Field<CheckBox>(form, "checkShowDetails").Checked = true;
                setUp(form);
            });
            // Both window types go through the same failure, and each must report the error and
            // leave the web database as seeded.
            foreach (string[] messages in new[]
            {
                Fail<RDM_DBList>(true, form => { }),
                Fail<MergeLocations>(false, form =>
                {
                    SelectFacilities(form, ("Main_Campus", "A"), ("North_Campus", ""));
                    Ui.Field<TextBox>(form, "txt_MergeLocation").Text = "Merged Location";
                }),
            })
            {
                Assert.DoesNotContain("Data migrated to Keystone Web from KS600n5.", messages);
                Assert.Contains(messages, m => m.StartsWith("Error occurred during migration process."));
                // Only the seeded West_Campus remains, so nothing from either migration's earlier
                // scripts stayed in the web database.
                Assert.Equal("West_Campus", Sql.Scalar("KeystoneWeb", "SELECT STUFF((SELECT ','+FacilityName FROM Facility FOR XML PATH('')),1,1,'')"));
            }

            // The OPBY procedure fails after the data is in: the migration is not reported as done.
            string[] opby = RunMigration<RDM_DBList>(true, form => Sql.Scalar("KeystoneWeb", "ALTER TABLE Coremark DROP COLUMN OPBY"));
            Assert.DoesNotContain("Data migrated to Keystone Web from KS600n5.", opby);
            Assert.Contains(opby, m => m.StartsWith("Error occurred during migration process."));
        }

        internal static void SelectFacilities(MergeLocations form, params (string Facility, string Demarcation)[] selected)
        {
            foreach (DataGridViewRow row in Ui.Field<DataGridView>(form, "dgv_Facilities").Rows)
            {
                // The grid's placeholder row for new entries has no facility and is skipped.
                if (row.IsNewRow)
                    continue;
                // A facility missing from selected gets the default tuple, whose Facility is null.
                // That clears the row's selection and its demarcation, so each call sets every
                // row, not only the named ones.
                var choice = selected.FirstOrDefault(s => s.Facility == (string)row.Cells["Facility"].Value);
                row.Cells["Select"].Value = choice.Facility != null;
                row.Cells["Demarcation"].Value = choice.Demarcation ?? "";
            }
        }

        [Fact]
        public void MergeRulesStopTheMigrationWithTheirMessage()
        {
            InMigrationWindow<MergeLocations>(false, form =>
            {
                var name = Ui.Field<TextBox>(form, "txt_MergeLocation");
                // Try clicks migrate and expects exactly one message, from the first rule the
                // current settings break.
                string Try()
                {
                    Ui.Click(form, "btn_Load2SQL_Click");
                    return Assert.Single(Ui.TakeMessages());
                }

                // Each step fixes the cause of the previous message and breaks the next rule in
                // turn.
                name.Text = "";
                Assert.Equal("Location Name cannot be blank.", Try());
                name.Text = "Bad/Name";
                Assert.StartsWith("Please note that only following characters are allowed for Location Name:", Try());
                name.Text = "Merged Location";
                SelectFacilities(form, ("Main_Campus", "A"));
                Assert.Equal("Select at least 2 Facilities to proceed.", Try());
                SelectFacilities(form, ("Main_Campus", "A"), ("North_Campus", "B"));
                // With two facilities, a demarcation on both is rejected; one has to be left
                // without.
                Assert.Equal("Demarcation is provided for all selected Facilities. Remove Demarcation for any one Facility.", Try());
                SelectFacilities(form, ("Main_Campus", "A"), ("North_Campus", ""), ("West_Campus", ""));
                // With three facilities, leaving more than one without a demarcation is rejected.
                Assert.StartsWith("Demarcation is not provided for more than one selected Facilities.", Try());
                SelectFacilities(form, ("Main_Campus", "A"), ("North_Campus", "A"), ("West_Campus", ""));
                // Giving two facilities the same demarcation, A and A, is rejected as well.
                Assert.StartsWith("Same Demarcation text is provided for more than one selected Facilities.", Try());

                // None asks first; answered No, it is not taken.
                var none = Ui.Field<RadioButton>(form, "rb_None");
                // The warning is answered No because this test passes DialogResult.No as the
                // answer.
                none.Checked = true;
                Assert.StartsWith("Duplicate records between merged databases will not be identifiable.", Assert.Single(Ui.TakeMessages()));
                Assert.False(none.Checked);
                // The migrate panel stays hidden, as it was before None was clicked.
                Assert.False(Ui.Field<Panel>(form, "migratePanel").Visible);
            }, DialogResult.No);
        }

        [Fact]
        public void VersionLabelOfEachMigrationWindowShowsTheVersion()
        {
            // Each window gets its own CreateDB run, with the plain-migration flag its type is
            // paired with.
            InMigrationWindow<RDM_DBList>(true, form => Ui.Click(form, "lbl_Version_Click"));
            InMigrationWindow<MergeLocations>(false, form => Ui.Click(form, "lbl_Version_Click"));

            Assert.Equal(new[] { "Keystone 600 to KeystoneWeb Migration Tool version: 1.5.0.0" }, Ui.TakeMessages());
        }
    }
}
