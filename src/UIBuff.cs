/*
 * Shows a text message over a frame image for five seconds, then fades both out over totalTime
 * seconds and hides them. SetMsg can be called at any time. If a message is still showing, its
 * pending wait or fade is stopped and the colors are reset before the new one starts. The colors
 * captured in Init are the full-opacity starting point of every fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PriveRia;

public class UIBuff : UIBaseWindow
{
    [SerializeField]
    Text powerPer;
    [SerializeField]
    Image frame;
    Color fixedColor1;
    Color fixedColor2;
    Color color1;
    Color color2;
    [SerializeField]
    float totalTime=2.0f;
    bool isFadeout=true;
    void Start()
    {
        Init();
    }
    void Init()
    {
        if (powerPer == null)
        {
            powerPer = GetComponentInChildren<Text>();
        }
        if (frame == null)
        {
            frame = GetComponentInChildren<Image>();
        }
        // Inspector colors are kept as full-opacity references; the working colors are changed
        // during fades and restored from these.
        fixedColor1 = powerPer.color;
        fixedColor2 = frame.color;
        powerPer.gameObject.SetActive(false);
        frame.gameObject.SetActive(false);
    }
    public void SetMsg(string str)
    {
        // isFadeout is false from SetMsg until a fade finishes; in that window, StopAllCoroutines
        // cancels the pending five-second wait or a running fade.
        if (!isFadeout)
        {
            StopAllCoroutines();
            color1.a = 0;
            color2.a = 0;
            powerPer.color = color1;
            frame.color = color2;
        }
        isFadeout = false;
        color1 = fixedColor1;
        color2 = fixedColor2;
        powerPer.color = color1;
        frame.color = color2;
        Debug.Log("CrossFade_Callbackcolor1" + color1 + "color2" + color2);

        powerPer.text = str;
        powerPer.gameObject.SetActive(true);
        frame.gameObject.SetActive(true);

        StartCoroutine(ShowPrompt());
    }

    IEnumerator ShowPrompt()
    {

        yield return new WaitForSeconds(5);
        StartCoroutine(FadeOutAnimator());

    }
    IEnumerator FadeOutAnimator()
    {
        float dynaTime = totalTime;
        while (true)
        {
            // Alpha falls linearly with the remaining time. With totalTime 2 and a starting alpha
            // of 1, after 0.5 seconds dynaTime is 1.5 and alpha is 1/2*1.5 = 0.75.
            color1.a = fixedColor1.a / totalTime* dynaTime;
            color2.a = fixedColor2.a / totalTime * dynaTime;
            powerPer.color = color1;
            frame.color = color2;
            dynaTime -= Time.deltaTime;
            // After the last step both objects are hidden and isFadeout is set, so the next SetMsg
            // skips the stop-and-reset branch.
            if (dynaTime <= 0)
            {
                powerPer.gameObject.SetActive(false);
                frame.gameObject.SetActive(false);
                isFadeout = true;
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
