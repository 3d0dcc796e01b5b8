// Stand-in for MobTech ShareSDK for Unity3D: what to share, kept under the plugin's keys in a Hashtable.
using System.Collections;

namespace cn.sharesdk.unity3d
{
    public class ShareContent
    {
        internal readonly Hashtable shareParams = new Hashtable();

        public void SetTitle(string title)
        {
            shareParams["title"] = title;
        }

        public void SetTitleUrl(string titleUrl)
        {
            shareParams["titleUrl"] = titleUrl;
        }

        public void SetText(string text)
        {
            shareParams["text"] = text;
        }

        public void SetComment(string comment)
        {
            shareParams["comment"] = comment;
        }

        public void SetUrl(string url)
        {
            shareParams["url"] = url;
        }

        public void SetImagePath(string imagePath)
        {
            shareParams["imagePath"] = imagePath;
        }

        public void SetImageUrl(string imageUrl)
        {
            shareParams["imageUrl"] = imageUrl;
        }

        public void SetSite(string site)
        {
            shareParams["site"] = site;
        }

        public void SetSiteUrl(string siteUrl)
        {
            shareParams["siteUrl"] = siteUrl;
        }

        public void SetShareType(int shareType)
        {
            shareParams["shareType"] = shareType;
        }
    }
}
