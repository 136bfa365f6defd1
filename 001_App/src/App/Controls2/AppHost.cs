/*
 * The program's start: App.exe [<account code> <account label> [<master data file>]].
 * Main creates the session and the main window, keeps them in the static fields the rest of the
 * program reads (StartupForm, MainWindow, AccountSession, AuditTrail), shows the main window, opens the first screens
 * through RefreshSession and runs the message loop until it closes. Given an account, the session
 * logs in with it on its first connection; given a master data file (JSON), the session loads it
 * before the main window is made.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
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
        public static MainForm MainWindow;

        /// <summary>
        /// The session whose account code each audit log line carries.
        /// </summary>
        public static TerminalSession AccountSession;

        /// <summary>
        /// The session that keeps the audit log.
        /// </summary>
        public static TerminalSession AuditTrail;

        [STAThread]
        public static void Main(string[] args)
        {
            TerminalSession session = new TerminalSession();
            AccountSession = session;
            AuditTrail = session;
            if (args.Length >= 2)
            {
                session.SetAccountCode(args[0]);
                session.SetAccountLabel(args[1]);
                session.SetDefaultPoolEnabled(true);
            }
            if (args.Length >= 3)
            {
                session.LoadFromJson(JObject.Parse(File.ReadAllText(args[2])));
            }
            StartupForm = new LauncherWindow();
            MainWindow = new MainForm(session, false);
            MainWindow.Show();
            MainWindow.RefreshSession();
            Application.Run(MainWindow);
        }
    }
}
