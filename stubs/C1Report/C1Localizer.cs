// Stand-in for the component maker's string localizer (C1.Util.Localization.C1Localizer): it holds
// no translations, so every text is shown as given.
namespace C1.Util.Localization
{
	public static class C1Localizer
	{
		public static string GetString(string text)
		{
			return text;
		}
	}
}
