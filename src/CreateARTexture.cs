/*
 * Holds a reference to the camera on the object named "RenderCamera", looking it up by name in
 * Start only when nothing assigned one beforehand.
 */
using System;
using UnityEngine;

/// <summary>
/// AR 现实画面（RealityPlane）上的取色组件：用渲染摄像机把摄像头画面做成模型的涂色纹理
/// 这里不绘制画面，只保存渲染摄像机
/// </summary>
public class CreateARTexture : MonoBehaviour
{
    // 渲染 AR 纹理的摄像机：场景里的 "RenderCamera"，运行时赋值
    [NonSerialized]
    public Camera rendercamera;

    void Start()
    {
        if (rendercamera == null)
        {
            GameObject renderCamera = GameObject.Find("RenderCamera");
            if (renderCamera != null)
            {
                rendercamera = renderCamera.GetComponent<Camera>();
            }
        }
    }
}
