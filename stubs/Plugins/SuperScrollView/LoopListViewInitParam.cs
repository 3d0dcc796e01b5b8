// Stand-in for SuperScrollView: LoopListViewInitParam, the settings a LoopListView may be started with.
namespace SuperScrollView
{
    public class LoopListViewInitParam
    {
        // A snapping list snaps once the content is slower than this; the stand-in's content has no
        // inertia (it stops when the finger lifts), so it always snaps at once.
        public float mSnapVecThreshold = 145f;

        public static LoopListViewInitParam CopyDefaultInitParam()
        {
            return new LoopListViewInitParam();
        }
    }
}
