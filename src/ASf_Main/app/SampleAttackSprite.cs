/*
 * Plays an attack as a frame-by-frame texture swap on this object's renderer material. attack()
 * shows frame 1, and Update then advances one frame every FrameTime seconds. After the last frame
 * it goes back to frame 0, the idle frame, and stops.
 */
using UnityEngine;

// 妨害砲台の攻撃スプライト (攻撃時にコマ送りで再生し、待機コマに戻す)
public class SampleAttackSprite : MonoBehaviour
{
    // -------------------------------------------
    // Variable

    public Texture[] AttackFrames;              // [0] が待機コマ
    public float FrameTime = 0.1f;

    private Renderer m_Renderer;
    private int m_FrameNo;
    private float m_FrameTimer;
    private bool m_IsAttacking;

    // -------------------------------------------
    // Method

    void Awake()
    {
        m_Renderer = GetComponent<Renderer>();
        SetFrame(0);
    }

    // 攻撃アニメーション開始
    public void attack()
    {
        m_IsAttacking = true;
        m_FrameTimer = 0f;
        SetFrame(1);
    }

    void Update()
    {
        if (!m_IsAttacking)
        {
            return;
        }
        m_FrameTimer += Time.deltaTime;
        if (m_FrameTimer < FrameTime)
        {
            return;
        }
        // Subtracting FrameTime rather than resetting to zero carries leftover time forward: with
        // FrameTime 0.1 and a 0.15 step, 0.05 remains, and at most one frame advances per Update.
        m_FrameTimer -= FrameTime;
        if (AttackFrames == null || m_FrameNo + 1 >= AttackFrames.Length)
        {
            m_IsAttacking = false;
            SetFrame(0);
            return;
        }
        SetFrame(m_FrameNo + 1);
    }

    private void SetFrame(int no)
    {
        m_FrameNo = no;
        // With no renderer, no frames, or a number past the array end, only the frame number is
        // recorded and the texture stays as it was.
        if (m_Renderer != null && AttackFrames != null && no < AttackFrames.Length)
        {
            m_Renderer.material.mainTexture = AttackFrames[no];
        }
    }
}
