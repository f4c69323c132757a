/*
 * Converts a TimeZoneInfo into a POSIX TZ string. The string holds a standard key taken from the
 * zone Id's letters and the negated base offset. If the zone's last adjustment rule has not ended,
 * it also holds a daylight key, a daylight offset, and start and end transitions. Any exception
 * becomes null, which the constructor turns into ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace DeviceManagerServer.Domain.DateAndTime;

public class PosixTimezone
{
    public PosixTimezone(TimeZoneInfo timeZoneInfo)
    {
        var value = TryCreatePosixString(timeZoneInfo);
        Value = value ?? throw new ArgumentOutOfRangeException(nameof(timeZoneInfo), "The TimeZoneInfo object could not be converted to a posix timezone string.");
    }

    // ReSharper disable once MemberCanBePrivate.Global
    public string Value { get; }

    private static string? TryCreatePosixString(TimeZoneInfo timeZoneInfo)
    {
        try
        {
            // Aggregate without a seed throws when no word in the Id starts with a letter; a null
            // zone gives an empty Id, so it fails the same way.
            var firstKey = ParseFirstKey(timeZoneInfo?.Id ?? "");

            // POSIX offsets count west of UTC as positive, hence the negation: -(-05:00) renders
            // as "05:00:00" and -(+01:00) as "-01:00:00".
            var offset = timeZoneInfo != null ? -timeZoneInfo.BaseUtcOffset : TimeSpan.Zero;
            var secondKey = GetActiveDstRules(timeZoneInfo).Any() ? ParseSecondKey(timeZoneInfo?.Id ?? "") : string.Empty;
            var dst = GetDstOffset(timeZoneInfo);
            var dstDates = ConvertToPosixDstString(timeZoneInfo);
            // Example: "Eastern Standard Time", with base -05:00 and an active rule from March
            // week 2 Sunday to November week 1 Sunday at 02:00, gives
            // "EasS05:00:00nde04:00:00,M3.2.0/02:00:00,M11.1.0/02:00:00".
            var result = firstKey + offset + secondKey + dst + dstDates;

            return result;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static string GetDstOffset(TimeZoneInfo? timeZoneInfo)
    {
        var rules = GetActiveDstRules(timeZoneInfo);

        if (!rules.Any() || timeZoneInfo == null)
        {
            return string.Empty;
        }

        // Only the latest adjustment rule is used, and only while it has not ended, even when a zone
        // has several historical rules.
        var firstRule = rules.First();

        var result = -(timeZoneInfo.BaseUtcOffset + firstRule.DaylightDelta);

        return result.ToString();
    }

    private static string ConvertToPosixDstString(TimeZoneInfo? settings)
    {
        var result = string.Empty;

        var rules = GetActiveDstRules(settings);

        var dstRule = rules.FirstOrDefault();

        if (dstRule != null)
        {
            result = ",";

            result += ConvertToTzFormat(dstRule.DaylightTransitionStart);
            result += ",";
            result += ConvertToTzFormat(dstRule.DaylightTransitionEnd);
        }

        return result;
    }

    private static IList<TimeZoneInfo.AdjustmentRule> GetActiveDstRules(TimeZoneInfo? timeZoneInfo)
    {
        var today = DateTime.Today;
        // The list holds at most one rule, and comparing with DateTime.Today makes the output
        // depend on the current local date.
        return timeZoneInfo?.GetAdjustmentRules().TakeLast(1).Where(rule => rule.DateEnd >= today).ToList() ?? [];
    }

    private static string ConvertToTzFormat(TimeZoneInfo.TransitionTime transition)
    {
        if (transition.IsFixedDateRule)
        {
            // A fixed date becomes a zero-based day of the year in 2026, which has no Feb 29.
            // March 1 gives 59, and a fixed Feb 29 throws, which fails the whole conversion.
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}/{1}",
                new DateTime(2026, transition.Month, transition.Day).DayOfYear - 1,
                transition.TimeOfDay.ToString("hh:mm:ss", CultureInfo.InvariantCulture));
        }

        // A floating rule is written as month.week.weekday with Sunday as 0, so the second Sunday
        // of March at 02:00 gives "M3.2.0/02:00:00".
        return string.Format(
            CultureInfo.InvariantCulture,
            "M{0}.{1}.{2}/{3}",
            transition.Month,
            transition.Week,
            (int)transition.DayOfWeek,
            transition.TimeOfDay.ToString("hh:mm:ss", CultureInfo.InvariantCulture));
    }

    private static string ParseFirstKey(string value)
    {
        var keyRegex = new Regex(@"\b[A-Za-z]{1,3}");

        var keyMatches = keyRegex.Matches(value);

        // The pattern takes up to three letters at the start of each word, so "Eastern Standard
        // Time" yields "EasStaTim", which is trimmed to "EasS".
        var result = keyMatches
                                    .Cast<Match>()
                                    .Select(match => match.Value)
                                    .Aggregate((a, b) => a + b);

        if (result.Length >= 3)
        {
            return result.Substring(0, Math.Min(4, result.Length));
        }

        // With fewer than three letters, this falls back to the first run of three or four letters
        // anywhere in the Id, or to "XXX" if there is none.
        return ParseFirstWord(value);
    }

    private static string ParseFirstWord(string value)
    {
        var keyRegex = new Regex(@"[A-Za-z]{3,4}");

        var result = keyRegex.Match(value);

        if (!result.Success)
        {
            return "XXX";
        }

        return result.Value;
    }

    private static string ParseSecondKey(string value)
    {
        var keyRegex = new Regex(@"[A-Za-z]\b");

        var keyMatches = keyRegex.Matches(value);

        // The pattern takes each word's last letter: "Eastern Standard Time" gives "nde", while
        // "Europe/Berlin" gives only "en" and so falls back.
        var result = keyMatches
                                    .Cast<Match>()
                                    .Select(match => match.Value)
                                    .Aggregate((a, b) => a + b);

        if (result.Length >= 3)
        {
            return result.Substring(0, Math.Min(4, result.Length));
        }

        return ParseLastWord(value);
    }

       private static string ParseLastWord(string value)
    {
        var keyRegex = new Regex(@"[A-Za-z]{3,4}");

        var result = keyRegex.Match(value);
        // This returns the second run of three or four letters, not the last: "Europe/Berlin"
        // matches "Euro" and then "Berl", so it returns "Berl".
        result = result.NextMatch();
        if (!result.Success)
        {
            return "XXX";
        }

        return result.Value;
    }
}
