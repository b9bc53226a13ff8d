using System;
using System.Windows.Forms;

namespace QuadeRio
{
    static class Program
    {
        /// <summary>
        /// The main entry point of the wizard.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Wizard());
        }
    }
}
