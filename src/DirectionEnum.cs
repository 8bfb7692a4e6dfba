/// <summary>
/// Dodge direction of "ShowAvoidView_G" and CommandPlayerAvoid.
/// </summary>
[System.Flags]
public enum DirectionEnum
{
    // No direction: ends the dodge prompt.
    None = 0,
    Transfixed = None,
    Up = 1,
    Down = 2,
    Left = 4,
    Right = 8,
}
