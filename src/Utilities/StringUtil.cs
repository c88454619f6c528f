/*
 * String helpers that pull time parts out of text with a regex and truncate strings.
 */
namespace Fenrario.Trinity.Common.Utilities
{
	using System.Text.RegularExpressions;

	/// <summary/>
	public static class StringUtil
	{
		/// <summary/>
		public static string[] GetTimePartsFromDateTimeString(string input)
		{
			Match m = Regex.Match(input, @"(?<Hours>\d{2})\:{1}(?<Minutes>\d{2}):?(?<Seconds>\d{2})?\.?(?<Milliseconds>\d+)?");
			// The array is sized by group count even when nothing matches, so no match gives five
			// nulls. Otherwise "12:34" gives the whole match, then Hours, Minutes, Seconds and
			// Milliseconds: "12:34", "12", "34", "", "".
			string[] parts = new string[m.Groups.Count];
			int i = 0;
			if (m.Success)
			{
				foreach (Group g in m.Groups)
				{
					parts[i++] = g.Value;
				}
			}
			return parts;
		}

		/// <summary/>
		public static string Truncate(string source, int length)
		{
			if (source.Length > length)
			{
				source = source.Substring(0, length);
			}
			return source;
		}
	}
}
