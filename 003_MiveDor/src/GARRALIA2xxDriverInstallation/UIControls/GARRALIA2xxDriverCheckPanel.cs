using System;
using System.Windows.Forms;

namespace GARRALIA2xxDriverInstallation.UIControls
{
    /// <summary>
    /// Called when the user asks to refresh the device state
    /// </summary>
    public delegate void DelegateClickRefreshDevice();

    /// <summary>
    /// Panel of the main window telling which device family is checked on USB, with a refresh button
    /// </summary>
    public class GARRALIA2xxDriverCheckPanel : UserControl
    {
        private DeviceDetection m_DeviceDetection = new DeviceDetection();
        private Label lblDevice = new Label();
        private Button btnRefresh = new Button();

        /// <summary>
        /// Called when the refresh button is clicked
        /// </summary>
        public DelegateClickRefreshDevice delegateClickRefreshDevice;

        public GARRALIA2xxDriverCheckPanel()
        {
            lblDevice.Dock = DockStyle.Fill;
            lblDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnRefresh.Text = "Refresh";
            btnRefresh.Dock = DockStyle.Right;
            btnRefresh.Click += new EventHandler(btnRefresh_Click);
            Controls.Add(lblDevice);
            Controls.Add(btnRefresh);
            Load += new EventHandler(GARRALIA2xxDriverCheckPanel_Load);
        }

        /// <summary>
        /// The device detection of this panel
        /// </summary>
        public DeviceDetection p_DeviceDetection
        {
            get { return m_DeviceDetection; }
        }

        private void GARRALIA2xxDriverCheckPanel_Load(object sender, EventArgs e)
        {
            lblDevice.Text = "USB device: " + m_DeviceDetection.DeviceFamilyCheck;
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            GARRALIA2xxDriverCheckPanel_Load(sender, e);
            if (delegateClickRefreshDevice != null)
            {
                delegateClickRefreshDevice();
            }
        }
    }
}
