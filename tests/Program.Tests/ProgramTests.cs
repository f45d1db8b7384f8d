/*
 * Starts the built program on the sample assembly, as a user does, and checks the JSON it prints.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace Program.Tests
{
	/// <summary>
	/// Runs Program.dll and Sample.dll by bare file name from the test directory, so both must sit
	/// next to the test assembly.
	/// </summary>
	[TestFixture]
	public class ProgramTests
	{
		private const string Usage = "Usage: my_program <assembly-file> [ --include=<nunit-category> | --exclude=<nunit-category> | --fixture=<fixture> ] ...";

		/// <summary>
		/// Reads all of standard output before WaitForExit, so a full pipe cannot block the child
		/// process. Exit code 0 is required even for bad arguments.
		/// </summary>
		private static string Run(params string[] args)
		{
			var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = TestContext.CurrentContext.TestDirectory };
			startInfo.ArgumentList.Add("Program.dll");
			foreach (var arg in args)
			{
				startInfo.ArgumentList.Add(arg);
			}
			using (var process = Process.Start(startInfo))
			{
				var output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.That(process.ExitCode, Is.EqualTo(0));
				return output;
			}
		}

		// Maps each case's full name to its exclude reason.
		private static JObject Reasons(params string[] options)
		{
			// Puts "Sample.dll" first, so the options never take the assembly position.
			var cases = JArray.Parse(Run(new[] { "Sample.dll" }.Concat(options).ToArray()));
			return new JObject(cases.Select(x => new JProperty((string)x["FullName"], x["ExcludeReason"])));
		}

		[Test]
		public void ListsEveryCase()
		{
			var cases = JArray.Parse(Run("Sample.dll"));

			Assert.That(cases.Select(x => (string)x["FullName"]), Is.EquivalentTo(new[]
			{
				"Sample.LoginTests.Login", "Sample.LoginTests.Logout", "Sample.LoginTests.Retry(1)", "Sample.LoginTests.Retry(2)",
				"Sample.LoginTests.Flaky", "Sample.LoginTests.Manual", "Sample.LoginTests.NeedsData",
				"Sample.CartTests.Add", "Sample.CartTests.Remove", "Sample.DraftTests.Draft"
			}));
			// Retry(2) shows that a parameterised case's Name includes its arguments, FixtureType
			// is the class's full name, AssemblyFileName is the file name as passed, and a
			// runnable case's reason is JSON null.
			var retry = cases.Single(x => (string)x["FullName"] == "Sample.LoginTests.Retry(2)");
			Assert.That((string)retry["FixtureType"], Is.EqualTo("Sample.LoginTests"));
			Assert.That((string)retry["Name"], Is.EqualTo("Retry(2)"));
			Assert.That((string)retry["AssemblyFileName"], Is.EqualTo("Sample.dll"));
			Assert.That(retry["ExcludeReason"].Type, Is.EqualTo(JTokenType.Null));
		}

		[Test]
		public void IncludeRunsCasesInAnyListedCategory()
		{
			// Listed categories combine as "any": Login (Fast) and Add (Smoke) run. Logout (Slow)
			// and Retry, which has no category, come out as "Filtered.".
			var reasons = Reasons("--include=Fast", "--include=Smoke");

			Assert.That((string)reasons["Sample.LoginTests.Login"], Is.Null);
			Assert.That((string)reasons["Sample.CartTests.Add"], Is.Null);
			Assert.That((string)reasons["Sample.LoginTests.Logout"], Is.EqualTo("Filtered."));
			Assert.That((string)reasons["Sample.LoginTests.Retry(1)"], Is.EqualTo("Filtered."));
		}

		[Test]
		public void ExcludeFiltersCasesInEachListedCategory()
		{
			// A case in either excluded category is filtered, while cases outside both categories,
			// including uncategorised Retry, keep a null reason.
			var reasons = Reasons("--exclude=Fast", "--exclude=Smoke");

			Assert.That((string)reasons["Sample.LoginTests.Login"], Is.EqualTo("Filtered."));
			Assert.That((string)reasons["Sample.CartTests.Add"], Is.EqualTo("Filtered."));
			Assert.That((string)reasons["Sample.LoginTests.Logout"], Is.Null);
			Assert.That((string)reasons["Sample.LoginTests.Retry(1)"], Is.Null);
		}

		[Test]
		public void FixtureFiltersCasesOutsideIt()
		{
			var reasons = Reasons("--fixture=Sample.CartTests");
			Assert.That((string)reasons["Sample.CartTests.Add"], Is.Null);
			Assert.That((string)reasons["Sample.LoginTests.Login"], Is.EqualTo("Filtered."));

			// Fixture and category filters must both pass. Remove (Fast, CartTests) runs, Add
			// fails the category, and Login fails the fixture.
			reasons = Reasons("--fixture=Sample.CartTests", "--include=Fast");
			Assert.That((string)reasons["Sample.CartTests.Remove"], Is.Null);
			Assert.That((string)reasons["Sample.CartTests.Add"], Is.EqualTo("Filtered."));
			Assert.That((string)reasons["Sample.LoginTests.Login"], Is.EqualTo("Filtered."));
		}

		[Test]
		public void RunStatesGiveTheirReasons()
		{
			var reasons = Reasons();
			Assert.That((string)reasons["Sample.LoginTests.Flaky"], Is.EqualTo("Ignored: flaky"));
			Assert.That((string)reasons["Sample.LoginTests.Manual"], Is.EqualTo("Explicit"));
			// NeedsData takes a parameter but has no data, so only the prefix is fixed and some
			// message text must follow it.
			Assert.That((string)reasons["Sample.LoginTests.NeedsData"], Does.StartWith("NotRunnable: ").And.Length.GreaterThan("NotRunnable: ".Length));
			Assert.That((string)reasons["Sample.DraftTests.Draft"], Is.EqualTo("Ignored: wip"));

			// A run-state reason takes priority over filtering: Flaky is in Fast yet still reports
			// "Ignored: flaky", not "Filtered.".
			reasons = Reasons("--exclude=Fast");
			Assert.That((string)reasons["Sample.LoginTests.Flaky"], Is.EqualTo("Ignored: flaky"));
		}

		[Test]
		public void WrongArgumentsPrintTheUsageLine()
		{
			// Trim drops the trailing newline. Both a missing assembly and an unknown option
			// produce the usage line.
			Assert.That(Run().Trim(), Is.EqualTo(Usage));
			Assert.That(Run("Sample.dll", "--bogus").Trim(), Is.EqualTo(Usage));
		}
	}
}
