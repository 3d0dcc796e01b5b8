/*
 * Builds one row of the saved-items list. SetInit fills the row's texts and starts async downloads
 * for the avatar and cover, which land in RectIocnTexture and RectCourseImageTexture. A tap opens
 * either a preview or a news page, chosen by collectionType. A long press or the delete button
 * opens a confirmation box. Confirming sends a request and then asks the owning UICollection,
 * stored by SetInit, to drop the row; SetInit must therefore run before any delete.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using SimpleJSON;


/// <summary>
/// 收藏列表单体item
/// </summary>
public class UICollectionItem : MonoBehaviour {

    private int Id;
    UICollection ParentList;
	public RawImage icon;
	public Text userName;
	public Text time;
    public Text courseTitel;
    public Text courseSubTitel;


    public RawImage courseImage;

    public Button collectionDeleteBtn;

    public int collectionType;

    public int contentID;

    public bool IsEditing;

    /// <summary>
    /// Looks up child widgets by name and wires input. collectionDeleteBtn is not looked up here,
    /// so it must already be assigned (for example in the Inspector), or the AddListener call
    /// throws.
    /// </summary>
    void Awake()
    {
        Debug.Log("awake()");
        Id = 0;
        this.icon = GameUtility.FindDeepChild<RawImage>(gameObject, "Collection_Icon");
        this.time = GameUtility.FindDeepChild<Text>(gameObject, "Collection_Time");
        this.userName = GameUtility.FindDeepChild<Text>(gameObject, "Collection_UserName");
        this.courseImage = GameUtility.FindDeepChild<RawImage>(gameObject, "Collection_CourseImage");
        this.courseTitel = GameUtility.FindDeepChild<Text>(gameObject, "Collection_CourseTitel");
        this.courseSubTitel = GameUtility.FindDeepChild<Text>(gameObject, "Collection_CourseSubTitel");

		// The trigger is added at runtime, so the prefab needs no such component of its own.
		var trigger = this.gameObject.AddComponent<LongPressOrClickEventTrigger>();

        collectionDeleteBtn.onClick.AddListener(()=>{
            this.DeleteItem();
        });

        trigger.onLongPress.AddListener(()=>{
            this.DeleteItem();
        });

        // collectionType and contentID are read when the tap happens, so they reflect the values
        // SetInit last stored.
        trigger.onClick.AddListener(()=>{
            if (this.collectionType == 0)
            {
                this.ShowH5(this.contentID);
            }
            else
            {
                this.ShowNews(this.contentID);
            }
        });
    }

    void Start () {
	}

	void Update () {
	}

    public void SetID(int id)
    {
        this.Id = id;
    }

    /// <summary>
    /// Call this once after instantiating the row. IsEditing must be set beforehand, because the
    /// delete button's visibility is taken from it only here.
    /// </summary>
    public void SetInit(UICollection parentList,int id,int contentId,string icon, string userName, string levelName, string CourseName, string organName, string date, string thumb, string title, string subTitel, int contentTpye)
    {
        this.ParentList = parentList;
        // The resize query is appended before setCourseImage runs, which is why that method strips
        // everything after '?' before reading the file name.
        thumb = this.resizeImage(thumb);
        icon = this.resizeAvatarImage(icon);
        this.SetID(id);
        this.setIcon(icon);
        this.setPublishTime(date);
        this.setCourseImage(thumb);
        this.setPublishTitel(title);
        this.setPublishSubTitel(subTitel);
		this.setUserName (userName);
        this.collectionType = contentTpye;
        this.contentID = contentId;
        this.collectionDeleteBtn.gameObject.SetActive(IsEditing);
    }

	public void setIcon(string thumb)
	{
		if (!string.IsNullOrEmpty (thumb))
		{
            // The texture arrives later through RectIocnTexture. If the row's widgets are
            // destroyed first, that callback's null checks skip the assignment.
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectIocnTexture,null,true,"tmp_images","my_avatar_",72));
		}
	}

	private void RectIocnTexture(Texture2D tex)
	{
        if (tex != null && icon != null)
		{
			icon.texture = tex;
		}
	}

    public void setCourseImage(string thumb)
    {
        if (!string.IsNullOrEmpty(thumb) )
        {
            // Drops the query so the file name is read from the path alone. For example,
            // "a/medium_x.jpg?q" gives "medium_x".
            string url = thumb.IndexOf("?") > -1 ? thumb.Substring(0, thumb.IndexOf("?")) : thumb;
            string fileNameNoExtension = System.IO.Path.GetFileNameWithoutExtension(url);
            if (fileNameNoExtension.StartsWith("medium_"))
            {
                // Removes the 7-character prefix "medium_" and swaps in "thumb_", so "medium_x"
                // becomes "thumb_x". Replace acts on the whole URL, query included.
                string convertName = fileNameNoExtension.Substring(7, fileNameNoExtension.Length - 7);
                convertName = "thumb_" + convertName;
                thumb = thumb.Replace(fileNameNoExtension, convertName);
            }
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectCourseImageTexture,null,true, "tmp_images","my_collection_" , 72));
        }
    }

    private void RectCourseImageTexture(Texture2D tex)
    {
        if (tex != null && courseImage != null)
        {
            courseImage.texture = tex;
        }
    }

	public void setUserName(string name)
	{
		this.userName.text = name;
	}

    public void setPublishTitel(string titel)
    {
        // The literal text "null" is treated like a missing title and shown as empty.
        if (string.IsNullOrEmpty(titel) || titel == "null")
        {
            titel = string.Empty;
        }
        this.courseTitel.text = titel;
    }

    public void setPublishSubTitel(string subTitel)
    {
        if (string.IsNullOrEmpty(subTitel) || subTitel == "null")
        {
            subTitel = string.Empty;
            this.courseSubTitel.text = subTitel;
        }
        else if (subTitel.Length > 37)
        {
            this.courseSubTitel.text = subTitel.Substring(0, 35) + "...";
        }
        else
        {
            this.courseSubTitel.text = subTitel;
        }
    }

    public void setPublishTime(string dateStr)
    {
        this.time.text = dateStr;
    }

    private void ShowNews(int id)
    {
		// Only when the news window opens does this row hide the collection list and mark it as
		// the window to return to.
		UINews window = (UINews)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
		if (window)
		{
			string infantId = ConfigManager.GetInstance().obj.InfantId;
			string kidName = WWW.EscapeURL(ConfigManager.GetInstance().obj.KidName);
			// NewUrl is used as a format string whose placeholders take the content id, the infant
			// id and the URL-escaped kid name, in that order.
			string url = string.Format(HTTPClient.GetInstance().NewUrl, id, infantId, kidName);		
			window.DoView(url, "创客新闻", false);
			window.SetReturnWindowId(WindowID.WindowID_UICollection);
			UIManager.GetInstance().HideWindow(WindowID.WindowID_UICollection);
		}
    }


    private void ShowH5(int id)
    {
        UIPreView window = (UIPreView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPreView);
        window.DoView(id, WindowID.WindowID_UICollection, false);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UICollection);
    }

    /// <summary>
    /// Appends image-processing query parameters asking for a 237×159 fill crop. Empty input gives
    /// an empty string, so setCourseImage skips the download.
    /// </summary>
    string resizeImage(string thumb)
    {
        if (!string.IsNullOrEmpty(thumb))
        {
            return thumb + "?x-oss-process=image/resize,m_fill,w_237,h_159,limit_0/auto-orient,1/quality,q_90";
        }
        return string.Empty;
    }

    /// <summary>
    /// Same as resizeImage but asks for a 100×100 avatar. Empty input again yields empty.
    /// </summary>
    string resizeAvatarImage(string thumb)
    {
        if (!string.IsNullOrEmpty(thumb))
        {
            return thumb + "?x-oss-process=image/resize,m_fill,w_100,h_100,limit_0/auto-orient,1/quality,q_90";
        }
        return string.Empty;
    }

    void DeleteItem()
    {
        // The first button only closes the box. The second builds the request from this row's type
        // and content id.
        UIManager.GetInstance().ShowMessageBox("您确定删除吗?", "取消", (GameObject go) =>
        {
            UIManager.GetInstance().CloseMessageBox();
        }, "确定", (GameObject go) =>
        {
            InfantCollectionAdd message = new InfantCollectionAdd();
            message.Type = this.collectionType;
            message.InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId, 0);
            message.ContentID = this.contentID;
            StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_InfantCollectionAdd, message,(JSONNode n)=>
                {
                    // Success needs both a success return code and ParentList agreeing to remove
                    // the row whose Id comes back in Data. Either failure falls through to the
                    // failure toast.
                    int returnCode = n["ReturnCode"].AsInt;
                    if (returnCode == (int)EM_ReturnCode.HTTPApiCode_Success)
                    {
                        int collectionId = n["Data"]["Id"].AsInt ;
                        bool IsSuccess = ParentList.DeleteViewItem(collectionId);
                        if (IsSuccess)
                        {
                            Assets.Scripts.UIModule.Toast t = Assets.Scripts.UIModule.Toast.GetInstance("删除成功");
                            t.DisplayUnityToast("Canvas", 3, string.Empty, -400);
                            return;
                        }
                    }
                    Assets.Scripts.UIModule.Toast toast = Assets.Scripts.UIModule.Toast.GetInstance("删除失败");
                    toast.DisplayUnityToast("Canvas", 3, string.Empty, -400);
                } ,false,string.Empty,(JSONNode n)=>
                {
                    Assets.Scripts.UIModule.Toast toast = Assets.Scripts.UIModule.Toast.GetInstance("删除失败");
                    toast.DisplayUnityToast("Canvas", 3, string.Empty, -400);
                }));
            // The box closes right after the request starts, without waiting for its reply.
            UIManager.GetInstance().CloseMessageBox();
        });
    }

}
