/*
 * Lets a string key call TR._ as an extension method, written key._().
 */
namespace GartaLin.Utils
{
	public static class TranslationExtensions
	{
		public static string _(this string key)
		{
			return TR._(key);
		}
	}
}
