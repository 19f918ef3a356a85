using System;
using System.Text;
using Framework;

namespace Framework
{
	//-------------------------------------------------------------
	//!
	//!  Structure for storing a time in milliseconds.
	//!  This structure is an auxiliary class equivalent to DateTime
	//!  and TimeSpan, but with a simpler interface and only for
	//!  time intervals.
	//!
	public struct TTime
	{
		//-------------------------------------------------------------
		//!  Creates a new instance of TTime.
		//!  \param milliseconds The time in milliseconds
		//!    
		public TTime( int milliseconds)
		{
			mMilliseconds = milliseconds;
		}

		//-------------------------------------------------------------
		//!  Creates a new instance of TTime.
		//!  \param span The time in TimeSpan format
		//!    
		public TTime(TimeSpan span)
		{
			// Rounded to whole milliseconds; sub-millisecond precision is lost.
			mMilliseconds = CMathUtils.Round((float)span.TotalMilliseconds);
		}

		//-------------------------------------------------------------
		//!  Sets the time to zero.
		//!    
		public void Clear()
		{
			mMilliseconds = 0;
		}

		//-------------------------------------------------------------
		//!  Returns the time in TimeSpan format.
		//!  \returns The time in TimeSpan format
		//!    
		//!  
		public TimeSpan ToTimeSpan()
		{
			return TimeSpan.FromMilliseconds(mMilliseconds);
		}

		//-------------------------------------------------------------
		//!  Returns the time in milliseconds.
		//!  \returns The time in milliseconds
		//!    
		//!  
		public int ToMilliseconds()
		{
			return mMilliseconds;
		}

		//-------------------------------------------------------------
		//!  Returns the time rounded in whole seconds.
		//!  \returns The time in whole seconds
		//!    
		//!  
		public int ToIntSeconds()
		{
			// Integer division truncates towards zero, so 1999 ms gives 1 and -1500 ms gives -1.
			return mMilliseconds / 1000;
		}

		//-------------------------------------------------------------
		//!  Returns the time in seconds as a float.
		//!  \returns The time in seconds
		//!    
		//!  
		//!  
		public float ToFloatSeconds()
		{
			return mMilliseconds * 0.001f;
		}

		//-------------------------------------------------------------
		//!  Returns the time rounded in minutes, as in a stopwatch.
		//!  \returns The time in whole minutes
		//!  
		public int ToMinutes()
		{
			// Truncates, for example 125000 ms gives 2 minutes.
			return mMilliseconds / 60000;
		}

		//-------------------------------------------------------------
		//!  Returns the time broken apart in minutes, seconds and miliseconds.
		//!  \param minutes Out parameter with the rounded minutes
		//!  \param seconds Out parameter with the rounded seconds without minutes
		//!  \param milliSeconds Out parameter with the exact milliseconds without seconds
		//!  
		public void GetAsStopWatch( out int minutes, out int seconds, out int milliSeconds )
		{
			minutes = ToMinutes();
			seconds = ToIntSeconds()-(minutes*60);
			// For 125678 ms this gives 2 minutes, 5 seconds and 678 ms.
			milliSeconds = mMilliseconds-(ToIntSeconds()*1000);
		}

		//-------------------------------------------------------------
		//!  Puts the time into a string.
		//!  \param dest The string builder with the content of the string
		//!  \param firstChar The index of the first character to write
		//!  
		public void GetAsStopWatch( StringBuilder dest, int firstChar )
		{
			// Writes the fixed form "MM?SS?mmm" into an existing builder; positions 2 and 5 keep
			// their separators and the builder must already be at least firstChar+9 long.
			int minutes = ToMinutes();
			int seconds = ToIntSeconds()-(minutes*60);
			int ms = mMilliseconds-(ToIntSeconds()*1000);

			// Only two minute digits are written, so 100 minutes or more produce a character other
			// than a digit.
			dest[firstChar] = (char)('0'+(minutes/10));
			dest[firstChar+1] = (char)('0'+(minutes%10));

			dest[firstChar+3] = (char)('0'+(seconds/10));
			dest[firstChar+4] = (char)('0'+(seconds%10));

			dest[firstChar+6] = (char)('0'+(ms/100));
			dest[firstChar+7] = (char)('0'+(ms/10%10));
			dest[firstChar+8] = (char)('0'+(ms%10));
		}

		//-------------------------------------------------------------
		//!  Queries if the time contains zero value.
		//!  \returns True if the time represents zero
		//!  
		//!  
		public bool IsZero()
		{
			return mMilliseconds == 0;
		}

		//-------------------------------------------------------------
		//!  Queries if the time is negative.
		//!  \returns True if the time represents a negative value
		//!  
		//!  
		public bool IsNegative()
		{
			return mMilliseconds < 0;
		}

		//-------------------------------------------------------------
		//!  Queries if the time is positive.
		//!  \returns True if the time represents a positive value
		//!  
		//!  
		public bool IsPositive()
		{
			return mMilliseconds > 0;
		}

		//-------------------------------------------------------------
		//!  Operator + to calculate the addition of two instances of TTime.
		//!  \param time1 The first term of the addition
		//!  \param time2 The second term of the addition
		//!  \returns Returns a new instance with the result
		//!
		public static TTime operator +(TTime time1, TTime time2)
		{
			return new TTime( time1.mMilliseconds+time2.mMilliseconds );
		}

		//-------------------------------------------------------------
		//!  Operator - to calculate the substraction of two instances of TTime.
		//!  \param time1 The first term of the substraction (minuend)
		//!  \param time2 The second term of the substraction (subtrahend)
		//!  \returns Returns a new instance with the result
		//!
		public static TTime operator -(TTime time1, TTime time2)
		{
			return new TTime( time1.mMilliseconds-time2.mMilliseconds );
		}

		//-------------------------------------------------------------
		//!  Operator * to calculate a multiplication a TTime instance.
		//!  \param time The time to multiply
		//!  \param factor The factor used for multiply
		//!  \returns Returns a new instance with the result
		//!
		public static TTime operator *(TTime time, float factor)
		{
			// Scales and rounds to the nearest millisecond.
			return new TTime( CMathUtils.Round( time.mMilliseconds * factor ) );
		}

		//-------------------------------------------------------------
		//!  Operator / to calculate a division a TTime instance.
		//!  \param time The time to divide
		//!  \param div The divisor
		//!  \returns Returns a new instance with the result.
		//!
		//!  
		public static TTime operator /(TTime time, float div)
		{
			// Rounds the quotient to the nearest millisecond.
			return new TTime( CMathUtils.Round( time.mMilliseconds / div ) );
		}

		//-------------------------------------------------------------
		//!  Queries if a time is minor than other
		//!  \param time1 The first time
		//!  \param time2 The second time
		//!  \returns True if the first time is minor
		//!  
		//!  
		public static bool operator <(TTime time1, TTime time2)
		{
			return time1.mMilliseconds < time2.mMilliseconds;
		}

		//-------------------------------------------------------------
		//!  Queries if a time is minor or equal than other
		//!  \param time1 The first time
		//!  \param time2 The second time
		//!  \returns True if the first time is minor or equal
		//!  
		//!  
		public static bool operator <=(TTime time1, TTime time2)
		{
			return time1.mMilliseconds <= time2.mMilliseconds;
		}

		//-------------------------------------------------------------
		//!  Queries if a time is major than other
		//!  \param time1 The first time
		//!  \param time2 The second time
		//!  \returns True if the first time is major
		//!  
		//!  
		public static bool operator >(TTime time1, TTime time2)
		{
			return time1.mMilliseconds > time2.mMilliseconds;
		}

		//-------------------------------------------------------------
		//!  Queries if a time is major or equal than other
		//!  \param time1 The first time
		//!  \param time2 The second time
		//!  \returns True if the first time is major or equal
		//!  
		//!  
		public static bool operator >=(TTime time1, TTime time2)
		{
			return time1.mMilliseconds >= time2.mMilliseconds;
		}

		//-------------------------------------------------------------
		//!  Calculates the minimum between two times.
		//!  \param time1 The first time
		//!  \param time2 The second time
		//!  \returns The minor of two times
		//!  
		//!  
		public static TTime Min(TTime time1, TTime time2)
		{
			// When equal, the first argument is returned.
			if (time1.mMilliseconds > time2.mMilliseconds) { return time2; }
			return time1;
		}

		//-------------------------------------------------------------
		//!  Calculates the maximum between two times.
		//!  \param time1 The first time
		//!  \param time2 The second time
		//!  \returns The greater of two times
		//!  
		//!  
		public static TTime Max(TTime time1, TTime time2)
		{
			// When equal, the first argument is returned.
			if (time1.mMilliseconds < time2.mMilliseconds) { return time2; }
			return time1;
		}

		int mMilliseconds;
	};
}
