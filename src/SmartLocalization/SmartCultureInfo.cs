namespace SmartLocalization
{
	/// <summary>
	/// A language that the game has texts for.
	/// </summary>
	public class SmartCultureInfo
	{
		public string languageCode;
		public string englishName;
		public string nativeName;

		public SmartCultureInfo(string languageCode, string englishName, string nativeName)
		{
			this.languageCode = languageCode;
			this.englishName = englishName;
			this.nativeName = nativeName;
		}
	}
}
