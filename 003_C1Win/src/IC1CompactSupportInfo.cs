/*
 * Declares an internal contract that passes support information to implementers as one string.
 */
namespace C1.Win
{
	internal interface IC1CompactSupportInfo
	{
		void UpdateSupportInfo(string info);
	}
}
