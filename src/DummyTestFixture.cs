/*
 * An empty NUnit test fixture with no tests or setup.
 */
using NUnit.Framework;

namespace Xamarin.UITest.Integration.NUnit3
{
	[TestFixture]
	public class DummyTestFixture
	{
	}
}
