/*
 * Copies facility, site and product data from an RDM server into a SQL staging database, then from
 * staging into a destination SQL database, and finally drops the staging database. Construction
 * runs on the UI thread: it fills the checked list with RDM facility databases, removes names
 * already present in the destination's Facility table, and runs the existing-web-data script into
 * staging. The button starts a BackgroundWorker whose DoWork calls LoadData, which runs the RDM
 * export, the two migration scripts, the stored procedure setup and a cleanup service call, in
 * that order. A 500 ms timer on the UI thread mirrors the log file while the work runs, and every
 * step moves the shared progress bar through IncrementProgressBar.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Configuration;
using System.Text;
using System.Data.SqlClient;
using System.IO;
using System.Data;
using System.Security.Cryptography;
using System.Reflection;
using NxGenKeystone.DatabaseUpgrade;
using System.Timers;
using Serilog;
using Serilog.Events;
using RDMServices;

namespace RDMExport
{
    public partial class RDM_DBList : Form
    {
        /// <summary>
        /// Key and IV (with myIV) passed to EncryptStringToBytes_Aes for every password that
        /// MigrateToStaging encrypts. AES accepts only 16, 24 or 32 byte keys and a 16 byte IV, so
        /// the assignments in that method throw if either UTF-8 length differs.
        /// </summary>
        public static byte[] myKey = System.Text.Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_AES_KEY_000");
        public static byte[] myIV = System.Text.Encoding.UTF8.GetBytes("REPLACE_WITH_IV_");
        /// <summary>
        /// StartTimer creates a new timer for each migration run and StopTimer disposes it. Being
        /// static, it is shared by every instance of this form.
        /// </summary>
        static System.Timers.Timer LogUpdateTimer;

        /// <summary>
        /// Runs on the UI thread before the form is shown. The list is filled and filtered, and the
        /// existing-web-data script runs synchronously, so any failure in those calls throws out of
        /// the constructor.
        /// </summary>
        public RDM_DBList()
        {
            InitializeComponent();

            StatusText.Visible = false;
            migratePanel.Visible = false;

            ModifyProgressBarColor.SetState(migrateProgressBar, 2);

            lbl_Version.Text = ServerDetails.Global_VersionInfo;

            // Setting Checked raises chkbox_MigrateAll_CheckedChanged while the list is still
            // empty, which disables the list. The facilities added next arrive already checked, so
            // the default is all locations, locked.
            chkbox_MigrateAll.Checked = true;
            // Order matters here: GetReadonlyDatabases removes items that GetFacilityDatabases has
            // just added.
            GetFacilityDatabases();
            GetReadonlyDatabases();
            // The staging database is the one named by the FacilityDB setting, the same database
            // DropStagingDB removes at the end of a successful run.
            String stagingDBName = ConfigurationManager.AppSettings["FacilityDB"];
            MigrateExistingWebDataToStaging(ServerDetails.Global_Partial_Connection_String, stagingDBName);
            // The two calls above have already moved the bar one step each against its default
            // Maximum of 100, and StartTimer resets Value to 0 before a run. A run with one
            // facility takes 45 steps, which fits in 48 before LoadData sets the bar to Maximum.
            migrateProgressBar.Minimum = 0;
            migrateProgressBar.Maximum = 48;
        }

        /// <summary>
        /// A return of 0 from LoginRDMServer is treated as success. On any other value the list
        /// stays empty, no logout is called, and the button later reports that no facility is
        /// selected. On success every returned name is added checked, then the databases are closed
        /// and the session logged out; LoadData logs in again separately.
        /// </summary>
        private void GetFacilityDatabases()
        {
            Log.Information("GetFacilityDatabases - begin");
            chb_lst_FacilityDB.Items.Clear();

            if (RDMServer.LoginRDMServer() == 0)
            {
                List<String> fac_names = RDMServer.GetLoadedFacilityDbs();
                foreach (String value in fac_names)
                {
                    chb_lst_FacilityDB.Items.Add(value, true);
                }
                RDMServer.CloseAllDatabases();
                RDMServer.LogoutRDMServer();
            }
            IncrementProgressBar();
            Log.Information("GetFacilityDatabases - end");
        }

        /// <summary>
        /// Removes from the list every facility whose name equals, by exact case-sensitive
        /// comparison, a FacilityName not marked deleted in the destination database. Only
        /// facilities not yet present there can be migrated. The loop walks from the last item
        /// down, so RemoveAt only shifts items already visited. Example: with items A, B, C and B
        /// in the table, i=3 checks C, i=2 removes B, i=1 checks A, leaving A and C.
        /// </summary>
        private void GetReadonlyDatabases()
        {
            Log.Information("GetReadonlyDatabases - begin");
            string strsql_fac = "SELECT FacilityName FROM Facility WHERE IsDeleted = 0";

            // The base connection string carries no catalog; each method appends Initial Catalog
            // for the database it targets.
            string PCS = ServerDetails.Global_Partial_Connection_String + ";Initial Catalog=" +
                ServerDetails.Global_Destination_DBName;
            SqlDataAdapter apt_fac = new SqlDataAdapter(strsql_fac, PCS);
            DataSet ds_fac = new DataSet();

            // Fill opens and closes the connection by itself.
            apt_fac.Fill(ds_fac, "Facilities");
            for (int i = chb_lst_FacilityDB.Items.Count; i > 0; i--)
            {
                String fac_name = chb_lst_FacilityDB.Items[i - 1].ToString();
                foreach (DataRow row in ds_fac.Tables["Facilities"].Rows)
                {
                    if (row["FacilityName"].ToString() == fac_name)
                    {
                        chb_lst_FacilityDB.SetItemCheckState(i - 1, CheckState.Indeterminate);
                        chb_lst_FacilityDB.Items.RemoveAt(i - 1);
                    }
                }
            }

            IncrementProgressBar();
            Log.Information("GetReadonlyDatabases - end");
        }

        /// <summary>
        /// The wait cursor is reset as soon as the worker starts, since the work continues in the
        /// background. Disabling the button, list and master checkbox prevents a second
        /// RunWorkerAsync while the worker is busy, where it would throw. RunWorkerCompleted
        /// enables them again.
        /// </summary>
        private void btn_Load2SQL_Click(object sender, EventArgs e)
        {
            Log.Information("Beginning Migration to SQL. This will take a while...");

            Cursor.Current = Cursors.WaitCursor;

            if (chb_lst_FacilityDB.CheckedItems.Count == 0)
            {
                MessageBox.Show("Select at least one Facility to proceed.");
            }
            else
            {
                StartTimer();
                btn_Load2SQL.Enabled = false;
                chb_lst_FacilityDB.Enabled = false;
                chkbox_MigrateAll.Enabled = false;
                this.backgroundWorkerProcess.RunWorkerAsync();
            }
            Cursor.Current = Cursors.Default;

            Log.Information("migrate to SQL - end");
        }

        /// <summary>
        /// Runs on the BackgroundWorker's thread, in a fixed order: RDM site and product export and
        /// write, per-facility export and write, the staging script, the web migration, then
        /// cleanup. If the RDM login fails, the RDM part is skipped but the SQL steps still run.
        /// Any exception stops the remaining steps and shows a message without exiting, so
        /// RunWorkerCompleted re-enables the controls.
        /// </summary>
        public void LoadData()
        {
            String PartialConnectionString = ServerDetails.Global_Partial_Connection_String;

            try
            {
                
                // The checked names are copied first, so the loop below works from a fixed list of
                // strings.
                List<String> lst_fac = new List<String>();
                for (int k = 0; k < chb_lst_FacilityDB.Items.Count; k++)
                {
                    if (chb_lst_FacilityDB.GetItemChecked(k))
                    {
                        lst_fac.Add(chb_lst_FacilityDB.Items[k].ToString());
                    }
                }

                IncrementProgressBar();
                if (RDMServer.LoginRDMServer() == 0)
                {
                    Log.Information("LoadData() - Loading data from RDMServer :: Begin");

                    Log.Information("Export Site_Product Data:: Begin");
                    // Site and product data are exported once per run, before any facility. Their
                    // writer targets the database named by the FacilityDB setting.
                    ExportSiteData(RDMServer.OpenDatabase("ksnet_SITE", Database.DBType.eSiteDB));
                    IncrementProgressBar();
                    ExportProductData(RDMServer.OpenDatabase("ksnet_PRODUCT", Database.DBType.eProductDB));
                    IncrementProgressBar();
                    RDMExporterWriters.Product_Site_DatabaseToSQL writeSitePrdDbToSQL =
                                                                new RDMExporterWriters.Product_Site_DatabaseToSQL();
                    writeSitePrdDbToSQL.WriteDataToSQL(
                        ConfigurationManager.AppSettings["FacilityDB"],
                        PartialConnectionString);
                    IncrementProgressBar();
                    Log.Information("Export Site_Product Data:: End");

                    // Each facility database is opened, exported, written to SQL under its own
                    // name, and closed before the next one is opened.
                    foreach (string fac_name in lst_fac)
                    {
                        Log.Information(string.Concat("Export Facility Data:", fac_name, ":: Begin"));
                        Database FacDB = RDMServer.OpenDatabase(fac_name);
                        ExportFacilityData(FacDB);
                        Log.Information(string.Concat("Export Facility Data:", fac_name, ":: End"));
                        RDMExporterWriters.FacilityDatabaseToSQL writeFacilityDbToSQL = new RDMExporterWriters.FacilityDatabaseToSQL();
                        writeFacilityDbToSQL.WriteDataToSQL(fac_name, PartialConnectionString);
                        RDMServer.CloseDatabase(FacDB);
                    }
                    RDMServer.CloseAllDatabases();
                    RDMServer.LogoutRDMServer();
                    IncrementProgressBar();
                    Log.Information("LoadData() - Loading data from RDMServer :: End");
                }

                Log.Information("Migration from RDM to SQL  DB is completed for selected databases.");

                /** Load from Intermediate Database to Staging SQL Database **/
                String stagingDBName = ConfigurationManager.AppSettings["FacilityDB"];
                // The staging script runs against the FacilityDB database. The web script, OPBY
                // and cleanup run against the destination database.
                string webDBName = ServerDetails.Global_Destination_DBName;
                MigrateToStaging(PartialConnectionString, stagingDBName);
                IncrementProgressBar();
                Log.Information("Migration to Staging SQL DB is completed for selected databases.");

                MigrateToKeystoneWeb(PartialConnectionString, webDBName);
                IncrementProgressBar();
                Log.Information("Migration from Staging to KEYSTONE WEB DB is completed.");

                CleanUpKeystoneData(PartialConnectionString, webDBName);
                IncrementProgressBar();
                Log.Information("Completed cleanup of Keystone 600 data in Keystone Web database.");

                // LoadData runs on the worker's thread; the end is shown and the windows are closed on
                // their own (UI) thread, the only one that may use them.
                Invoke(new Action(() =>
                {
                    migrateProgressBar.Value = migrateProgressBar.Maximum;
                    MessageBox.Show("Data migrated to Keystone Web from KS600n5.");
                    Application.Exit();
                }));
            }
            catch (Exception ex)
            {
                // Like the end, the message is shown on the window's own thread: a message box on the
                // worker's thread can hang Mono while the log text scrolls.
                Invoke(new Action(() => MessageBox.Show("Error occurred during migration process. See below for details." + "\n" + ex.Message)));
                // This line is reached only after the message box is closed, because Invoke waits
                // for the UI thread to finish the call.
                Log.Error($"LoadData() - Error : {ex.Message}");
            }
        }

        /// <summary>
        /// Returns base64 text of the AES ciphertext. The bytes from EncryptStringToBytes_Aes are
        /// already the UTF-8 of a base64 string, so decoding them as UTF-8 gives that string back
        /// unchanged. Example: a 5-character ASCII password is 5 bytes, padded to one 16-byte
        /// block, encrypted to 16 bytes and written as 24 base64 characters. A 16-character
        /// password gains a whole padding block and becomes 32 bytes, or 44 characters.
        /// </summary>
        public String EncryptData(String clearText)
        {
            byte[] encBytes = EncryptStringToBytes_Aes(clearText, myKey, myIV);
            return System.Text.Encoding.UTF8.GetString(encBytes);
        }

        /// <summary>
        /// Uses the provider's default CBC mode and PKCS7 padding. An empty string is refused with
        /// ArgumentNullException just like null. Because DBNull's ToString gives an empty string, a
        /// user row with an empty or NULL HashedPassword stops MigrateToStaging with that
        /// exception.
        /// </summary>
        static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            using (var aes = new AesCryptoServiceProvider())
            {
                aes.Key = Key;
                aes.IV = IV;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                byte[] arrClearText = System.Text.Encoding.UTF8.GetBytes(plainText);
                string enc = Convert.ToBase64String(
                    encryptor.TransformFinalBlock(arrClearText, 0, arrClearText.Length));

                return System.Text.Encoding.UTF8.GetBytes(enc);
            }
        }

        /// <summary>
        /// Logs SQL informational messages such as PRINT output. On connections with
        /// FireInfoMessageEventOnUserErrors set, it also logs user errors that would otherwise have
        /// thrown. The line and class come only from the first entry in e.Errors.
        /// </summary>
        public void conn_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            Log.Warning(
                $"Message from SQL: Line:{e.Errors[0].LineNumber}, Level: {e.Errors[0].Class}, Msg:{e.Message}");
        }

        /// <summary>
        /// Runs Migrate_From_RDM_To_Staging.txt against the staging database, then encrypts the
        /// HashedPassword of each RDM_User row flagged IsMigrationRequired into EncryptedPassword.
        /// The whole script goes to the server as one SqlCommand, so it cannot contain GO
        /// separators, which only client tools understand.
        /// </summary>
        public void MigrateToStaging(String PartialConnectionString, String DBName)
        {
            Log.Information("MigrateToStaging  :: Begin");
            StringBuilder sCommand = new StringBuilder();

            // The batch opens with USE, so unqualified names in the script resolve in DBName.
            sCommand.Append("USE [" + DBName + "];");

            String txtFile = "Migrate_From_RDM_To_Staging.txt";
            // The script is the first file with this name found under the current directory,
            // searched recursively. If none exists, indexing the empty array throws
            // IndexOutOfRangeException.
            using (StreamReader sr = File.OpenText(Directory.GetFiles(Directory.GetCurrentDirectory(), txtFile, SearchOption.AllDirectories)[0]))
            {
                String input;
                while ((input = sr.ReadLine()) != null)
                {
                    sCommand.Append(input);
                    sCommand.Append("\n");
                }
            }

            String KSDBName = ServerDetails.Global_Destination_DBName;
            String RDMDBName = ConfigurationManager.AppSettings["FacilityDB"];
            // Placeholders become three-part names. With a destination database WebDB,
            // NxGenKeystone..Users becomes WebDB..Users. RDMDB.. becomes the FacilityDB setting.
            sCommand.Replace("NxGenKeystone..", KSDBName + "..");
            sCommand.Replace("RDMDB..", RDMDBName + "..");

            String SPCS = PartialConnectionString + ";Initial Catalog=" + DBName;
            using (SqlConnection conn = new SqlConnection(SPCS))
            {
                Log.Information("MigrateToStaging  :: SQLConnection Open");
                conn.InfoMessage += new SqlInfoMessageEventHandler(conn_InfoMessage);
                // An error in the script throws, so the migration stops there instead of going on.
                conn.FireInfoMessageEventOnUserErrors = false;
                conn.Open();
                using (SqlCommand comm = new SqlCommand(sCommand.ToString(), conn))
                {
                    // A missing setting reaches Convert.ToInt32 as null and gives 0, and a
                    // CommandTimeout of 0 means no limit. A non-numeric value throws
                    // FormatException.
                    comm.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                    comm.ExecuteNonQuery();
                }
                conn.Close();
                Log.Information("MigrateToStaging  :: SQLConnection Close");
            }

            // All users are read before any update, so reading and updating never share a
            // connection.
            List<KeyValuePair<string, string>> userPasswords = new List<KeyValuePair<string, string>>();
            string query = "SELECT UserID,HashedPassword FROM RDM_User WHERE IsMigrationRequired = 1";
            SqlDataAdapter apt_user = new SqlDataAdapter(query, SPCS);
            DataSet ds_user = new DataSet();

            apt_user.Fill(ds_user, "Users");

            foreach (DataRow r in ds_user.Tables["Users"].Rows)
            {
                string userid = r["UserID"].ToString();
                string password = r["HashedPassword"].ToString();
                string encpassword = EncryptData(password);
                userPasswords.Add(new KeyValuePair<string, string>(userid, encpassword));
            }

            if (userPasswords.Count > 0)
            {
                using (SqlConnection conn = new SqlConnection(SPCS))
                {
                    conn.InfoMessage += new SqlInfoMessageEventHandler(conn_InfoMessage);
                    // User errors go to conn_InfoMessage instead of throwing, so a failed UPDATE
                    // is logged and the loop moves on to the next user.
                    conn.FireInfoMessageEventOnUserErrors = true;
                    Log.Information("updating password...");
                    conn.Open();
                    foreach (KeyValuePair<string, string> userPassword in userPasswords)
                    {
                        // Both values are passed as parameters, so the encrypted text and the ID
                        // travel as data rather than being spliced into the SQL.
                        using (SqlCommand comm = new SqlCommand("UPDATE RDM_User SET EncryptedPassword=@EncryptedPassword WHERE UserID = @UserID;", conn))
                        {
                            comm.Parameters.AddWithValue("@EncryptedPassword", userPassword.Value);
                            comm.Parameters.AddWithValue("@UserID", userPassword.Key);
                            comm.ExecuteNonQuery();
                        }
                    }
                    conn.Close();
                }
            }

            Log.Information("MigrateToStaging  :: End");
        }

        /// <summary>
        /// Same read, substitute and run steps as MigrateToStaging, using
        /// Migrate_ExistingWebData_To_Staging.txt and with no password step. It is called from the
        /// constructor, on the UI thread, before the user chooses anything.
        /// </summary>
        public void MigrateExistingWebDataToStaging(String PartialConnectionString, String DBName)
        {
            StringBuilder sCommand = new StringBuilder();
            sCommand.Append("USE [" + DBName + "];");
            String txtFile = "Migrate_ExistingWebData_To_Staging.txt";
            using (StreamReader sr = File.OpenText(Directory.GetFiles(Directory.GetCurrentDirectory(), txtFile, SearchOption.AllDirectories)[0]))
            {
                String input;
                while ((input = sr.ReadLine()) != null)
                {
                    sCommand.Append(input);
                    sCommand.Append("\n");
                }
            }

            String KSDBName = ServerDetails.Global_Destination_DBName;
            String RDMDBName = ConfigurationManager.AppSettings["FacilityDB"];
            sCommand.Replace("NxGenKeystone..", KSDBName + "..");
            sCommand.Replace("RDMDB..", RDMDBName + "..");
            String SPCS = PartialConnectionString + ";Initial Catalog=" + DBName;
            using (SqlConnection conn = new SqlConnection(SPCS))
            {
                conn.InfoMessage += new SqlInfoMessageEventHandler(conn_InfoMessage);
                // An error in the script throws, so the migration stops there instead of going on.
                conn.FireInfoMessageEventOnUserErrors = false;
                Log.Information("MigrateExistingWebData...");
                conn.Open();
                using (SqlCommand comm = new SqlCommand(sCommand.ToString(), conn))
                {
                    comm.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                    comm.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Recreates the procedure named in sSql from Stacking_SP.txt. If sys.objects holds a
        /// procedure of that name (type P, or CLR type PC), it is dropped first, then the file is
        /// run. ExecuteScalar returns null when no row matches, and Convert.ToInt32(null) is 0, so
        /// a missing procedure goes straight to creation. No USE is prepended, and the file must
        /// form a valid batch alone, since CREATE PROCEDURE has to be the first statement of its
        /// batch.
        /// </summary>
        public void CreateStackingSP(String PartialConnectionString, String DBName)
        {
            String SPCS = PartialConnectionString + ";Initial Catalog=" + DBName;
            string sSql = "SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[usp_Coremark_SelectivityStacking_Migration]') AND type in (N'P', N'PC')";
            Int32 iFound = 0;
            using (SqlConnection conn = new SqlConnection(SPCS))
            {
                Log.Information("Creating Stacking...");
                conn.InfoMessage += new SqlInfoMessageEventHandler(conn_InfoMessage);
                conn.FireInfoMessageEventOnUserErrors = true;
                conn.Open();
                SqlCommand comm = new SqlCommand(sSql, conn);
                iFound = Convert.ToInt32(comm.ExecuteScalar());
                conn.Close();
            }

            if (iFound == 1)
            {
                using (SqlConnection conn = new SqlConnection(SPCS))
                {
                    conn.Open();
                    SqlCommand comm;
                    comm = new SqlCommand("DROP PROCEDURE [dbo].[usp_Coremark_SelectivityStacking_Migration]", conn);
                    comm.ExecuteNonQuery();
                    conn.Close();
                    // Reset so the creation block below also runs after a drop. By that point
                    // iFound is 0 on every path.
                    iFound = 0;
                }
            }

            if (iFound != 1)
            {
                StringBuilder sb_Stacking = new StringBuilder();
                String txtFile = "Stacking_SP.txt";
                using (StreamReader sr = File.OpenText(Directory.GetFiles(
                    Directory.GetCurrentDirectory(), txtFile, SearchOption.AllDirectories)[0]))
                {
                    String input;
                    while ((input = sr.ReadLine()) != null)
                    {
                        sb_Stacking.Append(input);
                        sb_Stacking.Append("\n");
                    }
                }

                using (SqlConnection conn = new SqlConnection(SPCS))
                {
                    conn.Open();
                    using (SqlCommand comm = new SqlCommand(sb_Stacking.ToString(), conn))
                    {
                        comm.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                        comm.ExecuteNonQuery();
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Same drop-then-create steps as CreateStackingSP, for the procedure named in sSql and the
        /// file OPBY_SP.txt.
        /// </summary>
        public void CreateOPBYSP(String PartialConnectionString, String DBName)
        {
            String SPCS = PartialConnectionString + ";Initial Catalog=" + DBName;
            string sSql = "SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[usp_Coremark_OPBY_Migration]') AND type in (N'P', N'PC')";
            Int32 iFound = 0;
            using (SqlConnection conn = new SqlConnection(SPCS))
            {
                conn.Open();
                SqlCommand comm = new SqlCommand(sSql, conn);
                iFound = Convert.ToInt32(comm.ExecuteScalar());
                conn.Close();
            }

            if (iFound == 1)
            {
                using (SqlConnection conn = new SqlConnection(SPCS))
                {
                    conn.Open();
                    SqlCommand comm;
                    comm = new SqlCommand("DROP PROCEDURE [dbo].[usp_Coremark_OPBY_Migration]", conn);
                    comm.ExecuteNonQuery();
                    conn.Close();
                    iFound = 0;
                }
            }

            if (iFound != 1)
            {
                StringBuilder sb_Stacking = new StringBuilder();
                String txtFile = "OPBY_SP.txt";
                using (StreamReader sr = File.OpenText(Directory.GetFiles(
                    Directory.GetCurrentDirectory(), txtFile, SearchOption.AllDirectories)[0]))
                {
                    String input;
                    while ((input = sr.ReadLine()) != null)
                    {
                        sb_Stacking.Append(input);
                        sb_Stacking.Append("\n");
                    }
                }

                using (SqlConnection conn = new SqlConnection(SPCS))
                {
                    conn.Open();
                    using (SqlCommand comm = new SqlCommand(sb_Stacking.ToString(), conn))
                    {
                        comm.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                        comm.ExecuteNonQuery();
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Runs the OPBY procedure once, passing every FacilityID in RDM_Facility as one
        /// comma-separated string. STUFF removes the leading comma that FOR XML PATH leaves: IDs 3
        /// and 7 give ',3,7', which becomes '3,7'. With no facilities the variable stays NULL. The
        /// list is held in VARCHAR(2000). Errors are logged and rethrown to MigrateToKeystoneWeb.
        /// </summary>
        public void CalculateOPBY(String PartialConnectionString, String DBName)
        {
            Log.Information("Calculate OPBY :: Start");
            String SPCS = PartialConnectionString + ";Initial Catalog=" + DBName;

            try
            {
                String cmdText = "DECLARE @FacilityIDs VARCHAR(2000); SELECT @FacilityIDs = STUFF((SELECT ','+CAST(FacilityID AS VARCHAR(10))FROM RDMDB..RDM_Facility FOR XML PATH('')),1,1,''); EXEC usp_Coremark_OPBY_Migration @FacilityIDs;";
                using (SqlConnection conn = new SqlConnection(SPCS))
                {
                    conn.Open();
                    SqlCommand comm;
                    comm = new SqlCommand(cmdText, conn);
                    comm.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                    comm.ExecuteNonQuery();
                    conn.Close();
                    Log.Information("Calculate OPBY :: End");
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Calculate OPBY :: Error: {ex.Message}");
                throw;
            }
        }
        /// <summary>
        /// Both procedures are recreated first, outside any transaction. The staging-to-web script
        /// then runs in one transaction and is committed, OPBY is calculated, and the staging
        /// database is dropped. Only the script can be rolled back. A failure in CalculateOPBY
        /// comes after Commit, where Rollback itself throws, and that second exception is shown in
        /// its own message box. Every failure is rethrown to LoadData.
        /// </summary>
        public void MigrateToKeystoneWeb(String PartialConnectionString, String DBName)
        {
            Log.Information("MigrateToKeystoneWeb  :: Begin");
            CreateStackingSP(PartialConnectionString, DBName);
            IncrementProgressBar();
            CreateOPBYSP(PartialConnectionString, DBName);
            IncrementProgressBar();
            StringBuilder sCommand = new StringBuilder();
            sCommand.Append("USE [" + DBName + "];");
            
            string txtFile = "Migrate_From_Staging_To_Keystoneweb.txt";
            using (StreamReader sr = File.OpenText(Directory.GetFiles(Directory.GetCurrentDirectory(), txtFile, SearchOption.AllDirectories)[0]))
            
            {
                String input;
                while ((input = sr.ReadLine()) != null)
                {
                    sCommand.Append(input);
                    sCommand.Append("\n");
                }
            }

            String KSDBName = ServerDetails.Global_Destination_DBName;
            String RDMDBName = ConfigurationManager.AppSettings["FacilityDB"];
            sCommand.Replace("NxGenKeystone..", KSDBName + "..");
            sCommand.Replace("RDMDB..", RDMDBName + "..");

            String SPCS = PartialConnectionString + ";Initial Catalog=" + DBName;
            using (SqlConnection conn = new SqlConnection(SPCS))
            {
                Log.Information("MigrateToKeystoneWeb  :: SQLConnection Open");
                conn.InfoMessage += new SqlInfoMessageEventHandler(conn_InfoMessage);
                // An error in the script throws, so the transaction is rolled back, not committed.
                conn.FireInfoMessageEventOnUserErrors = false;
                Log.Information("Migrate to ks web...");
                conn.Open();

                // The command must be given the transaction explicitly, because SqlClient refuses
                // to run a command without it on a connection that has a pending local
                // transaction.
                SqlTransaction sqlTran = conn.BeginTransaction();
                SqlCommand command = conn.CreateCommand();
                command.Transaction = sqlTran;

                try
                {
                    command.CommandText = sCommand.ToString();
                    command.CommandTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOutInSec"]);
                    command.ExecuteNonQuery();
                    sqlTran.Commit();
                    Log.Information("MigrateToKeystoneWeb  :: Data Migrated Successfully.");

                    // Runs after Commit on its own connection, while this connection is still
                    // open.
                    CalculateOPBY(PartialConnectionString, DBName);
                    IncrementProgressBar();

                    conn.Close();
                    Log.Information("MigrateToKeystoneWeb  :: SQLConnection Close");

                    // DropStagingDB reports its own failures in a message box and does not throw,
                    // so a failed drop still reaches the success logs.
                    DropStagingDB(PartialConnectionString);
                    Log.Information("MigrateToKeystoneWeb  :: RDBMDB Deleted Successfully.");
                    Log.Information("Dropped staging databases.  Made it to the end. EVERYTHING IS AWESOME!");
                }
                catch (Exception ex)
                {
                    Invoke(new Action(() => MessageBox.Show("Data migration failed. See below for error details.\n\n Message: " + ex.Message + " Stack trace: " + ex.StackTrace)));
                    Log.Error($"MigrateToKeystoneWeb  :: Data migration failed with{ex.Message}");
                    Log.Error($"Stack Trace: {ex.StackTrace}");
                    try
                    {
                        sqlTran.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        Invoke(new Action(() => MessageBox.Show("Data migration failed. See below for error details.\n\n Message: " + ex2.Message + " " + ex2.StackTrace)));
                    }
                    // Rethrown so LoadData stops before cleanup and shows its own error message as
                    // well.
                    throw;
                }
            }

            Log.Information("MigrateToKeystoneWeb  :: End");
        }

        /// <summary>
        /// Passes the connection string to Service.ApplyKS600CleanupScript and treats a result of
        /// "0" as success. Any other string becomes the message of an exception that is shown,
        /// logged and rethrown, so LoadData skips its success message and exit.
        /// </summary>
        public void CleanUpKeystoneData(String PartialConnectionString, String DBName)
        {
            Log.Information("Cleaning up Data...");
            StringBuilder sCommand = new StringBuilder();
            sCommand.Append("USE [" + DBName + "];");

            String SPCS = PartialConnectionString + ";Initial Catalog=" + DBName;
            using (SqlConnection conn = new SqlConnection(SPCS))
            {
                conn.Open();
                try
                {
                    Log.Information("Executing database cleanup...");
                    var output = Service.ApplyKS600CleanupScript(SPCS);
                    if (output != "0")
                    {
                        throw new Exception(output);
                    }

                    Log.Information("Data cleanup completed successfully!");
                }
                catch (Exception ex)
                {
                    Invoke(new Action(() => MessageBox.Show("Data cleanup failed. See below for error details.\n\n Message: " + ex.Message)));
                    Log.Error($"Data cleanup failed with: {ex.Message}, Stack Trace: {ex.StackTrace}");
                    throw;
                }
            }

            Log.Information("Finished cleaning up data");
        }

        /// <summary>
        /// Drops the database named by the FacilityDB setting. It connects to master because a
        /// database cannot be dropped by a session that is using it. SET SINGLE_USER WITH ROLLBACK
        /// IMMEDIATE disconnects other sessions and rolls back their open transactions so the DROP
        /// is not blocked. IF EXISTS makes the call a no-op when the database is already gone.
        /// </summary>
        private static void DropStagingDB(String PartialConnectionString)
        {
            String KS600DB = ConfigurationManager.AppSettings["FacilityDB"];

            string dropDatabaseCommand = $"IF EXISTS(select * from sys.databases where name='{KS600DB}') BEGIN ALTER DATABASE [{KS600DB}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE [{KS600DB}] END;";
            String PCS = PartialConnectionString + ";Initial Catalog= Master";
            try
            {
                using (SqlConnection conn = new SqlConnection(PCS))
                {
                    conn.Open();

                    using (SqlCommand comm = new SqlCommand(dropDatabaseCommand, conn))
                    {
                        comm.ExecuteNonQuery();
                    }

                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures stop here: they are shown, but not logged or rethrown.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Exports the three product tables from the opened product database.
        /// Product_Site_DatabaseToSQL in LoadData writes them to SQL afterwards.
        /// </summary>
        private static void ExportProductData(Database prodDb)
        {
            RDMProductDb.PRODUCTS.Export(prodDb);
            RDMProductDb.PRODUCT_DESCRIPTIONS.Export(prodDb);
            RDMProductDb.MANUFACTURERS.Export(prodDb);
        }

        /// <summary>
        /// A failure in any of the first five tables propagates to LoadData; only REPORTS is
        /// allowed to fail.
        /// </summary>
        private static void ExportSiteData(Database siteDb)
        {
            RDMSiteDb.SITES.Export(siteDb);
            RDMSiteDb.SITE_DESCRIPTIONS.Export(siteDb);
            RDMSiteDb.SITE_AUDITS.Export(siteDb);
            RDMSiteDb.SITE_FACILITIES.Export(siteDb);
            RDMSiteDb.SITE_USERS.Export(siteDb);

            // Reports only exist from ks600n5 to ks600n6 
            // migration path.  They should not exist in a
            // ks600n4 or ks600n5 database, only ks600n6.
            try
            {
                RDMSiteDb.REPORTS.Export(siteDb);
            }
            catch (Exception ex)
            {
                // A REPORTS failure goes only to the console, not to the Serilog log that
                // StatusText shows.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Exports the facility tables one by one in a fixed order, logging each name first so the
        /// log shows which table an error came from. Every table except the last, KEYMARK_STATUSES,
        /// moves the bar, giving 34 steps per facility.
        /// </summary>
        public void ExportFacilityData(Database facDb)
        {
            Log.Information("Table :: FACILITIES");
            RDMFacilityDb.FACILITIES.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: FACILITY_ZONES");
            RDMFacilityDb.FACILITY_ZONES.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: BUILDINGS");
            RDMFacilityDb.BUILDINGS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: FACILITY_DESCRIPTIONS");
            RDMFacilityDb.FACILITY_DESCRIPTIONS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: DEPARTMENTS");
            RDMFacilityDb.DEPARTMENTS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: EMPLOYEES");
            RDMFacilityDb.EMPLOYEES.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: EMPLOYEE_TITLES");
            RDMFacilityDb.EMPLOYEE_TITLES.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: EMPLOYEE_TYPES");
            RDMFacilityDb.EMPLOYEE_TYPES.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: BEST_SYSTEMS");
            RDMFacilityDb.BEST_SYSTEMS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: KEYMARK_SELS");
            RDMFacilityDb.KEYMARK_SELS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: BEST_KEYS");
            RDMFacilityDb.BEST_KEYS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: CONTROL_KEYS");
            RDMFacilityDb.CONTROL_KEYS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: COREMARK_SELS");
            RDMFacilityDb.COREMARK_SELS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: KEYWAYS");
            RDMFacilityDb.KEYWAYS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: CORES");
            RDMFacilityDb.CORES.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: KEYRINGS");
            RDMFacilityDb.KEYRINGS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: BEST_LOCKS");
            RDMFacilityDb.BEST_LOCKS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: DOORS");
            RDMFacilityDb.DOORS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: DOOR_TYPES");
            RDMFacilityDb.DOOR_TYPES.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: FACILITY_PRODUCTS");
            RDMFacilityDb.FACILITY_PRODUCTS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: FACILITY_USERS");
            RDMFacilityDb.FACILITY_USERS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: LOSTS");
            RDMFacilityDb.LOSTS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: STOLENS");
            RDMFacilityDb.STOLENS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: DESTROYEDS");
            RDMFacilityDb.DESTROYEDS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: UNASSIGNEDS");
            RDMFacilityDb.UNASSIGNEDS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: HISTORY_RECS");
            RDMFacilityDb.HISTORY_RECS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: EMPLOYEES_DELETED");
            RDMFacilityDb.EMPLOYEES_DELETED.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: DOORS_DELETED");
            RDMFacilityDb.DOORS_DELETED.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: MASTERKEYS");
            RDMFacilityDb.MASTERKEYS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: KEYMARKS");
            RDMFacilityDb.KEYMARKS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: COREMARKS");
            RDMFacilityDb.COREMARKS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: CABINETS");
            RDMFacilityDb.CABINETS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: HOOKS");
            RDMFacilityDb.HOOKS.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: HOOKS_DELETED");
            RDMFacilityDb.HOOKS_DELETED.Export(facDb);
            IncrementProgressBar();

            Log.Information("Table :: KEYMARK_STATUSES");
            RDMFacilityDb.KEYMARK_STATUSES.Export(facDb);
        }

        /// <summary>
        /// Unchecking clears every item and unlocks the list so locations can be picked one by one.
        /// Checking ticks every item and locks the list. With no items, only the Enabled change has
        /// any effect.
        /// </summary>
        private void chkbox_MigrateAll_CheckedChanged(object sender, EventArgs e)
        {
            if (chkbox_MigrateAll.Checked == false)
            {
                for (int i = 0; i < chb_lst_FacilityDB.Items.Count; i++)
                {
                    this.chb_lst_FacilityDB.SetItemChecked(i, false);
                }
                chb_lst_FacilityDB.Enabled = true;
            }
            else
            {
                for (int i = 0; i < chb_lst_FacilityDB.Items.Count; i++)
                {
                    this.chb_lst_FacilityDB.SetItemChecked(i, true);
                }
                chb_lst_FacilityDB.Enabled = false;
            }
        }

        /// <summary>
        /// The designer wires this to Load; it does nothing.
        /// </summary>
        private void RDM_DBList_Load(object sender, EventArgs e)
        {

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Runs on a thread-pool thread; LoadData catches its own exceptions.
        /// </summary>
        private void backgroundWorkerProcess_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Raised on the UI thread once LoadData returns. It stops the log timer, hides the
        /// progress panel and unlocks the controls for another run.
        /// </summary>
        private void backgroundWorkerProcess_RunWorkerCompleted(object sender,
            System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            StopTimer();
            btn_Load2SQL.Enabled = true;
            chb_lst_FacilityDB.Enabled = true;
            chkbox_MigrateAll.Enabled = true;
        }

        /// <summary>
        /// Shows the assembly's own version, which can differ from the label text taken from
        /// ServerDetails.Global_VersionInfo. The ?. operator guards against a null Version.
        /// </summary>
        private void lbl_Version_Click(object sender, EventArgs e)
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            MessageBox.Show("Keystone 600 to KeystoneWeb Migration Tool version: " + version?.ToString());
        }

        /// <summary>
        /// Starts the half-second log refresh and shows the progress panel for a run. Value returns
        /// to 0, dropping the two steps made while loading the list. The panel shows either the log
        /// text or the loading picture, depending on whether Show Details is checked when the run
        /// starts.
        /// </summary>
        private void StartTimer()
        {
            LogUpdateTimer = new System.Timers.Timer(500);
            // Elapsed is raised on the window's own thread, which alone may change its controls.
            LogUpdateTimer.SynchronizingObject = this;
            // Hook up the Elapsed event for the timer. 
            LogUpdateTimer.Elapsed += OnTimedEvent;
            // AutoReset keeps the timer firing every 500 ms until StopTimer. Setting Enabled to
            // true already starts it, so Start() only repeats that.
            LogUpdateTimer.AutoReset = true;
            LogUpdateTimer.Enabled = true;
            LogUpdateTimer.Start();
            migratePanel.Visible = true;
            migrateProgressBar.Visible = true;
            migrateProgressBar.Value = 0;

            if (checkShowDetails.Checked)
            {
                StatusText.Text = LoggingHelper.ReadLogFile();
                StatusText.Visible = true;
                pictureBox_Loading.Visible = false;
            } else
            {
                pictureBox_Loading.Visible = true;
                StatusText.Visible = false;
            }
        }

        /// <summary>
        /// Does nothing while Show Details is unchecked. Example: the box holds 1,000 characters
        /// and the log now has 1,200 starting with those same 1,000, so only the last 200 are
        /// appended. If the log no longer starts with the box's text, as after it was replaced or
        /// shortened, the whole box is replaced.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (checkShowDetails.Checked)
            {
                // Mono's text box takes about a second to take a log of 20 KB, longer than the
                // timer's interval, so only what the log has gained since is appended.
                string log = LoggingHelper.ReadLogFile();
                if (log.StartsWith(StatusText.Text, StringComparison.Ordinal))
                    StatusText.AppendText(log.Substring(StatusText.TextLength));
                else
                    StatusText.Text = log;
                // Moving the caret to the end and scrolling keeps the newest log lines in view.
                StatusText.SelectionStart = StatusText.TextLength;
                StatusText.ScrollToCaret();
            }
        }

        /// <summary>
        /// Requires StartTimer to have run first, as it does before every RunWorkerAsync. The
        /// disposed timer is not reused; the next run creates a new one.
        /// </summary>
        private void StopTimer()
        {
            LogUpdateTimer.Stop();
            LogUpdateTimer.Dispose();
            migratePanel.Visible = false;
        }

        /// <summary>
        /// Toggles on the picture's visibility rather than the checkbox state, so the two stay in
        /// step only while every change comes through here. StartTimer sets both from Checked at
        /// the start of each run.
        /// </summary>
        private void checkShowDetails_CheckedChanged(object sender, EventArgs e)
        {
            if (pictureBox_Loading.Visible)
            {
                StatusText.Visible = true;
                pictureBox_Loading.Visible = false;
            } else {
                StatusText.Visible = false;
                pictureBox_Loading.Visible = true;
            }
        }

        /// <summary>
        /// Called from both threads. On the worker thread it calls itself again through Invoke,
        /// which waits until the UI thread has updated the bar. A Value above Maximum makes the
        /// setter throw ArgumentOutOfRangeException, which is caught here, so the bar stays full.
        /// Example: with two facilities a run needs 79 steps, the bar reaches 48 during the second
        /// facility, and each later step only logs a warning.
        /// </summary>
        public void IncrementProgressBar(int amount = 1)
        {
            // The worker's calls are handed to the window's own thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => IncrementProgressBar(amount)));
                return;
            }
            try
            {
                this.migrateProgressBar.Value += amount;
            }
            catch
            {
                Log.Warning("Progress bar exceeded 100%");
            }
        }
    }
}
