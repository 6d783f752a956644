/*
 * Runs the whole program as an executable in a separate application domain, on an STA thread, and
 * checks what it shows at start. These checks cover the log banner, the server window's version
 * label, its instance list, its background image and the version message. First a SQL instance
 * entry named STARTTEST is written under the registry's instance-names key; it is removed
 * afterwards. Watch runs inside the program's domain: a thread-pool timer waits for the window to
 * list instances, stores what it shows with SetData, and closes the window so the program exits.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace RDMExport.Tests
{
    public class StartTests
    {
        private const string InstancesKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
        /// <summary>
        /// Static fields belong to each application domain, so these live in the program's domain
        /// once Watch sets them. Keeping watcher referenced stops the timer from being collected
        /// while it is still needed.
        /// </summary>
        private static IDisposable answering;
        private static System.Threading.Timer watcher;

        [Fact]
        public void StartLogsTheBannerAndShowsTheServerWindow()
        {
            // CreateSubKey opens the key or creates it. The value should make the window list
            // MACHINE\STARTTEST.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstancesKey))
                key.SetValue("STARTTEST", "MSSQL16.STARTTEST");
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // The program runs as its own executable, in a domain of its own with its own settings.
            AppDomain program = AppDomain.CreateDomain("RDMExport", null, new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = System.IO.Path.Combine(folder, "RDMExport.exe.config") });
            try
            {
                var run = new System.Threading.Thread(() =>
                {
                    // Watch is set up inside the program's domain before the program starts, so
                    // its statics and timer belong to that domain.
                    program.DoCallBack(Watch);
                    program.ExecuteAssemblyByName("RDMExport");
                });
                // Windows Forms needs a single-threaded apartment.
                run.SetApartmentState(System.Threading.ApartmentState.STA);
                run.Start();
                // The window has 60 seconds to be found, read and closed; a longer run fails the
                // test.
                Assert.True(run.Join(TimeSpan.FromSeconds(60)), "the program did not close");

                Assert.Contains(" Keystone Migration Tool 1.5.0.0", LoggingHelper.ReadLogFile());
                // The program's domain hands back, through GetData, the values Watch stored.
                Assert.Equal("MigrationTool Ver. 1.5.0.0", program.GetData("label"));
                Assert.Contains(Environment.MachineName + "\\STARTTEST", (string)program.GetData("instances"));
                Assert.Equal(true, program.GetData("background"));
                Assert.Equal("Keystone 600 to KeystoneWeb Migration Tool version: 1.5.0.0", program.GetData("message"));
            }
            finally
            {
                // The domain is unloaded and the registry value deleted even when an assertion
                // fails.
                AppDomain.Unload(program);
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InstancesKey, true))
                    key.DeleteValue("STARTTEST");
            }
        }

        /// <summary>
        /// In the program's domain: once the server window lists its instances, notes what it shows,
        /// clicks the version label and closes the window.
        /// </summary>
        private static void Watch()
        {
            answering = Ui.AnswerMessageBoxes(DialogResult.OK);
            watcher = new System.Threading.Timer(_ =>
            {
                var form = Application.OpenForms.OfType<ServerDetails>().FirstOrDefault();
                // The wait lasts until the window exists, has a handle and lists at least one
                // instance, since the list may still be filling.
                if (form == null || !form.IsHandleCreated || Ui.Field<ComboBox>(form, "comboServerName").Items.Count == 0)
                    return;
                // The timer is stopped first, so a later tick cannot queue a second read and
                // close.
                watcher.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                // The timer fires on a thread-pool thread, so the controls are read and the window
                // closed through BeginInvoke on the window's own thread.
                form.BeginInvoke((Action)(() =>
                {
                    var domain = AppDomain.CurrentDomain;
                    domain.SetData("label", Ui.Field<Label>(form, "lbl_Version").Text);
                    domain.SetData("instances", string.Join(";", Ui.Field<ComboBox>(form, "comboServerName").Items.Cast<object>()));
                    domain.SetData("background", form.BackgroundImage != null);
                    Ui.Click(form, "lbl_Version_Click");
                    domain.SetData("message", string.Join("\n", Ui.TakeMessages()));
                    form.Close();
                }));
            }, null, 200, 200);
        }
    }
}
