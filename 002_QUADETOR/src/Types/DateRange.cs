/*
 * Represents a closed interval between two DateTime values, with union, containment, overlap and
 * time-zone conversions. Only Sort enforces DateMin <= DateMax, and the three-argument constructor
 * calls it on request; inRange and Intersects assume ordered ranges.
 */
using System;

namespace QUADETOR.Types
{
	public class DateRange
	{
		public DateTime DateMin;
		public DateTime DateMax;
		
		public DateRange()
		{
		}

		public DateRange(DateTime minDate, DateTime maxDate)
		{
			this.DateMin = minDate;
			this.DateMax = maxDate;
		}
		
		public DateRange(DateTime minDate, DateTime maxDate, bool sort)
		{
			this.DateMin = minDate;
			this.DateMax = maxDate;
			if (sort)
				this.Sort();
		}
		
		/// <summary>
		/// Null acts as an empty operand; otherwise the result spans the earliest minimum and the
		/// latest maximum, so 1-3 plus 5-7 gives 1-7, gap included.
		/// </summary>
		public static DateRange operator + (DateRange d1, DateRange d2)
		{
			if (d1 == null)
				return d2;
			if (d2 == null)
				return d1;
			
			DateRange result = new DateRange();
			result.DateMin = (d1.DateMin < d2.DateMin) ? (d1.DateMin) : (d2.DateMin);
			result.DateMax = (d1.DateMax > d2.DateMax) ? (d1.DateMax) : (d2.DateMax);
			return result;
		}
		
		public bool inRange(DateTime time)
		{
			// Both ends are inclusive.
			return (time >= this.DateMin) && (time <= this.DateMax);
		}
		
		public override string ToString()
		{
			return this.DateMin.ToString() + " - " + this.DateMax.ToString();
		}

		public string ToString(string format, bool ConvertToLocal)
		{
			if (ConvertToLocal)
			{
				DateTime d1 = this.DateMin.ToLocalTime();
				return d1.ToString(format) + " - " + this.DateMax.ToLocalTime().ToString(format);
			}

			return this.DateMin.ToString(format) + " - " + this.DateMax.ToString(format);
		}
		
		public void Sort()
		{
			if (this.DateMin > this.DateMax)
			{
				DateTime t = this.DateMin;
				this.DateMin = this.DateMax;
				this.DateMax = t;
			}
		}
		
		public bool Intersects (DateRange range)
		{
			if (range == null)
				return false;
			
			// Ranges that touch at a single instant count as intersecting, because inRange
			// includes its ends.
			return (this.inRange(range.DateMin) || 
			        this.inRange(range.DateMax) || 
			        range.inRange(this.DateMin) || 
			        range.inRange(this.DateMax));
		}

		public TimeSpan timeSpan
		{
			get
			{
				return this.DateMax - this.DateMin;
			}
		}
		
		public static DateRange GetCorrect (DateRange range)
		{
			if (range == null)
				return null;

			// A range from DateTime.MinValue to DateTime.MaxValue means no limit and yields null;
			// otherwise the passed instance is converted in place and returned.
			if (range.DateMin == DateTime.MinValue && range.DateMax == DateTime.MaxValue)
				return null;
			
			//даты, приходящие от GraphCtrl имеют тип Kind "Unspecified"
			//преобразуем их в "сервреное время"
			range.DateMin = QUADETOR.Types.QUADETORTime.QuadetorDateTimeToSqlTime(range.DateMin);
			range.DateMax = QUADETOR.Types.QUADETORTime.QuadetorDateTimeToSqlTime(range.DateMax);
			return range;

		}
		
		public DateRange ToLocal()
		{
			return new DateRange(this.DateMin.ToLocalTime(), this.DateMax.ToLocalTime());
		}

		public DateRange ToUniversal()
		{
			return new DateRange(this.DateMin.ToUniversalTime(), this.DateMax.ToUniversalTime());
		}
	}
}
