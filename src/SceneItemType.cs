/// <summary>
/// Kinds of scene item; Max counts the others and sizes per-type parent arrays.
/// </summary>
public enum SceneItemType
{
    Walk,
    Monster,
    Coin,
    Symbol,
    Foreground,
    Max,
}
