using System;
using System.Windows.Forms;

namespace TableStarterNamespace
{
    static class Program
    {
        /// <summary>
        /// The first command-line argument, when given, is the website root URL.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
                TableStarter.websiteRootURL = args[0];
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TableStarterForm());
        }
    }
}
