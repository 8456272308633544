using System.Collections.Generic;

/// <summary>
/// Strings the UI shows again and again, made once: numbers, and the team tags.
/// </summary>
public static class CachedStrings
{
    private const string Team1Tag = "Team1";
    private const string Team2Tag = "Team2";

    private static readonly Dictionary<int, string> numbers = new Dictionary<int, string>();

    public static string IntToString(int value)
    {
        if (!numbers.TryGetValue(value, out string text))
        {
            text = value.ToString();
            numbers.Add(value, text);
        }
        return text;
    }

    public static string GetTeamTagByBoolValue(bool team1)
    {
        return team1 ? Team1Tag : Team2Tag;
    }
}
