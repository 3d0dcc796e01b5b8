// Stand-in for EasyAR SDK 2.x: the AR camera device script; it keeps the focus mode asked for.
using UnityEngine;

namespace EasyAR
{
    public class CameraDeviceBaseBehaviour : MonoBehaviour
    {
        public enum FocusMode
        {
            Normal,
            Triggerauto,
            Continousauto,
            Infinity,
            Macro
        }

        FocusMode focusMode;

        public bool SetFocusMode(FocusMode focusMode)
        {
            this.focusMode = focusMode;
            return true;
        }
    }
}
