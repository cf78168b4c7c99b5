/*
 * Runs shell commands and the .NET Framework InstallUtil tool as hidden child processes, logging
 * each outcome. Run pipes a command into a cmd instance followed by exit, so the shell ends by
 * itself. RunInstallService and RunUninstallService quote a path and pass it to InstallUtil,
 * adding /uninstall for removal. Both paths wait at most two minutes and log either the exit code
 * or "still running".
 */
using Serilog;
using System.Diagnostics;
using System;
using System.IO;
using App.Interfaces;
using System.Text;

namespace App.Services
{
    public class CmdService : ICmdService
    {
        private const string CmdUtilName = "cmd";
        private const string ExitCommand = "exit";

        private readonly ILogger _logger;
        private readonly string _installUtilPath;

        public CmdService(ILogger logger)
        {
            _logger = logger;
            // InstallUtil is taken from the v4.0.30319 Framework folder under the Windows
            // directory, e.g. C:\Windows\Microsoft.NET\Framework\v4.0.30319\InstallUtil.exe when
            // Windows lives in C:\Windows.
            _installUtilPath =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                    "Microsoft.NET/Framework/v4.0.30319/InstallUtil.exe");
        }

        public void Run(string command)
        {
            var process = Process.Start(
                new ProcessStartInfo()
                {
                    FileName = CmdUtilName,
                    WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true, // не создавать окно запуска
                    ErrorDialog = false, //при ошибке не будет всплывающих окон
                    WindowStyle = ProcessWindowStyle.Hidden
                });

            try
            {
                process.StartInfo.StandardOutputEncoding = Encoding.GetEncoding(866); // кодировка вывода в консоль
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // The command goes in through standard input, then exit is sent so cmd terminates
                // once the command returns; without it WaitForExit would always run to its
                // timeout.
                process.StandardInput.WriteLine(command);
                process.StandardInput.WriteLine(ExitCommand);
                // 120000 ms is two minutes; a false result means the process was still alive, and
                // it is logged as "still running" instead of an exit code.
                var exited = process.WaitForExit(120000);
                _logger.Information("Cmd command run: {Command} => {ExitCode}.", command, exited ? (object)process.ExitCode : "still running");
                process.Close();
            }
            finally
            {
                process?.Dispose();
            }
        }

        public void RunInstallService(string path)
        {
            RunInstallUtil(QuoteArgument(path));
        }

        public void RunUninstallService(string path)
        {
            RunInstallUtil(QuoteArgument(path) + " /uninstall");
        }

        private static string QuoteArgument(string path)
        {
            // Surrounding quotes are stripped and one pair is re-added, so both C:\svc\a.exe and
            // "C:\svc\a.exe" become "C:\svc\a.exe"; null becomes an empty quoted string, and a
            // quote left inside the path is rejected.
            string value = path?.Trim('"') ?? string.Empty;
            if (value.IndexOf('"') >= 0)
            {
                throw new ArgumentException("Path contains invalid characters.", nameof(path));
            }

            return "\"" + value + "\"";
        }

        private void RunInstallUtil(string arguments)
        {
            using (var process = Process.Start(
                new ProcessStartInfo()
                {
                    FileName = _installUtilPath,
                    Arguments = arguments,
                    WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                    UseShellExecute = false,
                    CreateNoWindow = true, // не создавать окно запуска
                    ErrorDialog = false, //при ошибке не будет всплывающих окон
                    WindowStyle = ProcessWindowStyle.Hidden
                }))
            {
                var exited = process.WaitForExit(120000);
                _logger.Information("InstallUtil run: {Arguments} => {ExitCode}.", arguments, exited ? (object)process.ExitCode : "still running");
            }
        }
    }
}
