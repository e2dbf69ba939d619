using UnityEngine;

/// <summary>Constants of the game</summary>
public static class AppConst
{
    /// <summary>Colour a rare square flashes with against white</summary>
    public static readonly Color k_rareColor = new Color(1f, 0.84f, 0f);
}
