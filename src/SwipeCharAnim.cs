/*
 * Drives a legacy Animation component from a character state value. ChangeStat stores the new Stat
 * and calls ChangeAnim, which records a clip offset and a start delay. ChangeAnimUpdate plays the
 * clips for Stat once per change, guarded by statPrev; it runs at once when there is no delay, and
 * otherwise from Update once the delay has counted down. Subclasses are told of each played state
 * through the virtual SetAnim hook and get a per-frame UpdateAnim, and other code can listen
 * through AnimChangeFunc. Pausing stores the playing clip and its time, and unpausing replays it
 * from that time and restores the earlier state.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeCharAnim : MonoBehaviour
{
    /// <summary>
    /// SwipeCharAnimBill indexes a table with (int)stat + 1, so adding or reordering values here
    /// shifts that table.
    /// </summary>
    public enum CharStat
    {
        None = -1,
        Standby,        //準備
        Walk,           //歩行
        Hit,            //被ダメージ

        Down,           //ダウン
        Wakeup,         //ダウン起き上がり
        Stun,           //スタン

        Attack,         //攻撃１
        Attack02,       //攻撃２
        Attack03,       //攻撃３
        Attack04,       //攻撃４
        Attack05,       //攻撃５
        Attack06,       //攻撃６
        Attack07,       //攻撃７
        Attack08,       //攻撃８

        Vanish,         //消える

        Pause,          //ポーズ
        UnPause,        //ポーズ解除

        Liedown,        //寝る
        Strip,          //スキンが一枚なければ飛ぶ
    }

    public CharStat Stat;           //状態
    /// <summary>
    /// The last state whose clips were played. ChangeAnimUpdate does nothing while this equals
    /// Stat, so setting it to None makes the current state play again.
    /// </summary>
    CharStat statPrev = CharStat.None;  //前回状態
    /// <summary>
    /// A single saved slot: a second push overwrites the first.
    /// </summary>
    CharStat statPushed;            //スタック用状態
    CharStat statPrevAnim;          //バッファ
    CharStat statPrevPause;         //ポーズ前の前回状態
    //ポーズ用
    Animation anim;                 //アニメーション
    float pauseAnimTime;            //アニメーションを停止した時の時間
    string playingAnimClipName;     //停止前再生アニメクリップ名
    /// <summary>
    /// The clip queued by the last AnimPlay call, or empty after a direct play; UnPause uses it to
    /// queue that clip again.
    /// </summary>
    string queueAnimClipName;       //キューアニメクリップ名
    float pauseAnimAddTime;         //ポーズ用
    float animAddTime;              //アニメ遅延開始時間
    /// <summary>
    /// Remaining start delay saved when pausing and put back after unpausing.
    /// </summary>
    float pauseAnimAddTimeDef;      // backup animaddtime to UnPause
    //アニメーションリスト
    List<string> animClipList;
    string playAnimClipStr;         //再生呼び出し用
    int playAnimClipIndex;          //再生番号
    int pauseAnimClipPlayIndex;     //再生番号
    AnimationState anim_State;      //ずらすアニメーション
    bool AnimCrossFade;              //クロスフェイドアニメーション設定

    public string AnimStandby = "Standby01";
    public string AnimWalk = "Run01";
    public string AnimAttack = "Attack01";
    public string AnimHit = "Hit01";
    public string AnimDown = "Down01";
    public string AnimWakeup = "Wake01";
    public string AnimVanish = "Vanish01";
    public string AnimStun = "Down01";


    //追加キャラアニメ
    public string AnimAttack02 = "Attack02";
    public string AnimAttack03 = "Attack03";
    public string AnimAttack04 = "Attack04";
    public string AnimAttack05 = "Attack05";
    public string AnimAttack06 = "Attack06";
    public string AnimAttack07 = "Attack07";
    public string AnimAttack08 = "Attack08";
    
    public string AnimVanish02 = "Vanish02";
    public string AnimVanish03 = "Vanish03";

    public string AnimDownIdle = "DownIdle01";

    public string AnimStrip = "Strip";      //スキンがなくなったら飛ぶアニメーション

    //v10追加=================================================
    public string AnimAttack01_02 = "Attack01_02";
    public string AnimAttack02_02 = "Attack02_02";
    public string AnimAttack03_02 = "Attack03_02";
    public string AnimAttack04_02 = "Attack04_02";
    public string AnimAttack05_02 = "Attack05_02";
    public string AnimAttack06_02 = "Attack06_02";
    public string AnimAttack07_02 = "Attack07_02";
    public string AnimAttack08_02 = "Attack08_02";
    //=========================================================

    public delegate void funcDelegate(CharStat stat, SwipeCharAnim self);
    /// <summary>
    /// Called with the new state each time ChangeAnimUpdate plays a state, before any clip starts.
    /// </summary>
    public funcDelegate AnimChangeFunc;

    Transform _transform;
    public Transform cachedTransform
    {
        get { return _transform; }
        protected set { _transform = value; }
    }

    //初期化
    void Awake()
    {
        //キャッシュ
        cachedTransform = transform;
        // Uses the legacy animation shortcut of this object; if that is empty, the first Animation
        // found on this object or below it is used.
        anim = animation;
        if (anim == null)
        {
            anim = GetComponentInChildren<Animation>();
        }

        //v10・3 スキルによって再生するアニメーションを下記に集約する
        animClipList = new List<string>();
        // Names are copied here, so later changes to the public name fields do not reach this
        // list. Positions: Standby 0, Walk 1, Hit 2, Down 3, Wakeup 4, Stun 5, Attack 6,
        // Attack02–08 at 7–13, Vanish 14, Vanish02–03 at 15–16, DownIdle 17, Strip 18,
        // Attack01_02–Attack08_02 at 19–26.
        animClipList.Add(AnimStandby);
        animClipList.Add(AnimWalk);
        animClipList.Add(AnimHit);
        animClipList.Add(AnimDown);
        animClipList.Add(AnimWakeup);
        animClipList.Add(AnimStun);
        animClipList.Add(AnimAttack);
        animClipList.Add(AnimAttack02);
        animClipList.Add(AnimAttack03);
        animClipList.Add(AnimAttack04);
        animClipList.Add(AnimAttack05);
        animClipList.Add(AnimAttack06);
        animClipList.Add(AnimAttack07);
        animClipList.Add(AnimAttack08);
        animClipList.Add(AnimVanish);
        animClipList.Add(AnimVanish02);
        animClipList.Add(AnimVanish03);
        animClipList.Add(AnimDownIdle);
        animClipList.Add(AnimStrip);
        //v10
        animClipList.Add(AnimAttack01_02);
        animClipList.Add(AnimAttack02_02);
        animClipList.Add(AnimAttack03_02);
        animClipList.Add(AnimAttack04_02);
        animClipList.Add(AnimAttack05_02);
        animClipList.Add(AnimAttack06_02);
        animClipList.Add(AnimAttack07_02);
        animClipList.Add(AnimAttack08_02);

        // This must come after the list is built, because InitStat plays Standby at once.
        InitStat();

    }

    /// <summary>
    /// 初期値に戻す
    /// </summary>
    public void InitStat()
    {
        Stat = CharStat.Standby;
        // Clearing statPrev opens the gate in ChangeAnimUpdate, so the ChangeAnim call below plays
        // Standby immediately; the SetAnim call before it gives the subclass the forced flag.
        statPrev = CharStat.None;
        animAddTime = 0f;
        pauseAnimAddTime = 0f;
        playAnimClipIndex = 0;

        SetAnim(CharStat.Standby, true);

        ChangeAnim(0);
    }

    //更新
    void Update()
    {
        //アニメーション変更
        ChangeAnimUpdate();

        //アニメーション更新
        UpdateAnim();
    }

    /// <summary>
    /// キャラクター状態設定・スタック
    /// </summary>
    public void PushCharStat(CharStat s)
    {
        // Only one earlier state is kept, so nested pushes cannot be undone step by step.
        statPushed = Stat;
        ChangeStat(s);
    }

    /// <summary>
    /// キャラクター状態戻す
    /// </summary>
    public void PopCharStat()
    {
        ChangeStat(statPushed);
    }

    /// <summary>
    /// キャラクター状態設定
    /// </summary>
    public void ChangeStat(CharStat s, int playAnim = 0, float addTime = 0f)
    {
        // Asking for the current state again does nothing, so its clip and delay are not
        // restarted; PlayAnimAgain does that.
        if (Stat != s)
        {
            Stat = s;
            ChangeAnim(playAnim, addTime);
        }
    }

    /// <summary>
    /// gets Prev state and play with Offset
    /// </summary>
    public void PlayAnimAgain()
    {
        // statPrev holds the last played state. Clearing it reopens the gate, so that state plays
        // again with the last offset and delay.
        Stat = statPrev;
        statPrev = CharStat.None;
        ChangeAnim(playAnimClipIndex, animAddTime);
    }

    /// <summary>
    /// //ポーズ設定
    /// </summary>
    public void SetPause(bool on)
    {
        if(on)
        {
            if (Stat != CharStat.Pause)
            {
                // These are saved before ChangeStat because ChangeAnim resets the offset and the
                // delay to 0.
                statPrevAnim = Stat;    //getback state no animation.
                statPrevPause = statPrev;
                pauseAnimAddTimeDef = pauseAnimAddTime;
                pauseAnimClipPlayIndex = playAnimClipIndex;
                ChangeStat(CharStat.Pause);
            }
        }
        else
        {
            if (Stat == CharStat.Pause)
            {
                ChangeStat(CharStat.UnPause);
                // Restored after UnPause has run, so a delay that was still counting before the
                // pause continues from where it stopped.
                pauseAnimAddTime = pauseAnimAddTimeDef;
                animAddTime = pauseAnimAddTimeDef;
                playAnimClipIndex = pauseAnimClipPlayIndex;
            }
        }
    }


    /// <summary>
    /// アニメーション再生変更
    /// </summary>
    void ChangeAnim(int playAnim = 0, float addTime = 0f)
    {
        playAnimClipIndex = playAnim;
        pauseAnimAddTime = addTime;
        animAddTime = addTime;  //アニメ遅延呼び出し時間
        // With a delay above zero nothing plays now, and Update lowers it each frame; for example,
        // 0.5 seconds at 60 frames per second takes about 30 frames.
        if (pauseAnimAddTime <= 0)
        {
            //待つのが0以下なら即実行をして最後にデクリメントされるのを防ぐ
            ChangeAnimUpdate();
        }
    }

    
    
    void ChangeAnimUpdate()
    {
        // Acts only when there is an Animation component and a state that has not yet been played.
        if (anim && statPrev != Stat)
        {
            //待機
            if (pauseAnimAddTime > 0f)
            {
                //アニメーション遅延開始時間を減らしていく
                pauseAnimAddTime -= Time.deltaTime;
                return;
            }

            // Marked as played before the switch, so AnimChangeFunc sees the new state and the
            // UnPause case can overwrite it.
            statPrev = Stat;

            if (AnimChangeFunc != null)
            {
                AnimChangeFunc(statPrev, this);
            }

            switch (Stat)
            {
                //-----------------------------------------
                //無し
                case CharStat.None:
                    anim.Stop();
                    SetAnim(CharStat.None);
                    break;
                //-----------------------------------------
                //準備
                case CharStat.Standby:
                    AnimPlay(AnimStandby);
                    SetAnim(CharStat.Standby);

                    break;
                //-----------------------------------------
                //歩行
                case CharStat.Walk:
                    AnimPlay(AnimWalk);
                    SetAnim(CharStat.Walk);
                    break;
                //-----------------------------------------
                //攻撃
                case CharStat.Attack:
                    //攻撃アニメを選ぶ
                    playAnimClipStr = AnimAttack;
                    // The offset counts from the base attack entry at 6, so playAnim 1 picks
                    // Attack02 at 7 and 13 picks Attack01_02 at 19. The alternate is used only if
                    // the component has that clip, and the offset must keep the index inside the
                    // list.
                    if (playAnimClipIndex > 0)
                    {
                        int index = animClipList.FindIndex(IsMatch);
                        int newIndex = index + playAnimClipIndex;

                        if (anim[animClipList[newIndex]] != null)
                        {
                            //攻撃を変更
                            playAnimClipStr = animClipList[newIndex];
                        }
                    }

                    AnimPlay(playAnimClipStr);
                    SetAnim(CharStat.Attack);
                    //攻撃モーションが終わったら立ちポーズにする
                    AnimPlay(AnimStandby, true);
                    break;
                //-----------------------------------------
                //食らい中
                case CharStat.Hit:
                    //食らいモーション開始
                    AnimPlay(AnimHit);
                    break;
                //-----------------------------------------
                //ダウン中
                case CharStat.Down:
                    AnimPlay(AnimDown);
                    AnimPlay(AnimDownIdle, true);
                    break;
                //-----------------------------------------
                //ダウン起き上がり
                case CharStat.Wakeup:
                    AnimPlay(AnimWakeup);
                    AnimPlay(AnimStandby, true);
                    break;
                //-----------------------------------------
                //消える
                case CharStat.Vanish:
                    //消えるパターンは別れているが、全て使用するわけではなくて
                    //必要なキャラクターが使用するだけ
                    //だから使用してないアニメーション名で再生しても
                    //アニメーション封入リストには無いから再生されない
                    //もし使用するようになったら設定を渡すようにしたら再生される

                    playAnimClipStr = AnimVanish;
                    if (playAnimClipIndex > 0)
                    {
                        // The same offset scheme, counted from Vanish at 14: 1 gives Vanish02 and
                        // 2 gives Vanish03.
                        int index = animClipList.FindIndex(IsMatch);
                        int newIndex = index + playAnimClipIndex;

                        if (anim[animClipList[newIndex]] != null)
                        {
                            //消滅アニメを適用
                            playAnimClipStr = animClipList[newIndex];
                        }
                    }

                    AnimPlay(playAnimClipStr);
                    SetAnim(CharStat.Vanish);
                    break;
                //-----------------------------------------
                //スタン
                case CharStat.Stun:
                    // Stun plays the hit clip and, like Hit, sends no SetAnim notice.
                    AnimPlay(AnimHit);
                    break;
                //-----------------------------------------
                //攻撃２
                case CharStat.Attack02:
                    AnimPlay(AnimAttack02);
                    SetAnim(CharStat.Attack02);
                    break;
                //-----------------------------------------
                //攻撃３
                case CharStat.Attack03:
                    AnimPlay(AnimAttack03);
                    SetAnim(CharStat.Attack03);
                    break;
                //-----------------------------------------
                //攻撃４
                case CharStat.Attack04:
                    AnimPlay(AnimAttack04);
                    SetAnim(CharStat.Attack04);
                    break;
                //-----------------------------------------
                //攻撃５
                case CharStat.Attack05:
                    AnimPlay(AnimAttack05);
                    SetAnim(CharStat.Attack05);
                    break;
                //-----------------------------------------
                //攻撃６
                case CharStat.Attack06:
                    AnimPlay(AnimAttack06);
                    SetAnim(CharStat.Attack06);
                    break;
                //-----------------------------------------
                //攻撃７
                case CharStat.Attack07:
                    AnimPlay(AnimAttack07);
                    SetAnim(CharStat.Attack07);
                    break;
                //-----------------------------------------
                //攻撃８
                case CharStat.Attack08:
                    AnimPlay(AnimAttack08);
                    SetAnim(CharStat.Attack08);

                    break;
                //-----------------------------------------
                //ポーズ
                case CharStat.Pause:
                    //再生しているアニメーションを探す
                    playingAnimClipName = GetPlayingClip();
                    pauseAnimTime = anim[playingAnimClipName].time;     //時間を保存
                    anim.Stop();
                    break;
                //-----------------------------------------
                //ポーズ解除
                case CharStat.UnPause:
                    // Copied first because a direct AnimPlay clears queueAnimClipName.
                    string temp = queueAnimClipName;
                    AnimPlay(playingAnimClipName);
                    //アニメーションを止めた時に取得したアニメーションの時間に設定
                    anim[playingAnimClipName].time = pauseAnimTime;
                    if (temp != string.Empty)
                    {
                        //キューアニメーション
                        AnimPlay(temp, true);
                    }
                    // Stat and statPrev go back to their values from before the pause; if a
                    // delayed change was still waiting, they differ and that change carries on.
                    Stat = statPrevAnim;
                    statPrev = statPrevPause;
                    break;
                //-----------------------------------------
                //寝る
                case CharStat.Liedown:
                    AnimPlay(AnimDown);
                    AnimPlay(AnimDownIdle, true);

                    break;
                //-----------------------------------------
                //ストリップ
                case CharStat.Strip:
                    /*今のところStripアニメーションは
                    一部のキャラクターでのみ実装されているため、
                    再生できるかどうかのif文を追加してます。*/

                    if (anim.GetClip(AnimStrip))
                    {
                        AnimPlay(AnimStrip);
                    }
                    SetAnim(CharStat.Strip);
                    break;
            }
        }
    }


    /// <summary>
    /// 攻撃アニメーション検索用述語
    /// </summary>
    bool IsMatch(string item)
    {
        // Compares with the current base clip name, so FindIndex returns that clip's position in
        // the list.
        return playAnimClipStr == item;
    }

    /// <summary>
    /// 再生されているアニメーションクリップ番号を取得する
    /// </summary>
    /// <returns>アニメーションクリップ名</returns>
    public string GetPlayingClip()
    {
        // Scans in list order and returns the first clip that exists and is playing; if none is
        // found, index 0 stays and the Standby name is returned.
        int playIndex = 0;
        for (int i = 0; i < animClipList.Count; i++)
        {
            if (anim.GetClip(animClipList[i]))
            {
                if (anim.IsPlaying(animClipList[i]))
                {
                    playIndex = i;
                    break;
                }
            }
        }
        return animClipList[playIndex];
    }


    /// <summary>
    /// 再生されているアニメーションクリップ番号を取得する
    /// </summary>
    /// <returns>アニメーションステータス</returns>
    public AnimationState GetPlayingAnimStat()
    {
        return anim[GetPlayingClip()];
    }


    /// <summary>
    /// アニメーション遅延開始時間を取得
    /// </summary>
    public float GetAnimStartDelay()
    {
        // The start delay still left before the pending state plays; 0 or less means it has
        // already played or will play at once.
        return pauseAnimAddTime;
    }


    /// <summary>
    /// アニメーション状態変更通知
    /// </summary>
    public virtual void SetAnim(CharStat stat, bool endQueue = false) { }

    /// <summary>
    /// アニメーション更新
    /// </summary>
    public virtual void UpdateAnim() { }


    /// <summary>
    /// アニメーションの再生速度を指定します
    /// </summary>
    public void SetPlaySpeed(float speed, int playClip)
    {
        // playClip is a position in animClipList, for example 1 for the walk clip. A missing clip
        // gives no state, and then the speed is left unchanged.
        anim_State = anim[animClipList[playClip]];
        if (anim_State)
        {
            anim_State.speed = speed;
        }
    }

    //クロールフェイドアニメーション再生
    public void AnimPlay(string animName, bool endQueue = false, float t = 0.3f)
    {
        // Fades take t seconds, 0.3 by default, when crossfading is on; otherwise clips switch at
        // once.
        if (AnimCrossFade == true)
        {
            if (endQueue == true)
            {
                anim.CrossFadeQueued(animName, t);
                queueAnimClipName = animName;
            }
            else
            {
                anim.CrossFade(animName, t);
                queueAnimClipName = string.Empty;
            }
        }
        else
        {
            if (endQueue == true)
            {
                anim.PlayQueued(animName);
                queueAnimClipName = animName;
            }
            else
            {
                anim.Play(animName);
                queueAnimClipName = string.Empty;
            }
        }
    }

    //クロールフェイドアニメーション設定
    public void SetAnimationCrossFade(bool setFlg)
    {
            AnimCrossFade = setFlg;
    }

    //アニメーションストップ
    public void AnimStop(string animName)
    {
            anim.Stop(animName);
    }

    /// <summary>
    /// 更新停止
    /// </summary>
    public bool IsEnable()
    {
        // Reports whether the object is active in the scene hierarchy.
        if (gameObject.activeInHierarchy)
			return true;
        return false;
    }

}
