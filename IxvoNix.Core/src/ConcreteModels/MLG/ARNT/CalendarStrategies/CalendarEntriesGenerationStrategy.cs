/*
 * Fills an ARNT calendar with random entries. Generate rejects counts above 900 and clears the
 * calendar. It then spaces the requested entries evenly over a day, a week, a 31-day month or a 12
 * × 31-day year, starting at 1 January 2010. Finally it sorts the entries by a key chosen from the
 * calendar type and replaces calendar.Entries with a new collection.
 */
using Common.Library;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarStrategies
{
	public static class CalendarEntriesGenerationStrategy
	{
		private const int MINUTES_IN_HOUR = 60;

		private const int HOURS_IN_DAY = 24;

		private const int DAYS_IN_WEEK = 7;

		private const int DAYS_IN_MONTH = 31;

		private const int MONTHS_IN_YEAR = 12;

		public static void Generate(ARNTCalendar calendar, int numberOfEntriesToGenerate)
		{
			List<CalendarEntry> source = new List<CalendarEntry>();
			if (numberOfEntriesToGenerate > 900)
			{
				Reporter.StatusError("Podana liczba przekracza maksymalną liczbę wpisów");
				return;
			}
			calendar.Entries.Clear();
			Random random = new Random();
			DateTime dateTime = new DateTime(2010, 1, 1, 0, 0, 0);
			TimeSpan timeSpan = TimeSpan.FromSeconds(0.0);

			switch (calendar.CalendarType)
			{
				// For VALUE the interval stays zero, so the loop below adds its entries, all
				// at the start time, after the six bank entries.
				case CalendarEnums.CALENDAR_TYPE.VALUE:
					source = GenerateValueType().ToList();
					break;
				case CalendarEnums.CALENDAR_TYPE.DAILY:
					// Integer division: 100 daily entries give 1440 / 100 = 14-minute steps; a
					// count of 0 throws DivideByZeroException here for every type except VALUE.
					timeSpan = TimeSpan.FromMinutes(1440 / numberOfEntriesToGenerate);
					break;
				case CalendarEnums.CALENDAR_TYPE.WEEKLY:
					timeSpan = TimeSpan.FromMinutes(60 * (24 * 7) / numberOfEntriesToGenerate);
					break;
				case CalendarEnums.CALENDAR_TYPE.MONTHLY:
					timeSpan = TimeSpan.FromMinutes(60 * (24 * 31) / numberOfEntriesToGenerate);
					break;
				case CalendarEnums.CALENDAR_TYPE.YEARLY:
					timeSpan = TimeSpan.FromMinutes(60 * (24 * 31 * 12) / numberOfEntriesToGenerate);
					break;
				default:
					throw new ArgumentException("Unknown calendar type!");
			}
			for (int i = 0; i < numberOfEntriesToGenerate; i++)
			{
				// Initializer order matters here. DayOfWeek comes from the day of month, so the
				// 8th gives 1, and its setter overwrites Day; Day is therefore assigned afterwards
				// to keep the day of month. Bank is random in 0–5 and target voltage in 1–248 plus
				// Offset × 10.
				source.Add(new CalendarEntry
				{
					CoilMeasurementType = (CalendarEnums.COIL_MEASUREMENT_TYPE)random.Next(0, 3),
					TargetVoltage = random.Next(1, 249) + calendar.Offset * 10,
					Time = dateTime,
					Month = (CalendarEnums.MONTH)(dateTime.Month - 1),
					DayOfWeek = (CalendarEnums.DAY_OF_THE_WEEK)((dateTime.Day - 1) % 7 + 1),
					Day = dateTime.Day,
					Bank = random.Next(0, 6)
				});
				// The clock advances by whole minutes, so a 14-minute step puts the third entry at
				// 00:28.
				dateTime = dateTime.AddMinutes(timeSpan.TotalMinutes);
			}
			switch (calendar.CalendarType)
			{
				case CalendarEnums.CALENDAR_TYPE.MONTHLY:
					source = source.OrderBy((CalendarEntry x) => x.Day).ThenBy((CalendarEntry x) => x.TotalFiveMinutesSpans).ToList();
					break;
				case CalendarEnums.CALENDAR_TYPE.YEARLY:
					source = source.OrderBy((CalendarEntry x) => x.Month).ThenBy((CalendarEntry x) => x.Day).ThenBy((CalendarEntry x) => x.TotalFiveMinutesSpans).ToList();
					break;
				default:
					// Daily, weekly and value calendars are grouped by bank, then ordered by time
					// within each bank.
					source = source.OrderBy((CalendarEntry x) => x.Bank).ThenBy((CalendarEntry x) => x.TotalFiveMinutesSpans).ToList();
					break;
			}
			calendar.Entries = new SafeObservableCollection<CalendarEntry>(source);
		}

		private static IEnumerable<CalendarEntry> GenerateValueType()
		{
			// Yields one entry per bank 0–5 with random coil type and voltage but a default Time
			// and Day 1.
			for (int i = 0; i < 6; i++)
			{
				Random random = new Random();
				yield return new CalendarEntry
				{
					CoilMeasurementType = (CalendarEnums.COIL_MEASUREMENT_TYPE)random.Next(0, 3),
					TargetVoltage = random.Next(1, 249),
					Bank = i
				};
			}
		}
	}
}
