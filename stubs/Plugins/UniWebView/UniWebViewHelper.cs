// Stand-in for UniWebView: UniWebViewHelper with the app's own (non-stock) helpers that fit a web view's
// rect between a top and a bottom bar and turn a rect into the web view's insets. The canvas is taken as
// the screen (UI units are screen pixels, origin at the screen's centre), as a full-screen window's is.
using System;
using UnityEngine;

public class UniWebViewHelper
{
    // The rect spans the screen's width and its height less offsetY at the top.
    public static void AdjustWebViewRectSizeAndPos(RectTransform rect, float offsetY)
    {
        AdjustWebViewRectSizeAndPos(rect, offsetY, 0f);
    }

    // The rect spans the screen's width and its height less top and bottom.
    public static void AdjustWebViewRectSizeAndPos(RectTransform rect, float top, float bottom)
    {
        rect.sizeDelta = new Vector2(Screen.width, Screen.height - top - bottom);
        rect.anchoredPosition = new Vector2(0f, (bottom - top) / 2f);
    }

    // The rect's distance from each screen edge (never below 0).
    public static UniWebViewEdgeInsets GetUniWebViewInsets(RectTransform rect)
    {
        Vector2 size = rect.sizeDelta;
        Vector2 pos = rect.anchoredPosition;
        float halfW = Screen.width / 2f;
        float halfH = Screen.height / 2f;
        return new UniWebViewEdgeInsets(
            Inset(halfH - (pos.y + size.y / 2f)),
            Inset(halfW + (pos.x - size.x / 2f)),
            Inset(halfH + (pos.y - size.y / 2f)),
            Inset(halfW - (pos.x + size.x / 2f)));
    }

    static int Inset(float value)
    {
        return Math.Max(0, (int)Math.Round(value));
    }
}
