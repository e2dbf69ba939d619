using System;
using UnityEngine;

/// <summary>
/// Spark particle effect that plays when enabled and returns itself to its pool after its lifetime.
/// </summary>
public class Spark : MonoBehaviour
{
    /// <summary>Life cycle</summary>
    public float lifetime;

    /// <summary>Particle component</summary>
    private ParticleSystem m_ps;

    /// <summary>Spark level, selects the pool the spark returns to</summary>
    public int level = 0;


    /// <summary>Initialization of the object</summary>
    private void Awake()
    {
        // Awake runs before the first OnEnable, so the component is cached before Play is called.
        m_ps = GetComponent<ParticleSystem>();
    }

    /// <summary>Object enabled</summary>
    private void OnEnable()
    {
        // OnEnable runs on every reuse from a pool, so each reuse replays the effect and schedules
        // its own recycle.
        m_ps.Play();
        Invoke("Recycle", lifetime);
    }

    private void Recycle()
    {
        // Levels 1, 2 and 3 map to sparkPool1, sparkPool2 and sparkPoolRare.
        switch (level)
        {
            case 1:
                GM.Instance.sparkPool1.Recycle(gameObject);
                break;
            case 2:
                GM.Instance.sparkPool2.Recycle(gameObject);
                break;
            case 3:
                GM.Instance.sparkPoolRare.Recycle(gameObject);
                break;
            default:
                break;
        }
    }
}
