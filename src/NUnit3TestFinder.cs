/*
 * Lists every test case in an assembly through the NUnit 3 engine and attaches to each a reason it
 * would not run. Find turns the category and fixture lists into an NUnit XML filter, explores the
 * assembly twice (once unfiltered, once filtered) and maps each unfiltered test-case node to a
 * TestMethod. The reason comes from the case's own run state first, then from its absence in the
 * filtered set. If both give nothing, it comes from the parent node's run state alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using NUnit;
using NUnit.Framework.Interfaces;
using NUnit.Engine;
using Xamarin.UITest.Shared.AssemblyAnalysis;

namespace Xamarin.UITest.Integration.NUnit3
{
	public class NUnit3TestFinder
	{
		private ITestEngine _engine;

		public NUnit3TestFinder()
		{
			_engine = new TestEngine();
		}

		public TestMethod[] Find(string assemblyFile, string[] fixtures, string[] includedCategories, string[] excludedCategories)
		{
			// Null lists become empty arrays, so the Any checks below need no null guards.
			includedCategories = includedCategories ?? new string[]{};
			excludedCategories = excludedCategories ?? new string[]{};
			fixtures = fixtures ?? new string[] {};

			var filterNode = XmlHelper.CreateTopLevelElement("filter");

			if (includedCategories.Any())
			{
				// All included categories share one or-group, so a case in any listed category
				// matches.
				var parent = XmlHelper.AddElement(filterNode, "and");
				var orNode = XmlHelper.AddElement(parent, "or");
				foreach (var includedCategory in includedCategories)
				{
					XmlHelper.AddElement(orNode, "cat").InnerText=includedCategory;	
				}
			}
			if (excludedCategories.Any())
			{
				foreach (var excludedCategory in excludedCategories)
				{
					// Each excluded category gets its own not element: exclude=A and exclude=B add
					// two not/cat children.
					var parent = XmlHelper.AddElement(filterNode, "not");
					XmlHelper.AddElement(parent, "cat").InnerText=excludedCategory;	
				}
			}
			if (fixtures.Any())
			{
				// Fixtures form a second or-group of test elements, one per fixture name.
				var parent = XmlHelper.AddElement(filterNode, "and");
				var orNode = XmlHelper.AddElement(parent, "or");
				foreach (var fixture in fixtures)
				{
					XmlHelper.AddElement(orNode, "test").InnerText=fixture;	
				}
			}

			using (var runner = _engine.GetRunner(new TestPackage(assemblyFile)))
			{
				// The empty filter yields every case, and the built filter yields only the
				// selected ones; the two sets are later compared by id.
				var exploreAll = runner.Explore(TestFilter.Empty);
				var exploreFiltered = runner.Explore(new TestFilter(filterNode.OuterXml));

				var allMethods = exploreAll.SelectNodes("descendant-or-self::test-case");
				var filteredResults = exploreFiltered.SelectNodes("descendant-or-self::test-case");

				return allMethods.Cast<XmlNode>().Select(x => CreateTestMethodFromNode(assemblyFile, x, filteredResults.Cast<XmlNode>())).ToArray();
			}
		}

		private static TestMethod CreateTestMethodFromNode(string assemblyFile, XmlNode node, IEnumerable<XmlNode> filteredResults)
		{
			var fullName = node.Attributes["fullname"].Value;
			var name = node.Attributes["name"].Value;

			// Drops the dot and the case name from the full name: fullname "A.B.Login" with name
			// "Login" gives "A.B".
			var testFixtureType = fullName.Substring(0, fullName.Length - 1 - name.Length);
			var excludeReason = GetExcludeReason(node, filteredResults);
			if (string.IsNullOrEmpty(excludeReason) && node.ParentNode != null)
			{
				// The parent is checked with a null filtered set, so only its run state counts; an
				// ignored fixture marks each of its cases as ignored.
				excludeReason = GetExcludeReason(node.ParentNode, null);
			}

			return new TestMethod(testFixtureType, name, fullName, Path.GetFileName(assemblyFile), excludeReason);
		}

		private static string GetExcludeReason(XmlNode node, IEnumerable<XmlNode> filteredResults)
		{
			string excludeReason = null;
			// Run states are tested in a fixed order and the first match wins; the filter check
			// runs only if none matches.
			if (node.Attributes["runstate"].Value == Enum.GetName(typeof(RunState), RunState.Ignored))
			{
				excludeReason = ExcludeReason(node, "Ignored");
			}
			else if (node.Attributes["runstate"].Value == Enum.GetName(typeof(RunState), RunState.Explicit))
			{
				excludeReason = ExcludeReason(node, "Explicit");
			}
			else if (node.Attributes["runstate"].Value == Enum.GetName(typeof(RunState), RunState.NotRunnable))
			{
				excludeReason = ExcludeReason(node, "NotRunnable");
			}
			else if (node.Attributes["runstate"].Value == Enum.GetName(typeof(RunState), RunState.Skipped))
			{
				excludeReason = ExcludeReason(node, "Skipped");
			}
			else if (filteredResults != null && !filteredResults.Any(y => y.Attributes["id"].Value == node.Attributes["id"].Value))
			{
				excludeReason = "Filtered.";
			}

			return excludeReason;
		}

		private static string ExcludeReason(XmlNode node, string runState)
		{
			var excludeReason = runState;
			// A reason that is present and not blank is appended: runstate "Ignored" with reason
			// "flaky" gives "Ignored: flaky".
			var reason = node.SelectSingleNode("properties/property[@name='_SKIPREASON']/@value");
			if (reason != null && !string.IsNullOrWhiteSpace(reason.Value))
			{
				excludeReason = $"{runState}: {reason.Value}";
			}
			return excludeReason;
		}
	}
}
