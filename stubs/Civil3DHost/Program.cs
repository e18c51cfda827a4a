// Stand-in for Civil 3D, the host program (not rebuilt here): it does only the host's part,
// loading a subassembly DLL, creating the subassembly's class and calling its four methods.
// Usage: Civil3DHost.exe <subassembly DLL> <class name>
using System.Reflection;

namespace Civil3DHost
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			object subassembly = Assembly.LoadFrom(args[0]).CreateInstance(args[1]);

			foreach (string method in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
				subassembly.GetType().GetMethod(method).Invoke(subassembly, null);
		}
	}
}
