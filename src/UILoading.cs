/*
 * Shows a loading screen that spins an image, optionally shows a progress bar, then hands over to
 * a target window. ShowLoading records the target, duration, orientation and close callback.
 * Without a progress bar it runs ShowLoadingStart and ShowLoadingEnd at once; these show the
 * target and, after the duration, hide the loading window and invoke the callback. Progress values
 * are pushed in by ShowLoadingProgressBar and applied in Update. ShowLoadingError cancels a
 * pending close and hides the screen after its own delay.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
public class UILoading : UIBaseWindow
{
	private GameObject Object_Loading_ProgressBar_Panel;

	private Slider Slider_Loading_ProgressBar;

	private Text Text_Loading_ProgressBar_Text;

	private WindowID RedirectWindow;

	private float ShowTime;

	private ScreenOrientation ScreenOrientation;

	private UIBaseWindow showWindow;

	private bool IsHasProgressBar;

	private float Loading_ProgressBarValue;

	private string Loading_ProgressBarText;

	private bool Loading_ProgressBarShow;

	private Action<UIBaseWindow> LoadingCloseAction;

	public UILoading() : base(WindowChangeAnimation.FadeIn)
	{
		windowData.windowType = UIWindowType.Fixed;
	}

	private void Awake()
	{
		Object_Loading_ProgressBar_Panel = GameUtility.FindDeepChild(gameObject, "Loading_ProgressBar_Panel").gameObject;
		Text_Loading_ProgressBar_Text = GameUtility.FindDeepChild<Text>(gameObject, "Loading_ProgressBar_Text");
		Slider_Loading_ProgressBar = GameUtility.FindDeepChild<Slider>(gameObject, "Loading_ProgressBar");
		Object_Loading_ProgressBar_Panel.SetActive(false);
		Slider_Loading_ProgressBar.value = 0f;
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Copies the progress state onto the widgets each frame while it is shown, and hides the
		// panel once the state is cleared.
		if (Loading_ProgressBarShow)
		{
			Text_Loading_ProgressBar_Text.text = Loading_ProgressBarText;
			Object_Loading_ProgressBar_Panel.SetActive(true);
			Slider_Loading_ProgressBar.value = Loading_ProgressBarValue;
		}
		else if (Object_Loading_ProgressBar_Panel.activeSelf)
		{
			Object_Loading_ProgressBar_Panel.SetActive(false);
		}
	}

	private void DelayTask()
	{
		ShowLoadingStart();
		ShowLoadingEnd();
	}

	private void LoadingAnimation(bool isLoop = false)
	{
		float time = 1.2f;
		// A loop count of -1 spins forever. Otherwise the spin covers the show time at 1.2 s per
		// turn, with durations up to 2 s raised to 3 s: ShowTime 1 gives ceil(3/1.2) = 3 turns,
		// and ShowTime 5 gives ceil(4.17) = 5.
		int loops = -1;
		if (!isLoop)
		{
			float returnTime = ShowTime <= 2f ? 3f : ShowTime;
			loops = GameUtility.ToInt(Math.Ceiling(GameUtility.ToDouble(returnTime / time)));
		}
		Transform loadingImage = GameUtility.FindDeepChild(gameObject, "Loading_Image");
		loadingImage.DORotate(new Vector3(0f, 0f, -359f), time, RotateMode.FastBeyond360).SetLoops(loops, LoopType.Restart);
	}

	public void ShowLoadingProgressBar(bool _Loading_ProgressBarShow, string _Loading_ProgressBarText, float _Loading_ProgressBarValue)
	{
		Loading_ProgressBarShow = _Loading_ProgressBarShow;
		Loading_ProgressBarText = _Loading_ProgressBarText;
		Loading_ProgressBarValue = _Loading_ProgressBarValue;
	}

	public void ShowLoadingStart()
	{
		showWindow = null;
		// If the orientation must change, only the orientation is set here and
		// ShowLoadingEndDelayTask shows the target window later; otherwise the target is shown
		// now.
		if (Screen.orientation != ScreenOrientation)
		{
			Screen.orientation = ScreenOrientation;
		}
		else
		{
			showWindow = UIManager.GetInstance().ShowWindow(RedirectWindow);
		}
	}

	public void ShowLoadingEnd()
	{
		StartCoroutine(ShowLoadingEndDelayTask());
	}

	/// <summary>
	/// After ShowTime seconds, resets the progress state and shows the target if it is not shown
	/// yet. It then hides the loading window and passes the shown window to the callback.
	/// </summary>
	private IEnumerator ShowLoadingEndDelayTask()
	{
		yield return new WaitForSeconds(ShowTime);
		Loading_ProgressBarShow = false;
		Loading_ProgressBarText = string.Empty;
		Loading_ProgressBarValue = 0f;
		if (showWindow == null)
		{
			showWindow = UIManager.GetInstance().ShowWindow(RedirectWindow);
		}
		UIManager.GetInstance().HideWindow(WindowID.WindowID_UILoading);
		if (LoadingCloseAction != null)
		{
			LoadingCloseAction(showWindow);
		}
	}

	public void ShowLoadingError(WindowID _RedirectWindow, float _ShowTime, ScreenOrientation _ScreenOrientation = ScreenOrientation.Portrait)
	{
		// Stopping all coroutines cancels a pending ShowLoadingEndDelayTask, so the target is not
		// shown and the close callback is not called; only the loading window is hidden after the
		// delay.
		StopAllCoroutines();
		StartCoroutine(ShowLoadingErrorDelayTask(_ShowTime, _ScreenOrientation));
	}

	private IEnumerator ShowLoadingErrorDelayTask(float _ShowTime, ScreenOrientation _ScreenOrientation)
	{
		Screen.orientation = _ScreenOrientation;
		yield return new WaitForSeconds(_ShowTime);
		Loading_ProgressBarShow = false;
		Loading_ProgressBarText = string.Empty;
		Loading_ProgressBarValue = 0f;
		UIManager.GetInstance().HideWindow(WindowID.WindowID_UILoading);
	}

	public void ShowLoading(WindowID _RedirectWindow, float _ShowTime, ScreenOrientation _ScreenOrientation = ScreenOrientation.Portrait, bool _IsHasProgressBar = false, Action<UIBaseWindow> _LoadingCloseAction = null)
	{
		RedirectWindow = _RedirectWindow;
		ShowTime = _ShowTime;
		ScreenOrientation = _ScreenOrientation;
		LoadingCloseAction = _LoadingCloseAction;
		// With a progress bar the spinner loops forever and nothing here closes the screen; the
		// caller ends it through ShowLoadingStart/ShowLoadingEnd or ShowLoadingError.
		if (_IsHasProgressBar)
		{
			LoadingAnimation(true);
		}
		else
		{
			LoadingAnimation();
			DelayTask();
		}
	}
}
