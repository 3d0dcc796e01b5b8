/*
 * Lets the earth model switch between following its image target and being parented to the object
 * named "ARCamera" at a fixed distance in front of it. Two flags decide what happens when the card
 * is lost: lockCamera or the base class's isFix keeps the model shown, and otherwise SetIsLose
 * hides it. Unlocking restores the saved parent and the base class's start pose, and OnGameHide
 * unlocks before the base teardown.
 */
using UnityEngine;

/// <summary>
/// 地球 AR 课程（nowId == 4）：地球可以锁定在摄像头前，离开卡片也不消失
/// </summary>
public class EarthAR : ARLogicBase
{
    // 锁定时地球在摄像头前的距离
    private const float CameraDistance = 1f;

    private bool lockCamera;
    private bool isLose;
    // 锁定前所在的识别图
    private Transform targetParent;

    public bool IsLockCamera()
    {
        return lockCamera;
    }

    /// <summary>
    /// 锁定到摄像头（true）或回到识别图上（false）
    /// </summary>
    public void SetLockCamera(bool lockCam)
    {
        if (lockCam == lockCamera)
        {
            return;
        }
        lockCamera = lockCam;
        if (lockCam)
        {
            // The parent is saved before reparenting so that unlocking returns the model to the
            // same image target.
            targetParent = transform.parent;
            GameObject arCamera = GameObject.Find("ARCamera");
            if (arCamera != null)
            {
                transform.SetParent(arCamera.transform);
                transform.localPosition = new Vector3(0f, 0f, CameraDistance);
                transform.localRotation = Quaternion.identity;
            }
            // Locking also shows a model that a lost card had hidden.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            transform.SetParent(targetParent);
            transform.localPosition = startPosition;
            transform.localRotation = startRotation;
            if (isLose && !isFix)
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 卡片丢失（true）或重新识别到（false）；锁定或固定时丢失卡片地球仍显示
    /// </summary>
    public void SetIsLose(bool lose)
    {
        isLose = lose;
        if (!lose)
        {
            gameObject.SetActive(true);
        }
        else if (!lockCamera && !isFix)
        {
            gameObject.SetActive(false);
        }
    }

    public override void OnGameShow()
    {
        isLose = false;
        base.OnGameShow();
    }

    // 退出前先回到识别图上，随识别图一起销毁
    public override void OnGameHide()
    {
        SetLockCamera(false);
        base.OnGameHide();
    }
}
