/*
 * Runs shell commands through a hidden cmd process, and builds InstallUtil command lines that
 * install or uninstall a service assembly through it.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Core
{
	public class CMD
	{
		private const String CMD_UTIL_NAME = "cmd";
		private const String EXIT_COMMAND = "exit";
		private const String PATH_INSTALL_UTIL = "Microsoft.NET/Framework/v4.0.30319/InstallUtil.exe";

		public static void Run(String command)
		{
			var processStartInfo = new ProcessStartInfo
				{
					FileName = CMD_UTIL_NAME,
					WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Windows),
					UseShellExecute = false,
					RedirectStandardInput = true,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					CreateNoWindow = true,
					ErrorDialog = false,
					WindowStyle = ProcessWindowStyle.Hidden
				};

			// The command and then exit are written to standard input, so cmd runs the one command
			// and closes. A run longer than 120000 ms (2 × 60 × 1000) kills the process and
			// throws, and a non-zero exit code also throws.
			using (var process = Process.Start(processStartInfo))
			{
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				process.StandardInput.WriteLine(command);
				process.StandardInput.WriteLine(EXIT_COMMAND);
				if (!process.WaitForExit(2 * 60 * 1000))
				{
					process.Kill();
					throw new TimeoutException($"Команда не завершилась за 2 минуты: `{command}`");
				}
				if (process.ExitCode != 0) throw new Exception($"Команда завершилась с кодом {process.ExitCode}: `{command}`");
				process.Close();
			}
		}

		public static void RunInstallService(string path)
		{
			// Quotes are stripped from path before it is wrapped in quotes, so C:\a b\s.exe gives
			// …\InstallUtil.exe "C:\a b\s.exe". A null path yields an empty quoted argument.
			Run(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), PATH_INSTALL_UTIL) + " \"" + path?.Replace("\"", string.Empty) + "\"");
		}

		public static void RunUninstallService(string path)
		{
			Run(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), PATH_INSTALL_UTIL) + " \"" + path?.Replace("\"", string.Empty) + "\" /uninstall");
		}
	}
}
