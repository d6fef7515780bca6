/*
 * Plays one AudioSource clip under a three-state machine (STOP, PLAYING, PAUSE), adding per-id
 * settings, delays, fades, sample-based loops and anchor jumps. PlayByOrder and StopByOrder select
 * a SoundSettings entry by id and route to Play, DelayPlay, PlayFadeIn, DelayPlayFadeIn,
 * FadeOutStop or Stop from its delay and fade times. Each frame, Update advances the loop, anchor,
 * fade and delay helpers, which change the sample position, localVolume or state. VolumeUpdate
 * then writes SoundVolume × localVolume × MasterVolume to the AudioSource. FadeActor and
 * DelayActor are plain timers that the player polls. Awake must run before playback because it
 * caches the AudioSource and makes sure at least one setting exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace c05cmn
{
    /// <summary>
    /// Unity adds an AudioSource whenever this component is added, and Awake then caches it in
    /// audios.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    /// <summary>
    /// サウンドプレイヤー用基底クラス。
    /// </summary>
    public class SoundPlayerBase : SoundObject
    {		
        [TextArea]
        /// <summary>
        /// メモ
        /// 複数の音を管理したい場合に使用する。
        /// </summary>
        public string MEMO;

        // ---------------
        // インスペクタからリアルタイムで確認するためのデバッグ変数
        [SerializeField, Range(0f, 2.0f), Header("音量")]
        private float SoundVolume = 1f;
        /// <summary>
        /// Inspector mirrors of internal values, written by SetVolume, VolumeUpdate,
        /// SetAudioSourceVolume and Update respectively.
        /// </summary>
        public float __LocalVolume;
        public float __MasterVolume;
        public float __AudioSourceVolume;
        public float __AudioSourceTime;
        public bool __DebugLog;
        // ---------------

        // 音設定リスト
        [Header("設定リスト")]
        public List<SoundSettings> SettingList = new List<SoundSettings>();

        // ループ設定　---------------
        [Header("ループ設定")]
        public LoopSettings Loop = new LoopSettings();

        /// <summary>
        /// アンカージャンプを使用するか？
        /// </summary>
        [Header("アンカージャンプを使用する")]
        public bool IsAnchorJump;

        /// <summary>
        /// Read only while IsAnchorJump is set; AnchorUpdate indexes it directly, so it needs at
        /// least one entry in that case. Entries are visited in list order and wrap back to the
        /// first.
        /// </summary>
        [Header("アンカージャンプ設定")]
        public List<AnchorSettings> AnchorList = new List<AnchorSettings>();

        // 同時再生・後発優先・ランダム設定　---------------
        [Header("同時再生設定")]
        public ParallelSettings Parallel = new ParallelSettings();
        [Header("ランダム設定")]
        public RandomSettings RandomSet = new RandomSettings();

        // 処理用途で使用するメンバ
        protected SoundSettings Current = new SoundSettings();
        protected FadeActor Fade = new FadeActor();
        protected DelayActor Delay = new DelayActor();
        protected AudioSource audios;
        /// <summary>
        /// Defaults to STOP, the first enum value, so a new player counts as stopped and a pending
        /// delay also runs with state STOP.
        /// </summary>
        protected STATE state;
        /// <summary>
        /// Per-player volume, set by SetVolume from fades and resets; VolumeUpdate multiplies it
        /// in.
        /// </summary>
        protected float localVolume;
        /// <summary>
        /// Seconds played, counted in Update while PLAYING, and used to auto-stop non-looping
        /// clips.
        /// </summary>
        protected float playTimer;
        protected float delayFadeInSec;
        /// <summary>
        /// Index of the next anchor to check; waitAnchorJump blocks jumps until LoopUpdate wraps;
        /// lastSelect starts at -1 so the first random pick is never rejected as a repeat.
        /// </summary>
        private int activeAnchor;
        private bool waitAnchorJump;
        private int lastSelect = -1;

        protected enum STATE
        {
            STOP,
            PLAYING,
            PAUSE
        };

        /// <summary>
        /// Example: DelaySec 0.5 and FadeInSec 1 wait 0.5 s and then fade from 0 to 1 over 1 s;
        /// with both at 0 the clip starts at once through Play.
        /// </summary>
        public void PlayByOrder(Vector3 position, int id)
        {
            SetPosition(position);
            Setting(id);
            if (Current.DelaySec > 0)
            {
                if (Current.FadeInSec > 0)
                {
                    DelayPlayFadeIn();
                }
                else
                {
                    DelayPlay();
                }
            }
            else if (Current.FadeInSec > 0)
            {
                PlayFadeIn();
            }
            else
            {
                Play();
            }
        }
        public void PlayByOrder(Vector3 position)
        {
            // With random play on, GetRandomSelect picks the id; otherwise entry 0 is used.
            if (IsRandom())
            {
                RandomPlay(position);
            }
            else
            {
                PlayByOrder(position, 0); // この時は0で。
            }
        }
        public void StopByOrder(int id = 0)
        {
            // Setting runs first so that this id's FadeOutSec decides the path; it also replaces
            // Current, which later ResetPitch calls read.
            Setting(id);
            if (Current.FadeOutSec > 0)
            {
                FadeOutStop();
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// 音再生
        /// </summary>
        public void Play(string debugFooter = null)
        {
            // Play does nothing while PLAYING. From PAUSE it resumes either the paused clip or a
            // paused delay. From STOP it resets and starts the clip from the beginning.
            if (IsPause())
            {
                if (Delay.IsActive())
                {
                    // Pause froze the delay by setting PAUSE, and DelayUpdate skips while paused;
                    // returning to STOP lets the delay count again, and when it ends DelayUpdate
                    // calls Play from STOP.
                    state = STATE.STOP;
                    DebugLog("Delay-Resume", debugFooter);
                }
                else
                {
                    audios.Play();
                    state = STATE.PLAYING;
                    DebugLog("Pause-Play", debugFooter);
                }
            }
            else if (IsStop())
            {
                // Reset cancels any fade or delay, restores volume 1 and Current.Pitch, and
                // rewinds to sample 0 before playback starts.
                Reset();
                audios.Play();
                state = STATE.PLAYING;
                DebugLog("Play", debugFooter);
            }
        }

        /// <summary>
        /// ディレイ再生
        /// </summary>
        public void DelayPlay()
        {
            DelayPlay(Current.DelaySec);
        }

        /// <summary>
        /// Only arms the timer; state is left as it is, and DelayUpdate, which runs every frame
        /// even while stopped, calls Play when the time is up.
        /// </summary>
        public void DelayPlay(float delaySec)
        {
            Delay.Setup(delaySec);
            Delay.Start();
        }

        /// <summary>
        /// フェードイン再生
        /// </summary>
        public void PlayFadeIn()
        {
            PlayFadeIn(Current.FadeInSec);
        }

        public void PlayFadeIn(float feadSec)
        {
            if (Fade.IsActive())
            {
                Fade.Finish();
            }

            // The AudioSource is set to silence before Play starts it. Play's Reset then sets
            // localVolume to 1 without applying it, and FadeIn lowers it again to the start
            // volume, so no full-volume frame is heard.
            SetVolume(0.0f);
            VolumeUpdate();

            Play();
            FadeIn(0, 1, feadSec);
        }

        /// <summary>
        /// Same path as the one-argument overload, but the fade runs between the given volumes.
        /// </summary>
        public void PlayFadeIn(float startVolume, float targetVolume, float feadSec)
        {
            if (Fade.IsActive())
            {
                Fade.Finish();
            }

            SetVolume(0.0f);
            VolumeUpdate();

            Play();
            FadeIn(startVolume, targetVolume, feadSec);
        }

        /// <summary>
        /// ディレイ→フェードイン再生
        /// </summary>
        public void DelayPlayFadeIn()
        {
            DelayPlayFadeIn(Current.DelaySec, Current.FadeInSec);
        }

        public void DelayPlayFadeIn(float delaySec)
        {
            DelayPlayFadeIn(delaySec, Current.FadeInSec);
        }

        public void DelayPlayFadeIn(float delaySec, float fadeInsSec)
        {
            // The fade time is kept for DelayUpdate, which starts the fade-in after the delay.
            delayFadeInSec = fadeInsSec;
            // The true flag makes DelayUpdate call PlayFadeIn at the end instead of Play.
            Delay.Setup(delaySec, true);
            Delay.Start();
        }

        /// <summary>
        /// 一時停止
        /// </summary>
        public void Pause(string debugFooter = null)
        {
            // The delay check comes first, so a pending delay is frozen without touching the
            // AudioSource; a stopped player with no delay is left unchanged.
            if (IsDelay())
            {
                state = STATE.PAUSE;
                DebugLog("Delay-Pause", debugFooter);
            }
            else if (IsPlaying())
            {
                audios.Pause();
                state = STATE.PAUSE;
                DebugLog("Pause", debugFooter);
            }
            else
            {
                // 何も動作しない
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop(string debugFooter = null)
        {
            // Ignored while PAUSE, so a paused player must be resumed with Play before Stop takes
            // effect; when it does run, Reset also cancels any fade or delay.
            if (!IsPause())
            {
                audios.Stop();
                Reset();
                state = STATE.STOP;
                DebugLog("Stop", debugFooter);
            }
        }

        /// <summary>
        /// フェードイン
        /// </summary>
        public void FadeIn()
        {
            FadeIn(0, 1, Current.FadeInSec);
        }

        /// <summary>
        /// Any running fade is ended first. localVolume jumps to the start value, and the fade then
        /// advances only while PLAYING, because FadeUpdate runs inside Update's IsPlaying block.
        /// </summary>
        public void FadeIn(float startVolume, float targetVolume, float feadSec)
        {
            if (Fade.IsActive())
            {
                Fade.Finish();
            }

            SetVolume(startVolume);
            Fade.Setup(startVolume, targetVolume, feadSec);
            Fade.Start();
        }

        /// <summary>
        /// ここまで来たらフェードアウト
        /// </summary>
        public void FadeOut()
        {
            // Fades from the current localVolume to 0 but keeps playing; compare FadeOutStop,
            // which stops at the end.
            FadeOut(GetVolume(), 0, Current.FadeOutSec);
        }

        public void FadeOut(float startVolume, float targetVolume, float feadSec)
        {
            if (Fade.IsActive())
            {
                Fade.Finish();
            }

            Fade.Setup(startVolume, targetVolume, feadSec);
            Fade.Start();
        }

        /// <summary>
        /// ここまで来たらフェードアウトして停止
        /// </summary>
        public void FadeOutStop()
        {
            FadeOutStop(Current.FadeOutSec);
        }

        public void FadeOutStop(float feadSec)
        {
            FadeOutStop(GetVolume(), 0, feadSec);
        }

        public void FadeOutStop(float startVolume, float targetVolume, float feadSec)
        {
            if (Fade.IsActive())
            {
                Fade.Finish();
            }

            // The true flag makes FadeUpdate call Stop once the fade reaches its target.
            Fade.Setup(startVolume, targetVolume, feadSec, true);
            Fade.Start();
        }

        /// <summary>
        /// ボリューム・ピッチ・音を再生する時間をリセットする
        /// </summary>
        public void Reset()
        {
            // Called by Awake, by Play when starting from STOP, and by PlayOneShot, so each of
            // these clears pending fades, delays and anchor progress.
            ResetVolume();
            // Uses Current.Pitch, so Setting must run before Reset for a new id's pitch to apply.
            ResetPitch();
            ResetTimeSamples();

            // それぞれの処理も停止する
            Fade.Finish();
            Delay.Finish();
            InitAnchor();

            // Restarts the count that Update compares with the clip length for auto-stop.
            playTimer = 0;
        }

        /// <summary>
        /// 音量をもとに戻す
        /// </summary>
        public void ResetVolume()
        {
            SetVolume(1.0f);
        }
        /// <summary>
        /// 再生位置を初期位置からにする
        /// </summary>
        public void ResetTimeSamples()
        {
            if (audios != null)
            {
                audios.timeSamples = 0;
            }
        }

        /// <summary>
        /// playerとして管理している音量を取得する
        /// </summary>
        /// <returns></returns>
        public float GetAudioSourceVolume()
        {
            // The value last written by VolumeUpdate, already scaled by SoundVolume and
            // MasterVolume, unlike GetVolume, which returns only the local factor.
            return audios.volume;
        }

        public float GetVolume()
        {
            return localVolume;
        }

        public void SetVolume(float volume)
        {
            // Only stores the value; the AudioSource picks it up at the next VolumeUpdate, which
            // Update runs every frame.
            __LocalVolume = localVolume = volume;
        }

        /// <summary>
        /// 再生速度を取得
        /// </summary>
        /// <returns></returns>
        public float GetPitch()
        {
            return audios.pitch;
        }

        /// <summary>
        /// 再生速度を変更する
        /// </summary>
        /// <param name="pitch"></param>
        public void SetPitch(float pitch)
        {
            // Unity's implicit bool check, false for a null or destroyed component.
            if (audios)
            {
                audios.pitch = pitch;
            }
        }

        /// <summary>
        /// 再生速度をもとに戻す
        /// </summary>
        public void ResetPitch()
        {
            SetPitch(Current.Pitch);
        }

        /// <summary>
        /// 再生位置を設定したポジションにする。
        /// </summary>
        /// <returns></returns>
        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// 再生中かどうかを判定する。
        /// 
        /// Pauseの場合は再生中ではなくなる。
        /// </summary>
        /// <returns></returns>
        public bool IsPlaying()
        {
            // A player waiting on a delay is not PLAYING; its state stays STOP until Play runs.
            return (state == STATE.PLAYING);
        }

        /// <summary>
        /// ポーズ判定
        /// </summary>
        /// <returns></returns>
        public bool IsPause()
        {
            return (state == STATE.PAUSE);
        }

        /// <summary>
        /// 停止中判定
        /// </summary>
        /// <returns></returns>
        public bool IsStop()
        {
            return (state == STATE.STOP);
        }

        /// <summary>
        /// フェード中判定
        /// </summary>
        /// <returns></returns>
        public bool IsFade()
        {
            return Fade.IsActive();
        }

        /// <summary>
        /// ディレイ中判定
        /// </summary>
        /// <returns></returns>
        public bool IsDelay()
        {
            return Delay.IsActive();
        }

        /// <summary>
        /// 再生も処理中のフェードやディレイが無いかどうか
        /// </summary>
        public bool IsFree()
        {
            // A player waiting on a delay or a fade is not free even though its state is STOP.
            return IsStop() && (!Fade.IsActive()) && (!Delay.IsActive());
        }

        /// <summary>
        /// 後発優先かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsPreferenceLater()
        {
            return Parallel.Type.Equals(ParallelSettings.Types.後発優先);
        }
        /// <summary>
        /// 単発かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsSingle()
        {
            return Parallel.Type.Equals(ParallelSettings.Types.単発);
        }
        /// <summary>
        /// 平行再生かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsParallel()
        {
            // True for both 後発優先 and 平行再生, meaning any type other than 単発.
            return !Parallel.Type.Equals(ParallelSettings.Types.単発);
        }

        /// <summary>
        /// ランダム再生かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsRandom()
        {
            return RandomSet.IsRandom;
        }

        /// <summary>
        /// 間隔取得
        /// </summary>
        /// <returns></returns>
        public float GetInterval()
        {
            return Parallel.IntervalSec;
        }

        public void Setting(int id)
        {
            // Out-of-range ids are clamped, e.g. id 5 with 3 entries uses entry 2 and -1 uses
            // entry 0. This relies on InitSetting having made the list non-empty.
            Current = SettingList[Mathf.Clamp(id, 0, SettingList.Count - 1)];
        }

        public void RandomPlay(Vector3 position)
        {
            int id = GetRandomSelect();
            PlayByOrder(position, id);
        }

        public int GetRandomSelect()
        {
            // With an empty list, id 0 is returned and recorded as the last pick.
            int id = 0;
            if (SettingList.Count > 0)
            {
                // With only one setting there is nothing else to pick, so smart random is not
                // applied.
                do
                {
                    // The integer Random.Range excludes its maximum, giving 0 to Count-1. For
                    // example, with 3 entries and a last pick of 1, a draw of 1 is rerolled.
                    id = Random.Range(0, SettingList.Count);
                } while (RandomSet.IsSmartRandom && SettingList.Count > 1 && id == lastSelect);
            }
            lastSelect = id;

            return id;
        }

        /// <summary>
        /// 後発優先設定のフェードアウト時間で自身を停止するイメージ
        /// </summary>
        public void LaterFadeOutStop()
        {
            // Uses the parallel settings' fade time of 0 to 1 s instead of Current.FadeOutSec.
            FadeOutStop(Parallel.LaterFeadOutSec);
        }

        public void PlayOneShot(Vector3 position, int id = 0)
        {
            // Skipped entirely when MasterVolume is 0. PlayOneShot layers the clip without
            // changing state, so Update's timers, fades and auto-stop do not track it, although
            // Reset still cancels the main playback's fades and delays and rewinds it.
            if (MasterVolume > 0.0f)
            {
                Setting(id);
                Reset();
                SetPosition(position);
                // Applies the reset local volume of 1 before the one-shot starts.
                VolumeUpdate();
                audios.PlayOneShot(audios.clip);
            }
        }

        public AudioSource Audio
        {
            get
            {
                return audios;
            }
        }

        public float AudioLength
        {
            get
            {
                return audios.clip.length;
            }
        }

        public float AudioSample
        {
            get
            {
                return audios.clip.samples;
            }
        }

        /// <summary>
        /// Setting this moves the AudioSource only; playTimer is not changed, so auto-stop still
        /// counts from the earlier time. AudioPlaySample behaves the same way.
        /// </summary>
        public float AudioPlayTime
        {
            get
            {
                return audios.time;
            }
            set
            {
                audios.time = value;
            }
        }

        public int AudioPlaySample
        {
            get
            {
                return audios.timeSamples;
            }
            set
            {
                audios.timeSamples = value;
            }
        }

        /// <summary>
        /// 使用するオーディオソースの音量を設定する
        /// </summary>
        /// <param name="volume"></param>
        protected virtual void SetAudioSourceVolume(float volume)
        {
            __AudioSourceVolume = audios.volume = volume * MasterVolume;
        }

        /// <summary>
        /// ボリュームの更新
        /// </summary>
        protected virtual void VolumeUpdate()
        {
            // Example: SoundVolume 0.8, localVolume 0.5 and MasterVolume 0.5 give an AudioSource
            // volume of 0.2.
            SetAudioSourceVolume(SoundVolume * localVolume);
            __MasterVolume = MasterVolume;
        }

        /// <summary>
        /// 初期化時に設定がなければ状態を設定しておく
        /// </summary>
        protected virtual void InitSetting()
        {
            // Ensures Setting and Current always have an entry to use, with a default pitch of 1.
            if (SettingList.Count == 0)
            {
                SoundSettings _setting = new SoundSettings();
                _setting.Pitch = 1.0f;
                SettingList.Add(_setting);
            }
        }

        /// <summary>
        /// 一番最初のフレーム更新前
        /// </summary>
        protected virtual void Awake()
        {
            audios = this.GetComponent<AudioSource>();
            if (audios.Equals(null))
            {
                Debug.LogError("ERROR! [" + name + "] is NOT AudioSource !");
            }
            // InitSetting must come before Setting(0), and Setting before Reset, because Reset
            // takes the pitch from Current.
            InitSetting();
            Setting(0);
            Reset();
        }

        /// <summary>
        /// 再生前（Resetで対応できない処理に！）
        /// </summary>
        protected virtual void Start()
        {
        }

        /// <summary>
        /// フレーム更新
        /// </summary>
        protected virtual void Update()
        {
            // Loop, anchor, auto-stop and fade steps run only while PLAYING; DelayUpdate and
            // VolumeUpdate run every frame, so delays count down and volume changes apply in any
            // state.
            if (IsPlaying())
            {
                // デバッグ用にインスペクタから確認できるようにする。
                __AudioSourceTime = audios.time;

                // Anchors are checked before the loop, so a loop wrap in the same frame re-enables
                // anchors for the next pass.
                if (IsAnchorJump)
                {
                    AnchorUpdate();
                }
                // Loop settings bypass the auto-stop. Otherwise, for example, a 2 s clip at pitch
                // 2 stops once playTimer reaches 1 s.
                if (Loop.IsLoop)
                {
                    LoopUpdate();
                }
                else if (!audios.loop && playTimer * audios.pitch >= audios.clip.length)
                {
                    // 再生時間をピッチと考慮して経過時間から計算を行い、
                    // クリップの長さを超えた場合は、ループ設定が無いかつ、Unity側のループ無しの場合なら停止する。
                    Stop("AutoStop");
                }
                playTimer += Time.deltaTime;

                FadeUpdate();
            }
            DelayUpdate();

            VolumeUpdate();
        }

        /// <summary>
        /// ループ用更新
        /// </summary>
        protected virtual void LoopUpdate()
        {
            // Once playback passes the end of the loop region, it moves back by one loop length.
            // Example: with IntroSamples 44100 and LoopSamples 88200, a position of 132400 becomes
            // 44200.
            if (audios.timeSamples > Loop.IntroSamples + Loop.LoopSamples)
            {
                audios.timeSamples -= Loop.LoopSamples;

                // A wrap starts a new pass, so anchors that were held back can trigger again.
                waitAnchorJump = false;
            }
        }

        /// <summary>
        /// アンカー用更新
        /// </summary>
        protected virtual void AnchorUpdate()
        {
            if (waitAnchorJump)
            {
                return;
            }
            // The jump fires on the first frame whose position is strictly past the trigger, so an
            // overshoot of up to one frame's samples is carried into the jump.
            if (audios.timeSamples > AnchorList[activeAnchor].JumpTriggerSamples)
            {
                // The sample position playback lands on after this jump.
                int _nextTriggerSamples = AnchorList[activeAnchor].JumpTriggerSamples + AnchorList[activeAnchor].JumpSamples;

                audios.timeSamples += AnchorList[activeAnchor].JumpSamples;
                // Converts the skipped samples to playing seconds so the auto-stop timer stays in
                // step, e.g. 44100 samples at 44100 Hz add 1 second at pitch 1 and 0.5 at pitch 2.
                playTimer += ((float)AnchorList[activeAnchor].JumpSamples / audios.clip.frequency) / audios.pitch;

                activeAnchor++;
                if (activeAnchor >= AnchorList.Count)
                {
                    activeAnchor = 0;
                }

                // Example: anchors (1000, +500) and (3000, +200). Passing 1000 lands at 1500, and
                // 3000 is not below 1500, so anchor 1 stays live. Passing 3000 lands at 3200 and
                // wraps to anchor 0, whose trigger of 1000 is behind, so jumps wait until the loop
                // wraps.
                if (AnchorList[activeAnchor].JumpTriggerSamples < _nextTriggerSamples)
                {
                    // 次の条件になった段階に再生が済んでいるので、再度この場所にはジャンプしない
                    waitAnchorJump = true;
                }
            }
        }

        protected virtual void InitAnchor()
        {
            // Called from Reset, so every fresh Play restarts at the first anchor.
            activeAnchor = 0;
            waitAnchorJump = false;
        }

        /// <summary>
        /// フェード用更新
        /// </summary>
        protected virtual void FadeUpdate()
        {
            // Fade.Update moves its volume toward the target, and SetVolume passes it on for
            // VolumeUpdate to apply this frame.
            if (Fade.IsActive())
            {
                Fade.Update();
                SetVolume(Fade.GetVolume());

                if (Fade.IsEnd())
                {
                    if (Fade.IsNextStop())
                    {
                        // Stop's Reset also finishes the fade and restores volume 1, after the
                        // fade has already taken the sound to its target.
                        Stop("FadeOutStop");
                    }

                    // While a delay is pending, the ended fade stays active so DelayUpdate can
                    // read its volume as the start of the delayed fade-in.
                    if (!Delay.IsActive())
                    {
                        Fade.Finish();
                    }
                }
            }
        }

        /// <summary>
        /// ディレイ用更新
        /// </summary>
        protected virtual void DelayUpdate()
        {
            // A paused delay neither counts nor fires.
            if ((!IsPause()) && Delay.IsActive())
            {
                Delay.Update();
                if (Delay.IsEnd())
                {
                    if (Delay.IsNextFadeIn())
                    {
                        // Fades in from the volume of a fade still under way, so a delayed fade-in
                        // resumes from wherever it left off; else from zero.
                        PlayFadeIn(Fade.IsActive() ? Fade.GetVolume() : 0.0f, 1.0f, delayFadeInSec);
                    }
                    else
                    {
                        Play();
                    }
                    // Play from STOP already finishes the delay through Reset; this call also
                    // covers the case where Play did nothing because the player was already
                    // PLAYING.
                    Delay.Finish();
                }
            }
        }

        /// <summary>
        /// デバッグログ
        /// </summary>
        protected virtual void DebugLog(string header, string footer = null)
        {
        }

        /// <summary>
        /// 設定領域
        /// </summary>
        [System.Serializable]
        public class SoundSettings
        {
            [Header("フェードイン秒数")]
            public float FadeInSec;

            [Header("フェードアウト秒数")]
            public float FadeOutSec;

            [Header("ディレイ再生時間")]
            public float DelaySec;

            /// <summary>
            /// Copied to the AudioSource by ResetPitch, which Reset calls.
            /// </summary>
            [Header("ピッチ")]
            [Range(-1.0f, 3f)]
            public float Pitch = 1f;
        }

        /// <summary>
        /// ループ設定
        /// </summary>
        [System.Serializable]
        public class LoopSettings
        {
            [Header("ループ有効")]
            public bool IsLoop = false;

            /// <summary>
            /// Counts are in clip samples, the same unit as AudioSource.timeSamples.
            /// </summary>
            [Header("イントロ部サンプル数")]
            public int IntroSamples = 0;

            [Header("ループ部サンプル数")]
            public int LoopSamples = 0;
        }

        /// <summary>
        /// アンカージャンプ設定
        /// </summary>
        [System.Serializable]
        public class AnchorSettings
        {
            [Header("ジャンプのトリガーとなる位置(samples)")]
            public int JumpTriggerSamples;

            [Header("ジャンプする長さ(samples)")]
            public int JumpSamples;
        }

        /// <summary>
        /// 同時再生した場合の設定項目
        /// </summary>
        [System.Serializable]
        public class ParallelSettings
        {
            public enum Types
            {
                単発,
                後発優先,
                平行再生
            }

            [Header("種別")]
            public Types Type;

            [Header("[後発優先時]フェードアウト秒(0～1秒)"), Range(0f, 1f)]
            public float LaterFeadOutSec;

            [Header("再生可能になるまでの待機秒数(0～1秒)"), Range(0f, 1f)]
            public float IntervalSec;
        }

        /// <summary>
        /// ランダム設定項目
        /// </summary>
        [System.Serializable]
        public class RandomSettings
        {
            [Header("ランダム再生有効")]
            public bool IsRandom;

            /// <summary>
            /// Only has an effect when SettingList holds more than one entry.
            /// </summary>
            [Header("同じ音を繰り返し再生させない")]
            public bool IsSmartRandom = true;
        }

        /// <summary>
        /// 音量フェード処理クラス。
        /// </summary>
        [System.Serializable]
        protected class FadeActor
        {
            /// <summary>
            /// Volume is the fade's output; isActive is set by Start and cleared by Finish, and
            /// isEnd is set by Update once the time is up.
            /// </summary>
            private float Volume;
            private float StartVolume;
            private float TargetVolume;
            private float FadeTime;

            private float Timer;

            private bool isActive;
            private bool isEnd;
            private bool isNextStop;

            public float GetVolume()
            {
                return Volume;
            }

            /// <summary>
            /// Rewinds the timer and clears isEnd but leaves isActive unchanged; Start must follow
            /// to begin the fade.
            /// </summary>
            public void Setup(float start, float target, float time, bool nextStop = false)
            {
                StartVolume = start;
                TargetVolume = target;
                FadeTime = time;

                Timer = 0;

                isEnd = false;
                isNextStop = nextStop;
            }
            public void SetupDelay(float start, float target, float time, bool nextStop = false)
            {
                StartVolume = start;
                TargetVolume = target;
                FadeTime = time;

                isNextStop = nextStop;
            }

            public void Start()
            {
                Volume = StartVolume;
                isActive = true;
            }

            public void Finish()
            {
                // Jumps straight to the target, so a fade cut short leaves its end value behind.
                Volume = TargetVolume;
                isActive = false;
            }

            public void Update()
            {
                // Volume is computed before Timer advances, so it lags by one frame. For example,
                // at 0.5 s of a 1 s fade from 0 to 1 it gives 0.5. A FadeTime of 0 ends on the
                // first Update.
                if (Timer < FadeTime)
                {
                    Volume = Mathf.Lerp(StartVolume, TargetVolume, Timer / FadeTime);
                    Timer += Time.deltaTime;
                }
                else
                {
                    Volume = TargetVolume;
                    isEnd = true;
                }
            }

            public bool IsActive()
            {
                return this.isActive;
            }

            public bool IsEnd()
            {
                return this.isEnd;
            }

            public bool IsNextStop()
            {
                return this.isNextStop;
            }
        }

        /// <summary>
        /// ディレイ処理クラス。
        /// </summary>
        [System.Serializable]
        protected class DelayActor
        {
            private float DelayTime;

            private float Timer;

            private bool isActive;
            private bool isEnd;
            private bool isNextFadeIn;

            /// <summary>
            /// Rewinds the timer and clears isEnd; the delay counts only after Start.
            /// </summary>
            public void Setup(float time, bool nextFeadIn = false)
            {
                Timer = 0f;
                DelayTime = time;
                isEnd = false;
                isNextFadeIn = nextFeadIn;
            }

            public void Start()
            {
                isActive = true;
            }

            public void Finish()
            {
                // Clearing isEnd here keeps the next Setup/Start run from reporting an end
                // immediately.
                isActive = false;
                isEnd = false;
            }

            public void Update()
            {
                // The end is reported on the first Update after Timer reaches DelayTime, so a
                // delay of 0 ends on the first Update.
                if (Timer < DelayTime)
                {
                    Timer += Time.deltaTime;
                }
                else
                {
                    isEnd = true;
                }
            }

            public bool IsActive()
            {
                return this.isActive;
            }

            public bool IsEnd()
            {
                return this.isEnd;
            }

            public bool IsNextFadeIn()
            {
                return this.isNextFadeIn;
            }
        }
    }
}
