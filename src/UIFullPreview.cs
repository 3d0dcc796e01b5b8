/*
 * Full-screen preview window for a local file: StartPreview shows either an image or a video from
 * an absolute path. While it is open, every NativeEditBox is hidden, and closing makes them
 * visible again. The window closes via the back button or a rightward swipe.
 */
using UnityEngine;
using PriveRia;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;

public class UIFullPreview : UIBaseWindow
{
    
   public  GameObject UIFullPreviewWapper;
    public Image UIFullPreviewWapper_Bg;
    

    public GameObject VideoComponent;
    public GameObject ImageComonent;
    public RectTransform ImageComonent_Rect;
    public RawImage ImageComonent_RawImage;
    public MediaPlayer PlayingPlayer;
    public DisplayUGUI MediaDisplay;
    /// <summary>
    /// A fixed window type with a fade-in transition.
    /// </summary>
    public UIFullPreview() : base(WindowChangeAnimation.FadeIn)
    {
        windowData.windowType = UIWindowType.Fixed;
    }
    void Awake()
    {   
        CanInvokeUpdateCheck = false;
        BtnOnClick("UIFullPreview_BackBtn", OnClick);
       
    }

    void Start()
    {
        
    }

    void Update()
    {

    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIFullPreview_BackBtn")
        {
            OnUIHide();
        }
    }

    public void StartPreview(int type ,string localPath)
    {
        
        if (type==0)
        {
            ImageComonent.SetActive(true);
            VideoComponent.SetActive(false);
            localPath = "file:///" + localPath;
            StartCoroutine(HTTPClient.GetInstance().LoadTexture(localPath, (Texture2D tex) =>
            {
                if (tex!=null)
                {
                    // Width is fixed at 1080 and height keeps the aspect ratio: a 2000x1500
                    // texture gives a scale of 0.75 and a height of 810.
                    float scale =(float)tex.height / (float)tex.width;
                    float h = scale * 1080;
                    ImageComonent_Rect.sizeDelta = new Vector2(1080, h);
                    ImageComonent_RawImage.texture =tex;
                }
            }));
         
            

        }else if(type==1)
        {
            localPath = "file:///" + localPath;
            ImageComonent.SetActive(false);
            VideoComponent.SetActive(true);
            OpenVideoFile(localPath);
        }
    
    }
    //根据路径打开视频
    private void OpenVideoFile(string localPath)
    {
        PlayingPlayer.m_VideoPath = localPath;
        // An empty path closes the player. Otherwise the file is opened with autoplay set by the
        // true argument.
        if (string.IsNullOrEmpty(PlayingPlayer.m_VideoPath))
        {
            PlayingPlayer.CloseVideo();
        }
        else
        {
            PlayingPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, PlayingPlayer.m_VideoPath, true);
        }
    }
    public override void OnUIShow()
    {
        //隐藏掉输入框
        Object[] InputFields = Resources.FindObjectsOfTypeAll(typeof(NativeEditBox));
        // FindObjectsOfTypeAll also returns inactive objects, so boxes on hidden windows are
        // switched off too.
        if (InputFields!=null&&InputFields.Length>0)
        {
            foreach (Object obj in InputFields)
            {
                NativeEditBox tempInputField = obj as NativeEditBox;
                if (tempInputField)
                {
                    tempInputField.SetVisible(false);
                }

            }

        }
    }


    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIFullPreview);
        //显示输入框
        Object[] InputFields = Resources.FindObjectsOfTypeAll(typeof(NativeEditBox));
        // Every box found is made visible, including any that were hidden before the preview
        // opened.
        if (InputFields != null && InputFields.Length > 0)
        {
            foreach (Object obj in InputFields)
            {
                NativeEditBox tempInputField = obj as NativeEditBox;
                if (tempInputField)
                {
                    tempInputField.SetVisible(true);
                }

            }

        }
    }

    void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;//移动方向
        float velocity = gesture.Velocity;//移动速度
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move="+move.ToString()+",velocity="+velocity+",direction="+direction.ToString());
        // Only a right swipe closes the preview; other directions are just logged.
        if (direction == FingerGestures.SwipeDirection.Right)//向右滑动退出浏览
        {
            OnUIHide();
        }
    }

    

}
