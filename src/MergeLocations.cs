/*
 * Moves facility data into a SQL Server destination database: the grid lists the facility
 * databases found through RDMServer, and the user picks at least two, names the merged location
 * and gives each facility but one a demarcation text. The constructor fills the grid and runs a
 * script that copies the destination's existing data into the staging database named by the
 * FacilityDB setting. The button checks the input, locks the controls and starts the
 * BackgroundWorker, whose DoWork runs LoadData. LoadData exports the site, product and selected
 * facility databases to SQL, then runs script files in order against staging and destination,
 * builds stored procedures, drops staging and runs a cleanup. Worker steps reach the progress bar
 * and message boxes through Invoke, a timer shows the log file while the run lasts, and a
 * successful run ends the application.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using RDMExporterWriters;
using RDMExport.Properties;
using RDMServices;
using System.Text.RegularExpressions;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Timers;
using NxGenKeystone.DatabaseUpgrade;

namespace RDMExport
{
    public partial class MergeLocations : Form
    {
        /// <summary>
        /// Static, so every form shares it; StartTimer makes a new one for each run and StopTimer
        /// stops and disposes it when the worker completes.
        /// </summary>
        static System.Timers.Timer LogUpdateTimer;
        

        /// <summary>
        /// The following 2 keys should be exactly 32 and 16 bytes in length respectively i.e one Unicode character = 2 bytes.
        /// Any change in key or in encryption algorithm will lead to password encryption mismatch with base KS600 software.
        /// System will not allow 600 users to login if encryption algorithm changes from base software.
        /// </summary>
        public static byte[] myKey = System.Text.Encoding.UTF8.GetBytes("PLACEHOLDER_AES_KEY_32_BYTES_XXX");
        public static byte[] myIV = System.Text.Encoding.UTF8.GetBytes("PLACEHOLDER_IV16");
        /// <summary>
        /// Overwritten on each CheckedChanged of the Suffix and Prefix buttons, including when one
        /// is being unchecked, and read only by rb_None_CheckedChanged to pick what to restore when
        /// the user declines None. It stays empty until one of those handlers runs, because the
        /// designer checks Suffix before the handler is attached.
        /// </summary>
        public string strrdbtnchk = "";
        /// <summary>
        /// Construction already talks to both servers: the facility list comes from RDMServer and
        /// the existing-data script runs against SQL Server, so a failed login leaves an empty
        /// grid, while a missing script file or a SQL error throws out of the constructor.
        /// </summary>
        public MergeLocations()
        {
            InitializeComponent();
            StatusText.Visible = false;
            migratePanel.Visible = false;
            ModifyProgressBarColor.SetState(migrateProgressBar, 2);
            GetFacilityDatabases();
            String stagingDBName = ConfigurationManager.AppSettings["FacilityDB"];
            // Runs before the user has chosen anything, on every opening of the form.
            MigrateExistingWebDataToStaging(ServerDetails.Global_Partial_Connection_String, stagingDBName);

            lbl_Version.Text = ServerDetails.Global_VersionInfo;

            // Set after GetFacilityDatabases has already added 1 under the default range;
            // StartTimer resets Value to 0 before each run, so only LoadData's eleven increments
            // count, and LoadData sets Value to Maximum when it succeeds.
            migrateProgressBar.Minimum = 0;
            migrateProgressBar.Maximum = 14;
        }
        /// <summary>
        /// Fills the grid from a fresh RDMServer session and closes it again, so LoadData must log
        /// in on its own. A login result other than 0 skips the whole block and leaves the grid
        /// empty.
        /// </summary>
        void GetFacilityDatabases()
        {
            LoggingHelper.Info("GetFacilityDatabases - begin");
            dgv_Facilities.Rows.Clear();
            if(RDMServer.LoginRDMServer() == 0)
            {
                List<string> FacilityDbs = RDMServer.GetLoadedFacilityDbs();
                using (DataTable dt = new DataTable())
                {
                    //Add the Columns

                    dt.Columns.Add("Select", typeof(bool));
                    // Columns are later reached by index (0 Select, 1 Facility, 2 Demarcation), so
                    // this order of Add calls must match those indexes.
                    dt.Columns.Add("Facility", typeof(String));
                    dt.Columns.Add("Demarcation", typeof(String));

                    //Insert the records.
                    DataRow dr;
                    foreach (String data in FacilityDbs)
                    {
                        // Demarcation is left unset, so the cell holds DBNull; ToString turns
                        // DBNull into an empty string, which is why later code can call ToString
                        // on cells the user never touched.
                        dr = dt.NewRow();
                        dr["Select"] = false;
                        dr["Facility"] = data;
                        dt.Rows.Add(dr);
                    }
                    dgv_Facilities.DataSource = dt;
                    dgv_Facilities.Columns[0].Width = 45;
                    dgv_Facilities.Columns[1].Width = 200;
                    dgv_Facilities.Columns[2].Width = 100;
                    // Only the facility name is locked; Select and Demarcation stay editable, and
                    // the length limit set next keeps each demarcation to a single character.
                    dgv_Facilities.Columns[1].ReadOnly = true;
                    ((DataGridViewTextBoxColumn)dgv_Facilities.Columns[2]).MaxInputLength = 1;
                }
                RDMServer.CloseAllDatabases();
                RDMServer.LogoutRDMServer();
            }
            IncrementProgressBar();
            LoggingHelper.Info("GetFacilityDatabases - end");
        }

        /// <summary>
        /// Checking Suffix clears the other two buttons and makes Demarcation editable again,
        /// undoing the read-only state that a confirmed None leaves behind. The Prefix handler
        /// below does the same for Prefix.
        /// </summary>
        private void rb_Suffix_CheckedChanged(object sender, EventArgs e)
        {
            strrdbtnchk = "suffix";
            if (rb_Suffix.Checked)
            {
                rb_Prefix.Checked = !(rb_Suffix.Checked);
                rb_None.Checked = !(rb_Suffix.Checked);
                dgv_Facilities.Columns[2].ReadOnly = false;
            }
        }

        private void rb_Prefix_CheckedChanged(object sender, EventArgs e)
        {
            strrdbtnchk = "preffix";
            if (rb_Prefix.Checked)
            {
                rb_Suffix.Checked = !(rb_Prefix.Checked);
                rb_None.Checked = !(rb_Prefix.Checked);
                dgv_Facilities.Columns[2].ReadOnly = false;
            }
        }

        private void rb_None_CheckedChanged(object sender, EventArgs e)
        {



            // Nothing happens on uncheck; only a change to checked asks for confirmation.
            if (rb_None.Checked)
            {
                var result = MessageBox.Show("Duplicate records between merged databases will not be identifiable. Are you sure you want to merge with no demarcation?", "No Demarcation", MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    // Yes: every Demarcation cell is emptied, so the button click counts no
                    // demarcations and LoadData gives each facility an empty affix; the column is
                    // locked so none can be typed while None is chosen.
                    rb_Suffix.Checked = !(rb_None.Checked);
                    rb_Prefix.Checked = !(rb_None.Checked);
                    foreach (DataGridViewRow row in dgv_Facilities.Rows)
                    {
                        row.Cells["Demarcation"].Value = string.Empty;
                    }
                    dgv_Facilities.Columns[2].ReadOnly = true;
                }
                else if (result == DialogResult.No)
                {
                    // No: any value other than "suffix", including the initial empty one, restores
                    // Prefix. Checking Suffix or Prefix here fires its own handler, which unchecks
                    // None and reopens the column.
                    if (strrdbtnchk == "suffix")
                    {
                        rb_Suffix.Checked = true;
                        rb_Prefix.Checked = false;
                    }
                    else
                    {
                        rb_Prefix.Checked = true;
                        rb_Suffix.Checked = false;
                    }
                }
            }            
        }

        /// <summary>
        /// Runs on the window's thread: it checks the inputs and, only when they all pass, locks
        /// the controls and starts the worker; every failed check just shows a message and leaves
        /// the controls usable.
        /// </summary>
        private void btn_Load2SQL_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txt_MergeLocation.Text))
            {
                MessageBox.Show("Location Name cannot be blank.");
                return;
            }
            else
            {
                // Allows letters, digits, hyphen, apostrophe and whitespace; the hyphen after the
                // 0-9 range is taken literally. "North Wing-2" matches, "Wing_2" fails on the
                // underscore, and a name of spaces alone passes both checks.
                string pattern = @"^[a-zA-Z0-9-'\s]+$";
                Match result = Regex.Match(txt_MergeLocation.Text, pattern);
                if (!result.Success)
                {
                    MessageBox.Show("Please note that only following characters are allowed for Location Name:" + "\n" + "\n" + "Alphanumeric" + "\n" + "Space" + "\n" + "- (dash)" + "\n" + "' (apostrophe)");
                    txt_MergeLocation.Focus();
                    return;
                }
            }
            LoggingHelper.Info("merge and migrate to keystoneweb - begin");
            Cursor.Current = Cursors.WaitCursor;
            int demarcationCount = 0;
            int catchFlage = 0;

            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.Columns.Add("Facility", typeof(string));
            dt.Columns.Add("Demarcation", typeof(string));
            // Uniqueness is declared but not checked yet: with EnforceConstraints false, rows with
            // the same demarcation can all be added, and the check happens at once when
            // constraints are turned on below.
            dt.Columns["Demarcation"].Unique = true;
            ds.Tables.Add(dt);
            ds.EnforceConstraints = false;
            DataRow dr;
            foreach (DataGridViewRow rw in dgv_Facilities.Rows)
            {
                // Convert.ToBoolean on an unchecked or untouched cell yields false, so only ticked
                // rows are copied.
                if (Convert.ToBoolean(rw.Cells["Select"].Value))
                {
                    dr = dt.NewRow();
                    dr["Facility"] = rw.Cells["Facility"].Value.ToString();
                    dr["Demarcation"] = rw.Cells["Demarcation"].Value.ToString().Trim();
                    dt.Rows.Add(dr);
                    if (!String.IsNullOrEmpty(rw.Cells["Demarcation"].Value.ToString()))
                        demarcationCount++;
                }
            }
            // This increment is discarded when StartTimer sets the bar back to 0; repeated failed
            // attempts still add to it, and IncrementProgressBar logs a warning once the bar would
            // pass Maximum.
            IncrementProgressBar();
            // Unless None is chosen, exactly one selected facility must have no demarcation. With
            // three selected: two demarcations pass, three hit the first message, and one hits the
            // second because 3 - 1 = 2 is greater than 1.
            if (dt.Rows.Count < 2)
                MessageBox.Show("Select at least 2 Facilities to proceed.");
            else if (dt.Rows.Count == demarcationCount && !rb_None.Checked)
                MessageBox.Show("Demarcation is provided for all selected Facilities. Remove Demarcation for any one Facility.");
            else if ((dt.Rows.Count - 1) > demarcationCount && !rb_None.Checked)
                MessageBox.Show("Demarcation is not provided for more than one selected Facilities. At most one facility will not have demarcation.");
            else

            {

                // Turning constraints on checks the rows already added and throws if two share a
                // demarcation. With "A", "A" and one empty, the counts pass but this throws; with
                // None the check is skipped, since all cells are empty and would clash.
                try
                {
                    if (!rb_None.Checked)
                        ds.EnforceConstraints = true;
                }
                catch (Exception ex)
                {
                    catchFlage = 1;
                    MessageBox.Show("Same Demarcation text is provided for more than one selected Facilities. Demarcation text should be unique. Caught Exception: " + ex.Message);
                }
                if (catchFlage == 0)
                {
                    // The inputs are disabled while the worker runs, which also keeps
                    // RunWorkerAsync from being called again while busy;
                    // backgroundWorkerProcess_RunWorkerCompleted enables them again.
                    StartTimer();
                    txt_MergeLocation.Enabled = false;
                    rb_Prefix.Enabled = false;
                    rb_Suffix.Enabled = false;
                    rb_None.Enabled = false;
                    btn_Load2SQL.Enabled = false;
                    dgv_Facilities.Enabled = false;
                    backgroundWorkerProcess.RunWorkerAsync();
                }
            }


            // RunWorkerAsync returns at once, so the cursor is reset and the end is logged while
            // the migration still runs.
            Cursor.Current = Cursors.Default;
            LoggingHelper.Info("merge and migrate to keystoneweb - end");
        }
        /// <summary>
        /// Load Facility Data
        /// </summary>
        public void LoadData()
        {
            // Runs on the worker's thread and reads the grid and radio buttons as they were locked
            // at the click. The RDM export only happens if the login returns 0, but the SQL steps
            // after it run either way. Any exception ends the run in the catch at the bottom, so
            // the worker completes normally and its completion handler enables the controls again
            // for another try.
            String PartialConnectionString;

            PartialConnectionString = ServerDetails.Global_Partial_Connection_String;
            String Demarcationprefix = string.Empty;
            try
            {
                    if (RDMServer.LoginRDMServer() == 0)
                {
                    LoggingHelper.Info("LoadData() - Loading data from RDMServer :: Begin");

                    LoggingHelper.Info("Export Site_Product Data:: Begin");
                    // Site data is exported before product data, and both are written to the
                    // FacilityDB staging database before any facility is handled.
                    ExportSiteData(RDMServer.OpenDatabase("ksnet_SITE", RDMServices.Database.DBType.eSiteDB));
                    IncrementProgressBar();
                    ExportProductData(RDMServer.OpenDatabase("ksnet_PRODUCT", RDMServices.Database.DBType.eProductDB));
                    IncrementProgressBar();
                    new Product_Site_DatabaseToSQL().WriteDataToSQL(ConfigurationManager.AppSettings["FacilityDB"], PartialConnectionString);
                    IncrementProgressBar();
                    LoggingHelper.Info("Export Site_Product Data:: End");

                    foreach (DataGridViewRow dbrw in dgv_Facilities.Rows)
                    {
                        // Reset for each row, so a facility without demarcation never inherits the
                        // previous facility's affix.
                        Demarcationprefix = string.Empty;
                        if (Convert.ToBoolean(dbrw.Cells["Select"].Value))
                        {
                            LoggingHelper.Info("Export Facility Data:" + dbrw.Cells["Facility"].Value.ToString() + ":: Begin");
                            Database FacilityDb = RDMServer.OpenDatabase(dbrw.Cells["Facility"].Value.ToString());
                            ExportFacilityData(FacilityDb);
                            LoggingHelper.Info("Export Facility Data:" + dbrw.Cells["Facility"].Value.ToString() + ":: End");
                            // The demarcation becomes an affix joined by an underscore: "B" gives
                            // "B_" under Prefix and "_B" otherwise; an empty demarcation gives an
                            // empty affix. The merge writer also gets the Prefix state and the
                            // location name.
                            if (!String.IsNullOrEmpty(dbrw.Cells["Demarcation"].Value.ToString()))
                            {
                                if (rb_Prefix.Checked)
                                    Demarcationprefix = dbrw.Cells["Demarcation"].Value.ToString() + "_";
                                else
                                    Demarcationprefix = "_" + dbrw.Cells["Demarcation"].Value.ToString();
                            }
                            new FacilityDatabaseToSQL_Merge().WriteDataToSQL(dbrw.Cells["Facility"].Value.ToString(), PartialConnectionString, Demarcationprefix, rb_Prefix.Checked, txt_MergeLocation.Text);
                            // Each facility is closed before the next one opens; CloseAllDatabases
                            // and the logout below end the session after the loop.
                            RDMServer.CloseDatabase(FacilityDb);
                        }
                    }
                    RDMServer.CloseAllDatabases();
                    RDMServer.LogoutRDMServer();
                    IncrementProgressBar();
                    LoggingHelper.Info("LoadData() - Loading data from RDMServer :: End");
                }

                LoggingHelper.Info("Migration from RDM to SQL  DB is completed for selected databases.");
                String stagingDBName = ConfigurationManager.AppSettings["FacilityDB"];
                String dbName = ServerDetails.Global_Destination_DBName;
                // The order matters: staging is filled from the export, the merge script then runs
                // on the destination, the main script follows and drops staging at its end, and
                // the cleanup runs last. Each step throws on failure, which skips every step after
                // it.
                MigrateToStaging(PartialConnectionString, stagingDBName);
                IncrementProgressBar();
                MergeStagingData(PartialConnectionString, dbName);
                IncrementProgressBar();
                LoggingHelper.Info("Migration to Staging SQL DB is completed for selected databases.");
                MigrateToKeystoneWeb(PartialConnectionString, dbName);
                IncrementProgressBar();
                LoggingHelper.Info("Migration from Staging to KEYSTONE WEB DB is completed.");
                CleanUpKeystoneData(PartialConnectionString, dbName);
                IncrementProgressBar();
                LoggingHelper.Info("Completed cleanup of Keystone 600 data in Keystone Web database.");
                // LoadData runs on the worker's thread; the end is shown and the windows are closed on
                // their own (UI) thread, the only one that may use them.
                Invoke(new Action(() =>
                {
                    // Ten of the eleven increments have already happened, and none counts the
                    // cleanup, so the bar is filled outright before the message.
                    migrateProgressBar.Value = migrateProgressBar.Maximum;
                    MessageBox.Show("Data migrated to Keystone Web from KS600n5.");
                    Application.Exit();
                }));
            }
            catch (Exception ex){
                // Like the end, the message is shown on the window's own thread: a message box on the
                // worker's thread can hang Mono while the log text scrolls.
                Invoke(new Action(() => MessageBox.Show("Error occurred during migration process. See below for details.\n" + ex.Message)));
                LoggingHelper.Error("LoadData() - Error : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the Base64 text of the AES ciphertext: EncryptStringToBytes_Aes returns that
        /// text as UTF-8 bytes and this decodes them back. A 5-byte password pads to one 16-byte
        /// block, giving 24 characters; a 16-byte one takes two blocks, giving 44.
        /// </summary>
        public static string EncryptData(string clearText)
        {
            byte[] encryptedBytes = EncryptStringToBytes_Aes(clearText, myKey, myIV);
            return System.Text.Encoding.UTF8.GetString(encryptedBytes);
        }

        /// <summary>
        /// An empty string throws just like null, so an empty HashedPassword, or a DBNull one,
        /// which ToString turns into an empty string, stops the whole migration.
        /// </summary>
        static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                // AesCryptoServiceProvider defaults to CBC with PKCS7 padding, so the ciphertext
                // is always a whole number of 16-byte blocks.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                // Encrypt byte array (data) into Base64 string using AES key and IV
                string cipherText = Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));

                //Now convert the Base64 encrypted text into byte array.
                return System.Text.Encoding.UTF8.GetBytes(cipherText);
            }
        }

        /// <summary>
        /// Fills the staging database from the exported tables with a script file, then sets an
        /// encrypted password for each user that needs one. The script is found by a recursive
        /// search below the current directory and the first match is used; if none is found,
        /// files[0] throws.
        /// </summary>
        public void MigrateToStaging(String PartialConnectionString, String DBName)
        {
            LoggingHelper.Info("MigrateToStaging  :: Begin");
            StringBuilder queryStaging = new StringBuilder();
            // USE pins the batch to the staging database whatever the script says.
            queryStaging.Append("USE [" + DBName + "];");

            String filename = "Migrate_From_RDM_To_Staging.txt";
            String[] files = Directory.GetFiles(Directory.GetCurrentDirectory(), filename, SearchOption.AllDirectories);

            //Replacing the database name dynamically
            using (StreamReader f = File.OpenText(files[0]))
            {
                String line;
                while ((line = f.ReadLine()) != null)
                {
                    queryStaging.Append(line);
                    queryStaging.Append("\n");
                }
            }
            String kwDatabaseName = ServerDetails.Global_Destination_DBName;
            String rdmDatabaseName = ConfigurationManager.AppSettings["FacilityDB"];
            // Names with two dots are three-part names with the schema left out, so the script's
            // database names are swapped for the configured ones, e.g. "RDMDB..RDM_User" becomes
            // "<FacilityDB>..RDM_User".
            queryStaging.Replace("NxGenKeystone..", kwDatabaseName + "..");
            queryStaging.Replace("RDMDB..", rdmDatabaseName + "..");

            String MergeStagingConnectionString = PartialConnectionString + ";" + "Initial Catalog="+ DBName;
            using (SqlConnection cn = new SqlConnection(MergeStagingConnectionString))
            {
                LoggingHelper.Info("MigrateToStaging  :: SQLConnection Open");
                cn.Open();
                // The whole script is sent as one batch, so it cannot contain GO separators, which
                // SqlCommand does not split on.
                using (SqlCommand cmd = new SqlCommand(queryStaging.ToString(), cn))
                {
                    // A missing TimeOutInSec gives Convert.ToInt32(null) = 0, and a timeout of 0
                    // lets the command wait without limit.
                    cmd.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                    cmd.ExecuteNonQuery();
                }
                cn.Close();
                LoggingHelper.Info("MigrateToStaging  :: SQLConnection Close");
            }


            //Now migrate Users data form RDM to Staging.
            SqlDataAdapter dataAdapter = new SqlDataAdapter("SELECT UserID,HashedPassword FROM RDM_User WHERE IsMigrationRequired = 1", MergeStagingConnectionString);
            DataSet ds = new DataSet();
            dataAdapter.Fill(ds, "Users");
            List<KeyValuePair<object, string>> userPasswords = new List<KeyValuePair<object, string>>();
            // All rows are read and encrypted before any update, so the read finishes before the
            // update connection opens; with zero rows no connection is opened.
            foreach (DataRow myRow in ds.Tables["Users"].Rows)
            {
                object UserID = myRow["UserID"];
                string EncryptedPassword = EncryptData(myRow["HashedPassword"].ToString());
                userPasswords.Add(new KeyValuePair<object, string>(UserID, EncryptedPassword));
            }
            if(userPasswords.Count > 0)
                using (SqlConnection myConnection = new SqlConnection(MergeStagingConnectionString))
                {
                    myConnection.Open();
                    foreach (KeyValuePair<object, string> userPassword in userPasswords)
                    {
                        // Parameters carry both values, so the password text is never spliced into
                        // the SQL.
                        using (SqlCommand updatecommand = new SqlCommand("UPDATE RDM_User SET EncryptedPassword=@EncryptedPassword WHERE UserID = @UserID;", myConnection))
                        {
                            updatecommand.Parameters.AddWithValue("@EncryptedPassword", userPassword.Value);
                            updatecommand.Parameters.AddWithValue("@UserID", userPassword.Key);
                            updatecommand.ExecuteNonQuery();
                        }
                    }
                    myConnection.Close();
                }

            LoggingHelper.Info("MigrateToStaging  :: End");
        }

        /// <summary>
        /// Same read, USE and name-replace steps as MigrateToStaging, but static, without logging
        /// and without the password pass; it is called only from the constructor.
        /// </summary>
        public static void MigrateExistingWebDataToStaging(String PartialConnectionString, String DBName)
        {
            StringBuilder queryStaging = new StringBuilder();
            queryStaging.Append("USE [" + DBName + "];");

            String filename = "Migrate_ExistingWebData_To_Staging.txt";
            String[] files = Directory.GetFiles(Directory.GetCurrentDirectory(), filename, SearchOption.AllDirectories);

            //Replacing the database name dynamically
            using (StreamReader f = File.OpenText(files[0]))
            {
                String line;
                while ((line = f.ReadLine()) != null)
                {
                    queryStaging.Append(line);
                    queryStaging.Append("\n");
                }
            }
            String kwDatabaseName = ServerDetails.Global_Destination_DBName;
            String rdmDatabaseName = ConfigurationManager.AppSettings["FacilityDB"];
            queryStaging.Replace("NxGenKeystone..", kwDatabaseName + "..");
            queryStaging.Replace("RDMDB..", rdmDatabaseName + "..");
            using (SqlConnection cn = new SqlConnection(PartialConnectionString + ";" + "Initial Catalog=" + DBName))
            {
                cn.Open();
                using (SqlCommand cmd = new SqlCommand(queryStaging.ToString(), cn))
                {
                    cmd.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                    cmd.ExecuteNonQuery();
                }
                cn.Close();
            }
        }

        /// <summary>
        /// Creates the stacking procedure in the destination database only if it is missing, so an
        /// existing copy is kept as it is even if the script file has changed.
        /// </summary>
        public void CreateStackingSP(String PartialConnectionString, String DBName)
        {
            String connectionString = PartialConnectionString + ";" + "Initial Catalog=" + DBName;

            String spExistsQuery = "SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[usp_Coremark_SelectivityStacking_Migration]') AND type in (N'P', N'PC')";
            int spExists = 0;

            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                cn.Open();
                // ExecuteScalar returns null when no row matches, and Convert.ToInt32(null) gives
                // 0, so 1 means the procedure exists.
                spExists = Convert.ToInt32(new SqlCommand(spExistsQuery, cn).ExecuteScalar());
                cn.Close();
            }

            if (spExists != 1)
            {
                // No USE line is prepended here, because CREATE PROCEDURE must be the first
                // statement of its batch; the connection string already selects the database.
                StringBuilder queryStaging = new StringBuilder();

            String stackingfilename = "Stacking_SP.txt";
                String[] stackingFiles = Directory.GetFiles(Directory.GetCurrentDirectory(), stackingfilename, SearchOption.AllDirectories);


                using (StreamReader f = File.OpenText(stackingFiles[0]))
                {
                    String line;
                    while ((line = f.ReadLine()) != null)
                    {
                        queryStaging.Append(line);
                        queryStaging.Append("\n");
                    }
                }


                using (SqlConnection cn = new SqlConnection(connectionString))
                {
                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(queryStaging.ToString(), cn))
                    {
                        cmd.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                        cmd.ExecuteNonQuery();
                    }
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Unlike CreateStackingSP, an existing procedure is dropped first, so the script file's
        /// version is always the one installed.
        /// </summary>
        public void CreateOPBYSP(String PartialConnectionString, String DBName)
        {
            String connectionString = PartialConnectionString + ";" + "Initial Catalog=" + DBName;

            String spExistsQuery = "SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[usp_Coremark_OPBY_Migration]') AND type in (N'P', N'PC')";
            int spExists = 0;

            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                cn.Open();
                spExists = Convert.ToInt32(new SqlCommand(spExistsQuery, cn).ExecuteScalar());
                cn.Close();
            }

            //Recreate OPBY stored procedure to get parameter updates
            if (spExists == 1)
            {
                using (SqlConnection cn = new SqlConnection(connectionString))
                {
                    cn.Open();
                    var dropOPBY = new SqlCommand("DROP PROCEDURE [dbo].[usp_Coremark_OPBY_Migration]", cn);
                    dropOPBY.ExecuteNonQuery();
                    cn.Close();
                    // Cleared so the creation block below runs; at that point spExists is always
                    // 0.
                    spExists = 0;
                }
            }

            if (spExists != 1)
            {
                StringBuilder queryStaging = new StringBuilder();

                String opbyfilename = "OPBY_SP.txt";
                String[] opbyFiles = Directory.GetFiles(Directory.GetCurrentDirectory(), opbyfilename, SearchOption.AllDirectories);


                using (StreamReader f = File.OpenText(opbyFiles[0]))
                {
                    String line;
                    while ((line = f.ReadLine()) != null)
                    {
                        queryStaging.Append(line);
                        queryStaging.Append("\n");
                    }
                }


                using (SqlConnection cn = new SqlConnection(connectionString))
                {
                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(queryStaging.ToString(), cn))
                    {
                        cmd.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                        cmd.ExecuteNonQuery();
                    }
                    cn.Close();
                }
            }
        }
        /// <summary>
        /// Runs the procedure once for all facilities in staging on its own connection, logging and
        /// rethrowing any error so the caller's catch sees it.
        /// </summary>
        public void CalculateOPBY(String PartialConnectionString, String DBName)
        {
            LoggingHelper.Info("Calculate OPBY :: Start");
            String connectionString = PartialConnectionString + ";" + "Initial Catalog=" + DBName;

            // FOR XML PATH('') joins the IDs as ",4,7" and STUFF removes the first character,
            // giving "4,7". Assigning to VARCHAR(2000) cuts a longer list at 2000 characters.
            string query = "DECLARE @FacilityIDs VARCHAR(2000); " +
                            "SELECT @FacilityIDs = STUFF((SELECT ','+CAST(FacilityID AS VARCHAR(10))" +
                            "FROM RDMDB..RDM_Facility " +
                            "FOR XML PATH('')),1,1,''); " +
                            "EXEC usp_Coremark_OPBY_Migration @FacilityIDs;";

            try
            {
                using (SqlConnection cn = new SqlConnection(connectionString))
                {
                    cn.Open();
                    SqlCommand sqlCommand = new SqlCommand(query, cn);
                    sqlCommand.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                    sqlCommand.ExecuteNonQuery();
                    cn.Close();
                    LoggingHelper.Info("Calculate OPBY :: End");
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("Calculate OPBY :: Error: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Runs the merge script against the destination database inside one transaction, so a
        /// failure undoes every statement of the batch together.
        /// </summary>
        public void MergeStagingData(String PartialConnectionString, String DBName)
        {
            LoggingHelper.Info("MergeStagingData  :: Begin");
            StringBuilder queryStaging = new StringBuilder();
            queryStaging.Append("USE [" + DBName + "];");

            String filename = "Migrate_From_Staging_To_Keystoneweb_Merge.txt";
            String[] files = Directory.GetFiles(Directory.GetCurrentDirectory(), filename, SearchOption.AllDirectories);

            //Replacing the database name dynamically
            using (StreamReader f = File.OpenText(files[0]))
            {
                String line;
                while ((line = f.ReadLine()) != null)
                {
                    queryStaging.Append(line);
                    queryStaging.Append("\n");
                }
            }
            String kwDatabaseName = ServerDetails.Global_Destination_DBName;
            String rdmDatabaseName = ConfigurationManager.AppSettings["FacilityDB"];
            queryStaging.Replace("NxGenKeystone..", kwDatabaseName + "..");
            queryStaging.Replace("RDMDB..", rdmDatabaseName + "..");
            using (SqlConnection cn = new SqlConnection(PartialConnectionString + ";" + "Initial Catalog=" + DBName))
            {
                LoggingHelper.Info("MergeStagingData  :: SQLConnection Open");
                cn.Open();
                SqlTransaction transaction = cn.BeginTransaction();
                SqlCommand command = cn.CreateCommand();
                command.Transaction = transaction;
                try
                {
                    command.CommandText = queryStaging.ToString();
                    command.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                    command.ExecuteNonQuery();
                    transaction.Commit();
                    LoggingHelper.Info("MergeStagingData  :: Staging Data Merged Successfully.");
                    cn.Close();
                    LoggingHelper.Info("MergeStagingData  :: SQLConnection Close");
                }
                catch (Exception ex)
                {
                    // This method runs on the worker's thread, so the message box is shown on the
                    // window's thread through Invoke.
                    Invoke(new Action(() => MessageBox.Show(ex.Message)));
                    LoggingHelper.Info("MergeStagingData  :: Data migration failed with" + ex.Message);
                    try
                    {
                        // A rollback that fails is reported in its own message; either way the
                        // first exception is rethrown so LoadData stops before the next step.
                        transaction.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        Invoke(new Action(() => MessageBox.Show(ex2.Message)));
                    }
                    throw;
                }
                
            }
            LoggingHelper.Info("MergeStagingData  :: End");
        }

        /// <summary>
        /// The two procedures are created before the transaction starts and so stay in place even
        /// if the script is rolled back.
        /// </summary>
        public void MigrateToKeystoneWeb(String PartialConnectionString, String DBName)
        {
            LoggingHelper.Info("MigrateToKeystoneWeb  :: Begin");
            CreateStackingSP(PartialConnectionString, DBName);
            IncrementProgressBar();
            CreateOPBYSP(PartialConnectionString, DBName);
            IncrementProgressBar();
            StringBuilder queryStaging = new StringBuilder();
            queryStaging.Append("USE [" + DBName + "];");

            String filename = "Migrate_From_Staging_To_Keystoneweb.txt";
            String[] files = Directory.GetFiles(Directory.GetCurrentDirectory(), filename, SearchOption.AllDirectories);

            //Replacing the database name dynamically
            using (StreamReader f = File.OpenText(files[0]))
            {
                String line;
                while ((line = f.ReadLine()) != null)
                {
                    queryStaging.Append(line);
                    queryStaging.Append("\n");
                }
            }
            String kwDatabaseName = ServerDetails.Global_Destination_DBName;
            String rdmDatabaseName = ConfigurationManager.AppSettings["FacilityDB"];
            queryStaging.Replace("NxGenKeystone..", kwDatabaseName + "..");
            queryStaging.Replace("RDMDB..", rdmDatabaseName + "..");
            using (SqlConnection cn = new SqlConnection(PartialConnectionString + ";" + "Initial Catalog=" + DBName))
            {
                LoggingHelper.Info("MigrateToKeystoneWeb  :: SQLConnection Open");
                cn.Open();
                SqlTransaction transaction = cn.BeginTransaction();
                SqlCommand command = cn.CreateCommand();
                command.Transaction = transaction;
                try
                {
                    command.CommandText = queryStaging.ToString();
                    command.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                    command.ExecuteNonQuery();
                    // CalculateOPBY opens its own connection, so it runs only after the commit,
                    // when that connection can see the migrated rows. An error after the commit
                    // leaves the script's changes in place; Rollback then throws, since the
                    // transaction is finished, and that second message is shown as well.
                    transaction.Commit();
                    LoggingHelper.Info("MigrateToKeystoneWeb  :: Data Migrated Successfully.");
                    CalculateOPBY(PartialConnectionString, DBName);
                    IncrementProgressBar();
                    cn.Close();
                    LoggingHelper.Info("MigrateToKeystoneWeb  :: SQLConnection Close");

                    // The staging database is dropped only after the script and the calculation
                    // have both succeeded; on failure it is kept.
                    DropStagingDB(PartialConnectionString);
                    LoggingHelper.Info("MigrateToKeystoneWeb  :: RDBMDB Deleted Successfully.");
                }
                catch (Exception ex)
                {
                    Invoke(new Action(() => MessageBox.Show("Data migration failed. See below for error details.\n\n Message: " + ex.Message)));
                    LoggingHelper.Info("MigrateToKeystoneWeb  :: Data migration failed with" + ex.Message);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        Invoke(new Action(() => MessageBox.Show("Data migration failed. See below for error details.\n\n Message: " + ex2.Message)));
                    }
                    throw;
                }
            }
            LoggingHelper.Info("MigrateToKeystoneWeb  :: End");
        }

        /// <summary>
        /// The cleanup result is a string: "0" counts as success, and any other value is thrown as
        /// the message of an exception, shown and logged with its stack trace, then rethrown to
        /// LoadData.
        /// </summary>
        public void CleanUpKeystoneData(String PartialConnectionString, String DBName)
        {
            LoggingHelper.Info("Cleaning up Data...");
            StringBuilder queryStaging = new StringBuilder();
            queryStaging.Append("USE [" + DBName + "];");
            String connectionString = PartialConnectionString + ";" + "Initial Catalog=" + DBName;
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                cn.Open();
                try
                {
                    LoggingHelper.Info("Executing database cleanup...");
                    string cleanupError = Service.ApplyKS600CleanupScript(connectionString);
                    if (cleanupError != "0")
                        throw new Exception(cleanupError);
                    LoggingHelper.Info("Data cleanup completed successfully!");
                }
                catch (Exception ex)
                {
                    Invoke(new Action(() => MessageBox.Show("Data cleanup failed. See below for error details.\n\n Message: " + ex.Message)));
                    LoggingHelper.Error("Data cleanup failed with: " + ex.Message + ", Stack Trace: " + ex.StackTrace);
                    throw;
                }
            }

            LoggingHelper.Info("Finished cleaning up data");
        }

        /// <summary>
        /// Connects to master, since a database cannot be dropped by the connection using it.
        /// SINGLE_USER WITH ROLLBACK IMMEDIATE ends other sessions first so DROP does not fail on
        /// open connections. Errors are only shown, not rethrown, so the migration still counts as
        /// a success.
        /// </summary>
        private static void DropStagingDB(string PartialConnectionString)
        {
            var stagingDb = ConfigurationManager.AppSettings["FacilityDB"];
            var dropQuery = "IF EXISTS(select * from sys.databases where name='" + stagingDb + "') " +
            "BEGIN " +
                "ALTER DATABASE [" + stagingDb + "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE; " +
                "DROP DATABASE [" + stagingDb + "] " +
            "END;";
            string MasterConnectionString = PartialConnectionString + ";" + "Initial Catalog= Master";
            try
            {
                using (SqlConnection cn = new SqlConnection(MasterConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(dropQuery, cn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// LoadData catches its own exceptions, so the worker normally ends without an error.
        /// </summary>
        private void backgroundWorkerProcess_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Raised on the window's thread once DoWork returns, on success as well as failure, so it
        /// can touch the controls directly.
        /// </summary>
        private void backgroundWorkerProcess_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            StopTimer();
            btn_Load2SQL.Enabled = true;
            dgv_Facilities.Enabled = true;
            txt_MergeLocation.Enabled = true;
            rb_Suffix.Enabled = true;
            rb_Prefix.Enabled = true;
            rb_None.Enabled = true;
        }
        /// <summary>
        /// Each table is exported in turn; an exception stops the remaining ones and reaches
        /// LoadData's catch.
        /// </summary>
        private static void ExportProductData(Database prodDb)
        {
            RDMProductDb.PRODUCTS.Export(prodDb);
            RDMProductDb.PRODUCT_DESCRIPTIONS.Export(prodDb);
            RDMProductDb.MANUFACTURERS.Export(prodDb);
        }
        private static void ExportSiteData(Database siteDb)
        {
            RDMSiteDb.SITES.Export(siteDb);
            RDMSiteDb.SITE_DESCRIPTIONS.Export(siteDb);
            RDMSiteDb.SITE_AUDITS.Export(siteDb);
            RDMSiteDb.SITE_FACILITIES.Export(siteDb);
            RDMSiteDb.SITE_USERS.Export(siteDb);
            // A failure exporting REPORTS is only written to the console, and the migration goes
            // on without that table.
            try
            {
                RDMSiteDb.REPORTS.Export(siteDb);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// The table name is logged before each export, so the live log in StatusText shows which
        /// table is running, or which one failed.
        /// </summary>
        public void ExportFacilityData(Database facDb)
        {
            LoggingHelper.Info("Table :: FACILITIES");
            RDMFacilityDb.FACILITIES.Export(facDb);

            LoggingHelper.Info("Table :: FACILITY_ZONES");
            RDMFacilityDb.FACILITY_ZONES.Export(facDb);

            LoggingHelper.Info("Table :: BUILDINGS");
            RDMFacilityDb.BUILDINGS.Export(facDb);

            LoggingHelper.Info("Table :: FACILITY_DESCRIPTIONS");
            RDMFacilityDb.FACILITY_DESCRIPTIONS.Export(facDb);

            LoggingHelper.Info("Table :: DEPARTMENTS");
            RDMFacilityDb.DEPARTMENTS.Export(facDb);

            LoggingHelper.Info("Table :: EMPLOYEES");
            RDMFacilityDb.EMPLOYEES.Export(facDb);

            LoggingHelper.Info("Table :: EMPLOYEE_TITLES");
            RDMFacilityDb.EMPLOYEE_TITLES.Export(facDb);

            LoggingHelper.Info("Table :: EMPLOYEE_TYPES");
            RDMFacilityDb.EMPLOYEE_TYPES.Export(facDb);

            LoggingHelper.Info("Table :: BEST_SYSTEMS");
            RDMFacilityDb.BEST_SYSTEMS.Export(facDb);

            LoggingHelper.Info("Table :: KEYMARK_SELS");
            RDMFacilityDb.KEYMARK_SELS.Export(facDb);

            LoggingHelper.Info("Table :: BEST_KEYS");
            RDMFacilityDb.BEST_KEYS.Export(facDb);

            LoggingHelper.Info("Table :: CONTROL_KEYS");
            RDMFacilityDb.CONTROL_KEYS.Export(facDb);

            LoggingHelper.Info("Table :: COREMARK_SELS");
            RDMFacilityDb.COREMARK_SELS.Export(facDb);

            LoggingHelper.Info("Table :: KEYWAYS");
            RDMFacilityDb.KEYWAYS.Export(facDb);

            LoggingHelper.Info("Table :: CORES");
            RDMFacilityDb.CORES.Export(facDb);

            LoggingHelper.Info("Table :: KEYRINGS");
            RDMFacilityDb.KEYRINGS.Export(facDb);

            LoggingHelper.Info("Table :: BEST_LOCKS");
            RDMFacilityDb.BEST_LOCKS.Export(facDb);

            LoggingHelper.Info("Table :: DOORS");
            RDMFacilityDb.DOORS.Export(facDb);

            LoggingHelper.Info("Table :: DOOR_TYPES");
            RDMFacilityDb.DOOR_TYPES.Export(facDb);

            LoggingHelper.Info("Table :: FACILITY_PRODUCTS");
            RDMFacilityDb.FACILITY_PRODUCTS.Export(facDb);

            LoggingHelper.Info("Table :: FACILITY_USERS");
            RDMFacilityDb.FACILITY_USERS.Export(facDb);

            LoggingHelper.Info("Table :: LOSTS");
            RDMFacilityDb.LOSTS.Export(facDb);

            LoggingHelper.Info("Table :: STOLENS");
            RDMFacilityDb.STOLENS.Export(facDb);

            LoggingHelper.Info("Table :: DESTROYEDS");
            RDMFacilityDb.DESTROYEDS.Export(facDb);

            LoggingHelper.Info("Table :: UNASSIGNEDS");
            RDMFacilityDb.UNASSIGNEDS.Export(facDb);

            LoggingHelper.Info("Table :: HISTORY_RECS");
            RDMFacilityDb.HISTORY_RECS.Export(facDb);

            LoggingHelper.Info("Table :: EMPLOYEES_DELETED");
            RDMFacilityDb.EMPLOYEES_DELETED.Export(facDb);

            LoggingHelper.Info("Table :: DOORS_DELETED");
            RDMFacilityDb.DOORS_DELETED.Export(facDb);

            LoggingHelper.Info("Table :: MASTERKEYS");
            RDMFacilityDb.MASTERKEYS.Export(facDb);

            LoggingHelper.Info("Table :: KEYMARKS");
            RDMFacilityDb.KEYMARKS.Export(facDb);

            LoggingHelper.Info("Table :: COREMARKS");
            RDMFacilityDb.COREMARKS.Export(facDb);

            LoggingHelper.Info("Table :: CABINETS");
            RDMFacilityDb.CABINETS.Export(facDb);

            LoggingHelper.Info("Table :: HOOKS");
            RDMFacilityDb.HOOKS.Export(facDb);

            LoggingHelper.Info("Table :: HOOKS_DELETED");
            RDMFacilityDb.HOOKS_DELETED.Export(facDb);

            LoggingHelper.Info("Table :: KEYMARK_STATUSES");
            RDMFacilityDb.KEYMARK_STATUSES.Export(facDb);
        }


        /// <summary>
        /// Shows the assembly's version, while the label's own text comes from
        /// ServerDetails.Global_VersionInfo.
        /// </summary>
        private void lbl_Version_Click(object sender, EventArgs e)
        {
            var assemblyName = Assembly.GetExecutingAssembly().GetName();
            MessageBox.Show("Keystone 600 to KeystoneWeb Migration Tool version: " + assemblyName.Version);
        }

        private void StartTimer()
        {
            // Fires every 500 ms and keeps firing (AutoReset) until StopTimer.
            LogUpdateTimer = new System.Timers.Timer(500);
            // Elapsed is raised on the window's own thread, which alone may change its controls.
            LogUpdateTimer.SynchronizingObject = this;
            LogUpdateTimer.Elapsed += OnTimedEvent;
            LogUpdateTimer.AutoReset = true;
            LogUpdateTimer.Enabled = true;
            LogUpdateTimer.Start();
            migratePanel.Visible = true;
            migrateProgressBar.Visible = true;
            // Discards the increments made in the constructor and by earlier clicks, so each run
            // starts from 0.
            migrateProgressBar.Value = 0;
            // The panel shows either the log text or the loading picture, following the checkbox
            // as it stands at the start.
            if (checkShowDetails.Checked)
            {
                StatusText.Text = LoggingHelper.ReadLogFile();
                StatusText.Visible = true;
                pictureBox_Loading.Visible = false;
            }
            else
            {
                pictureBox_Loading.Visible = true;
                StatusText.Visible = false;
            }
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (checkShowDetails.Checked)
            {
                // Mono's text box takes about a second to take a log of 20 KB, longer than the
                // timer's interval, so only what the log has gained since is appended.
                string log = LoggingHelper.ReadLogFile();
                // While the file still begins with the text shown, only the tail is added: with
                // 20,000 characters shown and a log of 20,300, the last 300 are appended. Any
                // other content replaces the whole text.
                if (log.StartsWith(StatusText.Text, StringComparison.Ordinal))
                    StatusText.AppendText(log.Substring(StatusText.TextLength));
                else
                    StatusText.Text = log;
                // Moving the caret to the end and scrolling keeps the newest lines in view.
                StatusText.SelectionStart = StatusText.TextLength;
                StatusText.ScrollToCaret();
            }
        }

        /// <summary>
        /// Called only from the completion handler, once per run, after StartTimer has made the
        /// timer.
        /// </summary>
        private void StopTimer()
        {
            LogUpdateTimer.Stop();
            LogUpdateTimer.Dispose();
            migratePanel.Visible = false;
        }

        private void checkShowDetails_CheckedChanged(object sender, EventArgs e)
        {
            // Switches by the picture's visibility, not by the checkbox. Visible reads false for a
            // control inside the hidden panel, so a change made before a run takes the else
            // branch; StartTimer then sets both controls from the checkbox anyway.
            if (pictureBox_Loading.Visible)
            {
                StatusText.Visible = true;
                pictureBox_Loading.Visible = false;
            }
            else
            {
                StatusText.Visible = false;
                pictureBox_Loading.Visible = true;
            }
        }
        /// <summary>
        /// Called from both threads. Invoke waits until the window's thread has applied the change,
        /// so the worker's increments land in call order.
        /// </summary>
        public void IncrementProgressBar(int amount = 1)
        {
            // The worker's calls are handed to the window's own thread.
            if (InvokeRequired)
            {
                Invoke(new Action(() => IncrementProgressBar(amount)));
                return;
            }
            try
            {
                // The Value setter throws when the result would pass Maximum: at 14 adding 1 gives
                // 15 and throws, which is caught here and logged with the value left unchanged.
                migrateProgressBar.Value += amount;
            }
            catch
            {
                LoggingHelper.Warn("Progress bar exceeded 100%");
            }
        }
    }
}
