// Stand-in for the share SDK (cn.sharesdk.unity3d). No share sheet or network here: a share of customised
// content answers shareHandler with the content shared for the first customised platform, or fails with a
// msg when that content's image file is missing.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum ResponseState { Success, Fail, Cancel }

    public enum PlatformType { Mail, Tumblr, Facebook, Twitter, Instagram, Line, KakaoStory, KakaoTalk, WhatsApp }

    /// <summary>What to share.</summary>
    public class ShareContent
    {
        internal readonly Hashtable m_fields = new Hashtable();
        internal readonly List<KeyValuePair<PlatformType, ShareContent>> m_customized = new List<KeyValuePair<PlatformType, ShareContent>>();

        public void SetTitle(string title) { m_fields["title"] = title; }
        public void SetText(string text) { m_fields["text"] = text; }
        public void SetUrl(string url) { m_fields["url"] = url; }
        public void SetImagePath(string imagePath) { m_fields["imagePath"] = imagePath; }
        public void SetShareType(int shareType) { m_fields["type"] = shareType; }
        public void SetSite(string site) { m_fields["site"] = site; }

        public void SetShareContentCustomize(PlatformType platform, ShareContent content)
        {
            m_customized.Add(new KeyValuePair<PlatformType, ShareContent>(platform, content));
        }
    }

    /// <summary>The share SDK component.</summary>
    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        public EventHandler authHandler, shareHandler, showUserHandler;
        private int m_reqID;

        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            var shared = content.m_customized.Count > 0 ? content.m_customized[0] : new KeyValuePair<PlatformType, ShareContent>(PlatformType.Mail, content);
            var image = shared.Value.m_fields["imagePath"] as string;
            bool found = image == null || File.Exists(image);
            Hashtable data = found ? new Hashtable(shared.Value.m_fields) : new Hashtable { { "msg", "image not found: " + image } };
            shareHandler?.Invoke(++m_reqID, found ? ResponseState.Success : ResponseState.Fail, shared.Key, data);
            return m_reqID;
        }
    }
}
