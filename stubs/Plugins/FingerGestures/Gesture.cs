// Stand-in for FingerGestures 3 (William Ravaine): the gesture data a recogniser hands to OnSwipe.
using UnityEngine;

public class Gesture
{
    // Where the finger is now (for a swipe: where it ended) and where it went down, in screen pixels.
    public Vector2 Position { get; internal set; }

    public Vector2 StartPosition { get; internal set; }

    public GestureRecognizer Recognizer { get; internal set; }
}

public class SwipeGesture : Gesture
{
    // End minus start, in pixels.
    public Vector2 Move { get; internal set; }

    // Pixels per second.
    public float Velocity { get; internal set; }

    public FingerGestures.SwipeDirection Direction { get; internal set; }
}
