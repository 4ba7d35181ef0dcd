/*
 * Starts the Windows Forms application and passes the command-line arguments unchanged to the main
 * form.
 */
using System;
using System.Windows.Forms;

namespace devstd
{
    static class Program
    {
        /// <summary>devstd FILE.al [ASSEMBLY.dll ...]</summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new frmMain(args));
        }
    }
}
