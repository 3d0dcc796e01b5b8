/*
 * While this component is enabled, it listens to the QR scanner under ARBuilder and passes every
 * decoded text to the UIScan on the same GameObject. OnEnable subscribes and OnDisable
 * unsubscribes, so a hidden window receives no more codes.
 */
using UnityEngine;
using EasyAR;

/// <summary>
/// 课程卡识别（UIScan 预制体上）：扫描窗体打开时，EasyAR 二维码扫描读到的课程码交给 UIScan.SendCard
/// </summary>
public class CourseCardScanner : MonoBehaviour
{
    private QRCodeScannerBaseBehaviour scanner;

    void OnEnable()
    {
        scanner = ARBuilder.Instance.GetComponentInChildren<QRCodeScannerBaseBehaviour>();
        scanner.TextMessage += OnTextMessage;
    }

    void OnDisable()
    {
        scanner.TextMessage -= OnTextMessage;
    }

    private void OnTextMessage(QRCodeScannerBaseBehaviour qrScanner, string text)
    {
        GetComponent<UIScan>().SendCard(text);
    }
}
