/*
 * Ordinal string equality, exact or case-insensitive; two nulls are equal, null and a string
 * unequal.
 */
namespace com.quavanex.enovfederationaccess.enovfedeutils
{
	// string comparisons that take null
	public static class StringUtils
	{
		public static bool equals(string a, string b) => string.Equals(a, b);

		public static bool equalsIgnoreCase(string a, string b) => string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase);
	}
}
