/*
 * Starts the Windows Forms UI only after a write probe into the Windows folder succeeds; otherwise
 * it shows a privileges message and exits.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Security.Permissions;
using IO = System.IO;
using NinjaPrinterInstaller.Properties;
using System.Management;

namespace NinjaPrinterInstaller
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (assertAccess())
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form1());
            }
        }

        /// <summary>
        /// Probes for admin rights by opening C:\Windows\test.txt for append and closing it, which
        /// creates the file if it is absent and leaves it in place. Any exception, whether security
        /// or otherwise, counts as no access.
        /// </summary>
        static private bool assertAccess()
        {
            try
            {
                StreamWriter writer = new StreamWriter("C:\\Windows\\test.txt", true);
                writer.Close();
            }
            catch (System.Security.SecurityException)
            {
                showNoAccessErrorMsg();
                return false;
            }
            catch (Exception)
            {                
                showNoAccessErrorMsg();
                return false;
            }

            return true;
        }

        static private void showNoAccessErrorMsg()
        {
            string msg = "Sorry, but this application was launched with insufficient privelges. ";
            msg += "Make sure that you have administrative rights; that you're not running the program from a ";
            msg += "network share and try running it again";
            MessageBox.Show(msg, "Insufficient Privileges");
        }
    }
}
