/*
 * Drives the camera that follows the player and offers static helpers for visibility tests, screen
 * projection and background music, all through the single instance registered in Awake. Awake also
 * resets the position, picks a random music track and starts it if music is enabled, and Start
 * computes the camera limits from the scene size. Each LateUpdate eases toward the player's bounds
 * centre and pushes the camera so the player stays within the padded screen. It then clamps to the
 * scene and lerps three quarters of the way to that target. The static helpers return a neutral
 * result when no instance exists.
 */
using UnityEngine;
using XUtility;
[AddComponentMenu("X/Camera/Follow")]
public class CameraFollow : MonoBehaviour
{
    public PlayerMoveCtrl Player;
    public bool ClampVertical = false;

    private float topPositionY;
    private float bottomPositionY = 0f;
    private float leftPositionX = 0f;

    private float rightPositionX;
    private Vector3 currentPosition;
    private Bounds playerBounds;

    [SerializeField]
    private string[] backgrounMusic = new string[] { "run", "run1" };
    private int currentBackgrounMusic = 0;

    private static CameraFollow instance;

    public static bool InViewY(float y)
    {
        if (instance == null)
            return false;

        // True when y lies within one world unit above or below the camera.
        return y <= instance.transform.position.y + 1f && y >= instance.transform.position.y - 1f;
    }

    public static bool InView(Vector3 center, float halfWidth, float halfHeight)
    {
        if (instance == null)
            return false;


        float x;


        x = instance.transform.position.x - center.x;

        float y = instance.transform.position.y - center.y;

        // Absolute distances on each axis are compared with half a screen plus the object's half
        // extents, so an object overlapping the screen edge still counts as visible. With the
        // camera at x 0, a half screen of 5 and halfWidth 1, centres up to 6 away pass.
        if (x < 0)
            x = -x;

        if (y < 0)
            y = -y;

        return x <= ScreenSetting.Instance.ScreenWorldSizeHalf.x + halfWidth && y <= (ScreenSetting.Instance.ScreenWorldSizeHalf.y + halfHeight);
    }

    public static Vector3 WorldToScreenPoint(Vector3 position)
    {
        if (instance == null)
            return Vector3.zero;

        return instance.camera.WorldToScreenPoint(position);
    }

    public static void OpenMusic(bool open)
    {
        if (instance == null)
            return;

        AudioSource source = instance.transform.GetComponent<AudioSource>();
        if (source != null)
        {
            if (open)
            {
                // The clip is reloaded only when it is missing or differs from the chosen track,
                // so repeated calls do not restart playback. Play is skipped when already playing
                // or when music is off in settings.
                if (instance.backgrounMusic != null && (source.clip == null || source.clip.name != instance.backgrounMusic[instance.currentBackgrounMusic]))
                    source.clip = ResourceWraper.Load<AudioClip>("Audio/" + instance.backgrounMusic[instance.currentBackgrounMusic]);
               
                if (GameSettings.MusicOpen && !source.isPlaying)
                    source.Play();
            }
            else
                source.Stop();
        }


    }


    void Awake()
    {
        transform.position = Vector3.zero;
        instance = this;

        if (backgrounMusic != null)
        {
            // An empty track list becomes null so OpenMusic skips loading.
            if (backgrounMusic.Length == 0)
                backgrounMusic = null;
            else
                currentBackgrounMusic = Random.Range(0, backgrounMusic.Length);
        }

        OpenMusic(GameSettings.MusicOpen);

    }


    void Start()
    {
        AudioListener listener = GetComponent<AudioListener>();
        if (listener != null)
            Destroy(listener);

        // These limits apply to the camera centre, which starts at the origin on the first screen,
        // so the last of Size.y screens is reached at (Size.y - 1) screen heights; Size.y 3 with a
        // screen height of 10 gives 20.
        topPositionY = (SceneManager.Instance.Size.y -1) * ScreenSetting.Instance.ScreenWorldSize.y;
        rightPositionX = (SceneManager.Instance.Size.x-1) * ScreenSetting.Instance.ScreenWorldSize.x;

        currentPosition = transform.position;
    }

    void LateUpdate()
    {

        currentPosition = Player.transform.position;
        playerBounds = Player.PlayerBounds();



        // With ClampVertical set, x also eases toward the player's bounds centre; y always does.
        // Each eases a quarter of the remaining gap.
        if (ClampVertical)
            currentPosition.x = transform.position.x * 0.75f + playerBounds.center.x * 0.25f;
        currentPosition.y = transform.position.y * 0.75f + playerBounds.center.y * 0.25f;

        // Finite scenes keep the player inside the screen minus the vertical padding at both
        // edges, while infinite scenes pad only the top.
        if (!SceneManager.Instance.Infinite)
        {
            if (playerBounds.min.y < transform.position.y - ScreenSetting.Instance.ScreenWorldSize.y / 2 + GameSettings.VerticalPadding.x)
                currentPosition.y = playerBounds.min.y + ScreenSetting.Instance.ScreenWorldSize.y / 2 - GameSettings.VerticalPadding.x;
            else if (playerBounds.max.y > transform.position.y + ScreenSetting.Instance.ScreenWorldSize.y / 2 - GameSettings.VerticalPadding.y)
                currentPosition.y = playerBounds.max.y - ScreenSetting.Instance.ScreenWorldSize.y / 2 + GameSettings.VerticalPadding.y;
        }
        //边界
        else
        {

            if (playerBounds.min.y < transform.position.y - ScreenSetting.Instance.ScreenWorldSize.y / 2)
                currentPosition.y = playerBounds.min.y + ScreenSetting.Instance.ScreenWorldSize.y / 2;
            else if (playerBounds.max.y > transform.position.y + ScreenSetting.Instance.ScreenWorldSize.y / 2 - GameSettings.VerticalPadding.y)
                currentPosition.y = playerBounds.max.y - ScreenSetting.Instance.ScreenWorldSize.y / 2 + GameSettings.VerticalPadding.y;
        }

        if (ClampVertical)
        {
            if (playerBounds.min.x < transform.position.x - ScreenSetting.Instance.ScreenWorldSize.x / 2)
                currentPosition.x = playerBounds.min.x + ScreenSetting.Instance.ScreenWorldSize.x / 2;
            else if (playerBounds.max.x > transform.position.x + ScreenSetting.Instance.ScreenWorldSize.x / 2)
                currentPosition.x = playerBounds.max.x - ScreenSetting.Instance.ScreenWorldSize.x / 2;

            // Horizontal scene limits apply only in this mode.
            currentPosition.x = Mathf.Clamp(currentPosition.x, leftPositionX, rightPositionX);
        }
        currentPosition.y = Mathf.Clamp(currentPosition.y, bottomPositionY, topPositionY);






        // Places the camera two units behind the player on z.
        currentPosition.z -= 2;




        // Without ClampVertical, the camera stays a quarter screen ahead of the player on x, so
        // the player sits left of centre.
        if (!ClampVertical)
            currentPosition.x += ScreenSetting.Instance.ScreenWorldSize.x / 4;

        // The target already includes easing, and this lerp moves a further 75 percent of the way,
        // regardless of frame time.
        transform.position = Vector3.Lerp(transform.position, currentPosition, 0.75f);
    }
}
