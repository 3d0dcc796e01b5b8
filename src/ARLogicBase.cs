/*
 * Holds an AR model's shown state, its isFix flag and its local transform, and plays a short jump
 * as its skill. The screen UI drives it through OnGameShow, OnGameHide, ResetAll, Skill and
 * SetObjFix. Awake saves the starting local position, rotation and scale so ResetAll can restore
 * them. The jump runs as a coroutine that moves only the local y. OnGameHide and ResetAll stop the
 * jump, and OnGameHide also puts the model back at its pre-jump position so a cut-off jump does
 * not leave it in the air.
 */
using System;
using System.Collections;
using UnityEngine;
using PriveRia;

/// <summary>
/// AR 游戏逻辑基类：挂在 AR 模型上，由 UIScreen 在识别、固定、重做、技能时调用
/// 模型不在这里绘制，这里只维护模型的显示、固定状态和位置、旋转、大小
/// </summary>
public class ARLogicBase : MonoBehaviour
{
    // 技能动作：跳起的高度和时长
    private const float SkillHeight = 0.2f;
    private const float SkillTime = 1f;

    // 模型初始的位置、旋转、大小（重做时恢复）
    protected Vector3 startPosition;
    protected Quaternion startRotation;
    protected Vector3 startScale;

    // 游戏显示中
    protected bool isShow;
    // 模型已固定：涂色已导入，离开卡片也继续显示
    protected bool isFix;
    private bool isSkilling;
    // 技能跳起前的位置（中途离开时恢复）
    private Vector3 skillFrom;

    void Awake()
    {
        // These values are saved once, before any caller moves the model, and ResetAll returns to
        // them every time.
        startPosition = transform.localPosition;
        startRotation = transform.localRotation;
        startScale = transform.localScale;
    }

    /// <summary>
    /// 识别到卡片，显示游戏；打开技能和重做按钮
    /// </summary>
    public virtual void OnGameShow()
    {
        isShow = true;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        UIScreen screen = GetScreen();
        if (screen != null)
        {
            screen.Skill(true);
            screen.ReGame(true);
        }
    }

    /// <summary>
    /// 离开 AR 界面，结束游戏
    /// </summary>
    public virtual void OnGameHide()
    {
        isShow = false;
        // The coroutine is stopped first; otherwise a running jump would keep writing the position
        // after it is restored below.
        StopAllCoroutines();
        if (isSkilling)
        {
            transform.localPosition = skillFrom;
        }
        isSkilling = false;
        UIScreen screen = GetScreen();
        if (screen != null)
        {
            screen.Skill(false);
        }
    }

    /// <summary>
    /// 重做：模型回到初始位置、旋转、大小
    /// </summary>
    public virtual void ResetAll()
    {
        StopAllCoroutines();
        isSkilling = false;
        transform.localPosition = startPosition;
        transform.localRotation = startRotation;
        transform.localScale = startScale;
    }

    /// <summary>
    /// 技能：模型跳一下
    /// </summary>
    public virtual void Skill()
    {
        // A jump is only started while the game is shown, no jump is running and the object is
        // active, so repeated taps never stack jumps.
        if (!isShow || isSkilling || !gameObject.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(SkillJump());
    }

    /// <summary>
    /// 固定模型（true：涂色导入完成，模型留在原处；false：跟随卡片、继续取色）
    /// </summary>
    public virtual void SetObjFix(bool fix)
    {
        isFix = fix;
    }

    private IEnumerator SkillJump()
    {
        isSkilling = true;
        Vector3 from = skillFrom = transform.localPosition;
        float time = 0f;
        while (time < SkillTime)
        {
            time += Time.deltaTime;
            // The height follows half a sine wave over SkillTime. At 0.5 s it is 0.2 × sin(π/2) =
            // 0.2, the peak, and at 1 s it is back to 0. The Min stops the last frame from going
            // below 0 when deltaTime overshoots.
            float height = SkillHeight * (float)Math.Sin(Math.PI * Math.Min(time / SkillTime, 1f));
            transform.localPosition = new Vector3(from.x, from.y + height, from.z);
            yield return null;
        }
        transform.localPosition = from;
        isSkilling = false;
    }

    private UIScreen GetScreen()
    {
        return UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIScreen) as UIScreen;
    }
}
