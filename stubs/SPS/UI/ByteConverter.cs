// Stand-in for the maker's global ByteConverter (byte counts as "12.3 KB" text).
using System.Globalization;

public static class ByteConverter
{
    public enum Target
    {
        Shlwapi
    }

    private static readonly string[] Units = { "KB", "MB", "GB", "TB", "PB", "EB" };

    /// <summary>
    /// As the Windows shell shows sizes: bytes below 1 KB, else three significant digits,
    /// truncated.
    /// </summary>
    public static string Convert(ulong bytes, Target target)
    {
        if (bytes < 1024)
            return bytes.ToString(CultureInfo.CurrentCulture) + " bytes";
        double value = bytes / 1024.0;
        int unit = 0;
        while (value >= 1000 && unit < Units.Length - 1)
        {
            value /= 1024;
            unit++;
        }
        double scale = value < 10 ? 100 : value < 100 ? 10 : 1;
        value = System.Math.Floor(value * scale) / scale;
        string format = value < 10 ? "0.00" : value < 100 ? "0.0" : "0";
        return value.ToString(format, CultureInfo.CurrentCulture) + " " + Units[unit];
    }
}
