/*
 * String helpers for parsed text. ToVector2 drops the first and last characters and reads the two
 * comma-separated parts as floats; ToFloat reads one number from level data. Between returns the
 * text between the first occurrences of two markers, and can trim it.
 */
using UnityEngine;

/// <summary>
/// Converts a compound string from xml to vector2.
/// </summary>
public static class Extensions
{
	public static Vector2 ToVector2 (this string mystring)
	{
		// "(1.5,2)" becomes "1.5,2" and then (1.5, 2). float.Parse reads a dot as the decimal
		// point under every culture, and input with fewer than two parts throws.
		string aux = mystring.Substring(1, mystring.Length-2);
		string[] tempString = aux.Split(',');
		
		return new Vector2(float.Parse(tempString[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(tempString[1], System.Globalization.CultureInfo.InvariantCulture));
	}
	
	/// <summary>
	/// Reads a number from level data, with a dot or a comma as the decimal point, the same under
	/// every culture. Null gives 0.
	/// </summary>
	public static float ToFloat (this string mystring)
	{
		return System.Convert.ToSingle(mystring?.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// Get sudstring between start and end.
	/// </summary>
	/// <returns>
	/// The between.
	/// </returns>
	/// <param name='mystring'>
	/// The string in which search the substring.
	/// </param>
	/// <param name='start'>
	/// The starting point.
	/// </param>
	/// <param name='end'>
	/// The ending point.
	/// </param>
	/// <param name='removeWhite'>
	/// Remove White spaces from the result.
	/// </param>
	public static string Between(this string mystring, string start, string end, bool removeWhite)
	{
		// The start position skips the marker plus one more character. For "<k>=5</k>" with
		// markers "<k>" and "</k>", start is 0+3+1 = 4 and length is (5-0)-3-1 = 1, giving "5".
		// The end marker must come after the start marker.
		string aux = mystring.Substring(mystring.IndexOf(start)+start.Length + 1, (mystring.IndexOf(end) - mystring.IndexOf(start)) - start.Length - 1);
		
		if(removeWhite)
			return aux.Trim();
		else
			return aux;
	}
	
	/// <summary>
	/// Get sudstring between start and end.
	/// </summary>
	/// <returns>
	/// The substring.
	/// </returns>
	/// <param name='mystring'>
	/// The string in which search the substring.
	/// </param>
	/// <param name='start'>
	/// The starting point.
	/// </param>
	/// <param name='end'>
	/// Ending point.
	/// </param>
	public static string Between(this string mystring, string start, string end)
	{
		return Between(mystring, start, end, false);
	}
}
