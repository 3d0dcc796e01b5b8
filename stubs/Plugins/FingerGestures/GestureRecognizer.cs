// Stand-in for FingerGestures 3 (William Ravaine): the recognisers, scripts that sit on an object and send
// it the gesture's message (OnSwipe for a swipe) by Unity's SendMessage.
using UnityEngine;

public class GestureRecognizer : MonoBehaviour
{
}

public class SwipeRecognizer : GestureRecognizer
{
    internal void Raise(SwipeGesture gesture)
    {
        gameObject.SendMessage("OnSwipe", gesture);
    }
}
