/*
 * Shows one idea-library work in a list. SetID renames the GameObject and stores the id that GetID
 * returns, SetContent and SetMsg fill the two text fields, and LoadThumb downloads the first image
 * of a '|'-separated address list into the thumbnail. Awake must run before LoadThumb, because it
 * looks up the RawImage that the download callback writes to.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

namespace Base
{
    /// <summary>
    /// 创意库作品单体item（UIIdeaLibrary 的 "LibItem" 预制体）
    /// </summary>
    public class LibraryHomeWork : MonoBehaviour
    {
        // 作品标题
        public Text text_Name;
        // 园所与作者
        public Text text_Content;

        private RawImage img_Thumb;
        private int WorkId;

        void Awake()
        {
            WorkId = 0;
            img_Thumb = GameUtility.FindDeepChild<RawImage>(gameObject, "img_Thumb");
        }

        public void SetID(int id)
        {
            this.gameObject.name = "LibItem_" + id;
            WorkId = id;
        }

        public int GetID()
        {
            return WorkId;
        }

        public void SetContent(string title)
        {
            // The literal string "null" from the server is treated like an empty title, so the
            // label is cleared rather than showing "null".
            text_Name.text = string.IsNullOrEmpty(title) || title == "null" ? string.Empty : title;
        }

        public void SetMsg(string msg)
        {
            text_Content.text = msg;
        }

        // 作品图片可能是多张（"地址1|地址2"），显示第一张
        public void LoadThumb(string url)
        {
            if (string.IsNullOrEmpty(url) || url == "null")
            {
                return;
            }
            // Keeps only the text before the first '|', e.g. "a.png|b.png" gives "a.png"; an
            // address with no '|' is used whole.
            url = url.Split('|')[0];
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(url, (Texture2D tex) =>
            {
                // A failed download leaves the thumbnail's current texture in place.
                if (tex != null)
                {
                    img_Thumb.texture = tex;
                }
            }, null, true, "tmp_images", "idea_library_", 72));
        }
    }
}
