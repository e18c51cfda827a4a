/*
 * Runs the stub host under mono against a copy of the subassembly DLL, then checks its combined
 * output and the proxy folder. The tests cover three cases: the first run writes the final DLL and
 * forwards all four host calls, later runs reuse it until the template is newer, and a broken
 * template yields the compile error. Each test gets two temporary folders, which Dispose deletes.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ProxyTests
{
	// Each test lays the built host, its template and the built proxy into a fresh folder
	// and runs the host under mono, so every run starts the proxy's static constructor anew.
	public class ProxyTests : IDisposable
	{
		/// <summary>
		/// Five levels up from the test output folder; both projects must already be built in Debug
		/// for net48.
		/// </summary>
		private static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
		private readonly string _host = Directory.CreateTempSubdirectory().FullName;
		private readonly string _proxy = Directory.CreateTempSubdirectory().FullName;

		private string Template => Path.Combine(_host, "ProxyDllTemplate.tpl");
		private string FinalDll => Path.Combine(_proxy, "4882caf93494493cb4c9b96681b8938f_Proxy.dll");

		public ProxyTests()
		{
			foreach (string file in Directory.GetFiles(Path.Combine(Root, "stubs/Civil3DHost/bin/Debug/net48")))
				File.Copy(file, Path.Combine(_host, Path.GetFileName(file)));
			File.Copy(Path.Combine(Root, "src/DaylightRockCut_Above6m/bin/Debug/net48/DaylightRockCut_Above6m.dll"), Path.Combine(_proxy, "DaylightRockCut_Above6m.dll"));
		}

		public void Dispose()
		{
			Directory.Delete(_host, true);
			Directory.Delete(_proxy, true);
		}

		private string RunHost()
		{
			var start = new ProcessStartInfo("mono") { RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (string arg in new[] { Path.Combine(_host, "Civil3DHost.exe"), Path.Combine(_proxy, "DaylightRockCut_Above6m.dll"), "Subassembly.DaylightRockCut_Above6m" })
				start.ArgumentList.Add(arg);
			using Process host = Process.Start(start);
			// Stdout comes first, then stderr, so errors are still found by Contains.
			string output = host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
			host.WaitForExit();
			return output;
		}

		[Fact]
		public void FirstLoadBuildsTheFinalDllAndForwardsTheHostsCalls()
		{
			string[] calls = { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" };

			// One line per call, in the host's order; blank pieces from the split are dropped.
			Assert.Equal(Array.ConvertAll(calls, call => $"DaylightRockCut_Above6m.{call} 4882caf93494493cb4c9b96681b8938f 13.5.131.0"),
				RunHost().Split('\n', StringSplitOptions.RemoveEmptyEntries));
			Assert.True(File.Exists(FinalDll));
		}

		[Fact]
		public void FinalDllIsReusedUntilTheTemplateIsNewer()
		{
			RunHost();
			DateTime built = File.GetLastWriteTime(FinalDll);
			RunHost();
			// An unchanged write time shows the second run reused the DLL.
			Assert.Equal(built, File.GetLastWriteTime(FinalDll));

			// Prefixes every output line so a rebuilt DLL is recognisable, then dates the template
			// a minute past the DLL.
			File.WriteAllText(Template, File.ReadAllText(Template).Replace("Console.WriteLine(", "Console.WriteLine(\"rebuilt \" + "));
			File.SetLastWriteTime(Template, built.AddMinutes(1));
			Assert.StartsWith("rebuilt DaylightRockCut_Above6m.GetLogicalNames", RunHost());
		}

		[Fact]
		public void TemplateThatDoesNotCompileGivesTheProxysError()
		{
			File.AppendAllText(Template, "not C#");

			Assert.Contains("Failed to compile assembly from source!", RunHost());
		}
	}
}
