/*
 * Captures the screen at the end of a frame, saves it as a JPEG and opens the ShareSDK platform
 * picker. The picker gets per-platform content built around that image and a store link. Start
 * wires three SDK callbacks to handlers that log results. Only the share result invokes the
 * shareSucceed and shareFaild UnityEvents, which listeners assigned in the inspector react to. An
 * exception while capturing or building the content also invokes shareFaild.
 */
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
        // The ShareSDK component must sit on this GameObject. Start must run before
        // OnClickShareButton, because ssdk is only set here.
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
        // Listeners see a cancel the same way as a failure; only the log tells them apart.
        if (state == cn.sharesdk.unity3d.ResponseState.Success)
        {
            print("[ShareSDK]share result :");
            print(MiniJSON.jsonEncode(result));
            shareSucceed.Invoke();
        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
        {
            // Reads the stack and msg entries of the result table for the log.
            print("[ShareSDK]fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
            shareFaild.Invoke();
        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
        {
            print("[ShareSDK]cancel !");
            shareFaild.Invoke();
        }
    }

    /// <summary>
    /// Authorization results are only logged, and no event is raised.
    /// </summary>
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

    /// <summary>
    /// User-info results are only logged, encoded as JSON on success.
    /// </summary>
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
        // Runs as a coroutine because the capture has to wait for the end of the frame.
        StartCoroutine(OnScreenCapture());
    }

    IEnumerator OnScreenCapture()
    {
        //得到屏幕数据
        yield return new WaitForEndOfFrame();
        // Waiting for the end of the frame lets rendering finish, so ReadPixels copies the
        // complete frame from the active render target.
        try
        {
            int width = Screen.width;
            int height = Screen.height;
            // An RGB24 texture without mipmaps, sized to the screen (for example 1080 by 1920),
            // receives the whole screen starting at the bottom-left origin.
            Texture2D screenshotTex = new Texture2D(width, height, TextureFormat.RGB24, false);
            screenshotTex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);
            // The JPEG bytes are taken before the texture is compressed and destroyed, so those
            // later steps do not change the saved file.
            byte[] bytes = screenshotTex.EncodeToJPG();
            screenshotTex.Compress(false);
            screenshotTex.Apply();
            Destroy(screenshotTex);
            // The image goes to a fixed absolute folder, created if missing. Each capture
            // overwrites the same ScreenShot.jpg, which every platform content that sets an image
            // refers to by path.
            string shotPath = "/sdcard/DCIM/SuperCrush/Screenshots";
            if (!System.IO.Directory.Exists(shotPath))
            {
                System.IO.Directory.CreateDirectory(shotPath);
            }
            System.IO.File.WriteAllBytes(shotPath + "/ScreenShot.jpg", bytes);
            // shareContent carries no content of its own. Each platform gets a separate
            // ShareContent registered through SetShareContentCustomize.
            cn.sharesdk.unity3d.ShareContent shareContent = new cn.sharesdk.unity3d.ShareContent();

            //Mail 的分享
            cn.sharesdk.unity3d.ShareContent mailContent = new cn.sharesdk.unity3d.ShareContent();
            mailContent.SetTitle("Super Crushhhhhhhhh!!!!!!!!!");
            mailContent.SetText("Fantastic!!!!! I cannot stop tapping the wheels!!! So interesting!");
            mailContent.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            mailContent.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Mail, mailContent);

            //Tumblr 的分享
            cn.sharesdk.unity3d.ShareContent tumblrContent = new cn.sharesdk.unity3d.ShareContent();
            tumblrContent.SetTitle("Super Crushhhhhhhhh!!!!!!!!!");
            tumblrContent.SetText("Fantastic!!!!! I cannot stop tapping the wheels!!! So interesting!");
            tumblrContent.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            tumblrContent.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Tumblr, tumblrContent);

            //Facebook 的分享
            cn.sharesdk.unity3d.ShareContent facebookContent = new cn.sharesdk.unity3d.ShareContent();
            facebookContent.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            facebookContent.SetShareType(4); //链接类型type
                                                    // only link support
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Facebook, facebookContent);

            //Twitter 的分享
            cn.sharesdk.unity3d.ShareContent twitterContent = new cn.sharesdk.unity3d.ShareContent();
            // This platform gets the link as plain text plus the image, with no separate URL
            // field.
            twitterContent.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            twitterContent.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Twitter, twitterContent);


            //Instagram 的分享
            cn.sharesdk.unity3d.ShareContent instagramContent = new cn.sharesdk.unity3d.ShareContent();
            instagramContent.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            instagramContent.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Instagram, instagramContent);


            //Line 的分享
            // only picture support
            cn.sharesdk.unity3d.ShareContent lineContent = new cn.sharesdk.unity3d.ShareContent();
            lineContent.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.Line, lineContent);


            //KakaoStory 的分享
            cn.sharesdk.unity3d.ShareContent kakaoStoryContent = new cn.sharesdk.unity3d.ShareContent();
            kakaoStoryContent.SetImagePath(shotPath + "/ScreenShot.jpg");
            kakaoStoryContent.SetTitle("Super Crushhhhhhhhh!!!!!!!!!");
            kakaoStoryContent.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.KakaoStory, kakaoStoryContent);


            //KakaoTalk 的分享
            cn.sharesdk.unity3d.ShareContent kakaoTalkContent = new cn.sharesdk.unity3d.ShareContent();
            kakaoTalkContent.SetText("Fantastic!!!!! I cannot stop tapping the wheels!!! So interesting!");
            kakaoTalkContent.SetImagePath(shotPath + "/ScreenShot.jpg");
            kakaoTalkContent.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            // Besides text, image and link, this content also carries a site name.
            kakaoTalkContent.SetSite("Super Crush");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.KakaoTalk, kakaoTalkContent);

            //WhatsApp 的分享
            cn.sharesdk.unity3d.ShareContent whatsAppContent = new cn.sharesdk.unity3d.ShareContent();
            whatsAppContent.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
            whatsAppContent.SetImagePath(shotPath + "/ScreenShot.jpg");
            shareContent.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.WhatsApp, whatsAppContent);


            // Shows the SDK's platform list with the combined content. The outcome is reported to
            // the handler assigned as shareHandler in Start.
            ssdk.ShowPlatformList(null, shareContent, 100, 100);
        }
        catch (Exception e)
        {
            // Any exception from capturing, writing the file or setting up the content is logged
            // and reported as a share failure.
            Debug.Log("ScreenCaptrueError:" + e);
            shareFaild.Invoke();
        }



    }


}
