// Stand-in for FingerGestures 3 (William Ravaine): the swipe directions, and the user's swipe on the phone's
// touch screen, which the swipe recogniser turns into an OnSwipe(SwipeGesture) message as FingerGestures does.
using System;
using UnityEngine;

public class FingerGestures
{
    // A bit set in FingerGestures ([Flags] there); the app only compares directions for equality.
    public enum SwipeDirection
    {
        Right = 1,
        Left = 2,
        Up = 4,
        Down = 8,
        UpperLeftDiagonal = 16,
        UpperRightDiagonal = 32,
        LowerRightDiagonal = 64,
        LowerLeftDiagonal = 128
    }

    // Length of the user's swipe in pixels, and how long the finger takes.
    const float SwipeLength = 600f;
    const float SwipeSeconds = 0.25f;

    // The user swipes over the named active object: a 600-pixel stroke in the direction, from the screen edge
    // opposite to it (a right swipe starts at x=0, mid height). The object's recogniser sends "OnSwipe"
    // (one is added if the object has none, as the app's prefabs put it on the window). False when no such object.
    public static bool Swipe(string objectName, SwipeDirection direction)
    {
        GameObject go = GameObject.Find(objectName);
        if (go == null)
        {
            return false;
        }
        float dx = 0f, dy = 0f;
        switch (direction)
        {
            case SwipeDirection.Right: dx = 1f; break;
            case SwipeDirection.Left: dx = -1f; break;
            case SwipeDirection.Up: dy = 1f; break;
            case SwipeDirection.Down: dy = -1f; break;
            case SwipeDirection.UpperLeftDiagonal: dx = -1f; dy = 1f; break;
            case SwipeDirection.UpperRightDiagonal: dx = 1f; dy = 1f; break;
            case SwipeDirection.LowerRightDiagonal: dx = 1f; dy = -1f; break;
            case SwipeDirection.LowerLeftDiagonal: dx = -1f; dy = -1f; break;
            default: return false;
        }
        float unit = SwipeLength / (float)Math.Sqrt(dx * dx + dy * dy);
        // Screen coordinates as in Unity: origin at the lower left, y up.
        Vector2 start = new Vector2(dx > 0f ? 0f : dx < 0f ? Screen.width : Screen.width / 2f,
            dy > 0f ? 0f : dy < 0f ? Screen.height : Screen.height / 2f);
        Vector2 move = new Vector2(dx * unit, dy * unit);

        SwipeRecognizer recognizer = go.GetComponent<SwipeRecognizer>();
        if (recognizer == null)
        {
            recognizer = go.AddComponent<SwipeRecognizer>();
        }
        SwipeGesture gesture = new SwipeGesture();
        gesture.StartPosition = start;
        gesture.Position = new Vector2(start.x + move.x, start.y + move.y);
        gesture.Move = move;
        gesture.Velocity = SwipeLength / SwipeSeconds;
        gesture.Direction = direction;
        gesture.Recognizer = recognizer;
        recognizer.Raise(gesture);
        return true;
    }
}
