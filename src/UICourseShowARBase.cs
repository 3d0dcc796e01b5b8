/*
 * Loads a course's details from the server, then shows its AR content in one of three modes read
 * from the course's ARShowMode JSON: a camera AR scene (Type 0), a web page (Type 1) or an AR show
 * list (Type 2). LoadCourseInfo must finish first. Its response callback fills tempCourseInfo and
 * the resource URLs, and through CheckRes it sets arShowMode and isNeedDownRes, all of which
 * ShowAR reads. For Type 0, missing files are fetched in a fixed chain: image target, then asset
 * bundle, then movie. Each link is skipped when its file already exists under
 * persistentDataPath/AR, and the chain ends by telling the loading window to finish.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using Assets.Scripts.UIModule;
using SimpleJSON;
using PriveRia;
using PriveRia.BASE64.Encode;

/// <summary>
/// Derived windows use the protected members LoadCourseInfo, ShowAR and ShowProgress, and they call
/// LoadCourseInfo before ShowAR.
/// </summary>
public class UICourseShowARBase : UIBaseWindow
{
    /// <summary>
    /// LoadCourseInfo captures this and tempCurrentWindowID from ClassRoomManager; both windows are
    /// hidden when the AR scene, web view or list takes over the screen.
    /// </summary>
    [HideInInspector]
    protected WindowID tempReturnWindowID;

    [HideInInspector]
    protected WindowID tempCurrentWindowID;

    [HideInInspector]
    public CourseInfo tempCourseInfo;

    [HideInInspector]
    protected int tempCourseId;

    /// <summary>
    /// When true, LoadCourseInfo points every resource path at StreamingAssets files named by the
    /// course code instead of the server.
    /// </summary>
    private bool downLoadTest;

    /// <summary>
    /// Set by LoadImageTarget; cleared when the asset-bundle step fails or finishes.
    /// </summary>
    private bool isHasProgressBar;

    /// <summary>
    /// Becomes true once the bundle is saved and the movie download begins; it switches
    /// ShowProgress to the movie formula.
    /// </summary>
    private bool isHasMovieProgressBar;

    private string ImageTargetUrl;

    private string ARResUrl;

    private string JsonPath;

    private string movieStr;

    private UILoading uiLoading;

    /// <summary>
    /// CheckRes replaces this default with the course's parsed mode; an empty mode string yields
    /// Type 0.
    /// </summary>
    private ARShowMode arShowMode = new ARShowMode();

    /// <summary>
    /// Only CheckRes sets this to true, and only the movie step clears it. ShowAR uses it to choose
    /// between downloading first and showing at once.
    /// </summary>
    private bool isNeedDownRes = false;

    /// <summary>
    /// Kept as a field so ShowProgress can read the live download progress.
    /// </summary>
    WWW wwwARRes;

    /// <summary>
    /// Set to null again when the movie step ends, which sends ShowProgress back to the
    /// asset-bundle branch.
    /// </summary>
    WWW moviewww;

    /// <summary>
    /// Reports a single snapshot of the active download, so it has to be called repeatedly to
    /// animate the bar. Nothing is shown until a download has started and one of the progress flags
    /// is set.
    /// </summary>
    protected void ShowProgress()
    {
        if (wwwARRes != null || moviewww != null)
        {
            if (isHasProgressBar || isHasMovieProgressBar)
            {
                string message = "正在下载";
                float progress = 0;
                // With no movie download running, the bundle progress is shown as is. For example,
                // 0.42 becomes 42%.
                if (moviewww == null)
                {
                    message = "AR资源下载中 " + (int)(wwwARRes.progress * 100) + "%";
                    progress = wwwARRes.progress;
                    uiLoading.ShowLoadingProgressBar(true, message, progress);
                }
                else
                {
                    if (isHasMovieProgressBar)
                    {
                        // Movie progress is squeezed into the last third of the bar. For example,
                        // 0.5 maps to 0.5/3 + 0.6667 ≈ 0.833, shown as 83%, and 0 starts the movie
                        // at 66%.
                        message = "AR视频下载中 " + (int)((moviewww.progress / 3 + 0.6666667f) * 100) + "%";
                        progress = moviewww.progress / 3 + 0.6666667f;
                        uiLoading.ShowLoadingProgressBar(true, message, progress);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Needs LoadCourseInfo to have completed, because the mode, the course, the URLs and the
    /// window IDs all come from its callback.
    /// </summary>
    protected void ShowAR(Action playARAfter = null)
    {
        if (arShowMode.Type == 0)
        {
            uiLoading = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
            // When files are missing, the loading window is opened with its flag set to true and
            // the download chain starts. ShowAROperation runs from the loading window's callback.
            if (isNeedDownRes)
            {
                uiLoading.ShowLoading(WindowID.WindowID_UIScreen, 0.5f, ScreenOrientation.Portrait, true, (showWindow) =>
                {
                    ShowAROperation();
                });
                LoadImageTarget(ImageTargetUrl);
                EventAnalyticsManager.Instance.TrackEvent(this, AppEventAnalyticsId.Course_Deatil_AR_DownLoad, tempCourseId + string.Empty);
            }
            else
            {
                uiLoading.ShowLoading(WindowID.WindowID_UIScreen, 0.5f, ScreenOrientation.Portrait, false, (showWindow) =>
                {
                    ShowAROperation();
                });
                EventAnalyticsManager.Instance.TrackEvent(this, AppEventAnalyticsId.Course_Deatil_AR_Show, tempCourseId + string.Empty);

                // playARAfter runs only on the path with no download; the download path ignores
                // it.
                if (playARAfter != null)
                {
                    playARAfter();
                }
            }
        }
        else if (arShowMode.Type == 1)
        {
            EventAnalyticsManager.Instance.TrackEvent(this, AppEventAnalyticsId.Course_Deatil_Game_Show, tempCourseId + string.Empty);

            ScreenOrientation screenOrientation = ScreenOrientation.Portrait;
            // An orientation value of 1 selects LandscapeLeft; any other value keeps Portrait.
            if (arShowMode.ScreenOrientation == 1) screenOrientation = ScreenOrientation.LandscapeLeft;
            uiLoading = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
            uiLoading.ShowLoading(WindowID.WindowID_UIShowWebView, 0.8f, screenOrientation, false, (showWindow) =>
            {
                var uiWebView = showWindow as UIShowWebView;
                if (uiWebView)
                {
                    // The access token is the app key, the user token and a timestamp serialized
                    // as JSON, AES-encrypted, then URL-escaped so it can sit in a query string.
                    AesEncryptHelper e = new AesEncryptHelper("<AES_KEY>", true);
                    string json = JsonMapper.ToJson(
                        new Args_Token<string, string, string>(HTTPClient.GetInstance().appkey,
                        ConfigManager.GetInstance().obj.UserToken,
                        GameUtility.GetTimeStamp(true) + string.Empty
                        ));
                    string access_token = WWW.EscapeURL(e.Encrypt(json));

                    // Gives the web page the infant and course IDs along with the token, appended
                    // to the URL held in arShowMode.Content.
                    string p = string.Format("?infantId={0}&courseId={1}&access_token={2}",
                        ConfigManager.GetInstance().obj.InfantId, tempCourseId, access_token);

                    var Url = arShowMode.Content + p;
                    UIManager.GetInstance().HideWindow(tempCurrentWindowID);
                    UIManager.GetInstance().HideWindow(tempReturnWindowID);
                    // Hides both course windows and sets the current course window as the web
                    // view's return target.
                    uiWebView.SetReturnWindowId(tempCurrentWindowID);
                    uiWebView.DoView(Url, arShowMode.Title, screenOrientation, false, false);
                }
            });
        }
        else if (arShowMode.Type == 2)
        {
            uiLoading = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
            uiLoading.ShowLoading(WindowID.WindowID_UIARShowList, 0.8f, ScreenOrientation.Portrait, false, (showWindow) =>
            {
                var uiARShowList = showWindow as UIARShowList;
                if (uiARShowList)
                {
                    UIManager.GetInstance().HideWindow(tempCurrentWindowID);
                    UIManager.GetInstance().HideWindow(tempReturnWindowID);

                    // The list is filtered by the course group that LoadCourseInfo stored.
                    uiARShowList.queryCourseGroup = tempCourseInfo.CourseGroup; 
                    uiARShowList.SetNavigateText(arShowMode.Title);
                    uiARShowList.SetReturnWindowId(tempCurrentWindowID);
                    uiARShowList.LoadList();
                }
            });
        }
    }

    /// <summary>
    /// The request runs as a coroutine, so the fields it fills are ready only inside the callback.
    /// The optional action runs there, after CheckRes, so it can call ShowAR safely. Responses
    /// whose Message is not "OK" leave tempCourseInfo as an empty new instance and skip the action.
    /// </summary>
    protected void LoadCourseInfo(int Id, Action action = null)
    {
        tempReturnWindowID = ClassRoomManager.GetInstance().PreWindowID;
        tempCurrentWindowID = ClassRoomManager.GetInstance().CurrentWindowID;

        GetCourseContent getcourse = new GetCourseContent();
        getcourse.InfantId = ConfigManager.GetInstance().obj.InfantId;
        getcourse.CourseId = Id + string.Empty;

        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetCourseContent, getcourse, (N) =>
		{
            tempCourseInfo = new CourseInfo();

            string m = (string)N["Message"];
            if (m == "OK")
            {
                Debug.Log("RectPostMsgOK:");
                string cId;
                string cTitle;
                string cIntroduce;
                string cTvThumb;
                string cCourseCode;
                string cThumb;
                int cLevels;

                string cCourseGroup;
                string cARShowMode;

                cId = (string)N["Data"]["Course"]["Id"];
                cTitle = (string)N["Data"]["Course"]["Title"];
                cIntroduce = (string)N["Data"]["Course"]["Introduce"];
                cTvThumb = (string)N["Data"]["Course"]["TvThumb"];
                cCourseCode = (string)N["Data"]["Course"]["CourseCode"];
                cThumb = (string)N["Data"]["Course"]["Thumb"];
                cLevels = N["Data"]["Course"]["Levels"].AsInt;

                cCourseGroup = N["Data"]["Course"]["CourseGroup"].Value;
                cARShowMode = N["Data"]["Course"]["ARShowMode"].Value;
                
                // A field holding the text "null" is treated as absent, so CheckRes later sees an
                // empty mode and falls back to Type 0.
                cCourseGroup = cCourseGroup == "null" ? string.Empty : cCourseGroup;
                cARShowMode = cARShowMode == "null" ? string.Empty : cARShowMode;

                if (downLoadTest)
                {
                    movieStr = Application.streamingAssetsPath + "/" + cCourseCode + ".mp4";
                    JsonPath = Application.streamingAssetsPath + "/MovieData.json";
                    ImageTargetUrl = Application.streamingAssetsPath + "/" + cCourseCode + ".jpg";

                    ARResUrl = Application.streamingAssetsPath + "/" + cCourseCode + ".assetbundle";
                }
                else
                {
                    // Server paths use the course Id for the movie and image folders and the
                    // course code for file names. The MovieData.json path is shared by all
                    // courses.
                    movieStr = HTTPClient.GetInstance().ArResourcesUrl + "CourseResourcesFile/" + cId + "/client/video/ar.mp4";
                    JsonPath = HTTPClient.GetInstance().ArResourcesUrl + "CourseResourcesFile/MovieData.json";
                    ImageTargetUrl = HTTPClient.GetInstance().ArResourcesUrl + "CourseResourcesFile/" + cId + "/client/" + cCourseCode + ".jpg";

                    // LoadARRes swaps the "v3" segment for HTTPClient.AR_VERSION before
                    // downloading.
                    ARResUrl = HTTPClient.GetInstance().ArResourcesUrl + "CourseResourcesFile/ARAssetbundle/v3/Android/" + cCourseCode + ".assetbundle";
                }

                tempCourseInfo.Title = cTitle;
                tempCourseInfo.TvThumb = cTvThumb;
                tempCourseInfo.ARName = cCourseCode;
                tempCourseInfo.Id = cId;
                // MusicId, TemplateId and Describ are set to fixed values, not read from the
                // response.
                tempCourseInfo.MusicId = 1;
                tempCourseInfo.TemplateId = 1;
                tempCourseInfo.Describ = string.Empty;
                tempCourseInfo.Introduce = cIntroduce;
                tempCourseInfo.Thumb = cThumb;
                tempCourseInfo.Levels = cLevels;
                tempCourseInfo.CourseGroup = cCourseGroup;
                tempCourseInfo.ARShowMode = cARShowMode;

                // Published so other code reaches the same course through ClassRoomManager.
                ClassRoomManager.GetInstance().CurrCourse = tempCourseInfo;

                CheckRes();

                if (action != null)
                {
                    action();
                }
            }
        }, true, string.Empty, null, API_VER.VER_11));

        // Assigned right after the request starts, outside the callback; ShowAR reads it for its
        // analytics events.
        tempCourseId = Id;
    }

    /// <summary>
    /// Downloads are needed only for Type 0, and only when either the image target or the asset
    /// bundle is missing from the AR folder. The movie is checked later, in LoadMovie.
    /// </summary>
    private void CheckRes()
    {
        arShowMode = new ARShowMode();
        if (string.IsNullOrEmpty(tempCourseInfo.ARShowMode))
        {
            arShowMode.Type = 0;
        }
        else
        {
            // Fields missing from the JSON keep their default values, so a mode with no Type field
            // also becomes Type 0.
            arShowMode = JsonUtility.FromJson<ARShowMode>(tempCourseInfo.ARShowMode);
        }

        if (arShowMode.Type == 0)
        {
            string fileJpgTarget = Application.persistentDataPath + "/AR/" + tempCourseInfo.ARName + ".jpg";
            string fileABTarget = Application.persistentDataPath + "/AR/" + tempCourseInfo.ARName + ".assetbundle";

            if (!File.Exists(fileJpgTarget) || !File.Exists(fileABTarget))
            {
                isNeedDownRes = true;
            }
        }
    }

    /// <summary>
    /// Opens the AR camera. It allows plane setup right away only if the movie is already cached;
    /// otherwise LoadDownMovie grants it later.
    /// </summary>
    private void ShowAROperation()
    {
        GameUtility.OpenARCamera(true);

        string fileMovieTarget = Application.persistentDataPath + "/AR/" + tempCourseInfo.ARName + ".mp4";
        if (File.Exists(fileMovieTarget))
        {
            ClassRoomManager.GetInstance().canInitPlane = true;
        }
        // The movie-data JSON is cached in GetMovieData.Jsoncontent, so it is downloaded only
        // while that cache is empty. isGetJson tells other code whether the cache is ready.
        if (string.IsNullOrEmpty(GetMovieData.Jsoncontent))
        {
            ClassRoomManager.GetInstance().isGetJson = false;
            print("-----------------------------获取Json");
            GetJsonString(JsonPath);
        }
        else
        {
            ClassRoomManager.GetInstance().isGetJson = true;
            print(GetMovieData.Jsoncontent);
        }
        UIManager.GetInstance().HideWindow(tempReturnWindowID);
        UIManager.GetInstance().HideWindow(tempCurrentWindowID);
    }

    private void GetJsonString(string url)
    {
        StartCoroutine(GetJsonContent(url));
    }

    /// <summary>
    /// On success, saves the raw bytes as mp4.json in the AR folder, fills the cache and sets
    /// isGetJson. On error, only the window is hidden and isGetJson stays false.
    /// </summary>
    private IEnumerator GetJsonContent(string url)
    {
        string JsonFile = Application.persistentDataPath + "/AR/mp4.json";

        WWW www = new WWW(url);
        yield return www;
        print(url);
        if (www.error == null)
        {
            if (www.isDone)
            {
                print("++++++++++++" + www.text);
                File.WriteAllBytes(JsonFile, www.bytes);
                GetMovieData.Jsoncontent = www.text;
                ClassRoomManager.GetInstance().isGetJson = true;
                print("获取到Json:" + GetMovieData.Jsoncontent);
                UIManager.GetInstance().HideWindow(tempCurrentWindowID);
            }
        }
        else
        {
            print("Json下载错误");
            UIManager.GetInstance().HideWindow(tempCurrentWindowID);
        }
    }

    /// <summary>
    /// First link of the download chain. A cached image target skips straight to the asset-bundle
    /// step.
    /// </summary>
    private void LoadImageTarget(string url)
    {
        string fileImageTarget = Application.persistentDataPath + "/AR/" + tempCourseInfo.ARName + ".jpg";

        if (!File.Exists(fileImageTarget))
        {
            StartCoroutine(LoadTexture(url));
        }
        else
        {
            LoadARRes(ARResUrl);
        }
        uiLoading.ShowLoadingProgressBar(true, "网络连接中...", 0);
        // Turns on ShowProgress output for the bundle phase.
        isHasProgressBar = true;
    }

    /// <summary>
    /// On error, shows a toast and the loading error screen returning to the current course window,
    /// and the chain stops there. On success, the texture is handed to SaveImageTarget, which
    /// continues the chain.
    /// </summary>
    public IEnumerator LoadTexture(string path)
    {
        WWW www = new WWW(path);
        Debug.Log(www.url);
        yield return www;

        if (www.error != null)
        {
            Debug.Log("LoadTexture Error:" + www.url + ";" + www.error);
            Toast toast = Toast.GetInstance("AR资源不存在", null);
            toast.DisplayUnityToast("Canvas", 2f, string.Empty, -280f);
            uiLoading.ShowLoadingError(tempCurrentWindowID, 1.2f, ScreenOrientation.LandscapeLeft);

            isHasProgressBar = false;
        }
        else
        {
            if (www.isDone)
            {
                Texture2D texture = www.texture;
                SaveImageTarget(texture);
            }
        }
    }

    /// <summary>
    /// JPG bytes are encoded before Compress and Apply, so the saved file comes from the
    /// uncompressed texture. The AR folder is created before writing, because the write fails
    /// without it.
    /// </summary>
    private void SaveImageTarget(Texture2D tex)
    {
        string fileTarget = Application.persistentDataPath + "/AR/" + tempCourseInfo.ARName + ".jpg";
        Debug.Log("ARRes SaveImageTarget:" + fileTarget);
        byte[] bytes = tex.EncodeToJPG();
        tex.Compress(true);
        tex.Apply();

        CreatDir(Application.persistentDataPath + "/AR/");

        File.WriteAllBytes(fileTarget, bytes);

        LoadARRes(ARResUrl);
    }

    public void LoadARRes(string url)
    {
        // Replaces every "v3" in the URL. For example,
        // ".../ARAssetbundle/v3/Android/X.assetbundle" becomes the same path with AR_VERSION in
        // place of v3.
        url = url.Replace("v3", HTTPClient.AR_VERSION);

        // A cached bundle skips straight to the movie step.
        string fileAssetTarget = Application.persistentDataPath + "/AR/" + tempCourseInfo.ARName + ".assetbundle";

        if (!File.Exists(fileAssetTarget))
        {
            StartCoroutine(DownLoadARRes(url));
        }
        else
        {
            LoadMovie(movieStr);
        }
    }

    /// <summary>
    /// The WWW is stored in wwwARRes so ShowProgress can track it. Errors end the chain the same
    /// way LoadTexture does.
    /// </summary>
    public IEnumerator DownLoadARRes(string path)
    {
        wwwARRes = new WWW(path);
        Debug.Log(wwwARRes.url);
        yield return wwwARRes;

        if (wwwARRes.error != null)
        {
            Debug.Log("LoadARRes Error:" + wwwARRes.error);
            Toast toast = Toast.GetInstance("AR资源不存在", null);
            toast.DisplayUnityToast("Canvas", 2f, string.Empty, -280f);
            uiLoading.ShowLoadingError(tempCurrentWindowID, 1.2f, ScreenOrientation.LandscapeLeft);
            isHasProgressBar = false;
        }
        else
        {
            if (wwwARRes.isDone)
            {
                // On success, hides the main menu, saves the bundle, moves on to the movie and
                // switches the progress flags so the bar continues in its final third.
                uiLoading.ShowLoadingStart();
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
                byte[] bytes = wwwARRes.bytes;

                CreatDir(Application.persistentDataPath + "/AR/");

                string fileAssetTarget = Application.persistentDataPath + "/AR/" + tempCourseInfo.ARName + ".assetbundle";
                File.WriteAllBytes(fileAssetTarget, bytes);
                LoadMovie(movieStr);
                isHasProgressBar = false;
                isHasMovieProgressBar = true;
            }
        }
    }

    /// <summary>
    /// Last link of the chain. A cached movie clears isNeedDownRes and ends the loading window at
    /// once.
    /// </summary>
    private void LoadMovie(string url)
    {
        string fileMovieTarget = Application.persistentDataPath + "/AR/" + tempCourseInfo.ARName + ".mp4";
        if (!File.Exists(fileMovieTarget))
        {
            print("不存在，要下载");
            StartCoroutine(LoadDownMovie(url));
        }
        else
        {
            isNeedDownRes = false;
            uiLoading.ShowLoadingEnd();
        }
    }

    /// <summary>
    /// Whether the download succeeds or fails, isNeedDownRes is cleared, moviewww is reset and the
    /// loading window ends. A failed movie therefore still lets the AR scene open, only with
    /// canInitPlane false.
    /// </summary>
    private IEnumerator LoadDownMovie(string url)
    {
        string fileMovieTarget = Application.persistentDataPath + "/AR/" + tempCourseInfo.ARName + ".mp4";

        moviewww = new WWW(url);
        yield return moviewww;
        if (moviewww.error == null)
        {
            if (moviewww.isDone)
            {
                File.WriteAllBytes(fileMovieTarget, moviewww.bytes);
                ClassRoomManager.GetInstance().canInitPlane = true;
                isHasProgressBar = false;
                isHasMovieProgressBar = false;
            }
        }
        else
        {
            ClassRoomManager.GetInstance().canInitPlane = false;
            isHasMovieProgressBar = false;
        }
        isNeedDownRes = false;
        moviewww = null;
        uiLoading.ShowLoadingEnd();
    }

    /// <summary>
    /// DirectoryInfo.Create also creates any missing parent folders, and nothing happens when the
    /// folder already exists.
    /// </summary>
    public void CreatDir(string path)
    {
        DirectoryInfo di = new DirectoryInfo(path);

        if (!di.Exists)
        {
            di.Create();
        }
    }
}
