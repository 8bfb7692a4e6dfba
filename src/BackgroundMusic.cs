using UnityEngine;

/// <summary>
/// 背景音乐
/// </summary>
public class BackgroundMusic : MonoBehaviour {

    [SerializeField]
    private AudioManager aduio = null;
    private static BackgroundMusic Instance{get;set;}

    public static void Play()
    {
    }

    /// <summary>
    /// 停止
    /// </summary>
    public static void Stop()
    {
        // No-op until an instance has run Awake.
        if(Instance !=null && Instance.audio != null )
        {
         Instance.audio.Stop();
        
        }
    }
	// Use this for initialization
	void Awake () 
    {
        // The most recently awoken instance becomes the one the static Stop acts on.
        Instance = this;

	    
	}

    void Start()
    {
        
        // Awake has already set Instance, so Stop here reaches this object.
        if (!GameSettings.MusicOpen)
        {

            Stop();
        }
        
    }
	// Update is called once per frame
	void Update () {
	
	}
}
