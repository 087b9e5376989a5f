/// <summary>
/// Game-wide constants: the PerfectText strings, difficulty levels ending in Count, and the
/// MOVING_TYPE kinds.
/// </summary>
public struct CONFIG_STRING
{
    public static string[] PerfectText = new string[] { "PERFECT", "GREAT", "EXCELLENT", "AMAZING" };
}

public enum GAME_DIFFICULT
{
    Normal = 0,
    Hard,
    Challenge,
    Impossible,
    Count
}

public enum MOVING_TYPE
{
    TimeNormal = 0,
    TimeDiagonal,
    AxisNormal,
    AxisDiagonal,
    Switching = 4
}
