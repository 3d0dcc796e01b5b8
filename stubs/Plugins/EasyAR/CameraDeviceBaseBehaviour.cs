// Stand-in for EasyAR SDK 2.x: the AR camera device script; it keeps the focus mode asked for. The phone's
// camera is a device: Show is what the camera sees (the player's `scan WHAT`), handed to EasyAR's recognisers.
using System;
using System.Linq;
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

        // The open camera sees a card, a picture or a code: the QR code scanners read the text, the image targets
        // of that name are found and the others lost (an app handler's exception is logged, as in Unity's loop).
        // False when no camera is open.
        public static bool Show(string what)
        {
            if (!Active<CameraDeviceBaseBehaviour>().Any())
            {
                return false;
            }
            foreach (QRCodeScannerBaseBehaviour scanner in Active<QRCodeScannerBaseBehaviour>())
            {
                Raise(() => scanner.Read(what));
            }
            foreach (ImageTargetBaseBehaviour target in Active<ImageTargetBaseBehaviour>())
            {
                Raise(() => target.Track(target.Name == what));
            }
            return true;
        }

        static void Raise(Action handlers)
        {
            try
            {
                handlers();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        static T[] Active<T>() where T : Behaviour
        {
            return Resources.FindObjectsOfTypeAll(typeof(T)).Cast<T>().Where(b => b.isActiveAndEnabled).ToArray();
        }
    }
}
