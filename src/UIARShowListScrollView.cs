/*
 * A ScrollRect that, when a drag ends near the bottom, loads the next page of the AR show list, or
 * shows a "no more" toast once the last page is in.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PriveRia;
using Assets.Scripts.UIModule;
using UnityEngine.UI;

public class UIARShowListScrollView : ScrollRect
{
    public UIARShowList uIARShowList;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        // The base call runs first, so the scroll view's own drag handling finishes even for
        // non-left buttons.
        base.OnEndDrag(eventData);
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // A vertical scrollbar value of 0.25 or less counts as near the bottom, and
        // verticalScrollbar must be assigned. With pageIndex 2 of 3, page 3 is loaded; at 3 of 3
        // the toast appears.
        if (verticalScrollbar.value <= 0.25)
        {
            uIARShowList = (UIARShowList)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIARShowList);
            if (uIARShowList.pageIndex < uIARShowList.pageCount)
            {
                uIARShowList.pageIndex++;
                uIARShowList.LoadList();
            }
            else if (uIARShowList.pageIndex >= uIARShowList.pageCount)
            {
                Toast tos = Toast.GetInstance("已经没有更多啦");
                tos.DisplayUnityToast("Canvas", 2f, string.Empty, -280f);
            }
        }
    }


}
