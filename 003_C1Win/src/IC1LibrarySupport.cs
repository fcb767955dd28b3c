/*
 * Declares an internal contract whose single method returns an Assembly to the caller.
 */
using System.Reflection;

namespace C1.Win
{
	internal interface IC1LibrarySupport
	{
		Assembly GetCallingAssembly();
	}
}
