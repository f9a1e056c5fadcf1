using System;
using System.Windows.Forms;

namespace MiveDor.GARRALIA270MiveDorTool
{
    /// <summary>
    /// Start of the test-database tool: the window GARRALIA270MiveDor (Generate, Export, Import, Upload, Download)
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MiveDor.Tools.BLShared.CreateDataDumpFolder();
            Application.Run(new GARRALIA270MiveDor());
        }
    }
}
