using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShareSDKManager : MonoBehaviour
{
    private cn.sharesdk.unity3d.ShareSDK ssdk;
    public UnityEngine.Events.UnityEvent shareSucceed;
    public UnityEngine.Events.UnityEvent shareFaild;

    void Start()
    {
        ssdk = GetComponent<cn.sharesdk.unity3d.ShareSDK>();
        ssdk.authHandler = AuthResultHandler;
        ssdk.shareHandler = ShareResultHandler;
        ssdk.showUserHandler = GetUserInfoResultHandler;
    }

    /// <summary>
    /// 带回到面板的CallBack
    /// </summary>
    void ShareResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result)
    {
        if (state == cn.sharesdk.unity3d.ResponseState.Success)
        {
            print("[ShareSDK]share result :");
            print(MiniJSON.jsonEncode(result));
            shareSucceed.Invoke();
        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
        {
            print("[ShareSDK]fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
            shareFaild.Invoke();
        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
        {
            print("[ShareSDK]cancel !");
            shareFaild.Invoke();
        }
    }

    void AuthResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result)
    {
        if (state == cn.sharesdk.unity3d.ResponseState.Success)
        {
            print("[ShareSDK]authorize success !");
        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
        {
            print("[ShareSDK]fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
        {
            print("[ShareSDK]cancel !");
        }
    }

    void GetUserInfoResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result)
    {
        if (state == cn.sharesdk.unity3d.ResponseState.Success)
        {
            print("[ShareSDK]get user info result :");
            print(MiniJSON.jsonEncode(result));

        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
        {
            print("[ShareSDK]fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
        {
            print("[ShareSDK]cancel !");
        }
    }

    public void OnClickShareButton()
    {
        StartCoroutine(OnScreenCapture());
    }

    IEnumerator OnScreenCapture()
    {
        //得到屏幕数据
        yield return new WaitForEndOfFrame();
        try
        {
            int width = Screen.width;
            int height = Screen.height;
            Texture2D screenshotTex = new Texture2D(width, height, TextureFormat.RGB24, false);
            screenshotTex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);
            byte[] bytes = screenshotTex.EncodeToJPG();
            screenshotTex.Compress(false);
            screenshotTex.Apply();
            Texture2D newtexture = screenshotTex;
            Destroy(screenshotTex);
            string shotPath = "/sdcard/DCIM/SuperCrush/Screenshots";
            if (!System.IO.Directory.Exists(shotPath))
            {
                System.IO.Directory.CreateDirectory(shotPath);
            }
            System.IO.File.WriteAllBytes(shotPath + "/ScreenShot.jpg", bytes);
            cn.sharesdk.unity3d.ShareContent shareContent = new cn.sharesdk.unity3d.ShareContent();

            //Mail 的分享
            cn.sharesdk.unity3d.ShareContent customizeShareContent1 = new cn.sharesdk.unity3d.ShareContent();
            customizeShareContent1.SetTitle("Super Crushhhhhhhhh!!!!!!!!!");
            customizeShareContent1.SetText("Fantastic!!!!! I cannot stop tapping the wheels!!! So interesting!");
            customizeShareContent1.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            customizeShareContent1.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Mail, customizeShareContent1);

            //Tumblr 的分享
            cn.sharesdk.unity3d.ShareContent customizeShareContent2 = new cn.sharesdk.unity3d.ShareContent();
            customizeShareContent2.SetTitle("Super Crushhhhhhhhh!!!!!!!!!");
            customizeShareContent2.SetText("Fantastic!!!!! I cannot stop tapping the wheels!!! So interesting!");
            customizeShareContent2.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            customizeShareContent2.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Tumblr, customizeShareContent2);

            //Facebook 的分享
            cn.sharesdk.unity3d.ShareContent customizeShareContent3 = new cn.sharesdk.unity3d.ShareContent();
            customizeShareContent3.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            customizeShareContent3.SetShareType(4); //链接类型type
                                                    // only link support
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Facebook, customizeShareContent3);

            //Twitter 的分享
            cn.sharesdk.unity3d.ShareContent customizeShareContent6 = new cn.sharesdk.unity3d.ShareContent();
            customizeShareContent6.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            customizeShareContent6.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Twitter, customizeShareContent6);


            //Instagram 的分享
            cn.sharesdk.unity3d.ShareContent customizeShareContent7 = new cn.sharesdk.unity3d.ShareContent();
            customizeShareContent7.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            customizeShareContent7.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Instagram, customizeShareContent7);


            //Line 的分享
            // only picture support
            cn.sharesdk.unity3d.ShareContent customizeShareContent8 = new cn.sharesdk.unity3d.ShareContent();
            customizeShareContent8.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Line, customizeShareContent8);


            //KakaoStory 的分享
            cn.sharesdk.unity3d.ShareContent customizeShareContent9 = new cn.sharesdk.unity3d.ShareContent();
            customizeShareContent9.SetImagePath(shotPath + "/ScreenShot.jpg");
            customizeShareContent9.SetTitle("Super Crushhhhhhhhh!!!!!!!!!");
            customizeShareContent9.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.KakaoStory, customizeShareContent9);


            //KakaoTalk 的分享
            cn.sharesdk.unity3d.ShareContent customizeShareContent10 = new cn.sharesdk.unity3d.ShareContent();
            customizeShareContent10.SetText("Fantastic!!!!! I cannot stop tapping the wheels!!! So interesting!");
            customizeShareContent10.SetImagePath(shotPath + "/ScreenShot.jpg");
            customizeShareContent10.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            customizeShareContent10.SetSite("Super Crush");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.KakaoTalk, customizeShareContent10);

            //WhatsApp 的分享
            cn.sharesdk.unity3d.ShareContent customizeShareContent11 = new cn.sharesdk.unity3d.ShareContent();
            customizeShareContent11.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            customizeShareContent11.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.WhatsApp, customizeShareContent11);


            ssdk.ShowPlatformList(null, shareContent, 100, 100);
        }
        catch (Exception e)
        {
            Debug.Log("ScreenCaptrueError:" + e);
            shareFaild.Invoke();
        }



    }


}
