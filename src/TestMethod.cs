/*
 * One test case found in an assembly, with the reason it would not run (null when it would).
 */
namespace Xamarin.UITest.Shared.AssemblyAnalysis
{
	public class TestMethod
	{
		public TestMethod(string fixtureType, string name, string fullName, string assemblyFileName, string excludeReason)
		{
			FixtureType = fixtureType;
			Name = name;
			FullName = fullName;
			AssemblyFileName = assemblyFileName;
			ExcludeReason = excludeReason;
		}

		public string FixtureType { get; }
		public string Name { get; }
		public string FullName { get; }
		public string AssemblyFileName { get; }
		public string ExcludeReason { get; }
	}
}
