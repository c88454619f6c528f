/*
 * Tests period definitions made of two offsets joined by ';', the duration text, and date casting
 * that falls back to a default for DBNull.
 */
using System;
using Fenrario.Trinity.Common.Utilities;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    public class DateTimeUtilTests
    {
        [Fact]
        public void GetPeriodRunsFromStartOfYesterdayToEndOfTomorrow()
        {
            // The first offset moves the start of today and the second moves the end of today: -1d
            // gives yesterday 00:00, and +1d gives tomorrow 23:59:59.
            DateTimeUtil.GetPeriod("-1d;+1d", out var from, out var to);

            Assert.Equal(DateTime.Today.AddDays(-1), from);
            Assert.Equal(DateTime.Today.AddDays(2).AddSeconds(-1), to);
        }

        [Fact]
        public void GetPeriodReadsBackTheConcreteDefinitionOfGetPeriodAsString()
        {
            // Today 00:00 minus 2 h is yesterday 22:00, and today 23:59:59 plus 30 min is tomorrow
            // 00:29:59. The concrete text reads back to these values, and GetPeriodDefinition
            // writes the same text again.
            var definition = DateTimeUtil.GetPeriodAsString("-2h;+30m");

            DateTimeUtil.GetPeriod(definition, out var from, out var to);

            Assert.Equal(DateTime.Today.AddHours(-2), from);
            Assert.Equal(DateTime.Today.AddDays(1).AddSeconds(-1).AddMinutes(30), to);
            Assert.Equal(definition, DateTimeUtil.GetPeriodDefinition(from, to));
        }

        [Theory]
        [InlineData("-1d")]
        [InlineData("-1d;+1d;+2d")]
        public void GetPeriodRefusesADefinitionWithoutExactlyOneDelimiter(string definition)
        {
            Assert.Throws<ArgumentException>(() => DateTimeUtil.GetPeriod(definition, out _, out _));
        }

        [Fact]
        public void DurationsLeaveOutZeroUnits()
        {
            // 90061 s is 86400 + 3600 + 60 + 1, which is one of each unit.
            Assert.Equal("1d 1h 1m 1s", DateTimeUtil.ConvertSecondsToDurationString(90061));
            // With every unit zero the text is "0s", not empty.
            Assert.Equal("0s", DateTimeUtil.ConvertSecondsToDurationString(0));
        }

        [Fact]
        public void GetDateTimeCastGivesTheDefaultForDBNull()
        {
            var when = new DateTime(2026, 12, 14);

            Assert.Equal(when, DateTimeUtil.GetDateTimeCast(DBNull.Value, when));
            Assert.Equal(when.AddDays(1), DateTimeUtil.GetDateTimeCast(when.AddDays(1), when));
        }
    }
}
