/*
 * Starts the Windows Forms application by setting the UI culture, attaching debug, file and splash
 * observers to the singleton Log and posting a localized splash message. It then checks the
 * license. If none is active it shows LicenceForm, and it exits after a Cancel or after a second
 * check that still fails. Otherwise it pauses, removes the splash observer and runs DumpForm as
 * the main window.
 */
using System;
using System.Windows.Forms;

using SingletonLogger.Logger;
using System.Resources;
using System.Reflection;
using MiveDor.Tools;
using System.Threading;

namespace MiveDor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both calls must come before any window is created; SetCompatibleTextRenderingDefault
            // throws once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Get the UI language information.
            ResourceManager rm =
              new ResourceManager("MiveDor.Strings.HarcodedStrings",
                Assembly.GetExecutingAssembly());

            // A culture failure is shown in a message box but does not stop start-up, and the
            // assignment below is then skipped.
            try
            {
                BLShared.SetUICulture();
                // Setting the culture on the thread lets forms created later on this thread use
                // the chosen language.
                Thread.CurrentThread.CurrentUICulture = BLShared.CurrentUICulture;
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }


            /*
             * Logging
             */

            Log logger = Log.Instance;
            FileLogger f = new FileLogger();
            DebugLogger d = new DebugLogger();
            SplashLogger s = new SplashLogger();

            // The splash observer is registered so that the start-up message below can reach the
            // splash display.
            logger.RegisterObserver(d);
            logger.RegisterObserver(f);
            logger.RegisterObserver(s);

            //Log initial message
            Log.Instance.LogMsg(
                  rm.GetString("String52", BLShared.CurrentUICulture).Replace("\\n", "\n"),
                  SingletonLogger.Logger.Log.Level.SplashMessage);


            /* Check if there is a valid software license. */
            License.LicenseLogic licenseLogic = new License.LicenseLogic();
            // The check runs before CheckActiveLicence, which then reports the state this check
            // produced.
            licenseLogic.CheckForValidLicence();


            if (!licenseLogic.CheckActiveLicence())
            {

                // Maybe the user just doesn't know about the licensing key.
                // Show license dialog anyway.
                Log.Instance.LogMsg("No valid software license.", Log.Level.Warning);
                LicenceForm license = new LicenceForm();
                license.ShowLanguageList = true; //show language on valid license Key input
                // The result chooses the path: Cancel exits, Ignore continues with no further
                // check, and any other result checks the license again.
                DialogResult result = license.ShowDialog();


                if (result == DialogResult.Cancel)
                {
                    // Before Application.Run no message loop is running on this thread, so here
                    // the Environment.Exit branch ends the process.
                    if (Application.MessageLoop)
                    {
                        logger.Terminate();
                        Application.Exit();
    
                    }
                    else
                    {
                        logger.Terminate();
                        System.Security.Permissions.SecurityPermission p = new
                        System.Security.Permissions.SecurityPermission(
                        System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode);
                        // Demand throws a SecurityException when the unmanaged code permission is
                        // not granted, so Environment.Exit is reached only if it is granted.
                        p.Demand();
                        Environment.Exit(1);
                    }
                }
                else if (result != DialogResult.Ignore)
                {
                    //Check again for a valid license.
                    licenseLogic.CheckForValidLicence();
                    if (licenseLogic.CheckActiveLicence() == false)
                    {
                        MessageBox.Show("No valid software license active.", "License warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        if (Application.MessageLoop)
                        {
                            logger.Terminate();
                            Application.Exit();
                        }
                        else
                        {
                            logger.Terminate();
                            System.Security.Permissions.SecurityPermission p =
        new System.Security.Permissions.SecurityPermission(
        System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode);
                            p.Demand();
                            Environment.Exit(1);
                        }
                    }
                }
            }

            // The half-second pause comes before the splash observer is removed, so messages after
            // this point go only to the debug and file loggers.
            Thread.Sleep(500);
            logger.UnregisterObserver(s);

            // Run blocks until DumpForm closes.
            Application.Run(new DumpForm());
        }
    }
}
