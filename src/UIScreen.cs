using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EasyAR;
using UnityEngine;
using UnityEngine.Networking;
using PriveRia;
using UnityEngine.UI;
using DG.Tweening;

public class UIScreen : UIBaseWindow {
    [HideInInspector] public GlobalControl glb_Control; //获取模型库

    public static GameObject reBtn;

    public static GameObject recBtn;

    public static GameObject skillBtn;

    public static GameObject skill2Btn;

    public static GameObject progressBar;

    private float timer;
    private int times;
    private bool isloses;

    private TeethAR teethAR;

    //截屏保存路径
    private string filename;


    private GameObject screen_Panel;

    private GameObject lock_Btn;


    private GameObject unlock_Btn;

    public Text text_autoInform;

    private GameObject volumeTip;

    private GameObject AR_Obj;

    private GameObject AR_Target;

    private GameObject AR_MoveObj;

    private string ARGameName;


    private ResourceRequest resourceRequest;

    private AssetBundleRequest resourceBundle;

    private UIDetailedCourse uiArCreat;

    public GameObject PlayMoviePrefab;

    private Transform easyARStartup;

    private Transform cameraParent;

    private Transform myCamera;

    private Transform realityPlane;

    private GameObject augmenter;

    private GameObject fixedPosition;

    public GameObject planePosition; //planePosition


    private bool again = true;
    public bool TuoKa;
    public bool IsHasFixColor;
    public PlayMovie playMovie;
    public bool StartTime;
    public bool isDone;
    public bool isStart;


    private void Awake() {
        if (Screen.orientation != ScreenOrientation.Portrait) {
            Screen.orientation = ScreenOrientation.Portrait;
        }
        BtnOnClick("ScreenBack", OnClick);
        //增加截屏点击事件
        BtnOnClick("ScreenButton", OnClick);
        //增加重做按钮点击事件
        BtnOnClick("UIScreen_ReGameBtn", OnClick);
        //增加跳舞按钮点击事件
        skillBtn = BtnOnClick("UIScreen_Skill", OnClick);

        //增加跳舞按钮点击事件
        skill2Btn = BtnOnClick("UIScreen_Skill2", OnClick);

        progressBar = GameObject.Find("UIScreen_ProgressBar");
        lock_Btn = BtnOnClick("UIScreen_Lock", OnClick);
        unlock_Btn = BtnOnClick("UIScreen_UnLock", OnClick);
        text_autoInform = GameUtility.FindDeepChild<Text>(gameObject, "UIScreen_AutoCapture");
        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();
        volumeTip = GameObject.Find("UIScreen_TipImage");
        volumeTip.SetActive(false);

        reBtn = GameObject.Find("UIScreen_ReGameBtn");

        recBtn = GameObject.Find("UIScreen_Cover");

        PlayMoviePrefab = Resources.Load("UIPrefab/PlayMovie") as GameObject;
        easyARStartup = GameObject.Find("EasyAR_Startup").transform;
        cameraParent = easyARStartup.transform.Find("ARCamera");
        realityPlane = Camera.main.transform.Find("RealityPlane");
    }

    public override void OnUIShow() {
        CanInvokeUpdateCheck = false;
        CancelInvoke();
        reBtn.SetActive(false);
        recBtn.SetActive(false);
        skillBtn.SetActive(false);
        skill2Btn.SetActive(false);
        progressBar.SetActive(false);
        AutoInform(true);


        AR_Obj = null;
        AR_Target = null;
        AR_MoveObj = null;
        var currCourseId = ClassRoomManager.GetInstance().CurrCourseId;
        if (currCourseId != 9999) {
            StartCoroutine(loadForBundle(ClassRoomManager.GetInstance().CurrCourse.ARName)); //开启协成加入带有AR跟随的物体
        } else {
            AR_Obj = GameObject.Find("Model");
        }
        text_autoInform.text = "请对准AR涂涂卡";

        Resources.UnloadUnusedAssets();
        InvokeRepeating("CheckVolume", 0, 1);

        if (ClassRoomManager.GetInstance().CurrCourse.Levels == 3 || ClassRoomManager.GetInstance().CurrCourse.Levels == 4) {
            lock_Btn.SetActive(true);
        } else {
            lock_Btn.SetActive(false);
        }
    }

    public override void OnUIHide() {
        times = 0;
        GameUtility.OpenARCamera(false);
        if (AR_Obj != null) {
            var arLogicBase = AR_Obj.GetComponent(typeof(ARLogicBase));
            if (arLogicBase != null) {
                ((ARLogicBase) arLogicBase).OnGameHide();
            }
            if (ClassRoomManager.GetInstance().CurrCourseId == 9999) {
                if (AR_Obj != null) {
                    AR_Obj.SetActive(false);
                }
            }
        }
        if (AR_Target != null) {
            Destroy(AR_Target);
        }

        if (myCamera == null && AR_MoveObj != null) {
            myCamera = easyARStartup.Find("Camera");
            if (myCamera != null) {
                myCamera.gameObject.SetActive(false);
            }
        }
        if (AR_MoveObj != null) {
            Destroy(AR_MoveObj);
        }
        Camera.main.cullingMask |= 1;
        realityPlane.parent = Camera.main.transform;
        realityPlane.localPosition = new Vector3(0, 0, 100);
        realityPlane.localRotation = Quaternion.Euler(new Vector3(270, 0, 0));
        realityPlane.GetComponent<CreateARTexture>().rendercamera = GameObject.Find("RenderCamera").GetComponent<Camera>();
        AR_Target = null;
        AR_Obj = null;
        AR_MoveObj = null;
        GameObject ARVoiceObj = GameObject.Find("ARVoice");
        if (ARVoiceObj) {
            VoiceManager vm = ARVoiceObj.GetComponent<VoiceManager>();
            if (vm != null) {
                vm.StopAll();
            }
        }

        Recover();

        resourceRequest = null;
        resourceBundle = null;

        reBtn.SetActive(true);
        recBtn.SetActive(true);
        TuoKa = false;

        ////加载前返回方向
        UILoading uiLoad = (UILoading) UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading, null);
        uiLoad.ShowLoading(ClassRoomManager.GetInstance().CurrentWindowID, 0.8f, ClassRoomManager.GetInstance().CurrentScreenOrientation);

        //返回课程详情
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIScreen);
    }

    /// <summary>
    /// 检查音量大小
    /// </summary>
    public void CheckVolume() {
        if (GameUtility.GetAudioVolume() < 1) {
            volumeTip.SetActive(true);
        } else if (GameUtility.GetAudioVolume() > 5) {
            volumeTip.SetActive(false);
            CancelInvoke();
        }
    }

    /// <summary>
    /// 所有按钮的点击事件
    /// </summary>
    /// <param name="go"></param>
    private void OnClick(GameObject go) {
        if (go.name == "ScreenBack") {
            Back(); //返回按钮事件
        } else if (go.name == "ScreenButton") {
            //截图按钮
            ScreenCapture();
            AutoCapture();
        } else if (go.name == "UIScreen_Lock") {
            if (AR_Obj && AR_Obj.activeSelf) {
                FixColor(AR_Obj.name);
            }
        } else if (go.name == "UIScreen_UnLock") {
            if (AR_Obj && AR_Obj.activeSelf && ClassManager.GetInstance().nowId == 4) {
                EarthAR earthAR = (EarthAR) AR_Obj.GetComponent(typeof(EarthAR));
                earthAR.SetLockCamera(false);
            }
        } else if (go.name == "UIScreen_ReGameBtn") {
            ARLogicBase arLogicBase = AR_Obj.GetComponent<ARLogicBase>();
            arLogicBase.ResetAll();
        } else if (go.name == "UIScreen_Skill") {
            ARLogicBase arLogicBase = AR_Obj.GetComponent<ARLogicBase>();
            arLogicBase.Skill();
        } else if (go.name == "UIScreen_Skill2") {
            ARLogicBase arLogicBase = AR_Obj.GetComponent<ARLogicBase>();
            arLogicBase.Skill();
        }
    }

    public void AutoInform(bool isok) {
        text_autoInform.text = String.Empty;
    }


    //截图
    private void AutoCapture() {
        glb_Control.ScreenCapture();
    }

    public void ScreenCapture() {
        screen_Panel = GameObject.Find("UIScreen_Panel");
        StartCoroutine(SaveFile());
    }

    IEnumerator SaveFile() {
        HideUI();
        yield return new WaitForEndOfFrame();
        string file = $"/IMG_{DateTime.Now.Year:D4}{DateTime.Now.Month:D2}{DateTime.Now.Day:D2}_{DateTime.Now.Hour:D2}{DateTime.Now.Minute:D2}{DateTime.Now.Second:D2}.jpg";
        string path = Application.persistentDataPath;
        var pos = path.IndexOf("Android");
        string dcim = pos < 0 ? path : path.Substring(0, pos) + "DCIM/Camera";
        filename = dcim + file;


        Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        byte[] bytes = screenShot.EncodeToJPG();
        //Compress(bool highQuality)    highQuality：使用现高质量的压缩
        screenShot.Compress(true);
        //注意一定要在Apply之前进行压缩，不然拿到的视频Texture2D数据是乱的
        screenShot.Apply();    
        System.IO.File.WriteAllBytes(filename, bytes);
        Destroy(screenShot);
        Debug.Log(string.Format("截屏了一张图片: {0}", filename));
        Invoke("ShowUI", 0.5f);
        
        
#if UNITY_ANDROID
        try
        {
            //方法2
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            if (jo != null)
            {
                jo.Call("MediaScanner", filename);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
#endif
    }


    //关闭全部激活状态的UI
    public void Back() {
        OnUIHide(); //关闭主场景
    }

    /// <summary>
    /// 创建完截图返回增强图效果
    /// </summary>
    public void ShowUI() {
        GameUtility.SetActive(screen_Panel, true);
    }

    /// <summary>
    /// 生成增强图成功复原
    /// </summary>
    public void Recover() {
        //恢复界面图片


        if (GameObject.Find("dumpImageLeft") != null) {
            Destroy(GameObject.Find("dumpImageLeft"));
        }
        if (GameObject.Find("dumpImageRight") != null) {
            Destroy(GameObject.Find("dumpImageRight"));
        }

        var directLight = GameObject.Find("Directional light").GetComponent<Light>();
        if (directLight != null) {
            directLight.enabled = true;
            directLight.color = new Color(1, 1, 1);
        }
    }

    public void HideUI() {
        GameUtility.SetActive(screen_Panel, false);
    }

    /// <summary>
    /// 生成完增强图图片显示'出来 通过定时器实现
    /// </summary>
    private void ShowCreateTextureMsg() {
        text_autoInform.text = "涂色导入完成，可以移开使用！";
        Invoke("ClearMsg", 3.0f);
    }

    private void ClearMsg() {
        text_autoInform.text = String.Empty;
    }

    public void ShowLoadObj(string arName) {
        augmenter = GameObject.Find("ARCamera");
        fixedPosition = GameObject.Find("FixdedPosition");

        if (ClassRoomManager.GetInstance().CurrCourseId == 9999) {
            if (AR_Obj == null) {
                AR_Obj = GameObject.Find("Model");
            }
        }
        if (arName == "Earth") {
            AR_Obj.SetActive(true);
            EarthAR earthAR = (EarthAR) AR_Obj.GetComponent(typeof(EarthAR));
            if (earthAR.IsLockCamera()) {
                earthAR.SetLockCamera(false);
            }
            earthAR.OnGameShow();
            if (!IsHasFixColor) {
                earthAR.SetObjFix(false);
            }
            lock_Btn.SetActive(true); //让涂色按钮显示出来
        } else {
            //开启AR_Obj
            if (!AR_Obj.activeSelf) {
                AR_Obj.SetActive(true);
            }
            ARLogicBase arLogicBase = (ARLogicBase) AR_Obj.GetComponent(typeof(ARLogicBase));

            arLogicBase.OnGameShow();
            if (!IsHasFixColor) {
                arLogicBase.SetObjFix(false);
            }
        }

        if (arName == "Tooth") {
            isloses = true;
            AR_Obj.SetActive(true);
            if (times != 0) {
                teethAR.BlowUp();
            }
            if (times == 0) {
                teethAR = (TeethAR) AR_Obj.GetComponent(typeof(TeethAR));
                StartCoroutine(teethAR.WaitForTimes());
            }
            times++;
        }


        if (!IsHasFixColor) {
            if (ClassRoomManager.GetInstance().CurrCourse.Levels == 3 || ClassRoomManager.GetInstance().CurrCourse.Levels == 4) {
                StartCoroutine(GameUtility.DelayToInvokeDo(() => {
                    ARLogicBase arLogicBase = (ARLogicBase) AR_Obj.GetComponent(typeof(ARLogicBase));
                    if (arLogicBase != null) {
                        arLogicBase.SetObjFix(true);
                    }
                    ShowCreateTextureMsg();
                }, 2f));
            }
        }
        if (ClassRoomManager.GetInstance().CurrCourse.Levels == 3 || ClassRoomManager.GetInstance().CurrCourse.Levels == 4) {
            if (!lock_Btn.activeSelf) {
                lock_Btn.SetActive(true);
            }
        }
        AutoInform(false);
    }

    public bool HasARObj() {
        return AR_Obj != null;
    }

    /// <summary>
    /// 识别已固定完成
    /// </summary>
    public void Fixation(string arName) {
        ARLogicBase arLogicBase = (ARLogicBase) AR_Obj.GetComponent(typeof(ARLogicBase));
        if (arLogicBase != null) {
            arLogicBase.SetObjFix(true);
        }
        if (arName == "Tooth") {
            isloses = false;
            teethAR.GrowUp();
        }
        if (!fixedPosition.transform.parent.gameObject.activeSelf) {
            fixedPosition.transform.parent.gameObject.SetActive(true);
        }
        Debug.Log("fixedPosition：------- " + fixedPosition.transform.parent.gameObject.name);
        TuoKa = true;
        AutoInform(false);
    }

    /// <summary>
    /// 增强图生成后 嵌套AR本体物体
    /// </summary>
    private void FixColor(string arName) {
        if (AR_Obj) {
            if (arName == "Earth") {
                EarthAR earthAR = (EarthAR) AR_Obj.GetComponent(typeof(EarthAR));
                earthAR.SetLockCamera(true);
            }

            ARLogicBase arLogicBase = AR_Obj.GetComponent(typeof(ARLogicBase)) as ARLogicBase;

            if (arLogicBase != null) {
                arLogicBase.SetObjFix(false);
            }
            if (arName == "Tooth") {
                isloses = false;
                teethAR.GrowUp();
            }
            StartCoroutine(GameUtility.DelayToInvokeDo(() => {
                arLogicBase.SetObjFix(true);
                ShowCreateTextureMsg();
            }, 1.0f));
            IsHasFixColor = true;
            lock_Btn.SetActive(false);
        }
    }

    public void HideObj(string arName) {
        bool HideType = true;
        if (AR_Obj) {
            if (arName == "Earth") {
                EarthAR earthAR = (EarthAR) AR_Obj.GetComponent(typeof(EarthAR));
                earthAR.SetLockCamera(true);
                //标识按钮变化,可以点击一下“跳出”
                lock_Btn.SetActive(false);

                if (earthAR.IsLockCamera()) {
                    HideType = false;
                }
            }
            Fixation(arName); //添加标志
            if (lock_Btn.activeSelf) {
                lock_Btn.SetActive(false);
                IsHasFixColor = true;
            }
        }
    }

    private void Update() {  
        if (isStart == false && isDone == false) StartCoroutine(loadForBundle(ClassRoomManager.GetInstance().CurrCourse.ARName));
        if (ClassRoomManager.GetInstance().canInitPlane && ClassRoomManager.GetInstance().isGetJson && planePosition) {
            print("实例化Plane--------\n                          -----------");
            if (playMovie == null) {
                playMovie = Instantiate(PlayMoviePrefab, Vector3.zero, Quaternion.identity).GetComponent<PlayMovie>();
                playMovie.name = "Plane";
                playMovie.transform.parent = AR_Target.transform;
                playMovie.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                playMovie.transform.localPosition = new Vector3(0.1f, 0.1f, 0);
                playMovie.transform.localScale = planePosition.transform.localScale;
            }
            playMovie.gameObject.SetActive(true);
            Debug.LogError("init Over" + playMovie.transform.localRotation);
            ClassRoomManager.GetInstance().canInitPlane = false;
            ClassRoomManager.GetInstance().isGetJson = false;
        }

        if (resourceRequest != null) {
            if (text_autoInform.IsActive()) {
                text_autoInform.text = "识别成功！正在导入资源请稍后 " + (int) (resourceRequest.progress * 100) + "%";
            }
        }

        if (resourceBundle != null) { //等待bundle加载完成
            if (AR_Obj == null) {
                text_autoInform.text = "正在导入资源请稍后 " + (int) (resourceBundle.progress * 100) + "%";
            }
        }

        if (progressBar.activeInHierarchy && StartTime) {
            timer = 0;
            StartTime = false;
        }
        timer += Time.deltaTime;
        var slider = progressBar.GetComponent<Slider>();
        slider.value = timer / 60;


        if (!TuoKa) {
            return;
        }
        if (augmenter != null && fixedPosition != null) {
            if (augmenter.transform.position != fixedPosition.transform.position ||
                augmenter.transform.rotation != fixedPosition.transform.rotation) {
                augmenter.transform.position = Vector3.Lerp(augmenter.transform.position, fixedPosition.transform.position, 0.2f);
                augmenter.transform.rotation = Quaternion.Slerp(augmenter.transform.rotation, fixedPosition.transform.rotation, 0.2f);
            }
        }
    }

    //资源bundle加载得出 (包含B格式)
    IEnumerator loadAssetBundle(string arName) {
        WWW asset = new WWW("file:///" + Application.dataPath + "/AssetBundleLearn/StreamingAssets/" + arName +
                            ".assetbundle");
        print(asset.url);
        yield return asset;

        AssetBundle bundle = asset.assetBundle;
        asset.Dispose();
        if (bundle == null) yield break;

        AR_Obj = Instantiate(bundle.LoadAsset(arName)) as GameObject;

        GameObject _nowTarget = GameObject.Find("ImageTarget_" + arName);
        AR_Obj.transform.parent = _nowTarget.transform;

        if (arName == "Earth") {
            EarthAR earthAR = (EarthAR) AR_Obj.GetComponent(typeof(EarthAR));
            if (!earthAR.IsLockCamera()) {
                AR_Obj.SetActive(true);
                earthAR.SetIsLose(false);
                earthAR.ResetAll();
            } else {
                earthAR.SetLockCamera(true);
            }
        }

        bundle.Unload(false);
    }

    //源文件加载资源方式
    IEnumerator loadForRes(string arName) {
        resourceRequest = Resources.LoadAsync<GameObject>("AR/" + arName);
        while (!resourceRequest.isDone) {
            yield return 0;
        }
        GameObject prefab = resourceRequest.asset as GameObject;
        AR_Target = Instantiate(prefab);
        ARGameName = arName;
    }

    //bundle文件加载资源方式
    IEnumerator loadForBundle(string arName) {
        isStart = true;
        WWW asset = new WWW("file:///" + Application.persistentDataPath + "/AR/" + arName + ".assetbundle"); // 获取bundle请求

        yield return asset;
        if (asset.error != null) Debug.Log("loadForBundle:" + asset.url + " ; " + asset.error);
        else if (asset.isDone) {
            AssetBundle bundle = asset.assetBundle;
            if (bundle != null) {
                isDone = true;
                isStart = true;
            } else {
                isStart = false;
                isDone = false;
                asset.Dispose();
                yield break;
            }
            resourceBundle = bundle.LoadAssetAsync<GameObject>(arName); // 加载bundle内的预制体
            yield return resourceBundle;
            if (resourceBundle.isDone) {
                GameObject prefab = resourceBundle.asset as GameObject;

                if (prefab != null) {
                    AR_Target = Instantiate(prefab);
                    var targetName = AR_Target.GetComponent<EasyImageTargetBehaviourNew>().Name;
                    AR_Obj = GameUtility.FindDeepChild(AR_Target, targetName).gameObject;

                    if (ClassRoomManager.GetInstance().CurrCourse.ARName.Substring(0, 4) == "YX01") {
                        AR_MoveObj = GameUtility.FindDeepChild(AR_Target, "ARMoveObject").gameObject;
                    }
                    if (ClassRoomManager.GetInstance().CurrCourse.ARName.Substring(0, 4) == "BS02") //乳牙防护
                    {
                        planePosition = AR_Target.transform.Find("PlanePosition").gameObject;
                    }
                    ARGameName = arName;
                } else {
                    print("资源不存在" + arName);
                }
            }

            bundle.Unload(false);
            text_autoInform.text = "请对准AR涂涂卡";
        } else {
            isDone = false;
        }
        asset.Dispose();
        isStart = false;
    }


    /// <summary>
    /// 是否显示重做按钮
    /// </summary>
    /// <param name="active"></param>
    public void ReGame(bool active) {
        reBtn.SetActive(active);
        recBtn.SetActive(active);
    }

    /// <summary>
    /// 是否显示技能按钮
    /// </summary>
    /// <param name="active"></param>
    public void Skill(bool active) {
        skillBtn.SetActive(active);
    }

    public void ShowTwoModel(bool active) {
    }

    public void Skill2(bool active) {
        skill2Btn.SetActive(active);
    }

    /// <summary>
    /// 显示或者隐藏进度条
    /// </summary>
    /// <param name="active"></param>
    public void ProgressBar(bool active) {
        progressBar.SetActive(active);
        StartTime = active;
    }
}

[Serializable]
public class SearchHistoryObj {
    public List<SearchHistory> SearchHistoryList;

    public SearchHistoryObj() {
        SearchHistoryList = new List<SearchHistory>();
    }
}

[Serializable]
public class SearchHistory {
    public Guid Id;
    public string KeyWord;
    public DateTime AddDateTime;

    public SearchHistory() {
        AddDateTime = DateTime.Now;
        Id = Guid.NewGuid();
    }
}
