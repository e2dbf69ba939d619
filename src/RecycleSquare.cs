/*
 * When a trigger collider tagged Square enters, calls GM.Instance.GetMoney with money and returns
 * that object to its pool.
 */
using UnityEngine;

public class RecycleSquare : MonoBehaviour {
    public const string k_tagSquare = "Square";
    public int money;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag(k_tagSquare))
        {
            GM.Instance.GetMoney(money);
            collision.gameObject.Recycle2Pool();
        }
    }
}
