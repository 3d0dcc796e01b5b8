// Stand-in for EasyAR SDK 2.x: the QR code scanner of the AR scene; it reports the text of a code the camera sees.
using System;
using UnityEngine;

namespace EasyAR
{
    public class QRCodeScannerBaseBehaviour : MonoBehaviour
    {
        public event Action<QRCodeScannerBaseBehaviour, string> TextMessage;

        internal void Read(string text)
        {
            TextMessage?.Invoke(this, text);
        }
    }

    public class QRCodeScannerBehaviour : QRCodeScannerBaseBehaviour
    {
    }
}
