/*
 * Reads the arguments of the usage line
 * <assembly-file> [ --include=<nunit-category> | --exclude=<nunit-category> | --fixture=<fixture> ] ...
 * into the fixture and category lists; anything else throws DocoptInputErrorException.
 */
using System.Collections.Generic;
using DocoptNet;

namespace Xamarin.UITest.Integration.Shared
{
	public class NUnitAnalysisArgs
	{
		/// <summary>
		/// Reads args[0] as the assembly file, which this class does not keep, and reads each later
		/// argument as key=value with one of three keys. For example, "--include=Fast" has '=' at
		/// index 9, so the key is "--include" and "Fast" is added to the included list. Repeated
		/// keys add values in order, and duplicates are kept.
		/// </summary>
		public NUnitAnalysisArgs(string[] args)
		{
			// If the arguments are empty, or the first one looks like an option, there is no
			// assembly file, so the usage error is thrown.
			if (args.Length == 0 || args[0].StartsWith("-"))
			{
				throw new DocoptInputErrorException();
			}

			var fixtures = new List<string>();
			var includedCategories = new List<string>();
			var excludedCategories = new List<string>();
			for (var i = 1; i < args.Length; i++)
			{
				var split = args[i].IndexOf('=');
				// An argument with no '=' gives split -1, which leaves list null and leads to the
				// throw below.
				var list = split < 0 ? null : args[i].Substring(0, split) switch
				{
					"--include" => includedCategories,
					"--exclude" => excludedCategories,
					"--fixture" => fixtures,
					_ => null
				};
				// Rejects both unknown keys and empty values: for "--fixture=", split is 9, which
				// equals Length - 1.
				if (list == null || split == args[i].Length - 1)
				{
					throw new DocoptInputErrorException();
				}
				list.Add(args[i].Substring(split + 1));
			}

			Fixtures = fixtures.ToArray();
			IncludedCategories = includedCategories.ToArray();
			ExcludedCategories = excludedCategories.ToArray();
		}

		public string[] Fixtures { get; }
		public string[] IncludedCategories { get; }
		public string[] ExcludedCategories { get; }
	}
}
