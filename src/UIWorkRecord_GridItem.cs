/*
 * One row of the recording list. It shows a take's name and length, plays or stops the take
 * through MicroPhoneManger, and marks it as the take in use. SetInit must be called after
 * instantiation to supply the path and duration, and Start looks up the shared list object by the
 * name RecorderGridList. Choosing Use stores the choice in H5WorkManager and rebuilds the whole
 * list from inside a row, which destroys this row too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
public class UIWorkRecord_GridItem : UIBaseWindow
{
    public Text FileName;           //文件名
    public Text Second;             //录音时长
    public GameObject Btn_Audition; //试听
    public GameObject Btn_Use;      //使用

    public GameObject Image_Audition;   //试听按钮
    public GameObject Image_Audition_ing;   //暂停试听按钮
    public GameObject Image_Use;        //使用按钮
    public GameObject Image_Use_ing;        //暂停使用按钮
    string FilePath;           //文件路径
    /// <summary>
    /// Seconds supplied by SetInit. WaitForPlayEnd uses them to time the switch back to the
    /// audition image.
    /// </summary>
    float duration;         //时间
    GameObject RecorderGridList;
    #region Unity
    private void Start()
    {
        BtnOnClick("Btn_Audition", OnClick);
        BtnOnClick("Btn_Use", OnClick);
        // Found by name in the scene, so an active object called RecorderGridList must exist when
        // Start runs.
        RecorderGridList = GameObject.Find("RecorderGridList");
    }
    private void Update()
    {
        
    }
    #endregion

    #region IDE Interface
    void OnClick(GameObject go)
    {
        if(go.name == "Btn_Audition")
        {
            // A visible audition image means the row is idle, so the click plays the take;
            // otherwise the click stops playback and restores the image at once.
            if (Image_Audition.activeSelf)
            {
                PlayWavFile(FilePath);
            }
            else
            {
                StopPlayRecord(); //停止播放
                Image_Audition_ing.SetActive(false);
                Image_Audition.SetActive(true);
            }
        }
        if(go.name =="Btn_Use")
        {
            // Acts only when the row is not already in use, so a second click on a marked row does
            // nothing.
            if (Image_Use.activeSelf)
            {
                Image_Use.SetActive(false);
                Image_Use_ing.SetActive(true);
                H5WorkManager.GetInstance(false).SetRecordUse(FilePath);
                // The rebuild destroys every row, this one included, and recreates them so each
                // row shows the IsUse state now stored.
                ShowRecrodList();
            }
        }
    }
    #endregion
    #region UIBaseWindow interface
    private void OnDestroy()
    {
        StopPlayRecord();
    }
    #endregion
    public void SetInit(string fileName,int second,string filePath,bool isUse)
    {
        FileName.text = fileName;
        // Adds a double-prime sign as the seconds mark, so 12 becomes 12″.
        Second.text = second + "″";
        FilePath = filePath;
        duration = second;
        // Only the in-use look is set here. A false isUse leaves the prefab's default images.
        if (isUse)
        {
            Image_Use_ing.SetActive(true);
            Image_Use.SetActive(false);
        }
    }

    public void PlayWavFile(string filepath)
    {
        // When the manager returns false, playback is stopped, every row's coroutines are stopped
        // and any row showing the playing image is reset. The method then calls itself to try
        // playing again.
        if (MicroPhoneManger.getInstance().PlayWavFile(filepath))
        {
            Image_Audition.SetActive(false);
            Image_Audition_ing.SetActive(true);
            StartCoroutine(WaitForPlayEnd());
        }
        else
        {
            MicroPhoneManger.getInstance().StopPlayRecord();
            StopAllCoroutines();
            GameObject GridList = GameObject.Find("RecorderGridList");
            if (GridList)
            {
                int childCount = GridList.transform.childCount;
                if (childCount > 0)
                {
                    for (int i = 0; i < childCount; i++)
                    {
                        GameObject go = GridList.transform.GetChild(i).gameObject;
                       
                        if (go)
                        {
                            go.GetComponent<UIWorkRecord_GridItem>().StopAllCoroutines();
                            // Each row's images are found by child name, so those children must
                            // keep these names.
                            GameObject  image_Audition = GameUtility.FindDeepChild(go, "Image_Audition").gameObject;
                            GameObject image_Audition_ing = GameUtility.FindDeepChild(go, "Image_Audition_ing").gameObject;
                            if (image_Audition_ing && image_Audition_ing.activeSelf)
                            {
                                image_Audition_ing.SetActive(false);
                                image_Audition.SetActive(true);
                            }
                        }
                    }
                }
            }
            PlayWavFile(filepath);
        }
    }

    /// <summary>
    /// 播放完成切换按钮样式
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator WaitForPlayEnd()
    {
        // After the row's duration, the manager's isPlay flag is cleared and the idle audition
        // image comes back.
        yield return new WaitForSeconds(duration);
        MicroPhoneManger.getInstance().isPlay = false;
        Image_Audition_ing.SetActive(false);
        Image_Audition.SetActive(true);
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
        ClearRecordList();
        // Rows are added in stored order here, whereas UIWorkRecord adds them in reverse.
        List<H5WorkRecord> List_record = H5WorkManager.GetInstance(false).GetRecordList();
        foreach (var record in List_record)
        {
            string path = UIResourceDefine.UIPrefabPath + "UIWorkRecord_GridItem";
            GameObject tempGo = (GameObject)Resources.Load(path);

            GameObject go = GameObject.Instantiate(tempGo, Vector3.zero, Quaternion.identity);
            UIWorkRecord_GridItem item = go.GetComponent<UIWorkRecord_GridItem>();
            item.SetInit(record.FileName,record.Second,record.FilePath,record.IsUse);
            //给布局设置物体
            go.transform.SetParent(RecorderGridList.transform);
            go.transform.localScale = Vector3.one;
        }
    }
    //清除列表
    void ClearRecordList()
    {
        // Destroy takes effect at the end of the frame, so the loop visits every child, including
        // the row running it.
        for (int i = 0; i < RecorderGridList.transform.childCount; i++)
        {
            GameObject go = RecorderGridList.transform.GetChild(i).gameObject;
            if (go)
            {
                GameObject.Destroy(go);
            }
        }
    }
}
