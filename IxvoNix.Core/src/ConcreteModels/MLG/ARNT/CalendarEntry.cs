/*
 * Models one ARNT calendar entry, whose time of day is snapped to five-minute steps.
 * TotalFiveMinutesSpans packs Day and Time into one count of five-minute spans, 288 per day, and
 * can unpack such a count again, so the two private helpers are inverses for in-range values.
 */
using System;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
	public class CalendarEntry : ObservableModel
	{
		private DateTime time;

		private int bank;

		private CalendarEnums.MONTH month;

		private CalendarEnums.DAY_OF_THE_WEEK dayOfWeek = CalendarEnums.DAY_OF_THE_WEEK.MONDAY;

		private int day = 1;

		private CalendarEnums.COIL_MEASUREMENT_TYPE coilMeasurementType;

		private int targetVoltage;

		public DateTime Time
		{
			get
			{
				return time;
			}
			set
			{
				// The date part and seconds are dropped: 10:13 becomes 01-01-0001 10:15, while
				// 10:58 rounds to minute 60, which becomes 0 with the hour left at 10.
				DateTime dateTime = ConvertToMultiplesOfFive(value);
				SetProperty(ref time, dateTime, "Time");
			}
		}

		public int Bank
		{
			get
			{
				return bank;
			}
			set
			{
				SetProperty(ref bank, value, "Bank");
			}
		}

		public CalendarEnums.MONTH Month
		{
			get
			{
				return month;
			}
			set
			{
				SetProperty(ref month, value, "Month");
			}
		}

		public CalendarEnums.DAY_OF_THE_WEEK DayOfWeek
		{
			get
			{
				return dayOfWeek;
			}
			set
			{
				SetProperty(ref dayOfWeek, value, "DayOfWeek");
				// This also overwrites Day with the enum's numeric value, so a Day that must
				// differ has to be set after DayOfWeek.
				Day = (int)DayOfWeek;
			}
		}

		public int Day
		{
			get
			{
				return day;
			}
			set
			{
				SetProperty(ref day, value, "Day");
			}
		}

		public CalendarEnums.COIL_MEASUREMENT_TYPE CoilMeasurementType
		{
			get
			{
				return coilMeasurementType;
			}
			set
			{
				SetProperty(ref coilMeasurementType, value, "CoilMeasurementType");
			}
		}

		public int TargetVoltage
		{
			get
			{
				return targetVoltage;
			}
			set
			{
				SetProperty(ref targetVoltage, value, "TargetVoltage");
			}
		}

		[JsonIgnore]
		public ushort TotalFiveMinutesSpans
		{
			get
			{
				return GetTotalFiveMinuteSpans();
			}
			set
			{
				SetDateAndTime(value);
			}
		}

		public CalendarEntry()
		{
		}

		public CalendarEntry(int bankNumber)
		{
			Bank = bankNumber;
		}

		private DateTime ConvertToMultiplesOfFive(DateTime time)
		{
			int num = Convert.ToInt32(Math.Round(time.Minute / 5.0, 0) * 5.0);
			num = ((num < 60) ? num : 0);
			return new DateTime(1, 1, 1, time.Hour, num, 0);
		}

		private void SetDateAndTime(int fiveMinuteSpans)
		{
			// Example: 300 spans is 300 / 288 = 1 whole day, so DayOfWeek = 1 % 7 + 1 = 2 and Day
			// = 2; the remaining 12 spans give 01:00.
			int num = fiveMinuteSpans / 288 % 7 + 1;
			int num2 = fiveMinuteSpans / 288;
			num2++;
			DayOfWeek = (CalendarEnums.DAY_OF_THE_WEEK)num;
			Day = num2;
			int num3 = fiveMinuteSpans % 288;
			int hour = num3 / 12;
			int minute = (num3 %= 12) * 5;
			Time = new DateTime(1, 1, 1, hour, minute, 0);
		}

		private ushort GetTotalFiveMinuteSpans()
		{
			int num = Time.Hour * 12;
			int num2 = Time.Minute / 5;
			int value = Day - 1;
			// Day 2 at 01:00 gives 288 + 12 = 300; a Day of 0 or less makes the sum negative and
			// Convert.ToUInt16 throws OverflowException.
			return Convert.ToUInt16(0 + num + num2 + value * 288);
		}

		public void ApplyPrototype(CalendarEntry prototype)
		{
			// Time, day of week, coil type and target voltage are not copied.
			Bank = prototype.Bank;
			Day = prototype.Day;
			Month = prototype.Month;
		}

		public override string ToString()
		{
			return string.Format("Entry, FMS: {0}, TV: {1}", TotalFiveMinutesSpans, TargetVoltage);
		}
	}
}
