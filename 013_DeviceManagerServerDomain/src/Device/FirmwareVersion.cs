/*
 * Parses free-form firmware version text into a normalized dotted string of two to four integers,
 * and orders versions numerically. The constructor turns every non-digit into a dot, collapses
 * runs of dots, trims the ends and keeps the leading numeric parts. TryParse wraps the constructor
 * so callers get a bool instead of an exception. CompareTo splits Value back into integers, and
 * the comparison operators all rely on it.
 */
using System.Linq;
using System.Text;

namespace DeviceManagerServer.Domain.Device;

public record FirmwareVersion
{
    private readonly string value;

    public FirmwareVersion(string version)
    {
        // Example: v2.10-rc3 becomes .2.10...3, then .2.10.3, then 2.10.3. A null input throws
        // NullReferenceException here rather than ArgumentException.
        version = ReplaceEverythingButDigitsWithDots(version);
        version = RemoveAdjacentDots(version);
        version = version.Trim('.');

        var parts = version.Split('.');
        var numbers = new List<int>();

        // Stops at the first part that fails to parse, such as a digit run too large for int or
        // the empty string left when the input had no digits, and ignores anything after the
        // fourth number.
        for (var i = 0; i < parts.Length && i < 4; i++)
        {
            if (!int.TryParse(parts[i], out var number) || number < 0)
            {
                break;
            }
            numbers.Add(number);
        }

        // Input such as 7 or abc yields fewer than two numbers and ends here.
        if (numbers.Count < 2)
        {
            throw new ArgumentException("Version must have at least two numbers separated by dots.", nameof(version));
        }

        // Joining the parsed ints drops leading zeros, so 01.002 is stored as 1.2.
        this.value = string.Join('.', numbers);
    }

    public string Value => this.value;

    public static bool TryParse(string version, out FirmwareVersion? firmwareVersion)
    {
        // Null and blank input are caught here because the constructor does not raise
        // ArgumentException for null.
        if (string.IsNullOrWhiteSpace(version))
        {
            firmwareVersion = null;
            return false;
        }

        try
        {
            firmwareVersion = new FirmwareVersion(version);
            return true;
        }
        catch (ArgumentException)
        {
            firmwareVersion = null;
            return false;
        }
    }

    /// <summary>
    /// Compares part by part as numbers, so 1.10 is greater than 1.9. When one version is a prefix
    /// of the other, the longer one wins, so 1.2 is less than 1.2.0. A null other counts as
    /// smaller.
    /// </summary>
    public int CompareTo(FirmwareVersion? other)
    {
        if (other is null)
        {
            return 1;
        }

        var thisArray = ConvertToIntArray(this);
        var otherArray = ConvertToIntArray(other);

        for (var i = 0; i < Math.Min(thisArray.Length, otherArray.Length); i++)
        {
            var comparison = thisArray[i].CompareTo(otherArray[i]);

            if (comparison != 0)
                return comparison;
        }

        return thisArray.Length.CompareTo(otherArray.Length);
    }

    public static bool operator <(FirmwareVersion left, FirmwareVersion right) => left.CompareTo(right) < 0;
    public static bool operator <=(FirmwareVersion left, FirmwareVersion right) => left.CompareTo(right) <= 0;
    public static bool operator >(FirmwareVersion left, FirmwareVersion right) => left.CompareTo(right) > 0;
    public static bool operator >=(FirmwareVersion left, FirmwareVersion right) => left.CompareTo(right) >= 0;


    /// <summary>
    /// Every part parses because the constructor stores only joined ints.
    /// </summary>
    public static int[] ConvertToIntArray(FirmwareVersion v) => [.. v.Value.Split('.').Select(int.Parse)];

    public override string ToString() => this.Value;

    private static string ReplaceEverythingButDigitsWithDots(string input)
    {
        var sb = new StringBuilder();

        foreach (var c in input)
        {
            if (char.IsDigit(c))
            {
                sb.Append(c);
            }
            else
            {
                sb.Append('.');
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Keeps only the first dot of each run, so 1..2 becomes 1.2. Without this step, an empty part
    /// would stop parsing early.
    /// </summary>
    private static string RemoveAdjacentDots(string input)
    {
        var sb = new StringBuilder();
        var previousIsDot = false;

        foreach (var c in input)
        {
            if (c == '.')
            {
                if (!previousIsDot)
                {
                    sb.Append(c);
                    previousIsDot = true;
                }
            }
            else
            {
                sb.Append(c);
                previousIsDot = false;
            }
        }

        return sb.ToString();
    }
}
