using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// In-process tests change the console and the stand-in's catalogue: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sDSrecodingCUI.Tests {
	/// <summary>Runs the program as a user does, in a folder of its own that is removed after.</summary>
	public abstract class Cli : IDisposable {
		protected static readonly string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sDSrecodingCUI.exe");
		protected readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sDS-" + Guid.NewGuid())).FullName;
		protected int exitCode;
		protected string stdout;
		protected string stderr;

		/// <summary>input is typed at once; standard input stays open, so a recording ends by its time limit or by that Enter.</summary>
		protected void Run(string input, string args) {
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args);
			psi.WorkingDirectory = dir;
			psi.UseShellExecute = false;
			psi.RedirectStandardInput = true;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			using (Process p = Process.Start(psi)) {
				var output = p.StandardOutput.ReadToEndAsync();
				var error = p.StandardError.ReadToEndAsync();
				if (input != null) {
					p.StandardInput.Write(input);
					p.StandardInput.Flush();
				}
				// Mono may wait at exit for the thread that still reads standard input: closing it,
				// long after the recording's own end, lets that thread end.
				if (!p.WaitForExit(10000)) {
					p.StandardInput.Close();
				}
				Assert.True(p.WaitForExit(60000), "the program did not end");
				exitCode = p.ExitCode;
				stdout = output.Result;
				stderr = error.Result;
			}
		}

		/// <summary>
		/// Runs Main in an application domain of its own, where the program is the entry assembly as
		/// when it is started and the current folder is dir; before runs there first.
		/// </summary>
		protected AppDomain Start(string args, CrossAppDomainDelegate before) {
			AppDomain program = AppDomain.CreateDomain("program", null, AppDomain.CurrentDomain.SetupInformation);
			string current = Environment.CurrentDirectory;
			Environment.CurrentDirectory = dir;
			try {
				program.DoCallBack(before);
				program.ExecuteAssembly(exe, args.Split(' '));
			} finally {
				Environment.CurrentDirectory = current;
			}
			return program;
		}

		protected string[] Written(string file) {
			return File.ReadAllLines(Path.Combine(dir, file));
		}

		public void Dispose() {
			Directory.Delete(dir, true);
		}
	}
}
