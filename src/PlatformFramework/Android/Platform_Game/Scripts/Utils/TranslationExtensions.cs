namespace GartaLin.Utils
{
	// `"key"._()`: the text of a translation key in the selected language (the key itself when it has none).
	public static class TranslationExtensions
	{
		public static string _(this string key)
		{
			return TR._(key);
		}
	}
}
