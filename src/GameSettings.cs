using UnityEngine;

/// <summary>
/// Global tuning values and sound switches shared by the battle code and the screens.
/// </summary>
public static class GameSettings
{
    public static bool MusicOpen = true;

    public static bool SoundOpen = true;

    public static Vector3 Gravity = new Vector3(0, -9.8f);

    /// <summary>
    /// Vertical acceleration of the player; the movement states switch it (-9.8 normal, -2.8 jet).
    /// </summary>
    public static float GravityF = -9.8f;

    /// <summary>
    /// Item types that the player passes through, indexed by ItemBehaviour.ItemType (Max included).
    /// </summary>
    public static bool[] ItemIgnoreHit = new bool[(int)ItemBehaviour.ItemType.Max + 1];

    /// <summary>
    /// Bottom (x) and top (y) padding in world units; set by the scene's SceneManager.
    /// </summary>
    public static Vector2 VerticalPadding;
}
