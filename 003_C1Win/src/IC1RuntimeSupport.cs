/*
 * Declares an internal contract whose single method returns support information as a string.
 */
namespace C1.Win
{
	internal interface IC1RuntimeSupport
	{
		string GetRuntimeSupportInfo();
	}
}
