using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MiveDor;
using MiveDor.Base;
using MiveDor.Tools;
using Xunit;

namespace GARRALIA.Tests
{
    /// <summary>
    /// The jobs of the test-database tool GARRALIA270MiveDor, clicked as a user would (under Xvfb, against the device stand-in)
    /// </summary>
    [Collection("PUBLIC folder")]
    public class GARRALIA270MiveDorTests
    {
        /// <summary>
        /// Creates the data dump folder once for the class, before any test runs, so Export and
        /// Download have a folder for static.db.
        /// </summary>
        static GARRALIA270MiveDorTests()
        {
            BLShared.CreateDataDumpFolder();
        }

        static readonly string Ip = System.Environment.GetEnvironmentVariable("STANDIN_IP") ?? "127.0.0.1";
        /// <summary>
        /// Local folder that UploadAndDownloadReachTheDevice compares with the files sent to and
        /// fetched from the device; it is named after the device address.
        /// </summary>
        static readonly string DeviceHome = Path.Combine(Path.GetTempPath(), "garralia-device-" + Ip, "home");
        /// <summary>
        /// File name typed into the Save As dialog when an export is meant to go ahead.
        /// </summary>
        static readonly string Chosen = Path.Combine(Path.GetTempPath(), "GARRALIA270MiveDor-export.db");
        static readonly string Db = Path.Combine(BLShared.DataDumpFolder, "static.db");

        /// <summary>
        /// Clicks a button of the window; the modal dialogs it opens (message boxes, file dialogs) are cancelled and their texts returned,
        /// but a file dialog is answered with the file name saveAs when one is given
        /// </summary>
        static List<string> Click(Form form, string button, string saveAs = null)
        {
            List<string> dialogs = new List<string>();
            // The timer ticks on the UI thread while PerformClick is still running, because each
            // modal dialog pumps messages; a dialog is therefore handled about 100 ms after it
            // opens.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // TransferForm is left open so its queued work can run and close the window
                // itself; ToArray copies the list because closing dialogs changes
                // Application.OpenForms.
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !(f is WeldeTor.Synchronisation.TransferForm)).ToArray())
                {
                    // When the dialog type has a private msgbox_text field, its value is recorded;
                    // otherwise the window title is recorded, e.g. "Save As".
                    FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    dialogs.Add(text != null ? (string)text.GetValue(dialog) : dialog.Text);
                    Button save = dialog.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Save");
                    if (saveAs != null && save != null)
                    {
                        // The editable combo box is taken to be the file name box; a dialog that
                        // has a Save button is still cancelled when no saveAs is given.
                        dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = saveAs;
                        save.PerformClick();
                        // An answered dialog is not closed here, so the Save answer is not undone.
                        continue;
                    }
                    dialog.Close();
                }
            };
            timer.Start();
            ((Button)form.Controls[button]).PerformClick();
            // Stopped once the click returns, so dialogs that open later are not added to this
            // list.
            timer.Stop();
            return dialogs;
        }

        /// <summary>
        /// Each US Basic node is given 3 measurements; a usBasicNodes of 0 also clears the US Basic
        /// check box. Asserts that generating opens no dialog.
        /// </summary>
        static GARRALIA270MiveDor Generated(string nodes, int levels, int usBasicNodes)
        {
            GARRALIA270MiveDor form = new GARRALIA270MiveDor();
            form.Show();
            form.Controls["txt_nodes"].Text = nodes;
            form.Controls["txt_IPAddress"].Text = Ip;
            ((NumericUpDown)form.Controls["num_Level"]).Value = levels;
            ((CheckBox)form.Controls["chk_USBasic"]).Checked = usBasicNodes > 0;
            ((NumericUpDown)form.Controls["num_USBasicNodes"]).Value = usBasicNodes;
            ((NumericUpDown)form.Controls["num_USBasicMeas"]).Value = 3;
            Assert.Empty(Click(form, "btn_Generate"));
            return form;
        }

        static TreeNode[] Shown(Form form)
        {
            Func<TreeNodeCollection, IEnumerable<TreeNode>> all = null;
            // Declared null first so the lambda can call itself; yields each node before its
            // children, so index 0 is the first root.
            all = nodes => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(all(n.Nodes)));
            return all(((TreeView)form.Controls["treeView"]).Nodes).ToArray();
        }

        /// <summary>
        /// The table name is joined into the SQL text unquoted, so it can carry a WHERE clause, as
        /// in Count("tbl_mast_nodes WHERE node_key = 2").
        /// </summary>
        static long Count(string table)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(BLShared.DataDumpFolder, "static.db")))
            {
                connection.Open();
                // SQLite returns COUNT(*) as a long, hence the cast.
                return (long)new SQLiteCommand("SELECT COUNT(*) FROM " + table, connection).ExecuteScalar();
            }
        }

        /// <summary>
        /// Returns column 0 of each row as a string, in the order the query gives.
        /// </summary>
        static List<string> Names(string query)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(BLShared.DataDumpFolder, "static.db")))
            {
                connection.Open();
                List<string> names = new List<string>();
                using (SQLiteDataReader reader = new SQLiteCommand(query, connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                }
                return names;
            }
        }

        // ---- jobs ----

        [Fact]
        public void GenerateShowsTheTreeWithUSBasicNodes()
        {
            using (GARRALIA270MiveDor form = Generated("20", 3, 2))
            {
                TreeNode[] nodes = Shown(form);
                Assert.Equal("Factory", nodes[0].Text);
                // One Factory root plus 20 generated nodes plus 2 US Basic nodes gives 23.
                Assert.Equal(1 + 20 + 2, nodes.Length);
                // Both US Basic nodes must be leaves.
                Assert.Equal(2, nodes.Count(n => n.Text.StartsWith("US Basic ") && n.Nodes.Count == 0));
                Assert.True(form.Controls["btn_Export"].Enabled);
            }
        }

        [Fact]
        public void GenerateWithNonNumericNodeCountGivesItsMessage()
        {
            using (GARRALIA270MiveDor form = new GARRALIA270MiveDor())
            {
                form.Show();
                form.Controls["txt_nodes"].Text = "twenty";
                // Exactly one dialog must open, and its text must contain "format"; afterwards no
                // tree is shown and Export stays disabled.
                Assert.Contains("format", Assert.Single(Click(form, "btn_Generate")));
                Assert.Empty(Shown(form));
                Assert.False(form.Controls["btn_Export"].Enabled);
            }
        }

        [Fact]
        public void ExportWritesNodesAndMeasurementsToTheDatabase()
        {
            using (GARRALIA270MiveDor form = Generated("20", 3, 2))
            {
                // Deleted first, so the next assert can tell whether the cancelled export wrote a
                // file.
                File.Delete(Db);
                Assert.Equal(new[] { "Save As" }, Click(form, "btn_Export"));
                Assert.False(File.Exists(Db));
                // The second export answers the dialog with Chosen; the counts below are then read
                // from static.db in the data dump folder.
                Assert.Equal(new[] { "Save As" }, Click(form, "btn_Export", Chosen));
                Assert.Equal(1 + 20 + 2, Count("tbl_mast_nodes"));
                Assert.Equal(2, Count("tbl_mast_nodes WHERE node_key = 2"));
                // 2 US Basic nodes times 3 measurements each gives 6 rows.
                Assert.Equal(2 * 3, Count("tbl_tran_measur_ultrabasic"));
                // The private fields nodetree and usLogic are read by reflection so the database
                // rows can be checked against the form's own lists.
                Node[] nodes = ((NodeTree)typeof(GARRALIA270MiveDor).GetField("nodetree", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).p_list.Cast<Node>().ToArray();
                USBasicLogic us = (USBasicLogic)typeof(GARRALIA270MiveDor).GetField("usLogic", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Func<int, string> name = id => nodes.Single(n => n.m_id == id).m_name;
                // Skip(1) drops the root; each other node is paired with its parent's name, and
                // the rows are ordered by node_id, so the node list must be in id order.
                Assert.Equal(nodes.Skip(1).Select(n => n.m_name + " < " + name(n.m_parentId)),
                    Names("SELECT c.node_name || ' < ' || p.node_name FROM tbl_mast_nodes c JOIN tbl_mast_nodes p ON p.node_id = c.node_parentid ORDER BY c.node_id"));
                Assert.Equal(us.p_meas_list.Cast<USBasicMeasurement>().Select(m => name(m.nodeId)),
                    Names("SELECT n.node_name FROM tbl_tran_measur_ultrabasic m JOIN tbl_mast_nodes n ON n.node_id = m.node_id ORDER BY m.mes_id"));
            }
        }

        [Fact]
        public void ImportDumpsTheDatabaseToXml()
        {
            using (GARRALIA270MiveDor form = Generated("20", 2, 5))
            {
                Click(form, "btn_Export", Chosen);
                Assert.Empty(Click(form, "btn_Import"));
                // Takes the newest dump_*.xml in the log folder by write time, which is the dump
                // this import just wrote.
                string dump = Directory.GetFiles(BLShared.p_LogFolder, "dump_*.xml").OrderBy(File.GetLastWriteTime).Last();
                Assert.Contains("<name>US Basic ", File.ReadAllText(dump));
                Assert.Contains("<USBasicMeasurement>", File.ReadAllText(dump));

                // Download fetches the device's database, so the next import is expected to dump
                // that database, which contains the node Pump A.
                Assert.Empty(Click(form, "btn_Download"));
                Assert.Empty(Click(form, "btn_Import"));
                dump = Directory.GetFiles(BLShared.p_LogFolder, "dump_*.xml").OrderBy(File.GetLastWriteTime).Last();
                Assert.Contains("<name>Pump A</name>", File.ReadAllText(dump));
            }
        }

        [Fact]
        public void UploadAndDownloadReachTheDevice()
        {
            // The content is unique on each run, so a copy left on the device by an earlier run
            // cannot make the test pass.
            File.WriteAllText("predmain.db", "predmain " + Guid.NewGuid());
            using (GARRALIA270MiveDor form = Generated("1", 1, 0))
            {
                Assert.Empty(Click(form, "btn_Upload"));
                Assert.Equal(File.ReadAllText("predmain.db"), File.ReadAllText(Path.Combine(DeviceHome, "predmain.db")));
                // Deleted so that the Download below has to write the file again.
                File.Delete(Db);
                Assert.Empty(Click(form, "btn_Download"));
                Assert.Equal(File.ReadAllBytes(Path.Combine(DeviceHome, "static.db")), File.ReadAllBytes(Db));
            }
        }

        // ---- rules ----

        [Fact]
        public void GeneratedNodeKeepsItsIdWhenItsParentIsFoundAfterAFullNode()
        {
            // A root with id 1, plus five nodes with ids 2 to 6 set to level 2.
            System.Collections.ArrayList list = new System.Collections.ArrayList { new Node(1, "root", 0, 0) };
            for (int id = 2; id <= 6; id++)
            {
                list.Add(new Node(id, "Full" + id, 1, 1) { m_level = 2 });
            }
            for (int n = 0; n < 20; n++)
            {
                Node node = new Node();
                node.Generate(list, 1, 2);
                // A node placed under the root must take the next free id, 7; any other placement
                // must leave its id at -1.
                Assert.Equal(node.m_parentId == 1 ? 7 : -1, node.m_id);
                Thread.Sleep(20);   // the next node's random picks are seeded anew
            }
        }

        [Fact]
        public void GenerateKeepsToTheLevelsAndLeavesOutUnwantedUSBasicNodes()
        {
            // With one level, all 12 nodes hang directly under the root, and a usBasicNodes of 0
            // must add no US Basic node.
            using (GARRALIA270MiveDor form = Generated("12", 1, 0))
            {
                TreeNode[] nodes = Shown(form);
                Assert.Equal(12, nodes[0].Nodes.Count);
                Assert.DoesNotContain(nodes, n => n.Text.StartsWith("US Basic"));
            }
            using (GARRALIA270MiveDor form = Generated("30", 3, 2))
            {
                // Even with 3 levels, no generated name may start with Motor or Bearing.
                Assert.DoesNotContain(Shown(form), n => n.Text.StartsWith("Motor") || n.Text.StartsWith("Bearing"));
            }
        }
    }
}
