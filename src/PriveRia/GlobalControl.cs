/*
 * A MonoBehaviour that holds app-wide UI flags and takes screenshots. ScreenCapture starts a
 * coroutine that waits for the end of the frame, reads the whole screen into an RGB texture,
 * encodes it as JPEG and writes it into the current course's folder.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace PriveRia
{
    // 全局开关（挂在 "UIManager" 上）
    public class GlobalControl : MonoBehaviour
    {
        // 是否允许侧滑打开侧边栏
        public bool SideBarEnabled { get; set; } = true;

        // 创客课程模式
        public bool isChuangKe { get; set; }

        // 侧边栏是否打开
        public bool isUISideLine { get; set; }

        // 儿童模式
        public bool iskid { get; set; }

        // 截屏，存为数据目录下 ScreenShot/{当前课程 ID}/ 里下一个空着的 1..9.jpg，旧版上传（UIUpload2）从这里取图
        public void ScreenCapture()
        {
            StartCoroutine(Capture());
        }

        private IEnumerator Capture()
        {
            // ReadPixels needs the frame to have finished rendering, which WaitForEndOfFrame
            // ensures.
            yield return new WaitForEndOfFrame();
            Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tex.Apply();
            byte[] bytes = tex.EncodeToJPG();
            // The texture is destroyed as soon as the JPEG bytes exist, so each capture frees its
            // screen-sized texture.
            Destroy(tex);
            string dir = Path.Combine(Application.persistentDataPath, "ScreenShot", ClassRoomManager.GetInstance().CurrCourseId.ToString());
            Directory.CreateDirectory(dir);
            // Slots fill in order from 1 to 9. Once all nine files exist, the capture is dropped
            // without any message.
            for (int i = 1; i <= 9; i++)
            {
                string file = Path.Combine(dir, i + ".jpg");
                if (!File.Exists(file))
                {
                    File.WriteAllBytes(file, bytes);
                    Debug.Log("截图保存到 " + file);
                    yield break;
                }
            }
        }
    }
}
