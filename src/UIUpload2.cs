/*
 * Lets the user save a description for the current ClassManager item and upload up to nine
 * screenshot JPEGs from local storage. The upload button stores the text, then UpDateImg starts
 * one LoadFile coroutine per numbered file. Each file that loads is passed to UpdateFile, which
 * posts it through HTTPClient, and RecvUpdate records the returned URL on the item. The counters
 * loadImgNum, updateImgNum and errorNum, together with the doUpdate flag, are shared by these
 * coroutines and callbacks to detect when the batch is finished. OnUIShow fills the note field and
 * loads a preview image from the item's ImgURL.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PriveRia;
using UnityEngine.UI;

public class UIUpload2 : UIBaseWindow
{
	[HideInInspector]
	public GlobalControl glb_Control;
	public RawImage image_ChoosePic;

	private InputField inputNote;
	/// <summary>
	/// Number of files UpDateImg requests (1.jpg through 9.jpg); the completion checks in
	/// RecvUpdate and LoadFile compare against it.
	/// </summary>
	private int maxImgNum = 9;

	/// <summary>
	/// Count of kind-1 files read successfully; Start sets it to -1 and UpDateImg resets it to 0
	/// before each run.
	/// </summary>
	private int loadImgNum;
	/// <summary>
	/// Count of kind-1 uploads the server answered with "OK".
	/// </summary>
	private int updateImgNum;
	/// <summary>
	/// Count of files that failed to load in the current run.
	/// </summary>
	private int errorNum;

	/// <summary>
	/// Kind passed to the most recent UpdateFile call; RecvUpdate reads it when the response
	/// arrives to pick the item field that gets the URL.
	/// </summary>
	private int updateKind;//1视频2音频 3图片
	/// <summary>
	/// Set while a screenshot batch runs so UpDateImg ignores repeat presses; cleared on
	/// completion, on an upload failure or on a load error.
	/// </summary>
	private bool doUpdate;

	private void Awake()
	{		
		inputNote = GameUtility.FindDeepChild(this.gameObject,"UIUpload2_InputNote").GetComponent<InputField>();
	}

	// Use this for initialization
	void Start () 
	{			
		BtnOnClick("UIUpload2_UPLoadBtn",OnClick);
		BtnOnClick("UIUpload2_BackBtn",OnClick);
		BtnOnClick("UIUpload2_RecoardBtn",OnClick);
		BtnOnClick("UIUpload2_ImgBtn",OnClick);

		glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();

		loadImgNum = -1;
	}

	void OnClick(GameObject go)
	{
		if (go.name == "UIUpload2_UPLoadBtn")
		{
			if (inputNote.text == string.Empty)
			{
				UIManager.GetInstance().ShowMessageBox("请输入创意说明！");
			}
			else
			{
				// The description is stored and saved before any upload starts, so it is kept even
				// if the uploads fail.
				ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).Describ = inputNote.text;
				ClassManager.GetInstance().Save();

				UpDateImg();	
			}			
		}
		else if (go.name == "UIUpload2_RecoardBtn")
		{
			UIManager.GetInstance().HideWindow(WindowID.WindowID_Upload2);
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIRecorder);
		}
		else if (go.name == "UIUpload2_BackBtn")
		{
			OnUIHide();
		}
		else if (go.name == "UIUpload2_ImgBtn")
		{
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPhoto);
		}
	}

	static UIEventListener.VoidDelegate ol;

	void SaveWork()
	{
		SaveH5Work req = new SaveH5Work();
		req.CourseId = UIManager.GetInstance().getId + "";
		req.InfantId = ConfigManager.GetInstance().obj.InfantId;
		req.VideoURL = ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).VideoURL;
		req.AudioURL = ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).AudioURL;
		req.ImgURL = ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).ImgURL;
		req.Describ = ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).Describ;
		req.MusicId = ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).MusicId + "";
		req.TemplateId = ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).TemplateId + "";

		StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_SaveH5Work,req,RecvPostCode));
		doUpdate = false;

		ClassManager.GetInstance().Save();
	}

	void UpDateImg()
	{
		if (doUpdate)
		{
			return;
		}

		string floder = "/ScreenShot/" + ClassManager.GetInstance().nowId+"/";
		string pathStream = "file:///" + Application.persistentDataPath + floder;


		// Cleared so that RecvUpdate stores the first returned URL directly instead of appending
		// it.
		ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).VideoURL = string.Empty;
		// Counters are reset before the coroutines start, because every coroutine updates them.
		loadImgNum = 0;
		updateImgNum = 0;
		errorNum = 0;
		// All nine loads run at once; a missing file is counted in errorNum rather than stopping
		// the batch.
		for (int i=0; i<maxImgNum;i++)
		{
			StartCoroutine(LoadFile(1,pathStream+(i+1)+".jpg"));
		}

		doUpdate = true;
	}

	//相册获取图片
	void ShowPhoto()
	{
		try
		{
			var jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
			if (jo != null)
			{
				jo.Call("TakePhoto",string.Empty);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}	

	}

	void callback_PickImage_With_Base64(string base64)
	{
		
	}

	void RecvPostCode(SimpleJSON.JSONNode N)
	{
		string msg = (string)N["Message"];
		
		if (msg == "OK")
		{
			string code = (string)N["Data"]["Id"];
			Debug.Log("RectAddMsgOK:"+code);
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIShare);
			UIManager.GetInstance().HideWindow(WindowID.WindowID_Upload2);

		}
		else
		{
			UIManager.GetInstance().ShowMessageBox("提交失败！");
		}
	}

	public override void OnUIShow ()
	{		
		inputNote.text = ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).Describ;


		// RectTexture receives the result, which may be null.
		StartCoroutine(HTTPClient.GetInstance().LoadTexture(ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).ImgURL,RectTexture));
	}

	void RectTexture(Texture2D tex)
	{				
		if (tex != null)
		{			
			image_ChoosePic.texture = tex;
		}
		else
		{
			// A bundled Resources texture is shown when no preview could be loaded.
			string picUrl = "H5_Upload_top";
			image_ChoosePic.texture = Resources.Load<Texture>(picUrl);
		}
	}

	public override void OnUIHide ()
	{
		// Back first closes an open message box, found by its clone name; only when none is open
		// does it clear the note and return to Upload1.
		if(GameObject.Find("UIMessageBox(Clone)"))
		{
			UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
		}
		else
		{	
			inputNote.text = string.Empty;
			UIManager.GetInstance().HideWindow(WindowID.WindowID_Upload2);
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Upload1);
		}
	}

	public void UpdateFile(int kind, byte[] file)
	{
		string fileType = string.Empty;
		updateKind = kind;
		// Kinds 1 and 3 upload as .jpg and kind 2 as .wav; any other kind leaves the extension
		// empty.
		if(kind == 1)
		{
			fileType = ".jpg";
		}
		if(kind == 2)
		{
			fileType = ".wav";
		}
		if(kind == 3)
		{
			fileType = ".jpg";
		}
		UploadFile param = new UploadFile();
		param.File = file;

		StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_UploadFile,param,RecvUpdate,true,fileType));
	}

	void RecvUpdate(SimpleJSON.JSONNode N)
	{
		string msg = (string)N["Message"];

		if(msg == "OK"){
			string filename = (string)N["Data"]["FileUrl"];	
			Debug.Log("RecvUpdateOK:"+updateKind+" ; "+filename);
			if(updateKind == 1)
			{
				if(ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).VideoURL == string.Empty)
				{
					ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).VideoURL = filename;
				}
				else
				{
					// URLs are joined with "|", e.g. "a.jpg" then "a.jpg|b.jpg".
					ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).VideoURL = ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).VideoURL + "|"+filename;
				}
				updateImgNum ++;
				print("imgNum:"+updateImgNum);
				// Example: 6 of 9 files exist, giving errorNum 3 and loadImgNum 6. After the sixth
				// OK response, updateImgNum is 6, so 6 == 6 and 6 + 3 == 9, and the success box
				// appears.
				if (loadImgNum == updateImgNum && loadImgNum + errorNum == maxImgNum)
				{
					doUpdate = false;
					
					UIManager.GetInstance().ShowMessageBox("上传成功！","确定",delegate(GameObject go) {
						UIManager.GetInstance().HideWindow(WindowID.WindowID_Upload2);
						UIManager.GetInstance().ShowWindow(WindowID.WindowID_Upload1);
						UIManager.GetInstance().CloseMessageBox();

					});
				}
			}
			else if(updateKind == 2)
			{
				ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).AudioURL = filename;
			}
			else if(updateKind == 3)
			{
				ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).ImgURL = filename;
			}

			// Audio and image uploads show a brief notice each time; screenshot uploads report
			// only once the whole batch is done.
			if (updateKind != 1)
			{
				UIManager.GetInstance().ShowUIBuff("上传成功！");
			}
			
			ClassManager.GetInstance ().Save ();
		}
		else
		{
			doUpdate = false;
			UIManager.GetInstance().ShowMessageBox("上传失败！");
		}		
	}

	public IEnumerator LoadFile(int kind,string path)
	{
		WWW www = new WWW(path);
		Debug.Log(www.url);
		yield return www;
		if (www.error != null)
		{
			Debug.Log("LoadFile Error:"+ www.error);
			doUpdate = false;
			errorNum ++;
			// When all nine files fail to load, nothing is uploaded and the window returns to
			// Upload1.
			if (errorNum == maxImgNum)
			{				
				UIManager.GetInstance().HideWindow(WindowID.WindowID_Upload2);
				UIManager.GetInstance().ShowWindow(WindowID.WindowID_Upload1);
			}

		}
		else
		{			
			if (www.isDone)
			{
				// Only kind 1 loads are counted toward the batch; loadImgNum rises before
				// UpdateFile so that it is already set when the response is checked.
				if(kind == 1)
				{
					loadImgNum ++;
				}

				UpdateFile(kind, www.bytes);
			}
		}
	}
	//读取文件流转为byte[]
	byte[] FileContent(string filePath)
	{
		FileStream fileStream = new FileStream(filePath,FileMode.Open,FileAccess.Read);
		try
		{
			byte[] buffur = new byte[fileStream.Length];
			fileStream.Read(buffur,0,(int)fileStream.Length);
			return buffur;
		}
		catch(Exception ex)
		{
			Debug.Log(ex.Message);
			return null;
		}
		finally
		{
			if (fileStream!= null)
			{
				fileStream.Close();
			}
		}
	}
}
