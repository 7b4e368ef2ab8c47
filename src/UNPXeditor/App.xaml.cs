/*
 * Sets the application title from assembly metadata, restores the main window's saved placement at
 * startup, opens a file named on the command line, and saves user settings on exit.
 */
using System;
using System.Reflection;
using System.Windows;
using UNPXeditor.Properties;

namespace UNPXeditor {
    public partial class App : Application {

        public static string Title {
            get;
        }

        static App() {
            AssemblyName info = Assembly.GetExecutingAssembly().GetName();
            string s = info.Name;
            // The entry assembly's title attribute, when present, replaces the executing
            // assembly's name.
            var entryAttribs = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
            if (entryAttribs.Length > 0)
                s = (entryAttribs[0] as AssemblyTitleAttribute).Title;
            Title = string.Format("{0} {1}.{2}", s, info.Version.Major, info.Version.Minor);
        }

        private void Application_Startup(object sender, StartupEventArgs e) {
            MainWindow = new MainWindow();
            MainWindow.Title = Title;

            // A negative saved left edge means no placement is restored, and the window keeps its
            // default size and position.
            if (Settings.Default.MainWindowLeft >= 0) {
                MainWindow.Left = Settings.Default.MainWindowLeft;
                MainWindow.Top = Settings.Default.MainWindowTop;
                MainWindow.Width = Settings.Default.MainWindowWidth;
                MainWindow.Height = Settings.Default.MainWindowHeight;
                // A saved minimized state opens as normal, so the window does not start minimized.
                MainWindow.WindowState = Settings.Default.MainWindowState == WindowState.Minimized ? WindowState.Normal : Settings.Default.MainWindowState;
            }

            MainWindow.Show();

            // Only the first argument is used.
            if (e.Args.Length > 0) {
                string pathToOpen = e.Args[0];
                // Relative paths resolve against the current directory.
                if (!System.IO.Path.IsPathRooted(pathToOpen))
                    pathToOpen = System.IO.Path.GetFullPath(pathToOpen);
                (MainWindow as MainWindow).LoadFileAsync(pathToOpen);
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e) {
            //save user preferences:
            Settings.Default.Save();
        }

    }
}
