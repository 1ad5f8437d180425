/*
 * Keeps a cover alpha in color.a and moves it linearly from its current value to 0 or 1 in Update.
 * A time of 0 or less applies the target at once. The class draws nothing itself; it only keeps
 * color up to date.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
/// <summary>
/// カメラのフェード（画面を覆う色の濃さ）.
/// FadeIn で覆い、FadeOut で画面を出す.
/// </summary>
//-----------------------------------------------------------------------------
public class Fade : MonoBehaviour
{
    public Color color = Color.black;   // 覆う色.

    private float m_fAlpha = 0f;        // 覆いの濃さ（0:透明 1:不透明）.
    private float m_fFrom;
    private float m_fTo;
    private float m_fTime;
    private float m_fTimer;

    /// <summary>
    /// フェードを止め、画面を覆った状態で待機する.
    /// </summary>
    public void Standby()
    {
        // Zeroing the time also stops a running fade, so Update cannot pull the alpha back down.
        m_fTime = 0f;
        m_fAlpha = 1f;
        color.a = m_fAlpha;
    }

    /// <summary>
    /// 今の濃さから time 秒で画面を覆う.
    /// </summary>
    public void FadeIn(float time)
    {
        StartFade(1f, time);
    }

    /// <summary>
    /// 今の濃さから time 秒で画面を出す.
    /// </summary>
    public void FadeOut(float time)
    {
        StartFade(0f, time);
    }

    void StartFade(float to, float time)
    {
        // Starting from the current alpha lets a fade reverse midway; for example, FadeOut at 0.6
        // goes from 0.6 to 0.
        m_fFrom = m_fAlpha;
        m_fTo = to;
        m_fTime = time;
        m_fTimer = 0f;
        // With no time, the target is applied here and m_fTime stays at or below 0, so Update does
        // nothing.
        if (time <= 0f)
        {
            m_fAlpha = to;
            color.a = m_fAlpha;
        }
    }

    void Update()
    {
        if (m_fTime <= 0f)
        {
            return;
        }
        m_fTimer += Time.deltaTime;
        // Lerp clamps its factor at 1, so overshoot in the last frame still lands on m_fTo;
        // halfway through the time gives the midpoint.
        m_fAlpha = Mathf.Lerp(m_fFrom, m_fTo, m_fTimer / m_fTime);
        color.a = m_fAlpha;
        if (m_fTimer >= m_fTime)
        {
            // Stops further updates once the end is reached.
            m_fTime = 0f;
        }
    }
}
