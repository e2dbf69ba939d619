using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Square that takes hits and splits when crushed</summary>
public class Square : MonoBehaviour
{
    /// <summary>Square level</summary>
    public int level;

    /// <summary>Horizontal offset of the newly generated squares after crushing</summary>
    public float hspace;

    /// <summary>Vertical offset of the newly generated squares after crushing</summary>
    public float vspace;

    /// <summary>Elastic force</summary>
    public float force;

    /// <summary>Durability</summary>
    public int hp;

    /// <summary>List of Collider2d hit this box</summary>
    public List<Collider2D> toothList;

    /// <summary>List of Collider2d's time hit</summary>
    public List<float> startTimeList;

    /// <summary>Is it a rare square?</summary>
    public bool isRare;

    /// <summary>Collider component</summary>
    private BoxCollider2D m_boxCollider;

    /// <summary>Time after which a hit record of the square is cleared</summary>
    [SerializeField]
    private float m_invulnerableTime;

    /// <summary>Rigid Body Component</summary>
    private Rigidbody2D m_rigidbody;

    /// <summary>SpriteRender component</summary>
    private SpriteRenderer m_sr;

    /// <summary>Initialize the object</summary>
    private void Awake()
    {
        m_sr = GetComponent<SpriteRenderer>();
        m_boxCollider = GetComponent<BoxCollider2D>();
        m_rigidbody = GetComponent<Rigidbody2D>();
        toothList = new List<Collider2D>();
        startTimeList = new List<float>();
    }

    /// <summary>Add a hit event to the hit list of the square</summary>
    private void AddHit(Collider2D tooth)
    {
        toothList.Add(tooth);
        startTimeList.Add(Time.time);
    }

    /// <summary>The object is enabled (generation)</summary>
    private void OnEnable()
    {
        // Integer division adds one hit point per 5 levels, e.g. Currentlevel 12 gives 3 + 2 = 5
        // hits.
        hp = 3 + GM.Instance.Currentlevel / 5;
        toothList.Clear();
        startTimeList.Clear();
    }

    /// <summary>Update frame</summary>
    private void FixedUpdate()
    {
        int i = 0;
        // Both lists are kept the same length and index-aligned, and hit records are appended in
        // time order, so expired ones sit at the front; the first record that has not expired stops
        // the scan.
        while (i != toothList.Count)
        {
            if (Time.time - startTimeList[i] > m_invulnerableTime)
            {
                startTimeList.RemoveAt(i);
                toothList.RemoveAt(i);
            }
            else
            {
                break;
            }
        }

        if (isRare)
        {
            Color color = Mathf.Sign(Mathf.Sin(Time.time * 10.0f)) > 0 ? Color.white : AppConst.k_rareColor;
            if (color != m_sr.color)
            {
                m_sr.color = color;
            }
        }
    }

    /// <summary>
    /// Holds the three pieces from the last non-rare crush; OnCollisionEnter2D reads them right
    /// after Crush returns true for a square that is not rare.
    /// </summary>
    private static Square[] t_pieces = new Square[3];

    public void OnClickRareSquare()
    {
        GM.Instance.OpenRarePanel();
        GM.Instance.squareRarePool.Recycle(gameObject);
        GM.Instance.FBLog_Click_Special();
    }

    public void Crush()
    {
        Crush(1);
    }

    /// <summary>Crush</summary>
    private bool Crush(int power)
    {
        // Level 0 squares never take damage and never split.
        if (level == 0)
        {
            return false;
        }

        hp -= power;
        if (hp <= 0)
        {
            if (isRare)
            {
                GM.Instance.sparkPoolRare.Allocate(transform.position, transform.rotation);
                GM.Instance.boomPool.Allocate(transform.position, transform.rotation);
            }
            else
            {
                // Pieces go to three corner offsets rotated with the square; level 2 squares draw
                // from squarePool1, other levels from squarePool.
                Vector3 pos = transform.rotation * new Vector3(-hspace, -vspace, 0) + transform.position;
                GameObjectPool pool = level == 2 ? GM.Instance.squarePool1 : GM.Instance.squarePool;
                t_pieces[0] = pool.Allocate(pos, transform.rotation).GetComponent<Square>();

                pos = transform.rotation * new Vector3(hspace, -vspace, 0) + transform.position;
                t_pieces[1] = pool.Allocate(pos, transform.rotation).GetComponent<Square>();

                pos = transform.rotation * new Vector3(-hspace, vspace, 0) + transform.position;
                t_pieces[2] = pool.Allocate(pos, transform.rotation).GetComponent<Square>();
            }

            GameObjectPoolManagerHelper.Recycle2Pool(gameObject);
            GM.Instance.OnCrushSucceed(m_boxCollider);
            return true;
        }

        return false;
    }

    /// <summary>Collision event</summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        // A tooth still in toothList cannot hit again until its record expires after
        // m_invulnerableTime; trigger squares are ignored.
        if (collision.transform.CompareTag("Tooths") && !toothList.Contains(collision.collider) &&
            !m_boxCollider.isTrigger)
        {
            Tooth hitTooth = collision.gameObject.GetComponent<Tooth>();

            // forceDir is the gear's turn rotation applied to the tooth's up direction minus that
            // direction, which roughly follows the tooth's motion; the spark faces the opposite
            // way.
            Vector3 tooth_up = hitTooth.transform.parent.up;
            Vector3 turnedUp = hitTooth.gear.turn * hitTooth.transform.parent.up;
            Vector3 forceDir = turnedUp.normalized - tooth_up;

            if (level != 0)
            {
                if (level == 1)
                {
                    GM.Instance.sparkPool1.Allocate(
                        collision.transform.position,
                        Quaternion.LookRotation(-forceDir, -Vector3.forward));
                }
                else
                {
                    GM.Instance.sparkPool2.Allocate(
                        collision.transform.position,
                        Quaternion.LookRotation(-forceDir, -Vector3.forward));
                }
            }

            var appliedForce = forceDir.normalized * force * GM.Instance.ForceMul;

            if (Crush(1))
            {
                // New pieces take the push and a record of this tooth, so the same tooth cannot
                // hit them again at once; a crushed rare square leaves no pieces.
                if (!isRare)
                {
                    foreach (var t in t_pieces)
                    {
                        t.m_rigidbody.AddForce(appliedForce);
                        t.AddHit(collision.collider);
                    }
                }
            }
            else
            {
                // An intact square is pushed at the contact point, so it can also spin.
                m_rigidbody.AddForceAtPosition(appliedForce, collision.contacts[0].point);
                AddHit(collision.collider);
            }
        }
    }
}
