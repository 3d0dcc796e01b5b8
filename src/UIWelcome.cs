/*
 * Routes the app at startup. As soon as the welcome window starts, it hides itself and opens one
 * of three destinations: login when no account is stored, the add-kid window when there is an
 * account but no infant, or home plus the main menu when both are present.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using Assets.Scripts.UIModule;
using Hashtable = ExitGames.Client.Photon.Hashtable;
public class UIWelcome : UIBaseWindow
{
	//----------------------IDE Interface-----------
	public UIWelcome()
	{
	
	}
	
	// Use this for initialization
	void Awake() {
        
	}
	
	// Use this for initialization
	void Start() {
		EnterGame();
	}
	
	// Update is called once per frame
	void Update () {
	}

	#region Service Internal Interface
	void EnterGame()
	{
		// Both checks compare against string.Empty. A null AccountId or InfantId therefore does
		// not count as missing and falls through to the next branch.
		if(ConfigManager.GetInstance().obj.AccountId==string.Empty){
			UIManager.GetInstance().HideWindow(WindowID.WindowID_Welcome);
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Login);
		}else{
			if (ConfigManager.GetInstance().obj.InfantId == string.Empty)
			{
				UIManager.GetInstance().HideWindow(WindowID.WindowID_Welcome);
				UIManager.GetInstance().ShowWindow (WindowID.WindowID_UIAddKidMsg);
			}
			else
			{
				UIManager.GetInstance().HideWindow(WindowID.WindowID_Welcome);
				UIManager.GetInstance().ShowWindow (WindowID.WindowID_Home);
				UIManager.GetInstance().ShowWindow (WindowID.WindowID_UIMainMenu);
			}
		}
	}
	#endregion
    #region UIBaseWindow interface
    public override void OnUIShow()
	{
	}
	#endregion
}
