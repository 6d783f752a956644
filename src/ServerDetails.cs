/*
 * Collects destination SQL Server details, checks the target database, then rebuilds a working
 * database and hands off to a migration window. Instance names are read from the registry on a
 * separate thread and marshalled into the combo box. Connect disables the inputs and starts a
 * BackgroundWorker whose DoWork calls ConnectingToServer, which moves its work back onto the UI
 * thread. That method builds a connection string and runs IsDBConnectionOK, IsDemoVersion and
 * Service.IsUpgradeRequired in that order. Only when all pass does it call CreateDB, which drops
 * and recreates the database named by the FacilityDB setting, fills it through CreateTables and
 * opens the chosen window modally.
 */
using System;
using System.Configuration;
using System.Data;
using System.Windows.Forms;
using SC = System.Configuration;
using System.Data.SqlClient;
using Serilog;
using System.IO;
using System.Text;
using Microsoft.Win32;
using NxGenKeystone.DatabaseUpgrade;
using System.Reflection;
namespace RDMExport
{
    public partial class ServerDetails : Form
    {
        /// <summary>
        /// Server part of the connection string, with credentials but no Initial Catalog.
        /// ConnectingToServer sets it before CreateDB runs, and CreateTables appends the catalog to
        /// it. It stays empty until Connect has got past server selection.
        /// </summary>
        public static string Global_Partial_Connection_String = "";
        /// <summary>
        /// Written only by txt_DBName_TextChanged, so it mirrors the destination name box,
        /// including the default name set in the constructor.
        /// </summary>
        public static string Global_Destination_DBName = "";
        /// <summary>
        /// True makes CreateDB open RDM_DBList, false makes it open MergeLocations. It starts true
        /// to match rb_PlainMigration, which the designer checks before wiring its CheckedChanged
        /// handler, so no handler runs for that initial state.
        /// </summary>
        public static bool Global_PlainMigration = true;

        //variables for versioning
        public static string Global_VersionInfo = string.Empty;
        //ends here
        public ServerDetails()
        {
            try
            {
                InitializeComponent();
                // Must run before lbl_Version.Text is assigned below, since that line copies
                // Global_VersionInfo, which this call fills.
                GetInstalledAppsVersion();
                pictureBox_Loading.Visible = false;
                // From this form the Windows Authentication box can never be ticked, so
                // ConnectingToServer takes the SQL login branch with the user name and password
                // boxes.
                chkboxWinAutenticated.Enabled = false;
                chkboxWinAutenticated.Visible = false;
                // InitializeComponent has already wired TextChanged, so this assignment also sets
                // Global_Destination_DBName.
                txt_DBName.Text = "KeystoneWeb";
                lbl_Version.Text = Global_VersionInfo;
                System.Threading.Thread populateSqlServerInfoThread = new System.Threading.Thread(LoadSQLServerInstances);
                // The thread starts once the window is loaded, when its handle exists for Invoke.
                Load += (s, e) => populateSqlServerInfoThread.Start();
            }
            catch (Exception exp)
            {
                // The constructor still returns normally after this, so the form is shown with
                // whatever setup finished before the exception.
                MessageBox.Show(exp.Message + exp.StackTrace);
            }
        }

        /// <summary>
        /// Runs on its own thread. Each value name under the SQL instance-names registry key
        /// becomes a machine\instance entry. For example, on machine PC1 with an instance named
        /// SQLEXPRESS, the combo gets PC1\SQLEXPRESS.
        /// </summary>
        private void LoadSQLServerInstances()
        {
            // Query installed instances
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            // On a 64-bit OS the 64-bit registry view is opened explicitly, so a 32-bit build of
            // this tool reads the 64-bit instance list rather than the redirected 32-bit copy.
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                using (var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                {
                    // A missing key leaves the combo empty. The user can still type a server name,
                    // which the Connect check accepts.
                    if (key != null)
                    {
                        foreach (string instanceName in key.GetValueNames())
                        {
                            string serverInstanceName = string.Format("{0}\\{1}", System.Environment.MachineName, instanceName);
                            // The list belongs to the window's thread, so the name is added there.
                            this.Invoke(new Action(() => this.comboServerName.Items.Add(serverInstanceName)));
                        }
                    }
                }
            }
        }
        public void GetInstalledAppsVersion()
        {
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            Global_VersionInfo = string.Format("MigrationTool Ver. {0}", ver);
        }
        private void btnConnectToServer_Click(object sender, EventArgs e)
        {
            // Blocks only when nothing is selected and the text is empty; a typed name that is not
            // in the list passes. The inputs disabled below stay disabled until RunWorkerCompleted
            // runs.
            Log.Information("ConnectToServer - begin");

            // Validate success of loading the instance names.
            if (this.comboServerName.SelectedIndex < 0 && string.IsNullOrEmpty(this.comboServerName.Text))
            {
                MessageBox.Show("Please select a SQL server instance or type in a valid SQL server instance name.");
                return;
            }

            this.btnConnectToServer.Text = "Connecting...";
            this.btnConnectToServer.Enabled = false;
            this.txtboxUsername.Enabled = false;
            this.txtboxPassword.Enabled = false;
            this.comboServerName.Enabled = false;
            this.txt_DBName.Enabled = false;
            this.pictureBox_Loading.Visible = true;
            this.pictureBox_Loading.Enabled = true;
            // RunWorkerAsync throws InvalidOperationException if the worker is already busy.
            // Disabling the button above keeps a second click from reaching it while work runs.
            this.backgroundWorker_Server.RunWorkerAsync();
            Serilog.Log.Information("ConnectToServer - end");
        }

        /// <summary>
        /// The work is marshalled through Invoke, so the checks, CreateDB and the migration dialog
        /// all run on the UI thread. The worker waits for Invoke to return, so RunWorkerCompleted
        /// re-enables the inputs only after that dialog has closed.
        /// </summary>
        public void ConnectingToServer()
        {
            string connection_String;
            // Name of the database that CreateDB drops and recreates, read from the FacilityDB app
            // setting. It is separate from the destination name typed in txt_DBName, which is only
            // checked here.
            string RDM_FacilityDB = ConfigurationManager.AppSettings["FacilityDB"];
            string serverNameString = "";
            int serverSelectedIndex = -1;
            string typedServerName = "";
            // Workaround because .net backgroundworker can not acceess inputs.
            this.Invoke(new Action(() =>
            {
                // Read on the UI thread inside Invoke. A selected item is preferred, and typed
                // text is used only when SelectedIndex is -1.
                serverSelectedIndex = this.comboServerName.SelectedIndex;
                typedServerName = this.comboServerName.Text;
                try
                {
                    if (serverSelectedIndex >= 0)
                    {
                        serverNameString = comboServerName.Items[serverSelectedIndex].ToString();
                    }
                    else if (!string.IsNullOrEmpty(typedServerName))
                    {
                        serverNameString = typedServerName;
                    }
                    else
                    {
                        // Mirrors the check in btnConnectToServer_Click. The catch below logs and
                        // leaves the delegate, so the worker completes and the inputs are
                        // re-enabled without any message box.
                        throw new Exception("A valid SQL server instance name was not selected or typed in.  We should never get here because the instance name was validated before this thread was kicked off.");
                    }
                }
                catch (Exception exp)
                {
                    Serilog.Log.Error("An error was encountered trying to get the instance name");
                    Serilog.Log.Error(exp.Message);
                    return;
                }

                if (chkboxWinAutenticated.Checked == true)
                {
                    // SSPI uses the Windows identity of the process running this tool, not the
                    // typed credentials.
                    connection_String = "Integrated Security=SSPI;Persist Security Info=False;Data Source=" + serverNameString;
                }
                else
                {
                    // The builder quotes a value that holds a semicolon, an equals sign or a quote.
                    connection_String = new SqlConnectionStringBuilder { Password = txtboxPassword.Text.Trim(), PersistSecurityInfo = true, UserID = txtboxUsername.Text.Trim(), DataSource = serverNameString }.ConnectionString;
                }

                // Stored before the checks so that CreateTables, which builds its own connection
                // from this field, uses the same server and login.
                Global_Partial_Connection_String = connection_String;

                // Only Service.IsUpgradeRequired uses this string. IsDBConnectionOK and
                // IsDemoVersion build the same catalog suffix themselves from the partial string
                // and the typed name.
                string dest_connection_string = Global_Partial_Connection_String + ";Initial Catalog=" + txt_DBName.Text;
                // CreateDB connects to master because a session cannot drop the database it is
                // currently using.
                string source_dest_Connection_String = connection_String + ";Initial Catalog=master";
                Serilog.Log.Information("Connecting to server: " + serverNameString);
                // Checks run in a fixed order: first that the destination database is reachable,
                // then the licence rows, then the schema version. Any failure stops before
                // CreateDB touches the server.
                if (IsDBConnectionOK(Global_Partial_Connection_String, txt_DBName.Text) == true)
                {
                    // IsDemoVersion does not catch its own errors, such as a missing
                    // CustomerValidation table. Such an exception propagates through Invoke to
                    // DoWork and ends up in RunWorkerCompleted's e.Error.
                    if (IsDemoVersion(Global_Partial_Connection_String, txt_DBName.Text) == true)
                    {
                        MessageBox.Show("The KeystoneWeb software is running in the Demo version or the Full version has not been activated.  \n Please purchase the full version of KeystoneWeb in order to use the Migration Tool.");
                        // Application.Exit asks the message loops to close once current work
                        // unwinds. The return leaves the delegate, so CreateDB is not reached.
                        Application.Exit();
                        return;
                    }

                    if (Service.IsUpgradeRequired(dest_connection_string))
                    {
                        var sb = new StringBuilder();
                        sb.Append("This version of the Migration Tool is incompatible with the version of target Keystone Web database. ");
                        sb.Append("Must have version >= " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() + " of Keystone Web. ");
                        sb.Append("Click OK to exit.");
                        MessageBox.Show(sb.ToString(), "Upgrade Required", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        Application.Exit();
                        return;
                    }

                    try
                    {
                        CreateDB(RDM_FacilityDB, source_dest_Connection_String);
                    }
                    catch (Exception exp)
                    {
                        MessageBox.Show(exp.Message);
                        Serilog.Log.Error("Error At ConnectToServer :: " + exp.Message);
                    }
                }
                else
                {
                    // The exception details were already logged inside IsDBConnectionOK; this
                    // entry adds the setting value and the server name.
                    Serilog.Log.Error("IsDBConnectionOK returned false : " + RDM_FacilityDB + " : " + serverNameString);
                    MessageBox.Show("There was an error connecting to the database. Please check the connection string and try again.");
                }
            }));

        }

        private void chkboxWinAutenticated_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling the group also disables its text boxes, so the typed credentials cannot be
            // edited while integrated security is chosen.
            grpboxMixed.Enabled = !chkboxWinAutenticated.Checked;
        }

        /// <summary>
        /// check valid database connection
        /// </summary>
        /// <param name="PartialConnectionString">database connection string without catalog</param>
        /// <param name="DBName">database name</param>
        /// <returns>true or false</returns>
        public bool IsDBConnectionOK(string PartialConnectionString, string DBName)
        {
            // If a connection opens and is disposed, the server is reachable, the login is
            // accepted and the catalog can be opened. No query is run.
            string FullConnectionString = PartialConnectionString + ";Initial Catalog=" + DBName;
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FullConnectionString))
                {
                    sqlConnection.Open();
                }
            }
            catch (Exception exp)
            {
                // Every exception, including a malformed connection string, becomes false, and the
                // caller then shows a generic message.
                Serilog.Log.Error("Exception caught in IsDBConnectionOK: " + exp.ToString() + exp.Message + ", database was: " + DBName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check demo version of the Keystone application
        /// This Keystone version is a Demo version, migration tool can not run with Demo version.
        /// </summary>
        public bool IsDemoVersion(string PartialConnectionString, string DBName)
        {
            string connectionString = PartialConnectionString + ";Initial Catalog=" + DBName;
            // Counts rows whose Status differs from the one fixed value, or whose FullLicenceKey
            // is NULL. A row with NULL Status and a non-null key is not counted, because NULL <>
            // value is unknown in SQL, not true.
            string query = "SELECT COUNT(*) FROM [CustomerValidation] WHERE Status <> 'LhN/TujkquqBE7Glvcs+kQ==' OR FullLicenceKey IS NULL";
            int rowCount = 0;
            using (SqlConnection sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();
                rowCount = Convert.ToInt32(new SqlCommand(query, sqlConnection).ExecuteScalar());
                sqlConnection.Close();
            }
            // Any counted row makes this true; an empty table gives 0 and so false.
            return rowCount > 0;
        }
        /// <summary>
        /// create keystone new database using migration database and tables for resolved error
        /// </summary>
        /// <param name="RDM_FacilityDB">key Facility database name</param>
        /// <param name="connection_String">databse connection string</param>
        public void CreateDB(string RDM_FacilityDB, string connection_String)
        {
            Serilog.Log.Information("CreateDB - begin");
            // DDL cannot take parameters, so the name goes into the text as a bracketed
            // identifier, while the sys.databases lookup uses @dbName.
            string quotedDBName = QuoteIdentifier(RDM_FacilityDB);
            // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects other sessions, so
            // DROP DATABASE does not fail on open connections. The database is created anew each
            // time, so any earlier contents are gone after every run.
            var query = "IF EXISTS(select * from sys.databases where name=@dbName) BEGIN ALTER DATABASE " + quotedDBName + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE " + quotedDBName + " END; CREATE DATABASE " + quotedDBName + ";";

            try
            {
                using (SqlConnection conn = new SqlConnection(connection_String))
                {
                    conn.Open();
                    using (SqlCommand CreateCMD = new SqlCommand(query, conn))
                    {
                        // A missing setting is passed as an empty string, the same way
                        // QuoteIdentifier treats null.
                        CreateCMD.Parameters.AddWithValue("@dbName", RDM_FacilityDB ?? string.Empty);
                        CreateCMD.ExecuteNonQuery();
                    }
                    conn.Close();
                }
                // Runs only after the create batch succeeds. Any exception from it, or from the
                // dialog below, falls to the catch, which logs it and shows the message.
                CreateTables(RDM_FacilityDB);
                // ShowDialog blocks until the chosen window closes, and only then is the end entry
                // logged.
                Form windows = Global_PlainMigration ? new RDM_DBList() : new MergeLocations();
                windows.ShowDialog();

            }
            catch (Exception exp)
            {
                Serilog.Log.Error("Error At CreateDB :" + exp.Message);
                MessageBox.Show(exp.Message);
            }

            Serilog.Log.Information("CreateDB - end");
        }

        private static string QuoteIdentifier(string name)
        {
            // Wraps the name in brackets and doubles each closing bracket, so a]b becomes [a]]b].
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// create tables in given database using staging script and user permission table
        /// </summary>
        /// <param name="DBName">given database</param>
        public void CreateTables(string DBName)
        {
            Serilog.Log.Information("CreateTables - begin");
            StringBuilder CreateTableScript = new StringBuilder();
            StringBuilder StagingTableScript = new StringBuilder();

            // Each batch starts with USE, so it runs in the new database; the connection below
            // also names that database as its Initial Catalog.
            CreateTableScript.Append("USE " + QuoteIdentifier(DBName) + ";");
            StagingTableScript.Append("USE " + QuoteIdentifier(DBName) + ";");

            //code for static staging tables
            string fileName = "Staging_Table_Script.txt";
            // Searches the working directory and all its subdirectories and takes the first match;
            // GetFiles does not define an order when there are several. With no match, indexing
            // [0] throws IndexOutOfRangeException, which CreateDB catches and shows.
            string[] tmpFilePath = Directory.GetFiles(Directory.GetCurrentDirectory(), fileName, SearchOption.AllDirectories);
            using (StreamReader sr = File.OpenText(tmpFilePath[0]))
            {
                string TableText = string.Empty;
                while ((TableText = sr.ReadLine()) != null)
                {
                    // Lines are joined with \n, so a line ending in a -- comment cannot swallow
                    // the statement on the next line.
                    StagingTableScript.Append(TableText);
                    StagingTableScript.Append("\n");
                }
            }
            //end here
            //Folling are the user defined tables created by the program which are not present in the Facility MDB

            CreateTableScript.Append("CREATE TABLE facility_master (ID int identity(1,1),[FacilityName] [varchar](100) NULL,[Demarcation] [varchar](2) NULL,[Prefix] [bit] NULL,[MergeFacilityName] [varchar](100) NULL,[separator] [int] NULL);");

            // Every table from here through MissingEmployees has a FacilityID column; the tables
            // after the commondata marker have none.
            CreateTableScript.Append("CREATE TABLE facility_description (FacilityID INT,ID int,[Description] [varchar](30) NULL);");

            CreateTableScript.Append("CREATE TABLE facility (FacilityID INT,ID int,Site_FacilityID int,DescriptionID int,BackupRetention int,BackupFrequency int,BuildingDefault int,CabinetDefault int,CoreDefault int,CoremarkDefault int,DepartmentDefault int,DisplacedDefault int,DoorDefault int,EmployeeDefault int,FacilityDefault int,HookDefault int,KeyDefault int,KeymarkDefault int,KeyringDefault int,LockDefault int,MasterkeyDefault int,ProductDefault int,ReportDefault int,SiteDefault int,UnassignedDefault int,UserDefault int,KeySerial int,CoreSerial int,LockSerial int);");

            CreateTableScript.Append("CREATE TABLE facility_zones (FacilityID INT,ID int,FacilityZoneName varchar(30));");

            CreateTableScript.Append("CREATE TABLE facility_Notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE buildings (FacilityID INT,ID int,FacilityZoneID int,DescriptionID int,BuildingName varchar(50));");

            CreateTableScript.Append("CREATE TABLE building_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE departments (FacilityID INT,ID int,DepartmentName varchar(50),DescriptionID int);");

            CreateTableScript.Append("CREATE TABLE department_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE employees (FacilityID INT,ID int,EmployeeTypeID int,EmployeeTitleID int,DescriptionID int,LastName varchar(50),FirstName varchar(50),MiddleInit varchar(2),EmployeeID varchar(50),DepartmentID int,EmployeeUID int);");

            CreateTableScript.Append("CREATE TABLE employee_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE employee_types (FacilityID INT,ID int,EmployeeTypeName varchar(50));");

            CreateTableScript.Append("CREATE TABLE employee_titles (FacilityID INT,ID int,EmployeeTitleName varchar(50));");

            CreateTableScript.Append("CREATE TABLE employees_deleted (FacilityID INT,ID int,EmployeeTypeIDDel int,EmployeeTitleIDDel int,DescriptionIDDel int,LastNameDel varchar(50),FirstNameDel varchar(50),MiddleInitDel varchar(2),EmployeeIDDel varchar(50),EmployeeUIDDel int,EmployeeDeletedDate datetime,DepartmentIDDel int,EmployeeUID int);");

            CreateTableScript.Append("CREATE TABLE best_system (FacilityID INT,ID int,KeywayID int,GmMasterKeyID int,SystemName varchar(50),SystemTypeIx int,PinSizeIx int,MarkIx int,KeyStamp varchar(10));");

            CreateTableScript.Append("CREATE TABLE keymark_sel (FacilityID INT,ID int,SelMasterKeyID int,SelOperKeyIDID int);");

            CreateTableScript.Append("CREATE TABLE best_key (FacilityID INT,ID int,KeymarkID int,KeyDispositonID int,KeyProductID int,DescriptionID int,KeySerialNo varchar(50),KeySerialize int,KeyUID int,KeyDispositionUID int,KeyDispositionTypeID int,KeyOosDate datetime,KeyFinalDispUID int,KeyFinalDispTypeID int);");

            CreateTableScript.Append("CREATE TABLE best_key_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE control_key (FacilityID INT,ID int,ControlKeymarkID int,SeriesKeymarkID int);");

            CreateTableScript.Append("CREATE TABLE control_sel (FacilityID INT,ID int,SelMasterCoreID int,SelOperCoreID int);");

            CreateTableScript.Append("CREATE TABLE keyways (FacilityID INT,ID int,KeywayName varchar(10));");

            CreateTableScript.Append("CREATE TABLE cores (FacilityID INT,ID int,CoremarkID int,DispositionID int,ProductID int,CoreSerialNo varchar(50),CoreSerialize int,CoreUID int,CoreDispositionUID int,CoreDispositionTypeID int,CoreOosDate datetime,CoreFinalDispUID int,CoreFinalDispTypeID int);");

            CreateTableScript.Append("CREATE TABLE core_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE keyrings (FacilityID INT,ID int,DescriptionID int,DispositionID int,KeyringID varchar(50),KeyringUID int,DispostionUID int,DispositionType int,KeyringOosDate datetime);");

            CreateTableScript.Append("CREATE TABLE keyring_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE best_locks (FacilityID INT,ID int,DescriptionID int,DispositionID int,ProductID int,LockSerialNo varchar(50),LockSerialize int,DispositionUID int,DispositionTypeID int,OosDate datetime,lock_uid INT);");

            CreateTableScript.Append("CREATE TABLE best_locks_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE doors (FacilityID INT,ID int,DescriptionID int,DoorTypeID int,DoorNumber varchar(50),Area varchar(50),DoorUID int,BuildingID int);");

            CreateTableScript.Append("CREATE TABLE door_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE door_types (FacilityID INT,ID int,DoorTypeName varchar(50));");

            CreateTableScript.Append("CREATE TABLE doors_deleted (FacilityID INT,ID int,DescriptionIDDel int,DoorTypeIDDel int,DoorNumberDel varchar(50),AreaDel varchar(50),DoorUIDDel int,DoorDeletedDate datetime,BuildingID int);");

            CreateTableScript.Append("CREATE TABLE facility_products (FacilityID INT,ID int,ProductName varchar(50));");

            CreateTableScript.Append("CREATE TABLE facility_product_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE facility_users (FacilityID INT,ID int,UserLogin varchar(50));");

            CreateTableScript.Append("CREATE TABLE facility_user_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE losts (FacilityID INT,ID int,DescriptionID int);");

            CreateTableScript.Append("CREATE TABLE stolens (FacilityID INT,ID int,DescriptionID int);");

            CreateTableScript.Append("CREATE TABLE destroyeds (FacilityID INT,ID int,DescriptionID int);");

            CreateTableScript.Append("CREATE TABLE unassigned (FacilityID INT,ID int,DescriptionID int);");

            CreateTableScript.Append("CREATE TABLE histories (FacilityID INT,ID int,ItemID int,ToID int,UserID int,DatetimeWhen datetime,DateReturn datetime,DateDue datetime,Comment varchar(50),ItemParentID int,ItemParentType int,ToParentID int,ToParentType int);");

            CreateTableScript.Append("CREATE TABLE masterkeys (FacilityID INT,ID int,BestSystemID int,IsMasterID int);");

            CreateTableScript.Append("CREATE TABLE masterkeys_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE keymarks (FacilityID INT,ID int,KeymarkStatusID int,KeymarkSystemID int,Keymark varchar(20),Keycut varchar(10),LevelIx int,MasterkeyID int);");

            CreateTableScript.Append("CREATE TABLE coremarks (FacilityID INT,ID int,Coremark varchar(20),KeymarkID int);");

            CreateTableScript.Append("CREATE TABLE coremarks_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE cabinets (FacilityID INT,ID int,DescriptionID int,CabinetName varchar(30));");

            CreateTableScript.Append("CREATE TABLE cabinets_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE hooks (FacilityID INT,ID int,HookName varchar(30),HookDescription varchar(30),HookUID int,CabinetID int);");

            CreateTableScript.Append("CREATE TABLE hooks_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE hooks_deleted (FacilityID INT,ID int,HookNameDel varchar(30),HookDescriptionDel varchar(30),HookUIDDel int,HookDeletedDate datetime,CabinetID int);");

            CreateTableScript.Append("CREATE TABLE hooks_deleted_notes (FacilityID INT,ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE keymark_statuses (FacilityID INT,ID int,KeymarkStatusName varchar(30));");

            CreateTableScript.Append("CREATE TABLE keymark_notes (FacilityID INT,ID int,Note varchar(max));");

            //create tables in ck_data database
            CreateTableScript.Append("CREATE TABLE MissingDoors (ID INT, DelUID INT, FacilityID INT);");
            CreateTableScript.Append("CREATE TABLE MissingEmployees (ID INT, DelUID INT, FacilityID INT);");
            //commondata tables
            CreateTableScript.Append("CREATE TABLE products (ID int,ManufacturerID int,DescriptionID int,NumCores int,ProductName varchar(50),ProductTypeIX int);");

            CreateTableScript.Append("CREATE TABLE products_notes (ID int,Note varchar(max));");

            CreateTableScript.Append("CREATE TABLE product_descriptions (ID int,Description varchar(50));");

            CreateTableScript.Append("CREATE TABLE manufacturers (ID int,ManufacturerName varchar(50));");

            CreateTableScript.Append("CREATE TABLE facilities (ID int,FacilityName varchar(50),DatabasePath varchar(50));");

            CreateTableScript.Append("CREATE TABLE users (ID int,Privileges bigint,ToolUse bigint,DescriptionID int,CurrentFacilityID int,Login varchar(50),Password varchar(50),UseColor int,PERMIT_BUILDING bit,PERMIT_CABINET bit,PERMIT_CORE bit,PERMIT_COREMARK bit,PERMIT_DEPT bit,PERMIT_DISPLACED bit,PERMIT_DOOR bit,PERMIT_EMPLOYEE bit,PERMIT_FACILITY bit,PERMIT_HOOK bit,PERMIT_KEY_CARD bit,PERMIT_KEYMARK bit,PERMIT_KEYRING bit,PERMIT_LOCK bit,PERMIT_MASTERKEY bit,PERMIT_PRODUCT bit,PERMIT_REPORTS bit,PERMIT_SITE bit,PERMIT_UNASSIGNED bit,PERMIT_USER bit,PERMIT_SUPER_USER bit,PERMIT_VIEW_CODES bit,PERMIT_UPDATE bit,PERMIT_TRANSACTIONS bit,PERMIT_PIN_CALC bit,PERMIT_VIEW_MASTER_CODES bit,PERMIT_UPDATE_SOME bit,PERMIT_TRANSACTIONS_SOME bit,PERMIT_TRANS_RPT bit,PERMIT_UPDATE_BUILDING bit,PERMIT_UPDATE_CABINET bit,PERMIT_UPDATE_CORE bit,PERMIT_UPDATE_COREMARK bit,PERMIT_UPDATE_DEPT bit,PERMIT_UPDATE_DISPLACED bit,PERMIT_UPDATE_DOOR bit,PERMIT_UPDATE_EMPLOYEE bit,PERMIT_UPDATE_FACILITY bit,PERMIT_UPDATE_HOOK bit,PERMIT_UPDATE_KEY bit,PERMIT_UPDATE_KEYMARK bit,PERMIT_UPDATE_KEYRING bit,PERMIT_UPDATE_LOCK bit,PERMIT_UPDATE_MASTERKEY bit,PERMIT_UPDATE_PRODUCT bit,PERMIT_UPDATE_REPORTS bit,PERMIT_UPDATE_SITE bit,PERMIT_UPDATE_UNASSIGNED bit,PERMIT_UPDATE_USER bit,PERMIT_TRANS_BUILDING bit,PERMIT_TRANS_CABINET bit,PERMIT_TRANS_CORE bit,PERMIT_TRANS_COREMARK bit,PERMIT_TRANS_DEPT bit,PERMIT_TRANS_DISPLACED bit,PERMIT_TRANS_DOOR bit,PERMIT_TRANS_EMPLOYEE bit,PERMIT_TRANS_FACILITY bit,PERMIT_TRANS_HOOK bit,PERMIT_TRANS_KEY bit,PERMIT_TRANS_KEYMARK bit,PERMIT_TRANS_KEYRING bit,PERMIT_TRANS_LOCK bit,PERMIT_TRANS_MASTERKEY bit,PERMIT_TRANS_PRODUCT bit,PERMIT_TRANS_REPORTS bit,PERMIT_TRANS_SITE bit,PERMIT_TRANS_UNASSIGNED bit,PERMIT_TRANS_USER BIT);");
            // The whole fixed script is logged before it runs, so a failing CREATE can be matched
            // against the logged text.
            Serilog.Log.Information("CreateTableScript:");
            Serilog.Log.Information(CreateTableScript.ToString());
            //code to execute staging table script
            using (SqlConnection conn = new SqlConnection(Global_Partial_Connection_String + ";Initial Catalog=" + DBName))
            {
                conn.Open();

                // The fixed tables run first as one batch. If any CREATE fails, ExecuteNonQuery
                // throws and the staging batch never runs.
                using (SqlCommand CreateTableCMD = new SqlCommand(CreateTableScript.ToString(), conn))
                {
                    CreateTableCMD.ExecuteNonQuery();
                }
                Serilog.Log.Information("CreateTables :: CreateTableScript executed successfully.");
                //code for static staging tables
                using (SqlCommand StagingTableCMD = new SqlCommand(StagingTableScript.ToString(), conn))
                {
                    // Runs after the fixed tables on the same open connection, so statements in
                    // the file can refer to those tables.
                    StagingTableCMD.ExecuteNonQuery();
                }
                conn.Close();
                Serilog.Log.Information("CreateTables :: StagingTableScript executed successfully.");
                //end here
            }
            Serilog.Log.Information("CreateTables - end");
        }
        private void txt_DBName_TextChanged(object sender, EventArgs e)
        {
            // Fires on every keystroke as well as on the constructor's default assignment.
            Global_Destination_DBName = txt_DBName.Text;
        }

        private void backgroundWorker_Server_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on a pool thread, but ConnectingToServer immediately marshals its work to the
            // UI thread, so this thread mostly waits on Invoke.
            this.ConnectingToServer();
        }

        private void backgroundWorker_Server_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after DoWork returns or throws, and restores the inputs in
            // either case without reading e.Error. The radio buttons were never disabled, so they
            // need no reset.
            btnConnectToServer.Text = "Connect";
            this.btnConnectToServer.Enabled = true;
            this.txtboxUsername.Enabled = true;
            this.txtboxPassword.Enabled = true;
            this.comboServerName.Enabled = true;
            this.txt_DBName.Enabled = true;
            this.pictureBox_Loading.Visible = false;
        }

        /// <summary>
        /// Each radio handler sets the other button. The loop stops because assigning an unchanged
        /// Checked value raises no CheckedChanged. Global_PlainMigration picks the window that
        /// CreateDB opens.
        /// </summary>
        private void rb_PlainMigration_CheckedChanged(object sender, EventArgs e)
        {
            rb_MergeMigrate.Checked = !rb_PlainMigration.Checked;
            Global_PlainMigration = rb_PlainMigration.Checked;
        }

        private void rb_MergeMigrate_CheckedChanged(object sender, EventArgs e)
        {
            rb_PlainMigration.Checked = !rb_MergeMigrate.Checked;
            Global_PlainMigration = rb_PlainMigration.Checked;
        }

        private void lbl_Version_Click(object sender, EventArgs e)
        {
            // Uses the entry assembly, the started executable, whereas the label text comes from
            // the executing assembly in GetInstalledAppsVersion.
            MessageBox.Show("Keystone 600 to KeystoneWeb Migration Tool version: " + Assembly.GetEntryAssembly().GetName().Version?.ToString());
        }
    }
}
