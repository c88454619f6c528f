/*
 * Parses period definitions made of two formulas joined by ';'. Each formula is applied through
 * the AddTrinityFormula extension: the first to today's StartOfDay, the second to today's
 * EndOfDay. The resulting dates can be printed back as a definition, and second counts can be
 * turned into short duration text.
 */
namespace Fenrario.Trinity.Common.Utilities
{
	using System;

	using Fenrario.Trinity.Common.Utilities.Extensions;

	/// <summary/>
	public static class DateTimeUtil
	{

		#region Constants

		private const string PERIOD_DELIMITER = ";";

		private const long SECS_PR_MINUTE = 60;
		private const long SECS_PR_HOUR = SECS_PR_MINUTE * 60;
		private const long SECS_PR_DAY = SECS_PR_HOUR * 24;

		private const string DAYS_SHORT = "d";
		private const string HOURS_SHORT = "h";
		private const string MINUTES_SHORT = "m";
		private const string SECONDS_SHORT = "s";

		#endregion

		#region Methods

		/// <summary/>
		public static string GetPeriodAsString(string periodDefinition)
		{
			DateTime fromDateTime;
			DateTime toDateTime;

			// Turns the formulas into concrete dates and then renders them as ToTrinityDateString
			// text joined by ';'.
			DateTimeUtil.GetPeriod(periodDefinition, out fromDateTime, out toDateTime);

			return GetPeriodDefinition(fromDateTime, toDateTime);
		}

		/// <summary/>
		public static string GetPeriodDefinition(DateTime fromDateTime, DateTime toDateTime)
		{
			return
				fromDateTime.ToTrinityDateString()
				+ PERIOD_DELIMITER +
				toDateTime.ToTrinityDateString();
		}

		/// <summary/>
		public static void GetPeriod(
			string periodDefinition, out DateTime fromDateTime, out DateTime toDateTime)
		{
			// Asserting the periodDefinition is in the format "abc;def" so there only allowed to be 1 ";" seperating the toDateTime and fromDateTime
			if (periodDefinition.Replace(PERIOD_DELIMITER, string.Empty).Length != periodDefinition.Length - PERIOD_DELIMITER.Length)
			{
				// Removing the delimiter must shorten the string by exactly one character. So
				// "a;b" passes, while "ab" or "a;b;c" throw here.
				throw new ArgumentException(
					string.Format("Cannot parse period string \"{0}\". Period definition string must be of the format: \"FromDateFormula{1}ToDateFormula\". Example: \"-1d{1}+1d\" = from yesterday to tomorrow", periodDefinition, PERIOD_DELIMITER),
					"periodDefinition");
			}

			// An empty side such as ";+1d" passes the check above and fails below as a formula
			// with a FormatException.
			string[] periodSplitPeriodFormulas = periodDefinition.Split(PERIOD_DELIMITER.ToCharArray(), StringSplitOptions.None);

			string firstPeriodFormula = periodSplitPeriodFormulas[0];
			string secondPeriodFormula = periodSplitPeriodFormulas[1];

			// Both bounds come from today, so the same definition gives different dates on
			// different days.
			fromDateTime = DateTime.Today.StartOfDay();
			toDateTime = DateTime.Today.EndOfDay();

			fromDateTime = fromDateTime.AddTrinityFormula(firstPeriodFormula);
			toDateTime = toDateTime.AddTrinityFormula(secondPeriodFormula);
		}

		/// <summary/>
		public static DateTime GetDateTimeCast(object objVal, DateTime defaultValue)
		{
			if (objVal == null || objVal == DBNull.Value)
			{
				return defaultValue;
			}
			else
			{
				// Any other value that is not a boxed DateTime throws InvalidCastException.
				return (DateTime)objVal;
			}
		}

		/// <summary/>
		public static string ConvertSecondsToDurationString(long durationSeconds)
		{
			string s = "";
			long remSecs;
			long whole;
			long tSecs;
			// Splits the seconds into days, hours, minutes and seconds and leaves out zero units.
			// For example, 90061 gives "1d 1h 1m 1s" and 3600 gives "1h " with a trailing space.
			// Zero, and any negative input, fall through to "0s".
			remSecs = durationSeconds % SECS_PR_DAY;
			whole = (durationSeconds / SECS_PR_DAY);

			if (whole > 0)
			{
				s = s + whole + DAYS_SHORT + " ";
			}

			tSecs = remSecs / SECS_PR_HOUR;
			remSecs = remSecs % SECS_PR_HOUR;
			if (tSecs > 0)
			{
				s = s + tSecs + HOURS_SHORT + " ";
			}

			tSecs = remSecs / SECS_PR_MINUTE;
			remSecs = remSecs % SECS_PR_MINUTE;
			if (tSecs > 0)
			{
				s = s + tSecs + MINUTES_SHORT + " ";
			}

			tSecs = remSecs;
			if (tSecs > 0)
			{
				s = s + tSecs + SECONDS_SHORT;
			}

			if (s == string.Empty)
			{
				s = "0" + SECONDS_SHORT;
			}

			return s;
		}

		#endregion
	}
}
