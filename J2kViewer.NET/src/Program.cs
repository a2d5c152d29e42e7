/*
 * Starts the viewer by choosing an error log path, either from a "-log" argument or from a default
 * folder under common application data, and by logging unhandled exceptions there. It also makes
 * sure PROJ_LIB points at the current directory. When it does not, the variable is set and the
 * program relaunches itself with the same quoted arguments, and this process exits. Otherwise, a
 * first argument that names an existing file is passed to MainForm before the main window runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows.Forms;
using Zenrerio.SDK.Samples;

namespace J2kViewer.NET
{
    enum Units
    {
        Meters,
        SexagesimalDegrees,
        DecimalDegrees
    };

    static class Program
    {
        public static string log_filename;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string proj_lib;

            // Stops one short of the end so args[i + 1] always exists. A trailing "-log" with no
            // value is ignored, and a later "-log" wins.
            for (int i = 0; i < args.Length - 1; ++i)
            {
                if (args[i] == "-log")
                {
                    log_filename = args[i + 1];
                }
            }

            if (log_filename == null)
            {
                var base_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zenrerio");
                if (!Directory.Exists(base_path))
                {
                    Directory.CreateDirectory(base_path);
                }
                var dir_path = Path.Combine(base_path, "J2KViewer");
                if (!Directory.Exists(dir_path))
                {
                    Directory.CreateDirectory(dir_path);
                }
                log_filename = Path.Combine(dir_path, "error_log.txt");
            }
            // Add the event handler for handling non-UI thread exceptions to the event. 
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);

            proj_lib = Environment.GetEnvironmentVariable("PROJ_LIB");
            // Comparing full paths keeps differently written forms of the same directory from
            // causing a restart.
            if (proj_lib == null || Path.GetFullPath(proj_lib) != Path.GetFullPath(Environment.CurrentDirectory))
            {
                // The relaunched process inherits this variable and the working directory, so its
                // own check passes and it does not restart again.
                Environment.SetEnvironmentVariable("PROJ_LIB", Environment.CurrentDirectory);

                // Restart itself
                Process.Start(Process.GetCurrentProcess().ProcessName + ".exe", string.Join(" ", args.Select(QuoteArgument)));
                return;
            }

            if (args.Length != 0 && File.Exists(args[0]))
            {
                J2kViewer.NET.MainForm.first_filename = args[0];
            }

            

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args));
            Samples.Destroy(Decoder.options);
        }

        /// <summary>
        /// Quotes a single command line argument so that it is passed unchanged.
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            // Backslashes before a quote are doubled and the quote is escaped, so say "hi" becomes
            // say \"hi\".
            var escaped = Regex.Replace(arg ?? string.Empty, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they cannot escape the closing quote. For
            // example, C:\dir\ is passed as "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Handles the Unhandled Exception event.
        /// </summary>
        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            lock (sender)
            {
                Exception e = (Exception)args.ExceptionObject;
                var message = new StringBuilder();
                message.AppendLine("Fatal error!");
                message.AppendLine(e.ToString());
                if (e.InnerException != null)
                {
                    message.AppendLine(e.InnerException.ToString());
                }

                // If appending fails, the error is shown together with the write failure instead
                // of being logged.
                try
                {
                    var log_msg = new StringBuilder();
                    log_msg.AppendLine();
                    log_msg.AppendLine(DateTime.Now.ToString());
                    log_msg.Append(message);
                    File.AppendAllText(log_filename, log_msg.ToString());
                }
                catch(Exception e2)
                {
                    MessageBox.Show(message.ToString());
                    MessageBox.Show("Cannot write log file!" + Environment.NewLine + e2.ToString());
                    return;
                }
                MessageBox.Show(message.ToString());
            }
        }
    }
}
