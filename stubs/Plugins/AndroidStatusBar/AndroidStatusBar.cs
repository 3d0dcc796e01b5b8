// Stand-in for the AndroidStatusBar script (sets Android's status bar style through Java calls). The real one
// acts only on Android; this is a desktop player, so it does nothing here.
public class AndroidStatusBar
{
    static AndroidStatusBar instance;

    public static AndroidStatusBar Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AndroidStatusBar();
            }
            return instance;
        }
    }

    public void SetTransparentStatusBar()
    {
    }
}
