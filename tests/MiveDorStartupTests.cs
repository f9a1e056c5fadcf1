/*
 * Drives the program's startup from the test host in two ways. One test launches the built
 * executable under mono and answers its licence dialog with xdotool keystrokes sent through bash.
 * The others build DumpForm, PreferencesForm and AboutSystem in-process and read their private
 * controls by reflection. OpenMainWindow sets the UI culture before it constructs DumpForm, so the
 * saved Language setting decides which resources the window loads. The tests share the program's
 * user settings through the Settings accessor: a test saves a value, works the window, and calls
 * Reload to see what the form itself persisted.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using MiveDor;
using MiveDor.Tools;
using Xunit;

namespace GARRALIA.Tests
{
    /// <summary>
    /// MiveDor starts: the licence check, the main window, its settings, preferences and about (issue 5).
    /// The main window tests begin behind the licence check, as Program.Main does after it.
    /// </summary>
    [Collection("PUBLIC folder")]
    public class MiveDorStartupTests
    {

        /// <summary>
        /// Looks the settings type up by name in the assembly that holds DumpForm and reads its
        /// static Default instance. The tests then read and write values through the
        /// ApplicationSettingsBase indexer by setting name. Save persists the values, and Reload
        /// drops the in-memory ones and rereads what was persisted.
        /// </summary>
        private static ApplicationSettingsBase Settings
        {
            get { return (ApplicationSettingsBase)typeof(DumpForm).Assembly.GetType("MiveDor.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        /// <summary>
        /// Reads a private instance field by name from the object's runtime type. A wrong name
        /// makes GetField return null, which ends in a NullReferenceException. Private fields
        /// declared on a base class are not found this way.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static DumpForm OpenMainWindow()
        {
            // The culture is put on the thread before the form is constructed, so the form's
            // resources load in the culture chosen from the saved settings. The preferences test
            // relies on this to see German text.
            BLShared.SetUICulture();
            Thread.CurrentThread.CurrentUICulture = BLShared.CurrentUICulture;
            DumpForm form = new DumpForm();
            form.Show();
            // Show raises Load, and DoEvents then handles the messages queued during Show, so work
            // posted from it has run before the caller asserts.
            Application.DoEvents();
            return form;
        }

        private static string Run(string command)
        {
            // The command is wrapped in double quotes after bash -c, so it must hold none of its
            // own. Only standard output is redirected.
            Process p = Process.Start(new ProcessStartInfo("bash", "-c \"" + command + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // Standard output is read to its end before WaitForExit, so a child that fills the
            // pipe cannot stall while the test waits for it to exit.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        [Fact]
        public void Start_WithoutLicence_ShowsDialog_EndsOnCancelAndOnWrongKey()
        {
            // The executable is expected beside the program's assembly in the test output.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(DumpForm).Assembly.Location), "MiveDor.exe");
            // Each entry is appended to "xdotool ". The first presses Escape on the licence
            // dialog. The second types 12345, moves on two fields with Tab, types WRONGKEY and
            // presses Return, chaining further xdotool commands with semicolons.
            string[] typing = { "key Escape", "type 12345; xdotool key Tab Tab; xdotool type WRONGKEY; xdotool key Return" };
            for (int i = 0; i < typing.Length; i++)
            {
                ProcessStartInfo start = new ProcessStartInfo("mono", exe) { UseShellExecute = false };
                // PUBLIC is set only in the child's environment, pointing it at a folder under the
                // temp path.
                start.EnvironmentVariables["PUBLIC"] = Path.Combine(Path.GetTempPath(), "MiveDorStartupTests");
                Process program = Process.Start(start);
                // With --sync, xdotool search waits until a window with this title exists, and
                // timeout 60 ends that wait. head -1 keeps the first window id, so an empty result
                // means no dialog appeared within 60 seconds.
                string window = Run("timeout 60 xdotool search --sync --name 'GARRALIA Datadump licence' | head -1").Trim();
                Assert.NotEqual("", window);
                // The test waits for focus and then pauses one second, so the keystrokes reach the
                // dialog and not another window.
                Run("xdotool windowfocus --sync " + window + "; sleep 1; xdotool " + typing[i]);
                // Only the wrong key brings up a second window, the licence warning, and Return
                // dismisses it so the program can exit.
                if (i == 1)
                {
                    Assert.NotEqual("", Run("timeout 60 xdotool search --sync --name 'License warning' | head -1").Trim());
                    Run("sleep 1; xdotool key Return");
                }
                // Both ways out must end the process within 30 seconds with exit code 1.
                Assert.True(program.WaitForExit(30000));
                Assert.Equal(1, program.ExitCode);
            }
        }

        [Fact]
        public void MainWindow_Opens_CreatesFoldersAndLayoutFiles_LoadsSettings()
        {
            // The address is saved before the window opens, so seeing it in txtIPAddress shows the
            // form loaded it from the settings.
            Settings["CustomIp"] = "127.0.0.9";
            Settings.Save();
            using (DumpForm form = OpenMainWindow())
            {
                foreach (string folder in new[] { BLShared.ReportFolder, BLShared.UpdateFolder })
                {
                    Assert.True(Directory.Exists(folder), folder);
                }
                foreach (string language in BLShared.p_Languages)
                {
                    // The layout stylesheet of each language must refer to Style.css by its full
                    // path under the report folder.
                    string xsl = File.ReadAllText(Path.Combine(BLShared.ReportFolder, "Layout", language, "dumpFormatter.xsl"));
                    Assert.Contains(Path.Combine(BLShared.ReportFolder, "Layout", "Style.css"), xsl);
                }
                Assert.True(File.Exists(Path.Combine(BLShared.ReportFolder, "Layout", "GARRALIA.bmp")));
                Assert.Equal("127.0.0.9", Field<TextBox>(form, "txtIPAddress").Text);
                Assert.True(form.Visible);
            }
        }

        [Fact]
        public void ConnectionChoice_AndCustomAddress_PersistInUserSettings()
        {
            using (DumpForm form = OpenMainWindow())
            {
                Field<RadioButton>(form, "btn_Custom").Checked = true;
                Field<TextBox>(form, "txtIPAddress").Text = "127.0.0.5";
                // Reload rereads the persisted settings, so these values must have been saved by
                // the form when the controls changed, not merely held in memory.
                Settings.Reload();
                Assert.Equal("127.0.0.5", Settings["CustomIp"]);
                Assert.Equal(true, Settings["UseCustomIp"]);

                Field<RadioButton>(form, "btn_USB").Checked = true;
                Settings.Reload();
                Assert.Equal(false, Settings["UseCustomIp"]);
            }
        }

        [Fact]
        public void InvalidAddress_RaisesTheExceptionOfItsKind()
        {
            Assert.True(BLShared.isValidIP("127.0.0.1"));
            // Assert.Throws accepts only the exact exception type, so each case pins the kind
            // isValidIP raises: three parts give a format error.
            Assert.Throws<BLShared.InvalidIPFormatException>(() => BLShared.isValidIP("127.0.1"));
            Assert.Equal(3, Assert.Throws<BLShared.InvalidIPValueException>(() => BLShared.isValidIP("127.0.256.1")).Position);
            // A part that is not a number raises the general InvalidIPException, with the
            // FormatException from parsing as its inner exception.
            Assert.IsType<FormatException>(Assert.Throws<BLShared.InvalidIPException>(() => BLShared.isValidIP("127.0.x.1")).InnerException);
            // A negative part raises exactly the general InvalidIPException, not the value-range
            // kind.
            Assert.Throws<BLShared.InvalidIPException>(() => BLShared.isValidIP("127.0.-1.1"));
        }

        [Fact]
        public void Preferences_SaveTheLanguage_UsedAtTheNextStart()
        {
            // The thread's UI culture is kept so the finally block can put it back for the tests
            // that follow.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            using (PreferencesForm form = new PreferencesForm())
            {
                form.Show();
                Field<ComboBox>(form, "cmbLanguage").SelectedItem = "de";
                // Clicking OK is expected to set DialogResult and to save the chosen language,
                // which Reload below reads back from storage.
                Field<Button>(form, "btnOK").PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Settings.Reload();
            Assert.Equal("de", Settings["Language"]);
            try
            {
                // issue 13: the next start is in German, its menus and its messages
                using (DumpForm form = OpenMainWindow())
                {
                    Assert.Equal("de", BLShared.CurrentUICulture.Name);
                    Assert.Equal("&Datei", Field<ToolStripMenuItem>(form, "fileToolStripMenuItem").Text);
                    // String46 is looked up in the form's hcMessages resources for the current UI
                    // culture, so the German text shows the German resources were picked.
                    Assert.Equal("Verbindungsfehler", Field<ResourceManager>(form, "hcMessages").GetString("String46", BLShared.CurrentUICulture));
                }
            }
            finally
            {
                // The saved language is cleared, the thread culture is restored and BLShared's
                // culture is recomputed from them, so later windows in this run open in the
                // default language.
                Settings["Language"] = "";
                Settings.Save();
                Thread.CurrentThread.CurrentUICulture = culture;
                BLShared.SetUICulture();
            }
        }

        [Fact]
        public void About_ShowsNameAndVersion()
        {
            using (AboutSystem form = new AboutSystem())
            {
                AssemblyName name = typeof(DumpForm).Assembly.GetName();
                string text = Field<Label>(form, "lblProduct").Text;
                // The product label must contain the assembly's simple name and its four-part
                // version string.
                Assert.Contains(name.Name, text);
                Assert.Contains(name.Version.ToString(), text);
            }
        }

        [Fact]
        public void ClosingTheMainWindow_SavesTheSettings()
        {
            // UseCustomIp is saved as false first, so reading true after Reload shows the checked
            // radio button reached the persisted settings.
            Settings["UseCustomIp"] = false;
            Settings.Save();
            DumpForm form = OpenMainWindow();
            Field<RadioButton>(form, "btn_Custom").Checked = true;
            // Close on a form shown without ShowDialog also disposes it, so this window needs no
            // using block.
            form.Close();
            Settings.Reload();
            Assert.Equal(true, Settings["UseCustomIp"]);
        }
    }
}
