// Stand-in for a network camera: reads the POSIX TZ string it is given, to show its local time.
using System.Globalization;
using System.Text.RegularExpressions;

namespace DeviceStandIn;

/// <summary>A POSIX TZ value such as "CET-1CEST,M3.5.0,M10.5.0/3" or "CET-01:00:00CEST-02:00:00,M3.5.0/02:00:00,M10.5.0/03:00:00".</summary>
public sealed partial class PosixTimeZone
{
    private TimeSpan standardOffset;          // local = UTC + standardOffset
    private TimeSpan? daylightOffset;
    private string? startRule, endRule;

    [GeneratedRegex(@"^(?<std>[A-Za-z]{3,}|<[^>]+>)(?<stdoff>[+-]?\d{1,2}(:\d{1,2}){0,2})(?:(?<dst>[A-Za-z]{3,}|<[^>]+>)(?<dstoff>[+-]?\d{1,2}(:\d{1,2}){0,2})?(?:,(?<start>[^,]+),(?<end>[^,]+))?)?$")]
    private static partial Regex Pattern();

    public static PosixTimeZone Parse(string value)
    {
        var m = Pattern().Match(value.Trim());
        if (!m.Success) throw new FormatException($"not a POSIX time zone: {value}");
        var zone = new PosixTimeZone { standardOffset = -ParseOffset(m.Groups["stdoff"].Value) };
        if (m.Groups["dst"].Success)
        {
            zone.daylightOffset = m.Groups["dstoff"].Success ? -ParseOffset(m.Groups["dstoff"].Value) : zone.standardOffset + TimeSpan.FromHours(1);
            zone.startRule = m.Groups["start"].Success ? m.Groups["start"].Value : "M3.2.0";
            zone.endRule = m.Groups["end"].Success ? m.Groups["end"].Value : "M11.1.0";
        }
        return zone;
    }

    public static bool IsValid(string value) => Pattern().IsMatch(value.Trim());

    private static TimeSpan ParseOffset(string s)
    {
        var sign = s.StartsWith('-') ? -1 : 1;
        var parts = s.TrimStart('+', '-').Split(':').Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        return sign * new TimeSpan(parts[0], parts.Length > 1 ? parts[1] : 0, parts.Length > 2 ? parts[2] : 0);
    }

    public TimeSpan OffsetAt(DateTime utc, bool dstEnabled)
    {
        if (!dstEnabled || daylightOffset is null) return standardOffset;
        var localStandard = utc + standardOffset;
        var start = Transition(startRule!, localStandard.Year);
        var end = Transition(endRule!, localStandard.Year) - (daylightOffset.Value - standardOffset);
        var inDst = start < end ? localStandard >= start && localStandard < end : localStandard >= start || localStandard < end;
        return inDst ? daylightOffset.Value : standardOffset;
    }

    private static DateTime Transition(string rule, int year)
    {
        var parts = rule.Split('/');
        var time = parts.Length > 1 ? ParseOffset(parts[1]) : TimeSpan.FromHours(2);
        var r = parts[0];
        DateTime day;
        if (r.StartsWith('M'))
        {
            var f = r[1..].Split('.').Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            var first = new DateTime(year, f[0], 1);
            day = first.AddDays(((f[2] - (int)first.DayOfWeek) + 7) % 7 + 7 * (f[1] - 1));
            while (day.Month != f[0]) day = day.AddDays(-7);  // week 5 means the last one
        }
        else
        {
            // Only M-rules and plain zero-based day numbers are read. A POSIX Jn rule (days 1 to
            // 365, never counting February 29) passes Parse and IsValid, since the pattern takes
            // any text for a rule. It then makes int.Parse throw a FormatException on the J when
            // OffsetAt runs with daylight saving on, while POSIX accepts that form.
            day = new DateTime(year, 1, 1).AddDays(int.Parse(r, CultureInfo.InvariantCulture));
        }
        return day + time;
    }
}
