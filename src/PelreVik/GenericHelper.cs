using System;
using System.Collections.Generic;

namespace PelreVik
{
	public static class GenericHelper
	{
		public static long Ticks2Secs( long ticks )
		{
			return ticks / TimeSpan.TicksPerSecond;
		}

		// A two-entry config list read as its [key, value] pair.
		public static int[] GetKeyValue( List<int> kv )
		{
			return new int[] { kv[0], kv[1] };
		}

		// The value at a level: base at level 1, times mul for each level above it.
		public static double GetMulValue( double base_value, double mul, int level )
		{
			return base_value * Math.Pow( mul, level - 1 );
		}
	}
}
