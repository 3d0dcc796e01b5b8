/*
 * Closes the enclosing window when a right swipe is recognized on an object that carries a
 * UniWebView component. The swipe's position, movement, speed and direction are logged first.
 */
using UnityEngine;
using PriveRia;
namespace Assets.Scripts.Game.UI
{
    public class UniWebViewFingerGesture : MonoBehaviour
    {
        void OnSwipe(SwipeGesture gesture)
        {
            Debug.Log("SwipeGesture gesture detected at " + gesture.Position + ". It was sent by " + gesture.Recognizer.name);
            Vector2 move = gesture.Move;
            float vel = gesture.Velocity;
            FingerGestures.SwipeDirection direct = gesture.Direction;
            Debug.Log("OnSwipe,move=" + move.ToString()
                + ",velocity=" + vel
                + ",direction=" + direct.ToString());
            // Only a right swipe hides anything. If there is no UniWebView on this object, or no
            // UIBaseWindow on it or above it, the swipe is only logged.
            if (direct == FingerGestures.SwipeDirection.Right)
            {
 
                UniWebView uni = this.gameObject.GetComponent<UniWebView>();

                if (uni != null)
                {
                    UIBaseWindow win = uni.GetComponentInParent<UIBaseWindow>();
                    if (win != null)
                    {
                        win.OnUIHide();
                    }
                }

            }
        }
    }
}
