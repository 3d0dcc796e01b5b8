/*
 * Recording window for a work draft. The record button toggles microphone capture through
 * MicroPhoneManger, Update shows the elapsed seconds and stops the recording automatically at 59,
 * and saved takes are listed newest first as UIWorkRecord_GridItem rows read from H5WorkManager.
 * The publish button copies the record marked in use into the draft, saves it, and hands its
 * duration to the public-show window. The back button discards any capture in progress. The
 * recording state is held together by isStartRecord, the visible start and stop images, and the
 * recorder's time, so these must change together.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using Assets.Scripts.UIModule;
using System.Collections.Generic;
using System;
using Assets.Scripts.UnityEventAnalytics;
public class UIWorkRecord : UIBaseWindow
{
    public GameObject btn_RecordOk;             //保存
    public GameObject image_RecordOk;           //保存图片
    public GameObject image_RecordOkDisable;    //保存禁用显示图片
    public GameObject btn_RecordPlay;           //播放
    public GameObject image_RecordPlay;         //播放按钮
    public GameObject image_RecordPlayPause;    //暂停按钮
    public GameObject btn_Record;               //开始录音
    public GameObject image_RecordStart;        //开始录音
    public GameObject image_RecordStop;         //正在录音
    public GameObject ProgressBar_Default;      //默认进度条用于显示 00:00
    public GameObject ProgressBar_Red;          //用于显示进度条时间
    public GameObject RecorderGridList;         //录音记录显示
    public Text ProgressBar_Time;               //显示剩余时间
    public Text UIRecorder_RecordStatus;        //显示录音状态
    /// <summary>
    /// Set by the start click and cleared on a manual stop or the auto-stop. While it is true,
    /// Update polls the recorder and publishing is refused.
    /// </summary>
    bool isStartRecord;                         //是否开始录制

    #region Unity
    private void Start()
    {
        EventAnalyticsManager.Instance.TrackPage(this, AppPageAnalyticsId.PublicShow_Recording, string.Empty);
        BtnOnClick("UIRecorder_StartRecord", OnClick);
        BtnOnClick("UIUpload3_BackBtn", OnClick);
        BtnOnClick("UIUpload3_PublishBtn", OnClick);
        ShowRecrodList();
    }
    private void Update()
    {
        if (isStartRecord)//判断是否开始录音
        {
            int time = MicroPhoneManger.getInstance().time;     //要显示时间
            // Only seconds are shown, after a fixed "00：" minute prefix, so time 7 shows 00：07.
            // The auto-stop at 59 keeps the value below a minute.
            ProgressBar_Time.text ="00："+ time.ToString("00");
            // The auto-stop at 59 seconds mirrors the manual stop branch in OnClick: it saves the
            // take and restores the idle UI.
            if(time == 59)
            {
                UIRecorder_RecordStatus.text = "点我开始录音哦~";
                image_RecordStop.SetActive(false);
                image_RecordStart.SetActive(true);
                ProgressBar_Time.gameObject.SetActive(false);
                ProgressBar_Default.SetActive(true);
                SaveRecord();
                isStartRecord = false;
            }
        }
    }
    #endregion 

    #region IDE Interface
    void OnClick(GameObject go)
    {
        if(go.name== "UIUpload3_BackBtn")//返回按钮
        {
            OnUIHide();
        }
        //点击完成按钮
        else if (go.name == "UIUpload3_PublishBtn")
        {
            // Publishing while recording shows a toast and returns. The toast callback stops this
            // window's coroutines.
            if (isStartRecord)
            {
               Toast toast = Toast.GetInstance("结束录音后再完成吧", ()=> { StopAllCoroutines(); });
               toast.DisplayUnityToast("Canvas",2, string.Empty, -280f);
               return;
            }
            List<H5WorkRecord> List_record = H5WorkManager.GetInstance(false).GetRecordList();

            // The guards run in order: recording in progress, then a null or empty list, then no
            // record with IsUse set. Each guard shows a toast and leaves the window open.
            if(List_record == null || List_record.Count == 0)
            {
                Toast toast = Toast.GetInstance("还没开始录音呢", () => { StopAllCoroutines(); });
                toast.DisplayUnityToast("Canvas", 2, string.Empty, -280f);
                return;
            }

            H5WorkRecord usedRecord = List_record.Find(x => x.IsUse == true);//查找使用的录音

            if (usedRecord == null)
            {
                Toast toast = Toast.GetInstance("请选择录音后再完成", () => { StopAllCoroutines(); });
                toast.DisplayUnityToast("Canvas", 2, string.Empty, -280f);
                return;
            }
            // The new record copies only the name, path and seconds, so IsUse is left at its
            // default in the draft.
            H5WorkRecord record = new H5WorkRecord();
            record.FileName = usedRecord.FileName;
            record.FilePath = usedRecord.FilePath;
            record.Second = usedRecord.Second;

            H5WorkManager.GetInstance(false).h5work.RecordInfo = record;
            H5WorkManager.GetInstance(false).SaveDraft();
            //返回
            Debug.Log("录音选择完成-" + JsonUtility.ToJson(record));
            // The public-show window is shown first, then fetched and cast to UIPublicShow so it
            // can receive the duration.
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);
            UIPublicShow win = (UIPublicShow)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIPublicShow);

            bool isok = win.CallBackAudioPicker(usedRecord.Second);
            // This window and any message box close only when CallBackAudioPicker returns true;
            // otherwise the recorder stays open.
            if (isok)
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIRecorder);
                UIManager.GetInstance().CloseMessageBox();
            }
        }
        //开始录音
        else if (go.name == "UIRecorder_StartRecord")
        {
            // The visible image decides which way the toggle goes. A visible start image means
            // begin recording, and a visible stop image means stop and save.
            if (image_RecordStart.activeSelf)
            {
                //开始录音
                StartRecord();
                isStartRecord = true;
                image_RecordStart.SetActive(false);
                image_RecordStop.SetActive(true);
                UIRecorder_RecordStatus.text = "正在录音中哦~";
                //倒计时
                ProgressBar_Default.SetActive(false);
                ProgressBar_Time.gameObject.SetActive(true);
                //结束按钮可点过状态
                image_RecordOkDisable.SetActive(false);
                image_RecordOk.SetActive(true);
            }
            else if (image_RecordStop.activeSelf)
            {
                //结束录音
                SaveRecord();
                isStartRecord = false;
                image_RecordStop.SetActive(false);
                image_RecordStart.SetActive(true);
                ProgressBar_Time.gameObject.SetActive(false);
                ProgressBar_Default.SetActive(true);
                UIRecorder_RecordStatus.text = "点我开始录音哦~";
            }
        }
    }


    #endregion

    #region UIBaseWindow interface
    public override void OnUIShow()
    {
        CanInvokeUpdateCheck = false;
    }
    public override void OnUIHide()
    {
        // The back path ends the capture without saving, then reopens the public-show window with
        // the current menu window as its return target.
        UnSaveRecord();
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIRecorder);
        UIPublicShow win = (UIPublicShow)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);
        //显示主菜单
        win.SetReturnWindowId(GlbUIControl.CurrentMenuWindowID,true);
    }
    #endregion

    #region 持有录音事件
    void Awake()
    {
        // Only this root object is moved to layer 31; its children keep their own layers.
        gameObject.layer = 31;
    }

    /// <summary>
    /// 开始录音
    /// </summary>
    public void StartRecord()
    {
        MicroPhoneManger.getInstance().StartRecord();
    }

    /// <summary>
    /// 停止录音
    /// </summary>
    public void StopRecord()
    {
        MicroPhoneManger.getInstance().StopRecord();
    }

    /// <summary>
    /// 停止录音，时长不少于1秒时保存到文件
    /// </summary>
    public void SaveRecord()
    {
        MicroPhoneManger.getInstance().StopRecord();
        int time = MicroPhoneManger.getInstance().time;     //要显示时间
        // Takes shorter than one second are stopped but not saved, and the list is not rebuilt.
        // For example, time 0 returns here.
        if (time < 1)
        {
            return;
        }
        // The file name is the local time as two-digit year, month, day, hour, minute and second,
        // so two saves in the same second get the same name.
        string timeStr = System.DateTime.Now.ToString("yyMMddHHmmss");
        MicroPhoneManger.getInstance().SaveMusic(timeStr);
        ShowRecrodList();
    }

    /// <summary>
    /// 结束录音，不保存到文件
    /// </summary>
    public void UnSaveRecord()
    {
        MicroPhoneManger.getInstance().EndRecord();
    }

    System.Collections.IEnumerator WaitForPlayEnd()
    {
        // Waits for the recorder's current time in seconds, then shows the play image again.
        int time = MicroPhoneManger.getInstance().time;
        yield return new WaitForSeconds(time);
        image_RecordPlayPause.SetActive(false);
        image_RecordPlay.SetActive(true);
    }
    /// <summary>
    /// 播放已经录制的声音
    /// </summary>
    public void PlayMusic()
    {
        MicroPhoneManger.getInstance().PlayRecord();           //播放录音
        StartCoroutine(WaitForPlayEnd());
    }
    /// <summary>
    /// 停止播放录音
    /// </summary>
    public void StopPlayRecord()
    {
        MicroPhoneManger.getInstance().StopPlayRecord();
    }

   //显示录音记录
   public void ShowRecrodList()
    {
        // Rebuilds the list from scratch: the old rows are destroyed and one row is instantiated
        // for each stored record.
        ClearRecordList();
        List<H5WorkRecord> List_record = H5WorkManager.GetInstance(false).GetRecordList();
        //倒置显示
        int length = List_record.Count - 1;
        for (int i = length; i >= 0; i--)
        {
            H5WorkRecord record = List_record[i];
            string path = UIResourceDefine.UIPrefabPath + "UIWorkRecord_GridItem";
            GameObject tempGo = (GameObject)Resources.Load(path);

            GameObject go = GameObject.Instantiate(tempGo, Vector3.zero, Quaternion.identity);
            UIWorkRecord_GridItem item = go.GetComponent<UIWorkRecord_GridItem>();
            item.SetInit(record.FileName, record.Second, record.FilePath, record.IsUse);
            //给布局设置物体
            go.transform.SetParent(RecorderGridList.transform);
            go.transform.localScale = Vector3.one;
        }
    }


    //清除列表
    void ClearRecordList()
    {
        // Destroy takes effect at the end of the frame, so childCount does not change inside the
        // loop and every old row is reached.
        for (int i = 0; i < RecorderGridList.transform.childCount; i++)
        {
            GameObject go = RecorderGridList.transform.GetChild(i).gameObject;
            if (go)
            {
                GameObject.Destroy(go);
            }
        }
    }
    #endregion

}
