using System.Collections.Generic;
using UnityEngine;

/// <summary>Gear speed slowdown control</summary>
public class SpeedDown : MonoBehaviour
{
    /// <summary>Number of teeth in the trigger</summary>
    public int tooth = 0;

    /// <summary>Squares currently in the trigger</summary>
    public List<Collider2D> squareList;

    /// <summary>Mask whose alpha cutoff shows the slowdown</summary>
    public SpriteMask spriteMask;

    /// <summary>Current value</summary>
    public float current;

    /// <summary>Target</summary>
    public float target;

    /// <summary>Slow down rate of change</summary>
    public float slowDownValue;

    /// <summary>Restore the rate of change</summary>
    public float upSpeed;

    /// <summary>Reduction rate of change</summary>
    public float downSpeed;

    /// <summary>Time of the last slowdown step</summary>
    private float m_startTime;

    /// <summary>Interval between slowdown steps</summary>
    public float interval;


    /// <summary>Object initialization</summary>
    private void Awake()
    {
        // current runs from 1 (full speed) down to a floor of 0.2; the mask shows it as
        // alphaCutoff = 1 - current, so 0 to 0.8.
        current = 1;
        target = 0;
        spriteMask.alphaCutoff = 1 - current;
        m_startTime = Time.time;
    }

    /// <summary>Update frame</summary>
    private void FixedUpdate()
    {
        // Slowdown builds only while a tooth and a square are both inside, booster is 1 and cutoff
        // is under 0.1; otherwise the remaining target is cleared and recovery begins.
        if (tooth == 0 || squareList.Count == 0 || GM.Instance.booster != 1 || spriteMask.alphaCutoff >= 0.1f)
        {
            target = 0;
        }
        else if (Time.time - m_startTime > interval)
        {
            // Power reduces each step by 5% per point, e.g. slowDownValue 0.1 and power 4 give
            // 0.08; from power 20 it would reach zero or below, so 0.01 is the floor.
            float sub = slowDownValue - slowDownValue * (GM.Instance.power * 0.05f);
            if (sub < 0.01)
            {
                sub = 0.01f;
            }

            // Each square inside adds one step, so 3 squares at 0.08 add 0.24.
            target += sub * squareList.Count;
            m_startTime = Time.time;
        }

        if (target > 0.01f)
        {
            // Capped at the remaining target so current never drops past it.
            float speed = Time.deltaTime * downSpeed;
            if (speed > target)
            {
                speed = target;
            }

            current -= speed;
            if (current < 0.2)
            {
                current = 0.2f;
                target = 0;
            }
            else
            {
                target -= speed;
            }

            spriteMask.alphaCutoff = 1 - current;
        }
        else
        {
            // Recovers at 0.5 per second, so going from 0.2 back to 1 takes about 1.6 s; near full
            // speed the cutoff snaps to 0.
            if (current < 0.99f)
            {
                current += 0.5f * Time.deltaTime;
                current = current > 1 ? 1 : current;
                spriteMask.alphaCutoff = 1 - current;
            }
            else
            {
                spriteMask.alphaCutoff = 0;
            }
        }
    }

    /// <summary>Collider2d enters the trigger</summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Tooths"))
        {
            tooth++;
        }
        else
        {
            squareList.Add(collision);
        }
    }

    /// <summary>Collider2d leaves the trigger</summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Tooths"))
        {
            tooth--;
            // Keeps the count from going negative when an exit has no matching enter.
            if (tooth < 0)
            {
                tooth = 0;
            }
        }
        else
        {
            squareList.Remove(collision);
        }
    }

    public float GetCurrentSpeedDown()
    {
        return current;
    }
}
