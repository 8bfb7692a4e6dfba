/*
 * Plays, stops and optionally loops the particle systems, animations, trails, UV and sprite
 * animations found under this object. Start collects those components and scales particle lifetime
 * by Speed and size by Size. It raises their render queue by DrawLayer, then plays or stops
 * according to PlayOnStart. A Play call made before Start only sets PlayOnStart, so that Start
 * does the playing. The activeParticle flag stops Play and Stop from repeating themselves. With
 * local simulation the children are toggled in place; otherwise a copy of the whole object is
 * spawned and later destroyed. Relate, if set, follows this one.
 */
using UnityEngine;

[AddComponentMenu("X/Effect/play")]
public class ParticlePlay : MonoBehaviour
{
    public ParticlePlay Relate;

    [SerializeField]
    private string mounting;
    public string Mounting
    {
        get
        {
            return mounting;
        }
    }

    public float Duration = 5;
    public bool Loop = false;
    public float Speed = 1;
    public float Size = 1;
    public bool PlayOnStart = true;
    public int DrawLayer = 0;
    public ParticleSystemSimulationSpace PlaySpace = ParticleSystemSimulationSpace.Local;

    private ParticleSystem[] particles;
    private Animation[] animations;
    private TrailRenderer[] trailRenderers;
    private UVAnimation[] uvAnimation;
    private SpriteAnimation[] spriteAnimation;

    private float tick;
    private bool activeParticle;

    private bool isInit = false;

    public void Play()
    {
        // Start has not collected the components yet, so defer: Start sees PlayOnStart as true and
        // calls Play itself.
        if (!isInit)
        {
            PlayOnStart = true;
            return;
        }

        if (activeParticle)
            return;

        // The flag takes ActiveParticle's result, so if it finds nothing to play, a later Play
        // call tries again.
        if (PlaySpace == ParticleSystemSimulationSpace.Local)
        {
            activeParticle = ActiveParticle(true);
        }
        else
        {
            // Any other space clones the object at its current pose, removes this script from the
            // clone and has Destroy remove the clone after Duration seconds. The flag stays true,
            // so later Play calls return early until Stop or RePlay runs.
            activeParticle = true;
            GameObject go = Instantiate(gameObject, transform.position, transform.rotation) as GameObject;
            Destroy(go.GetComponent<ParticlePlay>());
            Destroy(go, Duration);

            if (Relate != null)
                Relate.Play();
        }
    }

    public void RePlay()
    {
        // Clearing the flag first lets Play get past its early return and restart from a zero
        // tick.
        activeParticle = false;
        tick = 0;
        Play();
    }

    public void Stop()
    {
        if (!activeParticle)
            return;

        activeParticle = false;
        tick = 0;
        ActiveParticle(false);
    }

    private bool ActiveParticle(bool play)
    {
        // Returning false here leaves a local Play with activeParticle still false.
        if (particles == null && animations == null && trailRenderers == null)
            return false;

        if (play)
        {
            if (particles != null)
            {
                for (int i = 0, imax = particles.Length; i < imax; i++)
                {
                    particles[i].Play();
                }
            }
            if (animations != null)
            {

                for (int i = 0, imax = animations.Length; i < imax; i++)
                {
                    animations[i].Play();
                }
            }
            if (trailRenderers != null)
            {
                for (int i = 0, imax = trailRenderers.Length; i < imax; i++)
                {
                    trailRenderers[i].enabled = true;
                }
            }

            if (uvAnimation != null)
            {
                for (int i = 0, imax = uvAnimation.Length; i < imax; i++)
                {
                    uvAnimation[i].enabled = true;
                }
            }

            if (spriteAnimation != null)
            {
                for (int i = 0, imax = spriteAnimation.Length; i < imax; i++)
                {
                    spriteAnimation[i].enabled = true;
                }
            }
        }
        else
        {
            if (particles != null)
            {
                for (int i = 0, imax = particles.Length; i < imax; i++)
                {
                    particles[i].Stop();
                }
            }
            if (animations != null)
            {
                for (int i = 0, imax = animations.Length; i < imax; i++)
                {
                    animations[i].Stop();
                }
            }
            if (trailRenderers != null)
            {
                for (int i = 0, imax = trailRenderers.Length; i < imax; i++)
                {
                    trailRenderers[i].enabled = false;
                }
            }

            if (uvAnimation != null)
            {
                for (int i = 0, imax = uvAnimation.Length; i < imax; i++)
                {
                    uvAnimation[i].enabled = false;
                }
            }

            if (spriteAnimation != null)
            {
                for (int i = 0, imax = spriteAnimation.Length; i < imax; i++)
                {
                    spriteAnimation[i].enabled = false;
                }
            }
        }

        // The related effect is toggled through ActiveParticle directly, so its own activeParticle
        // flag and tick are left unchanged.
        if (Relate != null)
            Relate.ActiveParticle(play);

        return true;
    }


    void Start()
    {
        isInit = true;

        particles = transform.GetComponentsInChildren<ParticleSystem>();
        animations = transform.GetComponentsInChildren<Animation>();
        trailRenderers = transform.GetComponentsInChildren<TrailRenderer>();
        uvAnimation = transform.GetComponentsInChildren<UVAnimation>();
        spriteAnimation = transform.GetComponentsInChildren<SpriteAnimation>();

        if (particles != null)
        {
            // Example: Speed 2 turns a 4 s start lifetime into 2 s, and Size 1.5 turns a start
            // size of 1 into 1.5. With both at 1 the loop is skipped.
            if (Speed != 1 || Size != 1)
            {
                for (int i = 0, imax = particles.Length; i < imax; i++)
                {
                    particles[i].startLifetime /= Speed;
                    particles[i].startSize *= Size;
                }
            }
        }

        // DrawLayer is added to each particle material's render queue; for example, 3000 becomes
        // 3010 for a DrawLayer of 10.
        if (DrawLayer != 0)
        {
            for (int i = 0, imax = particles.Length; i < imax; i++)
            {
                if (particles[i].renderer && particles[i].renderer.material != null)
                {
                    particles[i].renderer.material.renderQueue += DrawLayer;
                }
            }
        }

        // Set so that neither Play nor Stop below is skipped by its early return.
        activeParticle = !PlayOnStart;

        if (PlayOnStart)
            Play();
        else
            Stop();
    }

    void Update()
    {
        // With Loop set, the children are restarted every Duration seconds; tick resets, but
        // activeParticle stays true.
        if(activeParticle && Loop)
        {
            tick += Time.deltaTime;

            if(tick >= Duration)
            {
                tick = 0;
                ActiveParticle(true);
            }
        }
    }
}
