/*
 * Drives a voice-recording screen built on the MicroPhoneInput singleton. The start button toggles
 * between recording and stopping, and each toggle runs a scale coroutine; while it runs, isScale
 * causes further clicks to be ignored. While recording, StartWatchTimer counts seconds and
 * hundredths up to maxTime and stores the final length, and PlayTimeProgress later uses that
 * length as the point where its playback clock stops. Saving stores the recording through
 * MicroPhoneInput, reads a WAV file back from the persistent data path and uploads it. A
 * successful upload stores the returned URL on the current class item and switches windows. The
 * four hideGame objects and showTitle are switched together to show each state.
 */
using System.Collections;
using Assets.Scripts.UIModule;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

public class UIRecord : UIBaseWindow
{
    /// <summary>
    /// When false while isPause is true, Update drives the fill bar from the microphone time;
    /// CleanUI sets it true to stop that.
    /// </summary>
    private bool isProgress = false;
    /// <summary>
    /// Chooses which half of the start-button toggle runs on the next click.
    /// </summary>
    private bool isRecord = false;
    private bool isInit = false;

    public GameObject btn_Save;
    public GameObject btn_Play;

    public Image slider_Fill;
    public Text text_Progress;
    public Text text_Update;

    [HideInInspector]
    public GameObject record_Root;

    private RawImage img;
    private GameObject btn_start;

    /// <summary>
    /// Length of the last recording, written when the watch timer ends and read by PlayTimeProgress
    /// as its stop point.
    /// </summary>
    private float RecordTotalMSecond;
    private int RecordTotalSecond;

    /// <summary>
    /// Running counter for the current timer; mSecond wraps at 99 and carries into second.
    /// </summary>
    private float mSecond = 0;
    private int second = 0;

    [SerializeField]
    private Text msecondText, secondText;

    [SerializeField]
    private GameObject startImage;
    [SerializeField]
    private GameObject stoptImage;

    [SerializeField]
    private GameObject rePlayImage;
    [SerializeField]
    private GameObject rePauseImage;

    /// <summary>
    /// True means playback is not running; PlayTimeProgress exits on its next step once this
    /// becomes true.
    /// </summary>
    private bool isPause = false;

    [SerializeField]
    private GameObject hideGame1;
    [SerializeField]
    private GameObject hideGame2;
    [SerializeField]
    private GameObject hideGame3;
    [SerializeField]
    private GameObject hideGame4;
    [SerializeField]
    private Text showTitle;

    /// <summary>
    /// StartWatchTimer polls this flag on every step; StartRecord clears it, while StopRecord and
    /// CleanUI set it and so end the timer.
    /// </summary>
    [SerializeField]
    private bool isStop = true;

    /// <summary>
    /// True while a scale coroutine is running; start-button clicks are dropped until it is
    /// cleared.
    /// </summary>
    [SerializeField]
    private bool isScale;
    /// <summary>
    /// Recording cap in seconds, also used as the denominator of the progress bar.
    /// </summary>
    private int maxTime = 59;

    /// <summary>
    /// Scale factor shared by both animators: PlayScaleAnimator leaves it at or below 0.6, and
    /// RePlayScaleAnimator grows it from there back to 1.
    /// </summary>
    private float t = 1.0f;

    private void Awake()
    {
        btn_start = BtnOnClick("UIRecorder_StartRecord", OnClick);
        BtnOnClick("UIRecorder_ScreenBack", OnClick);
        BtnOnClick("UIRecorder_SaveRecord", OnClick);
        BtnOnClick("UIRecorder_UnSaveRecord", OnClick);
        BtnOnClick("UIRecorder_PlayRecord", OnClick);
        img = GameUtility.FindDeepChild<RawImage>(gameObject, "UIRecorder_Image");
        slider_Fill.fillAmount = 0;
        Init();
    }

    void Start()
    {
        showTitle.text = "准备就绪";
        hideGame1.SetActive(true);
        hideGame2.SetActive(false);
        hideGame3.SetActive(true);
        hideGame4.SetActive(false);
    }

    void Update()
    {
        if (!isProgress && isPause)
        {
            // For example, a microphone time of 30 gives 30*100/59*0.01, which is about 0.5, so
            // the bar is about half full.
            slider_Fill.fillAmount = ((MicroPhoneInput.getInstance().time * 100) / maxTime)*0.01f;
        }

        if (isScale)
        {
        }
    }

    /// <summary>
    /// Shrinks startImage from 1 at 0.6 per second, so reaching 0.6 takes about (1-0.6)/0.6 ≈ 0.67
    /// s. It then swaps to the stop image and clears isScale.
    /// </summary>
    IEnumerator PlayScaleAnimator()
    {
        startImage.transform.localScale = Vector3.one;
        t = 1.0f;
        while (true)
        {
            t -= Time.deltaTime * 0.6f;
            startImage.transform.localScale = new Vector3(t,t,1);
            if (t <= 0.6f)
            {
                isScale = false;
                startImage.SetActive(false);
                stoptImage.SetActive(true);
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Grows the scale back to 1 at the same rate from wherever the shrink left t, then leaves both
    /// images active.
    /// </summary>
    IEnumerator RePlayScaleAnimator()
    {
        while (true)
        {
            t +=  Time.deltaTime * 0.6f;
            startImage.transform.localScale = new Vector3(t, t,1);
            if (t >= 1.0f)
            {
                isScale = false;
                startImage.SetActive(true);
                stoptImage.SetActive(true);
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Puts the playback button images back into their play state.
    /// </summary>
    public void SetPlayEnd_Callback()
    {
        rePlayImage.SetActive(true);
        rePauseImage.SetActive(false);
    }


    /// <summary>
    /// Reloads the current class item's image into the RawImage on every show.
    /// </summary>
    public override void OnUIShow()
    {
        text_Update.gameObject.SetActive(false);
        btn_start.SetActive(true);
        StartCoroutine(HTTPClient.GetInstance().LoadTexture(ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).ImgURL, RectTexture));
    }

    private void RectTexture(Texture2D tex)
    {
        img.texture = tex;
    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIRecorder_StartRecord")
        {
            if (!isRecord)
            {
                if (isScale)
                    return;
                isRecord = true;
                isProgress = false;

                // Recording starts before isScale is set, so the mic and the watch timer start on
                // the same click as the animation.
                StartRecord();

                showTitle.text = "录制中";
                isScale = true;
                StartCoroutine(PlayScaleAnimator());

                hideGame1.SetActive(true);
                hideGame2.SetActive(false);
                hideGame3.SetActive(true);
                hideGame4.SetActive(true);
            }
            else if (isRecord)
            {
                if (isScale)
                    return;
                // StopRecord sets isStop, which ends the watch timer on its next step and fixes
                // the recorded length.
                StopRecord();
                isRecord = false;
                startImage.SetActive(true);
                stoptImage.SetActive(true);
                isScale = true;
                StartCoroutine(RePlayScaleAnimator());

                showTitle.text = "录制完成";
                hideGame1.SetActive(false);
                hideGame2.SetActive(false);
                hideGame3.SetActive(false);
                hideGame4.SetActive(false);
            }
        }
        else if (go.name == "UIRecorder_ScreenBack")
        {
            OnUIHide();
        }
        else if (go.name == "UIRecorder_SaveRecord")
        {
            SaveRecord();
            // CleanUI stops any timer via isStop. The start button stays hidden and the upload
            // notice stays visible until RecvUpdate handles the reply.
            CleanUI();
            btn_start.SetActive(false);
            text_Update.gameObject.SetActive(true);
            UpdateVioce();
        }
        else if (go.name == "UIRecorder_UnSaveRecord")
        {
            UnSaveRecord();
            CleanUI();
        }
        else if (go.name == "UIRecorder_PlayRecord")
        {
            if (isPause)
            {
                rePlayImage.SetActive(false);
                rePauseImage.SetActive(true);
                isPause = false;

                hideGame1.SetActive(false);
                hideGame2.SetActive(true);
                hideGame3.SetActive(true);


                PlayMusic();
                showTitle.text = "正在播放";
            }
            else
            {
                hideGame1.SetActive(false);
                hideGame2.SetActive(false);
                hideGame3.SetActive(false);

                StopRecord();

                rePlayImage.SetActive(true);
                rePauseImage.SetActive(false);
                // Setting isPause makes a running PlayTimeProgress exit on its next step.
                isPause = true;

                showTitle.text = "点击播放";
            }
        }
    }

    public void Init()
    {
        if (!isInit)
        {
            isInit = true;
        }
    }

    /// <summary>
    /// Discards the recording, resets the UI, and calls OnDisable directly before asking the
    /// manager to hide the window.
    /// </summary>
    public override void OnUIHide()
    {
        isRecord = false;
        UnSaveRecord();
        CleanUI();
        OnDisable();
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIRecorder);
    }

    public void SaveButtonActive(bool isok)
    {
        btn_Save.SetActive(isok);
        btn_Play.SetActive(isok);
    }

    /// <summary>
    /// Besides resetting the display, it sets isProgress and isStop, which stop the Update-driven
    /// bar and any running watch timer.
    /// </summary>
    public void CleanUI()
    {
        isProgress = true;
        slider_Fill.fillAmount = 0f;
        msecondText.text = "00";
        secondText.text = "00";

        rePlayImage.SetActive(true);
        rePauseImage.SetActive(false);

        isStop = true;

        hideGame1.SetActive(true);
        hideGame2.SetActive(false);
        hideGame3.SetActive(true);
    }

    public void StartRecord()
    {
        MicroPhoneInput.getInstance().StartRecord();
        isStop = false;

        WatchTimer();


    }

    public void WatchTimer()
    {
        StartCoroutine(StartWatchTimer());
    }


    /// <summary>
    /// mSecond gains 99 per second of deltaTime, so it reaches 99 after about one second; second
    /// then increments and mSecond wraps to 0.
    /// </summary>
    IEnumerator StartWatchTimer()
    {
        mSecond = 0;
        second = 0;

        while (true)
        {
            if (isStop)
            {
                // Whatever the counters show at stop becomes the recorded length, for example 3 s
                // and 42.
                RecordTotalMSecond = mSecond;
                RecordTotalSecond = second;
                yield break;
            }

            mSecond += Time.deltaTime*99;
            if (mSecond >= 99)
            {
                second++;
                mSecond = 0;
            }

            if (!msecondText.text.Equals(mSecond.ToString()))
                msecondText.text = mSecond.ToString();

            msecondText.text = mSecond.ToString("00");
            secondText.text = second.ToString("00");

            // At the cap, the length is fixed at maxTime seconds with 0 hundredths, the display is
            // forced to 99 and maxTime, and the loop exits without setting isStop.
            if (second >= maxTime)
            {
                RecordTotalMSecond = 0;
                RecordTotalSecond = maxTime;

                msecondText.text = 99.ToString();
                secondText.text = maxTime.ToString();

                hideGame1.SetActive(false);
                hideGame2.SetActive(false);
                hideGame3.SetActive(false);

                yield break;
            }

            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Flipping to true ends a running watch timer; flipping to false does not start a new one.
    /// </summary>
    public void SetIsTurrn()
    {
        isStop = !isStop;
    }

    public void PlayMusic()
    {
        MicroPhoneInput.getInstance().PlayRecord();
        StartCoroutine(PlayTimeProgress());



    }

    /// <summary>
    /// Counts at 100 per second and wraps at 99, and stops once both counters reach the recorded
    /// totals.
    /// </summary>
    IEnumerator PlayTimeProgress()
    {
        float ms = 0;
        int s = 0;
        slider_Fill.fillAmount = 0;

        while (true)
        {
            if (isPause)
                yield break;
            ms += Time.deltaTime*100;
            if (ms >= 99)
            {
                s++;
                ms = 0;
            }
            msecondText.text = ms.ToString("00");
            secondText.text = s.ToString("00");

            // For a recorded length of 3 s and 42, this ends when s is at least 3 and ms is at
            // least 42.
            if (s >= RecordTotalSecond && ms >= RecordTotalMSecond)
            {
                msecondText.text = RecordTotalMSecond.ToString("00");
                secondText.text = RecordTotalSecond.ToString("00");
                isPause = true;

                rePlayImage.SetActive(true);
                rePauseImage.SetActive(false);

                hideGame1.SetActive(false);
                hideGame2.SetActive(false);
                hideGame3.SetActive(false);
                showTitle.text = "点击播放";
                yield break;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    public void SaveRecord()
    {
        MicroPhoneInput.getInstance().SaveMusic();
    }

    public void UnSaveRecord()
    {
        MicroPhoneInput.getInstance().EndRecord();
    }

    public void StopRecord()
    {
        MicroPhoneInput.getInstance().StopRecord();
        isStop = true;
    }

    public void UpdateVioce()
    {
        // Reads a fixed file name from the persistent data path through a file URL; kind 2 selects
        // the .wav extension in UpdateFile.
        StartCoroutine(LoadFile(2, "file:///" + Application.persistentDataPath + "/123.wav"));
    }

    public IEnumerator LoadFile(int kind, string path)
    {
        WWW www = new WWW(path);
        yield return www;
        // On a load error only a log line is written: nothing is uploaded and the upload notice
        // stays up.
        if (www.error != null)
        {
            Debug.Log("LoadFile Error:" + www.error);
        }
        else if (www.isDone)
        {
            UpdateFile(kind, www.bytes);
        }
    }

    public void UpdateFile(int kind, byte[] file)
    {
        string fileExtName = string.Empty;
        // Kinds 1 and 3 map to ".jpg" and kind 2 to ".wav"; any other kind sends an empty
        // extension with the bytes.
        if (kind == 1)
        {
            fileExtName = ".jpg";
        }
        if (kind == 2)
            fileExtName = ".wav";
        if (kind == 3)
        {
            fileExtName = ".jpg";
        }


        UploadFile param = new UploadFile();
        param.File = file;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_UploadFile, param, RecvUpdate, true,fileExtName));
    }

    private void RecvUpdate(SimpleJSON.JSONNode N)
    {
        text_Update.gameObject.SetActive(false);

        string Message = (string)N["Message"];
        // Success is decided only by Message equalling "OK"; FileUrl inside Data is then saved as
        // the current class item's AudioURL.
        if (Message == "OK")
        {
            string url = (string)N["Data"]["FileUrl"];
            ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).AudioURL = url;
            ClassManager.GetInstance().Save();


            Toast toast = Toast.GetInstance("上传成功", () => {
                // Dismissing the toast stops every coroutine on this component, including any
                // timers still running.
                StopAllCoroutines();
            });
            toast.DisplayUnityToast("Canvas", 2, string.Empty, -280);

            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIRecorder);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Upload3);
            UIManager.GetInstance().CloseMessageBox();
        }
        else
        {
            // On failure the start button comes back, so the user can record and try again.
            btn_start.SetActive(true);
            Toast toast = Toast.GetInstance("上传失败", () => {
                StopAllCoroutines();
            });
            toast.DisplayUnityToast("Canvas", 2, string.Empty, -280);
        }
    }

    /// <summary>
    /// Runs when Unity disables the component and also from OnUIHide. It stops playback and re-runs
    /// Start to restore the ready title and the initial hideGame states.
    /// </summary>
    private void OnDisable()
    {
        MicroPhoneInput.getInstance().StopPlayRecord();
        Start();
    }
}
