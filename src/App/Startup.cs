using System.Windows.Forms;
using App.Alerts;

namespace App
{
    internal static class Startup
    {
        /// <summary>
        /// Windows Forms needs the main thread in a single-threaded COM apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.Run(new MainForm(true));
        }
    }
}
