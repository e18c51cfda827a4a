// Stand-in for Civil 3D's ProxyDllTemplate.tpl: in Civil 3D the class runs the subassembly's workflow,
// here each method only reports the call, with the names the proxy substitutes.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
	public class %SubassemblyClassName_Proxy%
	{
		public void Draw() { Report("Draw"); }
		public void GetLogicalNames() { Report("GetLogicalNames"); }
		public void GetInputParameters() { Report("GetInputParameters"); }
		public void GetOutputParameters() { Report("GetOutputParameters"); }

		private void Report(string method)
		{
			System.Console.WriteLine("%SubassemblyClassName_Proxy%." + method + " %XamlFileName_Proxy% %Version_Proxy%");
		}
	}
}
