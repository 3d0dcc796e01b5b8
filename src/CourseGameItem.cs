/*
 * A map button for one course. The parent UIGameMap calls InitGameItem, which stores the course
 * state, sets the name, downloads the button texture and loads a star sprite. A click plays a
 * click sound, then runs a delayed block that records the course on UIManager and
 * ClassRoomManager. If the course is unlocked, the block moves the monkey marker here and opens
 * the course detail window. Otherwise it picks an unlock-prompt clip and asks the map to show the
 * unlock view.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

public class CourseGameItem : UIBaseWindow
{
	private RawImage courseBtnRawImage;
	private Image courseBtnImage;
	private Image starImage;
	private UIGameMap parent;
	private GameObject monkeyImage;
	private GameObject GameMap_Grid;
	private GameObject GameMap_MonkeyStart;
	private GameObject GameMap_CourseName;
	private int _courseId;
	private bool _isUnLocked;
	private int _index;
	private int _courseLevel; //关卡数
	private int _starComplete;  //点击过几个进度
	/// <summary>
	/// _isShowMonkey alone decides the monkey marker. Update copies it onto monkeyImage every
	/// frame, so clearing it on another item hides that item's marker on the next frame.
	/// </summary>
	private bool _isShowMonkey;

	Text courseBtnName;

	private void Awake()
	{
		courseBtnRawImage = GameUtility.FindDeepChild<RawImage>(gameObject, "CourseGameItem_BtnRawImage");
		courseBtnImage = GameUtility.FindDeepChild<Image>(gameObject, "CourseGameItem_BtnImage");
		monkeyImage = GameUtility.FindDeepChild(gameObject, "CourseGameItem_Monkey").gameObject;
		GameMap_CourseName = GameUtility.FindDeepChild(gameObject, "CourseGameItem_Name").gameObject;


		starImage = GameUtility.FindDeepChild<Image>(gameObject, "CourseGameItem_Star");
		courseBtnName = GameUtility.FindDeepChild<Text>(gameObject, "CourseGameItem_Name");
	}


	private void Start()
	{
		//显示小猴子组件
		bindCourseItemShowMonkey();
		//item鼠标事件注册
		if (UIEventListener.Get(gameObject).onClick == null)
		{
			UIEventListener.Get(gameObject).onClick = bindClickEvent;
		}
	}

	private void Update()
	{
		if (monkeyImage.activeSelf && !_isShowMonkey)
		{
			monkeyImage.SetActive(false);
		}

		if (monkeyImage.activeSelf == false && _isShowMonkey)
		{
			monkeyImage.SetActive(true);
		}
	}

	/// <summary>
	/// Must run after Awake, because it writes to courseBtnName. _isUnLocked is only ever set to
	/// true here, when IsSaveH5Work is 0 or 1; any other value leaves it as it was.
	/// </summary>
	public void InitGameItem(UIGameMap parent, int index, int courseId, int courseLevel, int IsSaveH5Work, bool isShowMonkey,
		int complete1, int complete2, int complete3, string courseName)
	{
		this.parent = parent;
		GameMap_Grid = parent.GameMap_Grid;
		GameMap_MonkeyStart = parent.GameMap_Grid_MonkeyStart;
		_courseId = courseId;
		_starComplete = complete1 + complete2 + complete3;
		if (IsSaveH5Work == 1 || IsSaveH5Work == 0)
		{
			_isUnLocked = true;
		}
		_index = index;
		_courseLevel = courseLevel;
		_isShowMonkey = isShowMonkey;
		this.courseBtnName.text = courseName;
		// Runs after _isUnLocked and _index are set, because setGameBtnImage reads both fields to
		// build its URL.
		this.setGameBtnImage(courseLevel, index);
		this.setBtnImageStar(courseLevel, _starComplete);
	}

	/// <summary>
	/// 点击按钮指示
	/// </summary>
	/// <param name="level"></param>
	private void setBtnImageStar(int level, int starComplete)
	{
		// Example: level 3 with starComplete 2 gives "UIGameMap/Star/Star03-2". If no sprite
		// exists at that path, the old sprite stays, but the image is still made opaque.
		string path = string.Format("UIGameMap/Star/Star{0}-{1}", level.ToString("00"), starComplete);

		Sprite spriteStar = (Sprite)Resources.Load(path, typeof(Sprite));
		if (spriteStar != null)
		{
			starImage.sprite = spriteStar;
		}

		starImage.color = new Color(1, 1, 1, 1);
	}

	private void setGameBtnImage(int courseLevel, int index)
	{
		var type = _isUnLocked ? "Finish" : "Unfinish";

		// Uses the _index field rather than the index argument, counting from 1. For example,
		// courseLevel 2 with _index 0 on an unlocked item gives ".../portrait/Finish02-01.png"
		// under OssUrl.
		var downloadUrl = string.Format("{0}CourseResourcesFile/Images/AppGameMapResources/MapButtons/portrait/{1}{2}-{3}.png",
		HTTPClient.GetInstance().OssUrl,
		type,
		courseLevel.ToString("00"),
		(_index + 1).ToString("00"));

		StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(downloadUrl, texture =>
		{
			if (texture != null)
			{
				courseBtnRawImage.texture = texture;
			}
			courseBtnRawImage.color = new Color(1, 1, 1, 1);
		}, null, true, "tmp_images", "my_GameButton_", 300));
	}

	private void bindCourseItemShowMonkey()
	{
		if (_isShowMonkey)
		{
			monkeyImage.SetActive(true);
		}
		else
		{
			monkeyImage.SetActive(false);
		}
	}

	//点击 item
	public void bindClickEvent(GameObject button)
	{
		parent.StopAllCoroutines();
		PlayBgAudioByClick();

		this.StartCoroutine(GameUtility.DelayToInvokeDo(() =>
		{
			string audioFile = string.Empty;
			// Includes inactive items. The locked branch reads this array by position, treating
			// element order as matching each item's _index.
			var courseItems = GameMap_Grid.GetComponentsInChildren<CourseGameItem>(true);
			UIManager.GetInstance().getId = _courseId;
			ClassRoomManager.GetInstance().CurrCourseId = _courseId;
			ClassRoomManager.GetInstance().CurrCourseType = 0;
			ClassRoomManager.GetInstance().CurrCourseLevel = _courseLevel;
			ClassRoomManager.GetInstance().PreWindowID = WindowID.WindowID_UIGameMap;

			if (_isUnLocked) //开锁显示详情
			{
				if (GameMap_MonkeyStart.activeSelf)
				{
					GameMap_MonkeyStart.SetActive(false);
				}
				//更改小猴子位置
				if (!_isShowMonkey)
				{
					// Sets this item's flag and clears it on every item with a different course
					// id. Each item's Update then shows or hides its own marker.
					this._isShowMonkey = true;
					for (var i = 0; i < courseItems.Length; i++)
					{
						var item = courseItems[i];
						if (item._courseId != this._courseId)
						{
							if (item._isShowMonkey)
							{
								item._isShowMonkey = false;
							}
						}
					}
				}
				//播放进入课程音频
				audioFile = string.Format("{0}CourseResourcesFile/Sound/Course/{1}.wav", HTTPClient.GetInstance().OssUrl, _courseId);
				UIDetailedCourse uIDetailedCourse = (UIDetailedCourse)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIDetailedCourse);
			}
			else  //未开锁
			{
				//总开关默认is_lib的值
				string type = "Course_UnLock";
				var indexBefore = _index - 1;
				indexBefore = indexBefore < 0 ? 0 : indexBefore;
				// All items locked gives Course_UnLock_All. Otherwise, if the previous element is
				// unlocked (_index 3 checks element 2), it is Course_UnLock_Next; if not, it is
				// Course_UnLock. At _index 0 the clamp makes the item check itself, which is
				// locked in this branch.
				if (courseItems.All(x => !x._isUnLocked))
				{
					type = "Course_UnLock_All";
				}
				else if (courseItems[indexBefore]._isUnLocked)
				{
					type = "Course_UnLock_Next";
				}
				audioFile = string.Format("{0}CourseResourcesFile/Sound/{1}.wav", HTTPClient.GetInstance().OssUrl, type);
				UIGameMap uIGameMap = GetComponentInParent<UIGameMap>();
				uIGameMap.showunlock(_courseId);
			}
			PlayBgAudioByCourse(audioFile);
		}, 0.2f));
	}

	private void PlayBgAudioByCourse(string audioPath)
	{
		BgAudioManager.getInstance().StopPlayAudio();
		BgAudioManager.getInstance().PlayNetWorkFile(audioPath, false);
	}

	private void PlayBgAudioByClick()
	{
		var downloadUrl = string.Format("{0}CourseResourcesFile/Sound/Click.wav",
		HTTPClient.GetInstance().OssUrl);
		BgAudioManager.getInstance().StopPlayAudio();
		BgAudioManager.getInstance().PlayNetWorkFile(downloadUrl, false);
	}
}
