/*
 * On Start, starts Umeng analytics with an app key and channel, then logs an Open_Game level
 * start.
 */
using UnityEngine;

public class UmengSetup : MonoBehaviour
{
    void Start()
    {
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY","supercrush");

        Umeng.GA.StartLevel("Open_Game");
    }
}
