/*
 * Stand-in for docopt.net, which no package registry here serves: only the exception type that
 * Program catches when the arguments do not fit its usage line.
 */
using System;

namespace DocoptNet
{
	public class DocoptInputErrorException : Exception
	{
	}
}
