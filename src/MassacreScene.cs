/*
 * Runs a timed scene: Awake sets the static instance, Start fixes a deadline TotalTime seconds
 * ahead, and Update reports a loss once that deadline passes.
 */
using UnityEngine;

[AddComponentMenu("X/Scene/MassacreScene")]
public class MassacreScene : MonoBehaviour
{
    static MassacreScene instance;
    public static MassacreScene Instance
    {
        get
        {
            return instance;
        }
    }
    [HideInInspector]
    public float TotalTime = 60f;
    float endTime;

    public static int GetMonster()
    {
		return 1;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        endTime = Time.time + TotalTime;
    }

    void Update()
    {
				if ( Time.time >= endTime )
				{
						XUtility.GlobalMessageRouter.Instance.Notify( "Game_Over_G", GameOverResult.Lose );
						// Disabling stops Update, so the loss is sent once.
						this.enabled = false;
				}
    }
}
