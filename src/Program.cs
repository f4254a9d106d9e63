using System;
using System.Windows.Forms;

namespace FrogDMG
{
    /// <summary>
    /// The start: runs the main window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
