// Stand-in for UniWebView: the web view's margins from the screen's edges, and the edge of a show/hide
// transition.
public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

public enum UniWebViewTransitionEdge
{
    None = 0
}
