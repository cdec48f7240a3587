/*
 * Holds render counters and timing in static fields shared by every caller. StartTime must be set
 * before FinishTime, which works out the elapsed time.
 */
using System;

namespace BraleLor
{
	/// <summary>
	/// Summary description for Stats.
	/// </summary>
	public struct Stats
	{
		public static int NumberOfRaysTraced;
		public static int NumberOfLinesTraced;
		public static int NumberOfPixels;
		public static int TotalLines;
		private static DateTime m_startTime;
		private static DateTime m_endTime;
		private static TimeSpan m_elapsedTime;

		public static DateTime StartTime
		{
			get {return m_startTime;}
			set {m_startTime = value;}
		}
		public static DateTime FinishTime
		{
			get {return m_endTime;}
			set 
			{
				m_endTime = value;
				// Elapsed time is computed only here, so it uses whatever StartTime held at this
				// moment.
				m_elapsedTime = m_endTime - m_startTime;
			}
		}
		public static TimeSpan ElapsedTime
		{
			get {return m_elapsedTime;}
		}
		public static float RaysPerSecond
		{
			// A zero elapsed time gives infinity or NaN under float division.
			get {return NumberOfRaysTraced / (float)ElapsedTime.TotalSeconds;}
		}

		public static void Reset()
		{
			// Only these three counters are reset. NumberOfPixels and the times keep their values.
			NumberOfRaysTraced = NumberOfLinesTraced = TotalLines = 0;
		}
	}
}
