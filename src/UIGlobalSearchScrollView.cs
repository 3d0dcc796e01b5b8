/*
 * A ScrollRect subclass holding a search window reference, whose drag-end override only runs the
 * base behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PriveRia;

public class UIGlobalSearchScrollView : ScrollRect
{
    public UIGlobalSearch ui_GlobalSearch;

    void Start()
    {
    }

    void Update()
    {
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
    }
}
