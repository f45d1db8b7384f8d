/*
 * Test data: the fixtures whose cases the program lists in the tests.
 */
using NUnit.Framework;

namespace Sample
{
	/// <summary>
	/// Categories: Login and Remove are Fast, Logout is Slow, Add is Smoke, and Retry has none, so
	/// any include filters Retry.
	/// </summary>
	[TestFixture]
	public class LoginTests
	{
		[Test, Category("Fast")]
		public void Login() { }

		[Test, Category("Slow")]
		public void Logout() { }

		[TestCase(1)]
		[TestCase(2)]
		public void Retry(int count) { }

		[Test, Category("Fast"), Ignore("flaky")]
		public void Flaky() { }

		[Test, Explicit]
		public void Manual() { }

		[Test]
		public void NeedsData(int value) { }
	}

	[TestFixture]
	public class CartTests
	{
		[Test, Category("Smoke")]
		public void Add() { }

		[Test, Category("Fast")]
		public void Remove() { }
	}

	/// <summary>
	/// The fixture-level Ignore gives Draft the reason "Ignored: wip", although Draft has no
	/// attribute of its own.
	/// </summary>
	[TestFixture, Ignore("wip")]
	public class DraftTests
	{
		[Test]
		public void Draft() { }
	}
}
