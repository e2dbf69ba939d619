using UnityEngine;

/// <summary>Gear Teeth</summary>
public class Tooth : MonoBehaviour
{
    /// <summary>Gear</summary>
    [HideInInspector]
    public Gear gear;

    /// <summary>SpriteRender component</summary>
    private SpriteRenderer m_sr;


    /// <summary>Original tooth size</summary>
    private Vector3 baseSize;

    /// <summary>Initialization of the object</summary>
    private void Awake()
    {
        m_sr = GetComponent<SpriteRenderer>();
        // Kept from Awake so repeated resizes scale from the original instead of compounding.
        baseSize = transform.localScale;
    }

    /// <summary>Update color</summary>
    public void UpdateColor(Color color)
    {
        m_sr.color = color;
    }

    /// <summary>Update Size</summary>
    public void UpdateSize(float size)
    {
        // E.g. base x 2 and size 1.5 give 3; z is always 1.
        transform.localScale = new Vector3(baseSize.x * size, baseSize.y * size, 1);
    }
}
