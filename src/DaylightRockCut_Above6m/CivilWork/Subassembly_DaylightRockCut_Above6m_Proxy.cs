using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace Subassembly
{
	//This class is just the template for the final proxy DLL, do not make changes on this file

	///<summary>
	/// This is class is used as template for generating a proxy file
	///</summary>
	internal class DaylightRockCut_Above6m
	{
		// This is the object instantiated from the final DLL, and will be used when executing the methods
		private static object _subassemblyProxy = null;

		// These are the delegates (delegate is like a function pointer) to the methods in the final DLL,
		// the final DLL only exposes below four public methods
		private static MethodInfo _DrawMethod = null;
		private static MethodInfo _GetLogicalNamesMethod = null;
		private static MethodInfo _GetInputParametersMethod = null;
		private static MethodInfo _GetOutputParametersMethod = null;

		/// <summary>
		/// This runs once, before the first use of the class.
		/// </summary>
		static DaylightRockCut_Above6m()
		{
			// Find the final dll file
			string finalDllFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// The final DLL sits beside this assembly, while the template is looked for beside the
			// host executable, so the two folders can differ.
			finalDllFile = Path.Combine(finalDllFile, "4882caf93494493cb4c9b96681b8938f_Proxy.dll");

			// Check whether have proxy file template in build-in folder or not
			string executableFolder = Path.GetDirectoryName(Application.ExecutablePath);
			string templateFilePath = Path.Combine(executableFolder, "ProxyDllTemplate.tpl");

			bool needRebuild = false;

			// A rebuild happens when the DLL is missing or when the template's write time is newer
			// than the DLL's.
			if (!File.Exists(finalDllFile))
			{
				// The final dll does not exist yet
				needRebuild = true;
			}
			else if (File.Exists(templateFilePath))
			{
				// Rebuild when the template is newer than the final dll
				if (File.GetLastWriteTime(finalDllFile) < File.GetLastWriteTime(templateFilePath))
					needRebuild = true;
			}
			else
			{
				return;
			}

			if (needRebuild)
			{
				// Using the template to build the assembly

				string sourceCodes = File.ReadAllText(templateFilePath);
				// Replace matches these placeholders exactly and case-sensitively, and any
				// placeholder left unmatched stays in the compiled source.
				sourceCodes = sourceCodes.Replace("%SubassemblyClassName_Proxy%", "DaylightRockCut_Above6m");
				sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", @"4882caf93494493cb4c9b96681b8938f");
				sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.5.131.0");

				string[] asmbFiles = new string[] { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll", };

				// The default dll
				if (File.Exists(finalDllFile))
					File.Delete(finalDllFile);

				// Buil a dll file base on the template file
				CompileCodes(sourceCodes, asmbFiles, finalDllFile);
			}

			// Load all methods after got the final dll file
			InitializeMethods(finalDllFile);
		}


		///<summary>
		/// Will search the final dll in current folder and all loaded methods for further use
		/// Please note, in the final DLL, the namespace under "Autodesk.SubassemblyComposer.CivilRuntime" are necessary,
		/// Because AECC will search the name "Autodesk.SubassemblyComposer.CivilRuntime.DaylightRockCut_Above6m" when calling the subassembly dll.
		///</summary>
		private static void InitializeMethods(string dllFile)
		{
			try
			{
				Assembly asmb = Assembly.LoadFrom(dllFile);
				// Passing true makes a missing type throw, so it ends in the catch below rather
				// than returning null.
				Type type = asmb.GetType("Autodesk.SubassemblyComposer.CivilRuntime.DaylightRockCut_Above6m", true);

				// GetMethod looks up public methods by name only, so an overload of any of these
				// four would raise an ambiguity error.
				_DrawMethod = type.GetMethod("Draw");
				_GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
				_GetInputParametersMethod = type.GetMethod("GetInputParameters");
				_GetOutputParametersMethod = type.GetMethod("GetOutputParameters");

				// Create an instance of the type with parameterless constructor, this instance will be used to call above methods
				_subassemblyProxy = Activator.CreateInstance(type);
			}
			catch (Exception)
			{
				// Do nothing
			}
		}


		///<summary>
		/// Build a DLL on-fly
		/// sourceCodes - shall be plain string 
		/// assembliesReferenced - shall be assembly file names, such as "System.dll", "Microsoft.CSharp.dll"
		/// outputDLLPath - where to save the final DLL
		///</summary>
		private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
		{
			// The third argument turns on debug information, and GenerateExecutable set to false
			// makes the output a library.
			System.CodeDom.Compiler.CompilerParameters compilerParams = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
			compilerParams.GenerateExecutable = false;

			using (Microsoft.CSharp.CSharpCodeProvider compiler = new Microsoft.CSharp.CSharpCodeProvider())
			{
				System.CodeDom.Compiler.CompilerResults results = compiler.CompileAssemblyFromSource(compilerParams, sourceCodes);

				if (results.Errors.HasErrors)
				{
					throw new ApplicationException("Failed to compile assembly from source!" + results.Errors.ToString());
				}
			}
		}


		/// <summary>
		/// The target methods are invoked with no arguments, so they must take none, and exceptions
		/// they throw arrive wrapped in TargetInvocationException.
		/// </summary>
		public void Draw()
		{
			// 0 - Draw
			_DrawMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetLogicalNames()
		{
			// 1 - GetLogicalNames
			_GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetOutputParameters()
		{
			// 2 - GetOutputParameters
			_GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetInputParameters()
		{
			// 3 - GetInputParameters
			_GetInputParametersMethod.Invoke(_subassemblyProxy, null);
		}

	}
}
