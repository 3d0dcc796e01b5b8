/*
 * Advances a timer each frame and jumps the content to the next page every three seconds. The two
 * static flags are shared by every instance, so the first one to see StartScroll_Init clears it
 * for all.
 */
using UnityEngine;

namespace PriveRia
{
    // 首页横幅自动翻页：挂在横幅滚动区上，内容（第一个子物体）每页宽 GameUtility.LogicWidth，每隔几秒翻到下一页，末页后回到第一页
    public class ScrollPage2 : MonoBehaviour
    {
        // 停止自动翻页（刷新列表时）
        public static bool isStopAudo;
        // 横幅重新加载后从第一页开始
        public static bool StartScroll_Init;

        // 每页停留秒数
        private const float PageSeconds = 3f;

        private float timer;
        private int page;

        void Update()
        {
            if (transform.childCount == 0)
            {
                return;
            }
            RectTransform content = transform.GetChild(0).GetComponent<RectTransform>();
            // Checked before isStopAudo, so the reset to the first page happens even while paging
            // is stopped.
            if (StartScroll_Init)
            {
                StartScroll_Init = false;
                timer = 0f;
                ShowPage(content, 0);
            }
            if (isStopAudo)
            {
                return;
            }
            timer += Time.deltaTime;
            if (timer < PageSeconds)
            {
                return;
            }
            timer = 0f;
            // Width is truncated to whole pages, at least 1: 3240 gives 3 pages, and page 2 wraps
            // to 0; 2000 gives 1, so the banner stays put.
            int pageCount = System.Math.Max(1, (int)(content.sizeDelta.x / GameUtility.LogicWidth));
            ShowPage(content, (page + 1) % pageCount);
        }

        private void ShowPage(RectTransform content, int index)
        {
            page = index;
            // Jumps without animation; page 2 sits at x = −2160.
            content.anchoredPosition = new Vector2(-page * GameUtility.LogicWidth, content.anchoredPosition.y);
        }
    }
}
