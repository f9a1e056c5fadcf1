/*
 * Windows form that builds a random factory node tree, shows it in a TreeView, and moves data
 * between SQLite and a remote device. Generate creates a NodeTree and a USBasicLogic, optionally
 * adds measurement nodes, then passes each Node to AddTreeNode, which hangs it under the TreeNode
 * whose Name equals its parent id. Export reads those same two objects, so it stays disabled until
 * Generate has run. Upload and Download copy fixed database files over SCP through a TransferForm
 * at the typed IP address, and Import dumps stored tree nodes from SQLite to an XML file.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using SingletonLogger.Logger;
using MiveDor.DAL;
using MiveDor.Base;
using System.Linq;
using System.IO;

namespace MiveDor
{
    public partial class GARRALIA270MiveDor : Form
    {

        private NodeTree nodetree;
        /// <summary>
        /// Created on every Generate, even when the US Basic box is unchecked, so Export always has
        /// an object whose measurement list it can query.
        /// </summary>
        private USBasicLogic usLogic;

        public GARRALIA270MiveDor()
        {
            this.InitializeComponent();
            // Export reads nodetree and usLogic, which are null until Generate succeeds, so the
            // button starts disabled and Generate enables it.
            this.btn_Export.Enabled = false;

            // Number and date formatting on this UI thread is fixed to en-US whatever the
            // machine's locale.
            System.Threading.Thread.CurrentThread.CurrentCulture
                = new System.Globalization.CultureInfo("en-US");
            Persistency.Model.USBasicMeas.p_xmlCulture = Tools.BLShared.CurrentCulture; // as DumpForm does, for Import
            Log.Instance.RegisterObserver(new DebugLogger());
        }

        private void btn_Generate_Click(object sender, EventArgs e)
        {
            int numberOfNodes = 0;
            try
            {

                // Convert.ToInt16 throws on non-numeric text or values outside -32768..32767, e.g.
                // "40000"; the message is shown and the current tree is left untouched.
                numberOfNodes = Convert.ToInt16(this.txt_nodes.Text);

            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }


            this.treeView.Nodes.Clear();

            // Name "1" matches the id NodeTree gives its root Node, so nodes with parent id 1
            // attach under this Factory entry; the root Node itself has parent 0, finds no match
            // and is not drawn twice.
            TreeNode root = new TreeNode();
            root.Name = "1";
            root.Text = "Factory";
            this.treeView.Nodes.Add(root);


            this.nodetree = new NodeTree();
            this.nodetree.GenerateNodes(numberOfNodes, (int)num_Level.Value);
            this.usLogic = new USBasicLogic();


            if (this.chk_USBasic.Checked)
            {
                this.usLogic.GenerateUSBasicNodes(this.nodetree.p_list, (int)num_USBasicNodes.Value, (int) num_USBasicMeas.Value);
            }

            // List order matters: each generated node's parent was already in the list when it was
            // created, so its TreeNode exists before the child is added.
            foreach (Node node in nodetree.p_list)
            {
                this.AddTreeNode(node);
            }

            this.treeView.ExpandAll();

            this.btn_Export.Enabled = true;

        }

        /// <summary>
        /// Returns every descendant of treeNode in pre-order (a child, then that child's subtree),
        /// without treeNode itself; a leaf gives an empty list.
        /// </summary>
        private ArrayList GetTreeNodesRecursive(TreeNode treeNode)
        {
            ArrayList recursiveResult = new ArrayList();
            ArrayList interim = new ArrayList();

            TreeNodeCollection treeNodes = treeNode.Nodes;

            foreach (TreeNode tnLoopNode in treeNodes)
            {
                recursiveResult.Add(tnLoopNode);

                interim = GetTreeNodesRecursive(tnLoopNode);

                foreach (TreeNode n in interim)
                {
                    recursiveResult.Add(n);
                }
            }

            return recursiveResult;
        }



        /// <summary>
        /// Rebuilds a flat snapshot of all TreeNodes on each call, then adds a child named by
        /// node.m_id under each TreeNode whose Name equals node.m_parentId. With no matching name
        /// the node is silently not shown.
        /// </summary>
        public void AddTreeNode(Node node)
        {
            int it = -1;


            ArrayList myTreeNodes = new ArrayList();
            TreeNode[] localnodes;

            TreeNodeCollection rootNodes = this.treeView.Nodes;

            foreach (TreeNode n in rootNodes)
            {
                myTreeNodes.Add(n);

                ArrayList childs = this.GetTreeNodesRecursive(n);

                if (childs.Count > 0)
                {

                    foreach (TreeNode itemChild in childs)
                    {

                        myTreeNodes.Add(itemChild);
                    }



                }


            }

            localnodes = new TreeNode[myTreeNodes.Count];
            it = 0;
            foreach (Object i in myTreeNodes)
            {
                TreeNode t = i as TreeNode;
                localnodes[it++] = t;
            }



            // The loop walks the array snapshot, so children added here are not searched again
            // during this call.
            foreach (TreeNode itemnode in localnodes)
            {

                if (itemnode.Name.Equals(node.m_parentId.ToString()))
                {
                    TreeNode snode = new TreeNode();
                    snode.Name = node.m_id.ToString();
                    snode.Text = node.m_name;
                    itemnode.Nodes.Add(snode);


                }


            }




        }

        private void btn_Export_Click(object sender, EventArgs e)
        {
            int ierror = 0;

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "SQLite files (*.db)|*.db|All files (*.*)|*.*";
            // FilterIndex is 1-based, so 2 preselects "All files".
            sfd.FilterIndex = 2;
            sfd.RestoreDirectory = true;

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                // An existing file at the chosen path is deleted first; cancelling sets ierror and
                // skips the whole export.
                if (File.Exists(sfd.FileName))
                {
                    File.Delete(sfd.FileName);
                }

            }
            else
            {
                ierror = 1;
            }




            if (ierror == 0)
            {
                try
                {

                    // The singleton facade is switched to SQLite and its database recreated before
                    // any Set; finally closes it even when a Set throws.
                    PersistenceFacade.GetInstance.Type = MiveDor.DAL.PersistenceLayerFactory.PersistenceLayerType.SQLite;
                    PersistenceFacade.GetInstance.RecreateDatabase();

                    foreach (Node x in this.nodetree.p_list)
                    {

                        // Node.Generate leaves m_softId null, so generated tree nodes take the
                        // else branch and are saved as plain tree nodes.
                        if (x.m_softId != null)
                        {
                            Persistency.Model.SQLiteMeasNode n = new Persistency.Model.SQLiteMeasNode();
                            n.p_name = x.m_name;
                            n.p_key = x.m_nodeKey;
                            n.p_order = x.m_order;
                            n.p_parentId = x.m_parentId;
                            n.p_softId = x.m_softId;
                            PersistenceFacade.GetInstance.Set(n);
                        }
                        else
                        {
                            Persistency.Model.SQLiteTreeNode n = new Persistency.Model.SQLiteTreeNode();
                            n.p_name = x.m_name;
                            n.p_key = x.m_nodeKey;
                            n.p_order = x.m_order;
                            n.p_parentId = x.m_parentId;
                            PersistenceFacade.GetInstance.Set(n);

                        }






                    }


                    var measlist = from USBasicMeasurement meas in this.usLogic.p_meas_list
                                   select meas;

                    if (measlist.Count() > 0)
                    {
                        foreach (USBasicMeasurement x in measlist)
                        {
                            // Both calibration timestamps are stamped with the export time instead
                            // of being copied; the other fields are copied one to one.
                            Persistency.Model.USBasicMeas n = new Persistency.Model.USBasicMeas();
                            n.p_filter = x.filter;
                            n.p_instrumentCalibTimestamp = DateTime.Now;
                            n.p_instrumentSerial = x.equipmentSerial;
                            n.p_isManual = x.isManual;
                            n.p_mixer = x.mixer;
                            n.p_nodeId = x.nodeId;
                            n.p_peak = x.peak;
                            n.p_rms = x.rms;
                            n.p_sensitivity = x.sensitivity;
                            n.p_sensorCalibTimestamp = DateTime.Now;
                            n.p_sensorSerial = x.sensorSerial;
                            n.p_softId = x.softId;
                            n.p_timestamp = x.timestamp;
                            n.p_resonant = x.resonant;
                            PersistenceFacade.GetInstance.Set(n);
                        }
                    }




                }

                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

                finally
                {
                    PersistenceFacade.GetInstance.CloseDatabase();
                }


            }

        }

        private void btn_Upload_Click(object sender, EventArgs e)
        {
            // Relative path, resolved against the process's current directory, and sent to
            // /home/predmain.db on the device at the typed address.
            string src_path = "predmain.db";

            try
            {

                WeldeTor.Synchronisation.TransferForm transferForm = new WeldeTor.Synchronisation.TransferForm(this.txt_IPAddress.Text, false, null, null, null);
                transferForm.AddUploadScpFile(src_path, "/home/predmain.db");
                // ShowDialog blocks until the transfer dialog closes; the queued file list is
                // cleared afterwards.
                transferForm.ShowDialog();
                transferForm.ClearFiles();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        private void btn_Import_Click(object sender, EventArgs e)
        {

            try
            {
                // The dump is built as one string: XML declaration, a processing instruction
                // naming dump.xsl, then one element per stored tree node inside XmlDump.
                string XML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";
                XML += "<?xml-stylesheet type=\"text/xsl\" href=\"dump.xsl\"?>\r\n";
                XML += "<XmlDump>" + "\r\n";

                PersistenceFacade.GetInstance.Type = MiveDor.DAL.PersistenceLayerFactory.PersistenceLayerType.SQLite;
                // Level 3 applies to the Get call and the first tree node serialized; after the
                // first non-null node it drops to 0 for every later ToXML call.
                PersistenceFacade.GetInstance.LazynessLevel = 3;

                var tn_list = PersistenceFacade.GetInstance.Get(Persistency.Model.SQLiteTreeNode.className);
                foreach (var item in tn_list)
                {
                    Persistency.Model.SQLiteTreeNode sqliteTreeNode = item as Persistency.Model.SQLiteTreeNode;
                    if (sqliteTreeNode != null)
                    {
                        XML += sqliteTreeNode.ToXML();
                        SingletonLogger.Logger.Log.Instance.LogMsg(
                                    sqliteTreeNode.ToXML(),
                                    SingletonLogger.Logger.Log.Level.Verbose);
                        PersistenceFacade.GetInstance.LazynessLevel = 0; //Write nested element only for fields.
                    }
                }

                XML += "</XmlDump>";
                // FileWriter writes the finished string, opens it for viewing and is then
                // terminated; the database is closed in finally even if Get or ToXML throws.
                FileWriter fw = new FileWriter();
                fw.DumpMsg(XML);
                fw.ViewDump();
                fw.Terminate();
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                PersistenceFacade.GetInstance.CloseDatabase();
            }
        }

        private void btn_Download_Click(object sender, EventArgs e)
        {
            string dest_path = Path.Combine(Tools.BLShared.DataDumpFolder, "static.db");
            bool downloaded = false;

            try
            {

                WeldeTor.Synchronisation.TransferForm transferForm = new WeldeTor.Synchronisation.TransferForm(this.txt_IPAddress.Text, false, null, null, null);
                transferForm.AddDownloadScpFile(dest_path, "/home/static.db");
                transferForm.ShowDialog();
                // p_result is read only after the dialog returns; if the constructor or transfer
                // throws, downloaded stays false.
                downloaded = transferForm.p_result;
                transferForm.ClearFiles();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Any static.db at the destination is removed unless the transfer reported
                // success, so the dump folder keeps no file from an unconfirmed download.
                if (downloaded == false && File.Exists(dest_path))
                {
                    File.Delete(dest_path);
                }

            }
        }
    }
}
