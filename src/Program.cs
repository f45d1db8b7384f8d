/*
 * Parses the command line, passes the first argument as the assembly path, with the fixture and
 * category lists, to NUnit3TestFinder, and prints the found cases as indented JSON before exiting
 * with code 0.
 */
using System;
using DocoptNet;
using Xamarin.UITest.Integration.Shared;
using Newtonsoft.Json;
using Xamarin.UITest.Shared.AssemblyAnalysis;

namespace Xamarin.UITest.Integration.NUnit3
{
	class Program
	{
		static void Main(string[] args)
		{
			try
			{
				var analysisArgs = new NUnitAnalysisArgs(args);

				var finder = new NUnit3TestFinder();
				Console.WriteLine(JsonConvert.SerializeObject(finder.Find(args[0], analysisArgs.Fixtures, analysisArgs.IncludedCategories, analysisArgs.ExcludedCategories), Formatting.Indented));
				Environment.Exit(0);
			}
			catch (DocoptInputErrorException)
			{
				// On a docopt input error only this usage text is printed.
				Console.WriteLine("Usage: my_program <assembly-file> [ --include=<nunit-category> | --exclude=<nunit-category> | --fixture=<fixture> ] ...");
			}
		}
	}
}
