/*
 * Shows splash-level log messages in a borderless, centred window. The window is created on the
 * first such message and then updated in place. Once deactivated, the logger ignores every
 * message, so the window is closed for good.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SingletonLogger.Logger
{
    /// <summary>
    /// Logger that shows the splash messages in a small window until it is deactivated
    /// </summary>
    public class SplashLogger : ILog
    {
        private Form m_splash;
        private Label m_label;
        private bool m_active = true;

        public void LogMsg(string logMessage, Log.Level level)
        {
            if (!m_active || level != Log.Level.SplashMessage)
            {
                return;
            }
            // The window is created lazily, so a logger that never sees a splash message never
            // opens one.
            if (m_splash == null)
            {
                m_splash = new Form();
                m_splash.FormBorderStyle = FormBorderStyle.None;
                m_splash.StartPosition = FormStartPosition.CenterScreen;
                m_splash.ShowInTaskbar = false;
                m_splash.Size = new Size(360, 120);
                m_label = new Label();
                m_label.Dock = DockStyle.Fill;
                m_label.TextAlign = ContentAlignment.MiddleCenter;
                m_splash.Controls.Add(m_label);
                m_splash.Show();
            }
            m_label.Text = logMessage;
            // Refresh repaints at once, so the text appears even while startup work keeps the
            // message loop busy.
            m_splash.Refresh();
        }

        public void Terminate()
        {
            Deactivate();
        }

        public void Deactivate()
        {
            m_active = false;
            // m_active is cleared before the window closes, so no later message can reopen it.
            if (m_splash != null)
            {
                m_splash.Close();
                m_splash = null;
            }
        }

        public bool p_Status
        {
            get { return m_active; }
        }

        public override string ToString()
        {
            return "SplashLogger";
        }
    }
}
