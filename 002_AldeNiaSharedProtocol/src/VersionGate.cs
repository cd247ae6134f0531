namespace AldeNia.Shared.Protocol;

/// <summary>Compares dotted version strings such as "0.9.12" part by part.</summary>
public static class VersionGate
{
    /// <summary>True when version is older than required; an empty requirement holds back nothing.</summary>
    public static bool IsOutdated(string version, string required)
    {
        if (string.IsNullOrWhiteSpace(required)) return false;
        string[] have = (version ?? string.Empty).Trim().Split('.', '-', '+');
        string[] need = required.Trim().Split('.', '-', '+');
        for (int i = 0; i < Math.Max(have.Length, need.Length); i++)
        {
            string a = i < have.Length ? have[i] : "0";
            string b = i < need.Length ? need[i] : "0";
            int order = long.TryParse(a, out long x) && long.TryParse(b, out long y)
                ? x.CompareTo(y)
                : string.CompareOrdinal(a, b);
            if (order != 0) return order < 0;
        }
        return false;
    }
}
