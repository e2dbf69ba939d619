using System.Collections.Generic;
using UnityEngine;

/// <summary>Gear that turns and carries the teeth that crush the squares</summary>
public class Gear : MonoBehaviour
{
    /// <summary>Turning speed in degrees a second</summary>
    public float speed;

    /// <summary>Distance of the teeth from the centre</summary>
    public float toothDistance;

    /// <summary>Teeth on the gear</summary>
    [HideInInspector]
    public List<Tooth> tooths;

    /// <summary>Rotation of the current step</summary>
    [HideInInspector]
    public Quaternion turn = Quaternion.identity;

    /// <summary>Colour of the teeth</summary>
    private Color m_toothColor = Color.white;

    /// <summary>Size of the teeth</summary>
    private float m_toothSize = 1;

    /// <summary>Turn the gear</summary>
    private void FixedUpdate()
    {
        turn = Quaternion.Euler(0, 0, speed * GM.Instance.GetCurrentSpeedUP() * Time.deltaTime);
        transform.rotation = turn * transform.rotation;
    }

    /// <summary>Add teeth from the tooth pool and space all of them evenly round the gear</summary>
    public void AddTooths(int count, Color color)
    {
        m_toothColor = color;
        for (int x = 0; x < count; x++)
        {
            Transform pivot = new GameObject("ToothPivot").transform;
            pivot.SetParent(transform, false);
            Tooth tooth = GameObjectPoolManagerHelper.Allocate("Tooth", pivot, false).GetComponent<Tooth>();
            tooth.transform.localPosition = new Vector3(0, toothDistance, 0);
            tooth.transform.localRotation = Quaternion.identity;
            tooth.gear = this;
            tooths.Add(tooth);
        }
        for (int x = 0; x != tooths.Count; x++)
        {
            // Each pivot's up points from the centre through its tooth.
            tooths[x].transform.parent.localRotation = Quaternion.Euler(0, 0, 360f * x / tooths.Count);
            tooths[x].UpdateColor(m_toothColor);
            tooths[x].UpdateSize(m_toothSize);
        }
    }

    /// <summary>Resize the teeth, and the ones added later</summary>
    public void UpdateToothSize(float size)
    {
        m_toothSize = size;
        foreach (Tooth item in tooths)
        {
            item.UpdateSize(size);
        }
    }

    /// <summary>Recolour the teeth, and the ones added later</summary>
    public void UpdateToothColor(Color color)
    {
        m_toothColor = color;
        foreach (Tooth item in tooths)
        {
            item.UpdateColor(color);
        }
    }
}
