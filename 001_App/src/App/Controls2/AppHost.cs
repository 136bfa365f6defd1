/*
 * The program's start. Main creates the session and the main window, keeps them in the static
 * fields the rest of the program reads (StartupForm, bmm, bmk, AuditTrail), shows the main window,
 * opens the first screens through RefreshSession and runs the message loop until it closes.
 */
using System;
using System.Windows.Forms;
using App.Sockets;
using Screens;

namespace App.Controls2
{
    public static class AppHost
    {
        /// <summary>
        /// The hidden launcher window; MainForm closes it when it closes.
        /// </summary>
        public static Form StartupForm;

        /// <summary>
        /// The main window.
        /// </summary>
        public static MainForm bmm;

        /// <summary>
        /// The session whose account code each audit log line carries.
        /// </summary>
        public static TerminalSession bmk;

        /// <summary>
        /// The session that keeps the audit log.
        /// </summary>
        public static TerminalSession AuditTrail;

        [STAThread]
        public static void Main()
        {
            TerminalSession session = new TerminalSession();
            bmk = session;
            AuditTrail = session;
            StartupForm = new LauncherWindow();
            bmm = new MainForm(session, false);
            bmm.Show();
            bmm.RefreshSession();
            Application.Run(bmm);
        }
    }
}
