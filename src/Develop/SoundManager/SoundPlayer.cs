/*
 * Keeps one sound player alive across scenes and plays looping background music through a single
 * AudioSource, with sound effects coming from a pool of AudioSources for each named clip. Init
 * must run before playback. It applies a volume preset, stops all sound when the preset changes,
 * and on its first call creates the music source and the effect pools on this GameObject. Play,
 * stop, fade, pause and resume calls find clips by name in the Inspector arrays. Fade coroutines
 * watch the shared fields mbPlayingBGM and SEInfo.time to learn when another call has taken over.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// サウンドプレイヤー
/// </summary>
public class SoundPlayer : SingletonMonoBehaviour<SoundPlayer>
{
    #region 列挙型
    /// <summary>
    /// 音量種別
    /// </summary>
    public enum VOLUME_TYPE
    {
        /// <summary>
        /// Each value picks one music/effect pair of default volume fields in Init.
        /// </summary>
        TITLE,
        CITY,
        BATTLE,
    }
    #endregion

    #region テーブル定義
    /// <summary>
    /// SE再生情報
    /// </summary>
    public class SEInfo
    {
        // 再生用クラス
        public AudioSource audioSource { get; set; }

        // SE時間計測用
        public float time { get; set; }

        // SE一時停止用
        public bool pause { get; set; }

        /// <summary>
        /// Each SEInfo adds its own AudioSource to the given object. The time field holds the fade
        /// length set by FadeOutSE and goes back to 0 when the fade ends or the source is played
        /// again.
        /// </summary>
        public SEInfo(GameObject go)
        {
            audioSource = go.AddComponent<AudioSource>();
            time = 0.0f;
            pause = false;
        }
    }

    /// <summary>
    /// SE用AudioClip
    /// </summary>
    [Serializable]
    public class AudioClipInfo
    {
        // SE名(Inspectorから設定する)
        public string Name;

        // AudioClip(Inspectorから設定する)
        public AudioClip Clip;

        // SE再生情報(初期化時に指定された最大数分生成する)
        private List<SEInfo> mSEInfoList = new List<SEInfo>();
        public List<SEInfo> SEInfoList
        {
            get { return mSEInfoList; }
            set { mSEInfoList = value; }
        }

        // SE最大数
        private int mMaxNum;
        public int MaxNum
        {
            get { return mMaxNum; }
            set { mMaxNum = value; }
        }

        // SE同時再生数
        public int PlayRequestCount { get; set; }

        /// <summary>
        /// Builds AudioChannelMax (5) slots, so at most five copies of this clip can sound at once.
        /// Calling it again would add five more, which is why SoundPlayer.Init guards it with
        /// mbSEinitialized.
        /// </summary>
        public void Init(GameObject go)
        {
            MaxNum = AudioChannelMax;
            PlayRequestCount = 0;
            for (int i = 0; i < MaxNum; i++)
            {
                SEInfo info = new SEInfo(go);
                SEInfoList.Add(info);
            }
        }
    }

    /// <summary>
    /// BGM用AudioClip
    /// </summary>
    [Serializable]
    public class BGMAudioClipInfo
    {
        // BGM名(Inspectorから設定する)
        public string Name;

        // AudioClip(Inspectorから設定する)
        public AudioClip        Clip;
    }
    #endregion

    #region メンバ変数
    // ループ用プレーヤー
    private AudioSource         mBGMPlayer = null;

    // BGM用フラグ
    private bool                mbPlayingBGM = false;

    // デフォルトSE用フラグ
    private bool                mbSEinitialized = false;

    // 現在使用している音量の設定
    private VOLUME_TYPE         mCurrentVolumeType = VOLUME_TYPE.TITLE;

    // 設定可能なSE数
    private const int           AudioChannelMax = 5;

    // SE用
    public AudioClipInfo[]      SEAudioClips;

    // BGM用
    public BGMAudioClipInfo[]   BGMAudioClips;

    // SE音量
    private float               mfSEvolume;
    /// <summary>
    /// Holds the preset level only; the level actually applied is this times SEMasterVolume.
    /// </summary>
    public float                SE_Volume { get { return this.mfSEvolume; } set { this.mfSEvolume = value; } }

    // BGM音量
    private float               mfBGMvolume;
    public float                BGM_Volume { get { return this.mfBGMvolume; } set { this.mfBGMvolume = value; } }
    #endregion

    #region デフォルト音量
    // デフォルトの音量設定
    public float                TitleBGMVolume = 0.5f;
    public float                TitleSEVolume = 0.5f;
    public float                CityBGMVolume = 0.5f;
    public float                CitySEVolume = 0.5f;
    public float                BattleBGMVolume = 0.65f;
    public float                BattleSEVolume = 0.2f;

    // 総音量
    public float                BGMMasterVolume = 0.5f;
    /// <summary>
    /// Applied level is preset times master: with BattleSEVolume 0.2 and SEMasterVolume 0.5, a
    /// battle effect plays at 0.1.
    /// </summary>
    public float                SEMasterVolume = 0.5f;
    #endregion

    /// <summary>
    /// インスタンス取得(Sceneをまたぐ場合)
    /// </summary>
    protected override void ChildAwake()
    {
        // 複数存在しているチェック
        GameObject[] obj = GameObject.FindGameObjectsWithTag("SoundPlayer");
        // If more than one object carries the tag, this newer copy destroys itself, so the
        // instance that survived earlier scenes keeps its pools and settings.
        if (obj.Length > 1)
        {
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            GameObject.DontDestroyOnLoad(this.gameObject);
        }
    }

    #region 初期化
    /// <summary>
    /// SoundPlayer初期化
    /// </summary>
    public void Init(VOLUME_TYPE volume_type)
    {
        // 引数に合わせて音量を初期化
        switch (volume_type)
        {
            case VOLUME_TYPE.TITLE:
                BGM_Volume = TitleBGMVolume;
                SE_Volume = TitleSEVolume;
                break;

            case VOLUME_TYPE.CITY:
                BGM_Volume = CityBGMVolume;
                SE_Volume = CitySEVolume;
                break;

            case VOLUME_TYPE.BATTLE:
                BGM_Volume = BattleBGMVolume;
                SE_Volume = BattleSEVolume;
                break;
        }

        // 音量種別が変わっていたら停止処理
        if (mCurrentVolumeType != volume_type)
        {
            // Changing preset silences everything first. Keeping the same preset leaves sounds
            // playing, and they keep their old volume until the next play or Set call, since only
            // the fields change here.
            StopAllSE();
            StopBGM();
            mCurrentVolumeType = volume_type;
        }

        // まだDefaultのSEが一つもない場合は作る
        if (mbSEinitialized == false)
        {
            // PlayBGM and the fade coroutines use mBGMPlayer directly, so Init has to run before
            // them.
            mBGMPlayer = gameObject.AddComponent<AudioSource>();
            mBGMPlayer.loop = true;

            foreach (AudioClipInfo info in SEAudioClips)
            {
                info.Init(gameObject);
            }

            // SEを一つでも作ったら他のは作らないようにする
            mbSEinitialized = true;
        }
    }
    #endregion

    private void Update()
    {
    }

    #region SE
    /// <summary>
    /// SEをPlayerに渡す
    /// </summary>
    public AudioSource PlaySE(string clip, bool loop = false, bool reentry = true)
    {
        // Only the first entry whose name matches is used; the break below ends the search either
        // way.
        foreach (AudioClipInfo info in SEAudioClips)
        {
            // クリップが一致したら再生。
            if (info.Name.Equals(clip))
            {
                // The count rises on every request, even ones later refused. With reentry false,
                // the first call (count 1) may play; a second call before StopSE makes the count 2
                // and returns null.
                info.PlayRequestCount++;
                // 同時に同じSEを再生する数が多かったら弾く
                if (info.PlayRequestCount == 1 || reentry)
                {
                    // Resources読み込み済み未割り当て。ちなみにインスペクタに割り当てると、読み込み状態になる（読み込み時間が必要になる）
                    if(null == info.Clip)
                    {
                        return null;
                    }

                    // 再生できるやつがいなかったら何もしない

                    // 再生を開始したばかりの SE が存在するなら重複して再生しない
                    if (info.SEInfoList.Exists(i => i.audioSource.isPlaying == true && i.audioSource.time == 0f))
                    {
                        // A source that is playing with its position still at 0 has only just
                        // started, so a second request in the same moment is dropped instead of
                        // being stacked on top.
                        return null;
                    }

                    // A free slot is one that is not playing and sits at position 0; a paused
                    // source keeps a nonzero position and is not reused. The first free slot is
                    // started and returned; if all five are busy, null comes back.
                    foreach (SEInfo se in info.SEInfoList.FindAll(i => i.audioSource.isPlaying == false && i.audioSource.time == 0f))
                    {
                        se.audioSource.loop = loop;
                        se.audioSource.volume = SE_Volume * SEMasterVolume;
                        se.audioSource.clip = info.Clip;
                        se.audioSource.Play();
                        se.pause = false;
                        se.time = 0f;
                        return se.audioSource;
                    }
                }
                break;
            }
        }
        return null;
    }

    /// <summary>
    /// SE停止(再生数が0以下になるまで止めない)
    /// </summary>
    public void StopSE(string clip, bool StopForce = true)
    {
        foreach (AudioClipInfo info in SEAudioClips)
        {
            // クリップが一致したら停止。
            if (info.Name.Equals(clip))
            {
                // With StopForce false, a count of 3 drops to 2 and nothing stops. With the
                // default true, every slot of the clip stops whatever the count, and the count is
                // reset so it never stays negative.
                info.PlayRequestCount--;
                // 再生数が0以下になったら止める
                if (info.PlayRequestCount <= 0 || StopForce)
                {
                    info.PlayRequestCount = 0;

                    foreach (SEInfo se in info.SEInfoList)
                    {
                        // 停止させる
                        se.audioSource.Stop();
                        // Clearing pause keeps Resume from restarting sources that were stopped
                        // deliberately.
                        se.pause = false;
                    }
                }
                break;
            }
        }
        return;
    }

    /// <summary>
    /// 再生中のSE停止
    /// </summary>
    public void StopAllSE()
    {
        foreach (AudioClipInfo info in SEAudioClips)
        {
            // Resets every clip's request count, so reentry checks start fresh after a scene or
            // preset change.
            info.PlayRequestCount = 0;

            foreach (SEInfo se in info.SEInfoList)
            {
                // 停止させる
                se.audioSource.Stop();
                se.pause = false;
            }
        }
    }


    /// <summary>
    /// 再生中のSEをフェードアウトさせる
    /// </summary>
    public void FadeOutSE(string clip, float fWait, bool StopFoece = true)
    {
        foreach (AudioClipInfo info in SEAudioClips)
        {
            // クリップが一致したらフェードアウト。
            if (info.Name.Equals(clip))
            {
                info.PlayRequestCount--;
                // 再生数が0以下になったら止める
                if (info.PlayRequestCount <= 0 || StopFoece)
                {
                    info.PlayRequestCount = 0;


                    // Only sources that are currently playing fade. The wait is stored on the
                    // slot, and the coroutine reads it as its length and as an ownership mark.
                    foreach (SEInfo se in info.SEInfoList.FindAll(i => i.audioSource.isPlaying == true))
                    {
                        // 待機時間設定
                        se.time = fWait;

                        // 音を小さくする
                        StartCoroutine("FadeOutUpdate", se);
                    }
                }
                break;
            }
        }
        return;
    }

    /// <summary>
    /// フェードアウト中
    /// </summary>
    private IEnumerator FadeOutUpdate(SEInfo se)
    {
        float time = 0f;
        float source = se.audioSource.volume;
        // The length is copied so the loop can tell if a later FadeOutSE has written a different
        // wait to the same slot; when it has, this coroutine quits and leaves the newer one in
        // charge.
        float duration = se.time;

        // 指定した時間をかけて、音を小さくする
        while (duration > time)
        {
            if (se.time != duration)
            {
                yield break;
            }

            // Linear ramp from the starting level: starting at 0.25 over 2 seconds gives 0.125
            // after 1 second. A wait of 0 skips the loop and stops at once.
            se.audioSource.volume = Mathf.Lerp(source, 0f, time / se.time);
            time += Time.deltaTime;

            yield return new WaitForSeconds(Time.deltaTime);
        }

        if (se.time != duration)
        {
            yield break;
        }

        // The slot's volume stays faded after Stop; PlaySE sets it again the next time the slot is
        // used.
        se.time = 0;
        se.audioSource.Stop();

        yield return 0;
    }
    #endregion

    #region BGM
    /// <summary>
    /// BGMをPlayerに渡す
    /// </summary>
    public AudioSource PlayBGM(string clip, bool loop = true)
    {
        foreach (BGMAudioClipInfo info in BGMAudioClips)
        {
            // クリップが一致したらループ再生。
            if (info.Name.Equals(clip))
            {
                // Resources読み込み済み未割り当て。ちなみにインスペクタに割り当てると、読み込み状態になる（読み込み時間が必要になる）
                if (null == info.Clip)
                {
                    return null;
                }

                // Cancels a running music fade so it cannot keep lowering the new track; the
                // volume is then reset from the current preset and master.
                StopCoroutine("FadeOut");
                mBGMPlayer.Stop();
                mBGMPlayer.clip = info.Clip;
                mBGMPlayer.volume = BGM_Volume * BGMMasterVolume;
                mBGMPlayer.loop = loop;
                mBGMPlayer.Play();
                break;
            }
        }

        // Returns the player even when no name matched (left unchanged), but returns null when the
        // matched entry has no clip.
        return mBGMPlayer;
    }

    /// <summary>
    /// BGM停止
    /// </summary>
    public void StopBGM()
    {
        if (mBGMPlayer)
        {
            mBGMPlayer.Stop();
        }
        // Clearing the flag makes a running FadeOut break out and skip its own Stop.
        mbPlayingBGM = false;
    }

    /// <summary>
    /// BGM出力終了
    /// </summary>
    public void FadeOutBGM(float fade_time = 1.0f)
    {
        // The flag here lets FadeOut keep running and stop the track at the end. StopBGM or
        // ChangeBGMProc clear it to end the fade early.
        mbPlayingBGM = true;
        StartCoroutine("FadeOut", fade_time);
    }

    /// <summary>
    /// フェードアウト中
    /// </summary>
    private IEnumerator FadeOut(float fade_time)
    {
        float time = 0f;
        float source = mBGMPlayer.volume;
        // 指定した時間をかけて、音を小さくする
        while (fade_time > time)
        {
            if (!mbPlayingBGM)
            {
                break;
            }

            // Starting at 0.25 with fade_time 1, the level is 0.125 after about half a second.
            mBGMPlayer.volume = Mathf.Lerp(source, 0f, time / fade_time);
            time += Time.deltaTime;

            yield return new WaitForSeconds(Time.deltaTime);
        }
        // Stops only if nothing cleared the flag during the fade.
        if(mbPlayingBGM)
            mBGMPlayer.Stop();
        yield return 0;
    }
    /// <summary>
    /// 再生しているBGMを変更（フェードアウトしてから再生する）
    /// </summary>
    public void ChangeBGM(string name)
    {
        StartCoroutine("ChangeBGMProc", name);
    }

    /// <summary>
    /// BGM変更
    /// </summary>
    private IEnumerator ChangeBGMProc(string name)
    {
        float FadeTime = 0.5f;

        FadeOutBGM(FadeTime);

        // Steps wait about one frame each, so the fade may not quite have finished here. Clearing
        // the flag, and PlayBGM's StopCoroutine, keep it from stopping or quieting the new track.
        yield return new WaitForSeconds(FadeTime);
        mbPlayingBGM = false;
        PlayBGM(name);
    }

    #endregion

    #region SE再生中断
    /// <summary>
    /// Resume機能を持つ音響を中断(指定したものは中断しない)
    /// </summary>
    public void Pause(string[] clips = null)
    {
        // A null array pauses every playing effect; names in the array are left running.
        foreach (AudioClipInfo info in SEAudioClips)
        {
            // 指定したものは中断しない
            if (clips != null)
            {
                bool skip = false;
                foreach (string c in clips)
                {
                    // クリップが一致したら中断しない。
                    if (info.Name.Equals(c))
                    {
                        skip = true;
                        break;
                    }
                }
                if(skip) continue;
            }

            foreach (SEInfo se in info.SEInfoList.FindAll(i => i.audioSource.isPlaying == true))
            {
                // 再生を中断
                se.audioSource.Pause();
                // Marks the slot so Resume knows to restart it.
                se.pause = true;
            }
        }
    }

    /// <summary>
    /// Resume機能を持つ音響を中断
    /// </summary>
    public void Pause(string clip)
    {
        // Unlike PlaySE, this does not stop at the first match, so every entry with this name is
        // paused.
        foreach (AudioClipInfo info in SEAudioClips)
        {
            // クリップが一致したら一時停止。
            if (info.Name.Equals(clip))
            {
                foreach (SEInfo se in info.SEInfoList.FindAll(i => i.audioSource.isPlaying == true))
                {
                    // 再生を中断
                    se.audioSource.Pause();
                    se.pause = true;
                }
            }
        }
    }

    /// <summary>
    /// 呼び出されるとResume機能で再生されている物を強制的にすべて再生する。
    /// </summary>
    public void Resume()
    {
        foreach (AudioClipInfo info in SEAudioClips)
        {
            // Only slots paused through Pause are restarted, and their flags are cleared so a
            // second Resume does nothing.
            foreach (SEInfo se in info.SEInfoList.FindAll(i => i.pause == true))
            {
                // 再生
                se.audioSource.Play();
                se.pause = false;
            }
        }
    }
    #endregion

    #region 音量制御
    /// <summary>
    /// Applied to every slot, idle ones included: SetSEVolume(0.8) with master 0.5 sets each source
    /// to 0.4.
    /// </summary>
    public void SetSEVolume(float volume)
    {
        SE_Volume = volume;

        foreach (AudioClipInfo info in SEAudioClips)
        {
            foreach (SEInfo se in info.SEInfoList)
            {
                se.audioSource.volume = SE_Volume * SEMasterVolume;
            }
        }
    }
    public void SetBGMVolume(float volume)
    {
        BGM_Volume = volume;
        if (mBGMPlayer)
        {
            mBGMPlayer.volume = BGM_Volume * BGMMasterVolume;
        }
    }


    /// <summary>
    /// Re-applies the current preset so every slot picks up the new master.
    /// </summary>
    public void SetSEMasterVolume(float volume)
    {
        SEMasterVolume = volume;
        SetSEVolume(SE_Volume);
    }

    public void SetBGMMasterVolume(float volume)
    {
        BGMMasterVolume = volume;
        SetBGMVolume(BGM_Volume);
    }
    #endregion

    /// <summary>
    /// UI用SE再生
    /// </summary>
    public AudioSource PlaySE_UI(int se_type)
    {
        // "D3" pads to at least three digits: 7 gives "SE_007", and 1234 gives "SE_1234".
        string clip = "SE_" + se_type.ToString("D3");
        return PlaySE(clip, false, true);
    }

    /// <summary>
    /// 再生中のBGM名を返却
    /// </summary>
    public string GetPlayingBGMClip()
    {
        // Returns the clip asset's own name, not the Inspector Name. It is empty when there is no
        // player or clip, or the track has stopped.
        if( (mBGMPlayer != null)
            &&(mBGMPlayer.clip != null) 
            && (mBGMPlayer.isPlaying == true) )
        {
            return mBGMPlayer.clip.name;
        }

        return string.Empty;
    }
}
