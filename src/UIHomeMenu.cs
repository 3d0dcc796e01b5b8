/*
 * Drives the home menu window: Awake links three buttons to one name-based OnClick and starts a
 * background preload of game map images, and Start queues the menu music and records a page view.
 * Each button plays a click sound from the OSS host. It then either loads the home window through
 * UILoading, or opens the game map through UILoading, or opens the children draw window; the last
 * two wait 0.2 s first. OnUIHide stops every coroutine this component started, including pending
 * downloads and the delayed music, and stops background audio.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PriveRia;

public class UIHomeMenu : UIBaseWindow
{
    void Awake()
    {
        BtnOnClick("Home_QsiBtn", new BtnHandler(this.OnClick));
        BtnOnClick("Home_CreatedReadBtn", new BtnHandler(this.OnClick));
        BtnOnClick("Home_ParentCenterBtn", new BtnHandler(this.OnClick));
        StartCoroutine(PreLoadGameMapBg());
    }

    void OnClick(GameObject go)
    {
        if (go.name == "Home_ParentCenterBtn")
        {
            PlayBgAudioByClick();
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIHomeMenu);
            UILoading windowLoading = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
            // Loads WindowID_Home in portrait and passes a callback that shows the main menu
            // window.
            windowLoading.ShowLoading(WindowID.WindowID_Home, 0.8f, ScreenOrientation.Portrait, false
                , (uiShowWindow) =>
                {
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
                });

        }
        else if (go.name == "Home_QsiBtn")
        {
            PlayBgAudioByClick();
            StartCoroutine(GameUtility.DelayToInvokeDo(() =>
            {
                // OnUIHide runs first, stopping music and this component's coroutines, and only
                // then is the menu hidden.
                OnUIHide();
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIHomeMenu);
                UILoading windowLoading = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
                windowLoading.ShowLoading(WindowID.WindowID_UIGameMap, 0.8f, ScreenOrientation.Portrait, false);

            }, 0.2f));

        }
        else if (go.name == "Home_CreatedReadBtn")
        {
            PlayBgAudioByClick();
            StartCoroutine(GameUtility.DelayToInvokeDo(() =>
            {
                OnUIHide();
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIHomeMenu);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIChildrenDraw);
            }, 0.2f));
        }
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(LoadBgMp3());
        EventAnalyticsManager.Instance.TrackPage(this, AppPageAnalyticsId.DailyUseApp);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void OnUIShow()
    {

    }

    public override void OnUIHide()
    {
        StopAllCoroutines();
        BgAudioManager.getInstance().StopPlayAudio();
    }

    void LoadAnimation()
    {
    }

    private IEnumerator LoadBgMp3()
    {
        // Stops any current track, waits 2 s, then plays the menu track from Resources.
        BgAudioManager.getInstance().StopPlayAudio();
        //加载地垫声音
        yield return new WaitForSeconds(2.0f);
       
        string mp3Path = "mp3/AppSound/HomeMenu_Bg";
        bool isSecc = BgAudioManager.getInstance().PlayResourcesFile(mp3Path);
     
    }

    private void PlayBgAudioByClick()
    {
        // The click sound is fetched from the OSS base URL on each click and replaces whatever is
        // playing.
        string clickmp3Url = string.Format("{0}CourseResourcesFile/Sound/Click.wav", HTTPClient.GetInstance().OssUrl);
        BgAudioManager.getInstance().StopPlayAudio();
        BgAudioManager.getInstance().PlayNetWorkFile(clickmp3Url, false);
    }

    private IEnumerator PreLoadGameMapBg()
    {
        yield return new WaitForSeconds(1);
        // Levels are sorted by descending LevelDisplayState value, so higher-valued levels
        // download first.
        List<int> Levels = ConfigManager.GetInstance().LevelDisplayState.OrderByDescending(x => x.Value).Select(x => x.Key).ToList();
        foreach (int level in Levels)
        {
            // Six images per level; for example, level 3 requests Map3-1.png through Map3-6.png.
            for (int i = 1; i < 7; i++)
            {
                string url = string.Format("{0}CourseResourcesFile/Images/AppGameMapResources/MapBgs/Map{1}-{2}.png", HTTPClient.GetInstance().OssUrl, level, i);
                // Skips images already cached under tmp_images with the my_GameMapBg_ prefix.
                if (System.IO.File.Exists(AssetLoader.ToLocalFilePath(url, "tmp_images", "my_GameMapBg_")))
                {
                    continue;
                }

                // Each download starts without being awaited, so all missing images load at the
                // same time.
                StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(url, null, null, true, "tmp_images", "my_GameMapBg_", 720));
            }
        }
    }
}
