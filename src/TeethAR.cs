/*
 * Animates a tooth model's scale relative to startScale, which is inherited from ARLogicBase.
 * WaitForTimes waits, then calls BlowUp if the tooth is still shown. BlowUp eases to 1.5× and
 * GrowUp snaps to 0.5× and eases back to 1×. Both stop this component's coroutines first, so two
 * scale animations never fight.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 乳牙防护 AR 课程：牙齿出现一会儿后鼓起来（BlowUp），涂色固定后重新长好（GrowUp）
/// </summary>
public class TeethAR : ARLogicBase
{
    // 第一次识别后等待的时间
    private const float WaitTime = 3f;
    // 鼓起的倍数、重新长出时的起始倍数、动画时长
    private const float BlowUpScale = 1.5f;
    private const float GrowFromScale = 0.5f;
    private const float ScaleTime = 1f;

    /// <summary>
    /// 牙齿鼓起来
    /// </summary>
    public void BlowUp()
    {
        StopAllCoroutines();
        StartCoroutine(ScaleTo(Scaled(BlowUpScale)));
    }

    /// <summary>
    /// 牙齿从小长回原来的大小
    /// </summary>
    public void GrowUp()
    {
        StopAllCoroutines();
        transform.localScale = Scaled(GrowFromScale);
        // The animation starts from the 0.5× scale that was just set.
        StartCoroutine(ScaleTo(startScale));
    }

    /// <summary>
    /// 第一次识别：等一会儿，牙齿还在显示就鼓起来
    /// </summary>
    public IEnumerator WaitForTimes()
    {
        yield return new WaitForSeconds(WaitTime);
        if (isShow && gameObject.activeInHierarchy)
        {
            BlowUp();
        }
    }

    private Vector3 Scaled(float times)
    {
        // For example, a startScale of (2,2,2) times 1.5 gives (3,3,3).
        return new Vector3(startScale.x * times, startScale.y * times, startScale.z * times);
    }

    private IEnumerator ScaleTo(Vector3 target)
    {
        Vector3 from = transform.localScale;
        float time = 0f;
        while (time < ScaleTime)
        {
            time += Time.deltaTime;
            // With ScaleTime at 1, t is the elapsed seconds, so at 50 fps the animation takes
            // about 50 frames. Vector3.Lerp clamps t above 1.
            transform.localScale = Vector3.Lerp(from, target, time / ScaleTime);
            yield return null;
        }
        // Snaps exactly to the target, because the last frame's t may land past or just short of
        // 1.
        transform.localScale = target;
    }
}
