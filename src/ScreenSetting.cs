using UnityEngine;

/// <summary>
/// Screen-to-world metrics of the battle camera (the object that also holds CameraFollow).
/// </summary>
[AddComponentMenu("X/Camera/ScreenSetting")]
public class ScreenSetting : MonoBehaviour
{
    public static ScreenSetting Instance { get; private set; }

    public Camera MainCamera { get; private set; }

    /// <summary>
    /// World units per screen pixel.
    /// </summary>
    public Vector2 PixelToWorld { get; private set; }

    /// <summary>
    /// The world area the camera shows.
    /// </summary>
    public Vector2 ScreenWorldSize { get; private set; }

    public Vector2 ScreenWorldSizeHalf { get; private set; }

    /// <summary>
    /// One background texture: SceneManager.ToScreenNum screens wide, one screen high.
    /// </summary>
    public Vector2 TextureSize { get; private set; }

    public Vector2 TextureSizePixel { get; private set; }

    void Awake()
    {
        Instance = this;
        MainCamera = GetComponent<Camera>();

        // Measured on the player's plane, 2 units ahead of the camera (see CameraFollow).
        Vector3 min = MainCamera.ScreenToWorldPoint(new Vector3(0, 0, 2));
        Vector3 max = MainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 2));
        ScreenWorldSize = new Vector2(max.x - min.x, max.y - min.y);
        ScreenWorldSizeHalf = ScreenWorldSize * 0.5f;
        PixelToWorld = new Vector2(ScreenWorldSize.x / Screen.width, ScreenWorldSize.y / Screen.height);
        TextureSizePixel = new Vector2(Screen.width * SceneManager.ToScreenNum, Screen.height);
        TextureSize = new Vector2(ScreenWorldSize.x * SceneManager.ToScreenNum, ScreenWorldSize.y);

        // Scene planes and renderers are culled to what this camera shows.
        CustomPlane.InPlayerView = CameraFollow.InView;
        RenderInFrustum.InPlayerView = CameraFollow.InView;
    }
}
