/*
 * Extends ScrollRect so that ending a left-button drag near the bottom of the list asks the art
 * work list window for its next page. On each such drag it fetches that window from UIManager and
 * reads and advances the window's public paging fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PriveRia;
using Assets.Scripts.UIModule;

public class UIArtWorkListScrollView : ScrollRect {


    public UIArtWorkList ui_ArtWorkList;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        else
        {
            // A value of 0.25 or below means the view is in its lowest quarter. The next page is
            // requested only when no load is running and pageIndex is below pageCount, so page 2
            // of 5 becomes 3. At or past the last page a toast says there is no more; during a
            // load on an earlier page nothing happens.
            if (verticalScrollbar.value <= 0.25)
            {
                ui_ArtWorkList = (UIArtWorkList)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIArtWorkList);
                if (!ui_ArtWorkList.isLoading && ui_ArtWorkList.pageIndex < ui_ArtWorkList.pageCount)
                {
                    ui_ArtWorkList.pageIndex += 1;
                    ui_ArtWorkList.LoadList();
                }
                else if (ui_ArtWorkList.pageIndex >= ui_ArtWorkList.pageCount)
                {
                    Toast mtoast = Toast.GetInstance("已经没有更多啦");
                    mtoast.DisplayUnityToast("Canvas", 2f, string.Empty, -280);
                }
            }
        }
    }
}
