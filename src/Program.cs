/*
 * Starts the migration tool as a Windows Forms application: it logs a banner with the assembly
 * version, then runs the ServerDetails form until it closes, and shows any exception that reaches
 * Main in a message box. The private helpers export a fixed sequence of tables from a product, a
 * site or a facility database by calling Export on each table object in turn with the same
 * database handle.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using RDMExport;

namespace RDMExport
{
    class Program
    {
        static void Main(string[] args)
        {
            // The version comes from the assembly metadata, so the banner shows whatever version
            // the executable was built with.
            var assemblyName = typeof(Program).Assembly.GetName();
            LoggingHelper.Info($"===========================================");
            LoggingHelper.Info($" Keystone Migration Tool {assemblyName.Version}");
            LoggingHelper.Info($"===========================================");
            try
            {
                // Both rendering settings have to be applied before any window is created;
                // SetCompatibleTextRenderingDefault throws once a window exists.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Run blocks on the message loop until the ServerDetails form closes, so Main
                // returns only after the user is done.
                Application.Run(new ServerDetails());
            }
            catch (Exception ex)
            {
                // The message and stack trace are joined with no separator, so the trace starts on
                // the message's last line.
                MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Exports the product tables, then their descriptions, then manufacturers; an exception
        /// stops the sequence, leaving earlier tables already exported.
        /// </summary>
        private static void ExportProductData(RDMServices.Database prodDb)
        {
            //PRODUCTS
            RDMProductDb.PRODUCTS.Export(prodDb);
            //PRODUCT_DESCRIPTIONS
            RDMProductDb.PRODUCT_DESCRIPTIONS.Export(prodDb);
            //MANUFACTURERS
            RDMProductDb.MANUFACTURERS.Export(prodDb);
        }

        /// <summary>
        /// An exception from any table before REPORTS propagates to the caller and skips the
        /// remaining exports.
        /// </summary>
        private static void ExportSiteData(RDMServices.Database siteDb)
        {
            //Sites
            RDMSiteDb.SITES.Export(siteDb);
            //Site Description
            RDMSiteDb.SITE_DESCRIPTIONS.Export(siteDb);
            //Site Details
            RDMSiteDb.SITE_AUDITS.Export(siteDb);
            RDMSiteDb.SITE_FACILITIES.Export(siteDb);
            RDMSiteDb.SITE_USERS.Export(siteDb);
            try
            {
                // REPORTS is the only export here whose failure is contained: the message goes to
                // the console and the method still returns normally.
                RDMSiteDb.REPORTS.Export(siteDb);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Exports every facility table in this fixed order with no error handling, so a failure
        /// partway leaves the tables before it exported and the rest untouched.
        /// </summary>
        private static void ExportFacilityData(RDMServices.Database facDb)
        {

            //FACILITIES
            RDMFacilityDb.FACILITIES.Export(facDb);
            //FACILITY_ZONES
            RDMFacilityDb.FACILITY_ZONES.Export(facDb);
            //BUILDINGS
            RDMFacilityDb.BUILDINGS.Export(facDb);
            //FACILITY_DESCRIPTION
            RDMFacilityDb.FACILITY_DESCRIPTIONS.Export(facDb);
            //DEPARTMENTS
            RDMFacilityDb.DEPARTMENTS.Export(facDb);
            //EMPLOYEES
            RDMFacilityDb.EMPLOYEES.Export(facDb);
            //EMPLOYEE_TITLES
            RDMFacilityDb.EMPLOYEE_TITLES.Export(facDb);
            // EMPLOYEE_TYPES
            RDMFacilityDb.EMPLOYEE_TYPES.Export(facDb);
            // BEST_SYSTEMS
            RDMFacilityDb.BEST_SYSTEMS.Export(facDb);
            // KEYMARK_SELS
            RDMFacilityDb.KEYMARK_SELS.Export(facDb);
            // BEST_KEYS
            RDMFacilityDb.BEST_KEYS.Export(facDb);
            // CONTROL_KEYS
            RDMFacilityDb.CONTROL_KEYS.Export(facDb);
            // COREMARK_SELS
            RDMFacilityDb.COREMARK_SELS.Export(facDb);
            // KEYWAYS
            RDMFacilityDb.KEYWAYS.Export(facDb);
            // CORES
            RDMFacilityDb.CORES.Export(facDb);
            // KEYRINGS
            RDMFacilityDb.KEYRINGS.Export(facDb);
            // BEST_LOCKS
            RDMFacilityDb.BEST_LOCKS.Export(facDb);
            // DOORS
            RDMFacilityDb.DOORS.Export(facDb);
            //DOOR_TYPES
            RDMFacilityDb.DOOR_TYPES.Export(facDb);
            // FACILITY_PRODUCTS
            RDMFacilityDb.FACILITY_PRODUCTS.Export(facDb);
            // FACILITY_USERS
            RDMFacilityDb.FACILITY_USERS.Export(facDb);
            // LOSTS
            RDMFacilityDb.LOSTS.Export(facDb);
            // STOLENS
            RDMFacilityDb.STOLENS.Export(facDb);
            // DESTROYEDS
            RDMFacilityDb.DESTROYEDS.Export(facDb);
            // UNASSIGNEDS
            RDMFacilityDb.UNASSIGNEDS.Export(facDb);
            // HISTORY_RECORDS
            RDMFacilityDb.HISTORY_RECS.Export(facDb);
            //EMPLOYEES_DELETED
            RDMFacilityDb.EMPLOYEES_DELETED.Export(facDb);
            // DOORS_DELETED
            RDMFacilityDb.DOORS_DELETED.Export(facDb);
            // MASTERKEYS
            RDMFacilityDb.MASTERKEYS.Export(facDb);
            //KEYMARKS
            RDMFacilityDb.KEYMARKS.Export(facDb);
            // COREMARKS
            RDMFacilityDb.COREMARKS.Export(facDb);
            // CABINETS
            RDMFacilityDb.CABINETS.Export(facDb);
            // HOOKS
            RDMFacilityDb.HOOKS.Export(facDb);
            // HOOK_DELETED
            RDMFacilityDb.HOOKS_DELETED.Export(facDb);
            //KEYMARK_STATUSES
            RDMFacilityDb.KEYMARK_STATUSES.Export(facDb);

        }
    }
}
