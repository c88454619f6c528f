/*
 * Hands out consecutive integers within a range and wraps back to the minimum after the maximum.
 * padlock is static, so all dispensers share one lock.
 */
namespace Fenrario.Trinity.Common.Utilities
{
	using System;

	/// <summary/>
	public class NumberDispenser
	{
		#region Fields

		private static readonly object padlock = new object();
		private int minInteger = int.MinValue;
		private int maxInteger = int.MaxValue;
		private int currentInteger = int.MinValue;

		#endregion

		public NumberDispenser()
		{
		}

		/// <summary/>
		public void SetRange(int minValue, int maxValue)
		{
			lock (padlock)
			{
				if (minValue > maxValue)
				{
					throw new ArgumentOutOfRangeException("minValue", string.Format("minValue ({0}) must be smaller than maxValue ({1})!", minValue, maxValue));
				}
				minInteger = minValue;
				maxInteger = maxValue;
				// NextInt increments before it returns, so minValue is handed out only after a
				// wrap. For example, SetRange(1, 3) yields 2, 3, 1, 2.
				currentInteger = minValue;
			}
		}

		/// <summary/>
		public int NextInt
		{
			get
			{
				lock (padlock)
				{
					currentInteger++;

					if (currentInteger > maxInteger)
					{
						currentInteger = minInteger;
					}

					return currentInteger;
				}
			}
		}
	}
}
