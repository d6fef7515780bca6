/*
 * Routes playback requests, addressed by sound name or by integer handle, to SoundPlayerBase
 * components below this object. Awake fills the tables: each player is stored by GameObject name,
 * by a sequential id, and as the template of a ParallelList pool, and groups are stored by name;
 * Setup runs last, once the tables are full. Players flagged parallel are played through their
 * pool, which clones the template on demand and gates replays by the template's interval.
 * Name-based calls reach only the registered player or its pool, while the bulk stop, reset and
 * fade methods walk the id table, which also holds the pooled clones. MasterVolume folds the two
 * mute flags into the volume other sound objects read.
 */
using UnityEngine;
using System.Collections.Generic;

namespace c05cmn
{
    /// <summary>
    /// サウンドコントローラーベースクラス.
    /// </summary>
    public class SoundControllerBase : SoundObject
    {
        /// <summary>
        /// Public user mute; while set, MasterVolume reports 0 whatever masterVolume holds.
        /// </summary>
        [Header("サウンド全消音")] public bool Mute = false;
        /// <summary>
        /// Set only through _SetAdminMute, and checked before Mute, so it silences output even when
        /// Mute is false.
        /// </summary>
        [SerializeField] [Header("システムミュート")] private bool systemMute = false;

        /// <summary>
        /// Next handle id to hand out; it starts at 0 and goes up by one per AddSoundPlayerHandle
        /// call, so ids are not reused while this object lives.
        /// </summary>
        private int idCounter = 0;
        /// <summary>
        /// Read only through MasterVolume, which returns it unchanged when neither mute flag is
        /// set.
        /// </summary>
        [SerializeField] [Header("サウンド全体音量")] [Range(0.0f, 1.0f)] private float masterVolume = 1.0f;

        /// <summary>
        /// Effective controller volume: systemMute wins, then Mute, else masterVolume. Example:
        /// masterVolume 0.8 with both flags false gives 0.8; setting either flag gives 0.
        /// </summary>
        public override float MasterVolume
        {
            get
            {
                if (systemMute)
                {
                    return 0.0f;
                }
                else
                {
                    return Mute ? 0.0f : masterVolume;
                }
            }
        }

        #region プレイヤー
        /// <summary>
        /// プレイヤー管理テーブル.
        /// </summary>
        protected Dictionary<string, SoundPlayerBase> SoundTable = new Dictionary<string, SoundPlayerBase>();
        /// <summary>
        /// プレイヤーハンドルテーブル.
        /// </summary>
        protected Dictionary<int, SoundPlayerBase> SoundHandleTable = new Dictionary<int, SoundPlayerBase>();
        /// <summary>
        /// 同時再生対応テーブル.
        /// </summary>
        protected Dictionary<string, ParallelList> ParallelTable = new Dictionary<string, ParallelList>();
        #endregion

        #region バスグループ
        /// <summary>
        /// バスグループ.
        /// </summary>
        protected Dictionary<string, SoundGroupBase> BassGroupTable = new Dictionary<string, SoundGroupBase>();

        #endregion

        #region 外部参照用クラス.
        /// <summary>
        /// プレイヤーハンドルクラス.
        /// </summary>
        public class Handle
        {
            /// <summary>
            /// Key into SoundHandleTable, copied from the player's id when the handle is made; a
            /// handle from a pooled play names that clone, not the template.
            /// </summary>
            public readonly int ID;

            /// <summary>
            /// ハンドル身に一意のID割り振り.
            /// </summary>
            /// <param name="id"></param>
            public Handle(int id)
            {
                ID = id;
            }
        }

        /// <summary>
        /// 同時再生が許可されているエフェクト群管理クラス.
        /// </summary>
        protected class ParallelList
        {
            /// <summary>
            /// The list capacity of 10 is only an initial size; the pool grows past it when no copy
            /// is free. The controller is kept so new clones can be parented under it and given
            /// handle ids.
            /// </summary>
            public ParallelList(SoundPlayerBase original, SoundControllerBase controller)
            {
                Original = original;
                soundList = new List<SoundPlayerBase>(10);
                Controller = controller;
            }

            /// <summary>
            /// Returns null when the template's interval has not passed since the last play through
            /// this pool. Otherwise it takes a free or new copy, plays it with the caller's order
            /// id and records it as the latest copy.
            /// </summary>
            public SoundPlayerBase Play(Vector3 position, int id)
            {
                if (IntervalClear())
                {
                    var player = Pop();
                    if (player)
                    {
                        player.PlayByOrder(position, id);
                        Backup(player);
                        return player;
                    }
                }

                return null;
            }

            /// <summary>
            /// When the template is random, the random selection index is passed to PlayByOrder in
            /// the order-id position; otherwise 0 is passed.
            /// </summary>
            public SoundPlayerBase Play(Vector3 position)
            {
                if (IntervalClear())
                {
                    var player = Pop();
                    if (player)
                    {
                        int no = 0;
                        if (Original.IsRandom())
                        {
                            no = Original.GetRandomSelect();
                        }

                        player.PlayByOrder(position, no);
                        Backup(player);
                        return player;
                    }
                }

                return null;
            }

            /// <summary>
            /// 全て停止.
            /// </summary>
            public void AllStop(int id = 0)
            {
                // Reaches only the pooled copies; the template player itself is not in soundList
                // and is not stopped here.
                foreach (var x in soundList)
                {
                    x.StopByOrder(id);
                }
            }

            /// <summary>
            /// ステートリセット.
            /// </summary>
            public void AllReset()
            {
                // Like AllStop, this touches only pooled copies, not the template.
                foreach (var x in soundList)
                {
                    x.Reset();
                }
            }

            /// <summary>
            /// SE音量.
            /// </summary>
            /// <param name="volume"></param>
            public void AllSeVolume(float volume)
            {
                // Applies the volume to copies that exist now; a copy cloned later is not touched
                // by this call.
                foreach (var x in soundList)
                {
                    x.SetVolume(volume);
                }
            }

            /// <summary>
            /// Counts pooled copies reporting IsPlaying; an empty pool gives 0.
            /// </summary>
            public int PlayingCount()
            {
                int count = 0;
                foreach (var x in soundList)
                {
                    if (x.IsPlaying())
                    {
                        ++count;
                    }
                }

                return count;
            }

            /// <summary>
            /// POP.
            /// </summary>
            /// <returns></returns>
            public SoundPlayerBase Pop()
            {
                // Reuses the first copy in list order that reports IsFree, and clones the template
                // only when none is free.
                SoundPlayerBase player = PopFree();
                if (player == null)
                {
                    // A new clone is parented under the controller and registered for a handle id,
                    // so the bulk methods that walk SoundHandleTable reach it; it is never removed
                    // from soundList, so the pool only grows.
                    player = Instantiate(Original) as SoundPlayerBase;
                    player.transform.parent = Controller.transform;
                    Controller.AddSoundPlayerHandle(player);
                    soundList.Add(player);
                }
                return player;
            }

            /// <summary>
            /// 空きプレイヤーをPop.
            /// </summary>
            /// <returns></returns>
            private SoundPlayerBase PopFree()
            {
                // Linear scan in insertion order; returns null for an empty pool or when every
                // copy is busy.
                foreach (var x in soundList)
                {
                    if (x.IsFree())
                    {
                        return x;
                    }
                }

                return null;
            }

            private SoundControllerBase Controller;
            private SoundPlayerBase Original;
            private List<SoundPlayerBase> soundList;

            // 最後に利用したSE.
            private SoundPlayerBase lastPlayer;
            /// <summary>
            /// Starting at -1 lets the first play pass whenever the interval is at most Time.time +
            /// 1. Example: at Time.time 0 an interval of 0.5 passes (0.5 &lt;= 1), while an
            /// interval of 2 is refused until Time.time reaches 1.
            /// </summary>
            private float lastPlayTime = -1.0f;

            /// <summary>
            /// 再生可能なインターバルかを返す.
            /// </summary>
            /// <returns></returns>
            private bool IntervalClear() { return Original.GetInterval() <= (Time.time - lastPlayTime); }

            /// <summary>
            /// 次回再生用に記録しておく
            /// </summary>
            /// <param name="sound"></param>
            private void Backup(SoundPlayerBase sound)
            {
                // With the later-preferred setting, a previous copy that is a different instance
                // and still playing is faded out via LaterFadeOutStop, so the newest sound takes
                // over; reusing the same copy triggers no fade.
                if (Original.IsPreferenceLater())
                {
                    if (lastPlayer != null)
                    {
                        if (!lastPlayer.Equals(sound))
                        {
                            if (lastPlayer.IsPlaying())
                            {
                                lastPlayer.LaterFadeOutStop();
                            }
                        }
                    }
                }
                // These fields are updated only after a successful play, so a refused play does
                // not restart the interval.
                lastPlayer = sound;
                lastPlayTime = Time.time;
            }
        }

        #endregion
        
        /// <summary>
        /// 再帰的にコンポーネント付与.
        /// </summary>
        public void AddComponentInChildren()
        {
            // Visits only the direct children; SetComponent recurses below them, and the
            // controller's own GameObject is not changed.
            foreach (Transform x in transform)
            {
                SetComponent(x);
            }
        }

        /// <summary>
        /// 再帰的にセットコンポーネント.
        /// </summary>
        /// <param name="child"></param>
        protected void SetComponent(Transform child)
        {
            // An object with an AudioSource becomes a player leaf: its volume is zeroed and
            // play-on-awake is turned off before a player component is ensured. Any other object
            // becomes a group and is searched further.
            var a = child.gameObject.GetComponent<AudioSource>();
            if (a != null)
            {
                a.volume = 0.0f;
                a.playOnAwake = false;
                SoundPlayerBase sp = child.gameObject.GetComponent<SoundPlayerBase>();
                if (sp == null)
                {
                    // Adds the component by its type name string, and only when no SoundPlayerBase
                    // is already present.
                    child.gameObject.AddComponent("SoundPlayer");
                }
            }
            else
            {
                SoundGroupBase sg = child.gameObject.GetComponent<SoundGroupBase>();
                if (sg == null)
                {
                    child.gameObject.AddComponent("SoundGroup");
                }

                // Recursion continues only through group objects; children of an AudioSource
                // object are not visited.
                foreach (Transform x in child.transform)
                {
                    SetComponent(x);
                }
            }
        }

        #region PublicMethod
        /// <summary>
        /// 指令付き再生.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Handle PlayByOrder(string name, Vector3 position)
        {
            // Parallel players go through their pool and may return null when refused by the
            // interval; any other player is played in place, and the handle carries its own id. An
            // unknown name returns null.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                // SEか.
                if (player.IsParallel())
                {
                    return PlayParallel(name, position);
                }
                else
                {
                    player.PlayByOrder(position);
                    return new Handle(player.id);
                }
            }

            return null;
        }
        /// <summary>
        /// 指令付き再生.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Handle PlayByOrder(string name)
        {
            // Same as the positional overload, with the position fixed at Vector3.zero.
            return PlayByOrder(name, Vector3.zero);
        }

        /// <summary>
        /// 指令付き再生.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="id">指令は.</param>
        /// <returns></returns>
        public Handle PlayByOrder(string name, Vector3 position, int id)
        {
            // Same routing as the two-argument overload, but the caller's order id goes to both
            // the pool and the direct player.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                // SEか.
                if (player.IsParallel())
                {
                    return PlayParallel(name, position, id);
                }
                else
                {
                    player.PlayByOrder(position, id);
                    return new Handle(player.id);
                }
            }

            return null;
        }

        /// <summary>
        /// 指令付き再生.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="id">指令ID.</param>
        /// <returns></returns>
        public Handle PlayByOrder(string name, int id)
        {
            // Delegates with Vector3.zero as the position.
            return PlayByOrder(name, Vector3.zero, id);
        }

        /// <summary>
        /// 指令付き停止.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="id">指令ID.</param>
        public void StopByOrder(string name, int id = 0)
        {
            // For a parallel sound, every pooled copy receives the stop order while the template
            // is left alone; otherwise the registered player itself is stopped.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                // SEか.
                if (player.IsParallel())
                {
                    ParallelList pl = null;
                    if (OutParallelList(name, ref pl))
                    {
                        pl.AllStop(id);
                    }
                }
                else
                {
                    player.StopByOrder(id);
                }
            }
        }

        /// <summary>
        /// 指令付き停止.
        /// </summary>
        /// <param name="handle">サウンドハンドル.</param>
        /// <param name="id">指令ID.</param>
        public void StopByOrder(Handle handle, int id = 0)
        {
            // Stops only the single player the handle names, so a handle from a pooled play stops
            // just that copy.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                player.StopByOrder(id);
            }
        }

        /// <summary>
        /// 再生.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        public Handle Play(string name)
        {
            // Ignores the parallel flag and plays the registered player directly, without Reset or
            // a position change.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.Play();
                return new Handle(player.id);
            }

            return null;
        }

        /// <summary>
        /// 再生.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="position">ポジション</param>
        public Handle Play(string name, Vector3 position, bool playingIgnore = false)
        {
            // With playingIgnore set, a player already sounding is left as is and null is
            // returned; otherwise the player is Reset, moved and started.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                // 再生中
                if (playingIgnore && player.IsPlaying())
                {
                    return null;
                }

                player.Reset();
                player.SetPosition(position);
                player.Play();
                return new Handle(player.id);
            }

            return null;
        }

        /// <summary>
        /// 再生.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="position">ポジション</param>
        public Handle PlaySetVolume(string name, Vector3 position, float volume, bool playingIgnore = false)
        {
            // Unlike Play with a position, this path does not Reset the player before applying the
            // volume and starting it.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                // 再生中
                if (playingIgnore && player.IsPlaying())
                {
                    return null;
                }

                player.SetVolume(volume);
                player.SetPosition(position);
                player.Play();
                return new Handle(player.id);
            }

            return null;
        }

        /// <summary>
        /// 再生.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="position">ポジション</param>
        public Handle PlaySetPitch(string name, Vector3 position, float pitch, bool playingIgnore = false)
        {
            // As with PlaySetVolume, there is no Reset; only the pitch and position are changed
            // before Play.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                // 再生中
                if (playingIgnore && player.IsPlaying())
                {
                    return null;
                }

                player.SetPitch(pitch);
                player.SetPosition(position);
                player.Play();
                return new Handle(player.id);
            }

            return null;
        }

        /// <summary>
        /// 再生.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="position">ポジション</param>
        public void PlayRestart(string name, Vector3 position)
        {
            // Same Reset, position and Play steps as Play with a position, but it has no
            // playingIgnore check and returns no handle.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.Reset();
                player.SetPosition(position);
                player.Play();
            }
        }

        /// <summary>
        /// フェードインで再生.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="position">ポジション</param>
        public Handle PlayFadeIn(string name, Vector3 position, bool playingIgnore = false)
        {
            // The player is started before FadeIn is called, and it is not Reset first.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                // 再生中
                if (playingIgnore && player.IsPlaying())
                {
                    return null;
                }


                player.SetPosition(position);
                player.Play();
                player.FadeIn();
                return new Handle(player.id);
            }
            return null;
        }

        /// <summary>
        /// ブレンド再生.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="position"></param>
        public Handle PlayParallel(string name, Vector3 position)
        {
            // The pool is looked up by name alone, and Awake makes a pool for every player, so
            // this also works for players not flagged parallel.
            ParallelList pl = null;
            if (OutParallelList(name, ref pl))
            {
                 SoundPlayerBase sp = pl.Play(position);
                if (sp != null)
                {
                    return new Handle(sp.id);
                }
            }

            return null;
        }

        /// <summary>
        /// 優先度付きブレンド再生.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="position"></param>
        /// <param name="id"></param>
        /// <returns>ユニークID</returns>
        public Handle PlayParallel(string name, Vector3 position, int id)
        {
            // Returns the handle of the pooled copy used, or null when the name is unknown or the
            // interval refuses the play.
            ParallelList pl = null;
            if (OutParallelList(name, ref pl))
            {
                SoundPlayerBase sp = pl.Play(position, id);
                if (sp != null)
                {
                    return new Handle(sp.id);
                }
            }

            return null;
        }

        /// <summary>
        /// 一時停止.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        public void Pause(string name)
        {
            // Acts as a toggle: a playing sound is paused, a paused one is resumed with Play, and
            // a sound in neither state is left alone.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                if (player.IsPlaying())
                {
                    player.Pause();
                }
                else if (player.IsPause())
                {
                    player.Play();
                }
            }
        }

        /// <summary>
        /// 一時停止.
        /// </summary>
        /// <param name="handle">サウンドハンドル.</param>
        public void Pause(Handle handle)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                if (player.IsPlaying())
                {
                    player.Pause();
                }
                else if (player.IsPause())
                {
                    player.Play();
                }
            }
        }

        /// <summary>
        /// 停止.
        /// </summary>
        /// <param name="name"></param>
        public void Stop(string name)
        {
            // Stops only the registered player; copies in its pool keep playing.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.Stop();
            }
        }

        /// <summary>
        /// 停止.
        /// </summary>
        /// <param name="name"></param>
        public void Stop(Handle handle)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                player.Stop();
            }
        }

        /// <summary>
        /// フェイドアウトして停止.
        /// </summary>
        /// <param name="name"></param>
        public void FadeOutStop(string name)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.FadeOutStop();
            }
        }

        /// <summary>
        /// フェイドアウトして停止.
        /// </summary>
        /// <param name="name"></param>
        public void FadeOutStop(Handle handle)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                player.FadeOutStop();
            }
        }

        /// <summary>
        /// 全停止.
        /// </summary>
        public void AllStop()
        {
            // SoundHandleTable holds registered players and pooled clones, so this reaches both,
            // unlike Stop by name.
            foreach (var x in SoundHandleTable.Values)
            {
                x.Stop();
            }
        }

        /// <summary>
        /// 全リセット.
        /// </summary>
        public void AllReset()
        {
            // Also walks SoundHandleTable, so pooled clones are reset along with registered
            // players.
            foreach (var x in SoundHandleTable.Values)
            {
                x.Reset();
            }
        }
        /// <summary>
        /// 音量取得.
        /// </summary>
        /// <param name="volume">音量(0.0f-1.0).</param>
        public float GetVolume(string name, float volume)
        {
            // Returns -1 for an unknown name, a value outside the 0 to 1 volume range, so callers
            // can tell a missing sound apart from silence.
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                return player.GetVolume();
            }

            return -1.0f;
        }
        /// <summary>
        /// 音量取得.
        /// </summary>
        /// <param name="volume">音量(0.0f-1.0).</param>
        public float GetVolume(Handle handle, float volume)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                return player.GetVolume();
            }

            return -1.0f;

        }
        /// <summary>
        /// サウンド音量.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="volume">音量(0.0f-1.0).</param>
        public void SetVolume(string name, float volume)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.SetVolume(volume);
            }
        }

        /// <summary>
        /// サウンド音量.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="volume">音量(0.0f-1.0).</param>
        public void SetVolume(Handle handle, float volume)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                player.SetVolume(volume);
            }
        }

        /// <summary>
        /// 音量リセット.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        public void ResetVolume(string name)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.ResetVolume();
            }
        }

        /// <summary>
        /// [システム]サウンド強制消音.
        /// </summary>
        /// <param name="isMute"></param>
        public void _SetAdminMute(bool isMute)
        {
            // Only stores the flag; MasterVolume reads it on each access, so the effect is
            // immediate for whatever reads the volume.
            systemMute = isMute;
        }

        public bool _GetAdminMute()
        {
            return systemMute;
        }

        /// <summary>
        /// ピッチ音量.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="pitch">ピッチ.</param>
        public void SetPitch(string name, float pitch)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.SetPitch(pitch);
            }
        }
        /// <summary>
        /// ピッチ音量.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        /// <param name="pitch">ピッチ.</param>
        public void SetPitch(Handle handle, float pitch)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                player.SetPitch(pitch);
            }
        }

        /// <summary>
        /// ポジション更新.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="position"></param>
        public void SetPosition(string name, Vector3 position)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.SetPosition(position);
            }
        }

        /// <summary>
        /// ポジション更新.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="position"></param>
        public void SetPosition(Handle handle, Vector3 position)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                player.SetPosition(position);
            }
        }

        /// <summary>
        /// ピッチ音量リセット.
        /// </summary>
        /// <param name="name">サウンド名.</param>
        public void ResetPitch(string name)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.ResetPitch();
            }
        }

        /// <summary>
        /// 「インデックスの」フェードイン.
        /// </summary>
        /// <param name="name"></param>
        public void FadeIn(string name)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.FadeIn();
            }
        }

        /// <summary>
        /// 「インデックスの」フェードイン.
        /// </summary>
        /// <param name="name"></param>
        public void FadeIn(string name, float startVolume, float targetVolume, float feadSec)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.FadeIn(startVolume, targetVolume, feadSec);
            }
        }

        /// <summary>
        /// 「インデックスの」フェードアウト.
        /// </summary>
        /// <param name="name"></param>
        public void FadeOut(string name)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.FadeOut();
            }
        }

        /// <summary>
        /// 「インデックスの」フェードアウト.
        /// </summary>
        /// <param name="name"></param>
        public void FadeOut(string name, float startVolume, float targetVolume, float feadSec)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                player.FadeOut(startVolume, targetVolume, feadSec);
            }
        }

        /// <summary>
        /// 全部フェードアウト.
        /// </summary>
        public void FadeOutAll()
        {
            // Like AllStop, this covers pooled clones too because it walks the id table.
            foreach (var x in SoundHandleTable.Values)
            {
                x.FadeOut();
            }
        }

        /// <summary>
        /// 再生しているか.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsPlaying(string name)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                return player.IsPlaying();
            }

            return false;
        }

        /// <summary>
        /// 再生しているか.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsPlaying(Handle handle)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                return player.IsPlaying();
            }

            return false;
        }

        /// <summary>
        /// ポーズしているか.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsPause(string name)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                return player.IsPause();
            }

            return false;
        }

        /// <summary>
        /// ポーズしているか.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsPause(Handle handle)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                return player.IsPause();
            }

            return false;
        }

        /// <summary>
        /// 停止しているか.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsStop(string name)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(name, ref player))
            {
                return player.IsStop();
            }

            return false;
        }

        /// <summary>
        /// 停止しているか.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsStop(Handle handle)
        {
            SoundPlayerBase player = null;
            if (OutSoundPlayer(handle, ref player))
            {
                return player.IsStop();
            }

            return false;
        }
        #endregion

        #region BassGroupMethods

        /// <summary>
        /// グループ音量取得.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public float GetBassVolume(string name)
        {
            // Returns the group's local volume, not its effective MasterVolume, or -1 when no
            // group has that name.
            SoundGroupBase sgroup = null;
            if (OutSoundGroup(name, ref sgroup))
            {
                return sgroup.GetVolume();
            }

            return -1.0f;
        }

        /// <summary>
        /// グループ音量設定.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="volume"></param>
        public void SetBassVolume(string name, float volume)
        {
            SoundGroupBase sgroup = null;
            if (OutSoundGroup(name, ref sgroup))
            {
                // Goes through the group's SetVolume, which also snapshots the group's effective
                // volume.
                sgroup.SetVolume(volume);
            }
        }

        /// <summary>
        /// システム消音.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="isMute"></param>
        public void SetBassSystemMute(string name, bool isMute)
        {
            SoundGroupBase sgroup = null;
            if (OutSoundGroup(name, ref sgroup))
            {
                // Sets the group's own system mute, which zeroes that group's MasterVolume
                // independently of this controller's flag.
                sgroup._SetAdminMute(isMute);
            }
        }

        /// <summary>
        /// システム消音ステータス.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool GetBassSystemMute(string name)
        {
            SoundGroupBase sgroup = null;
            if (OutSoundGroup(name, ref sgroup))
            {
                return sgroup._GetAdminMute();
            }

            return false;
        }

        #endregion

        #region Method
        /// <summary>
        /// Each player is registered three times, by name, by id and as a pool template, so every
        /// player also gets a pool. Components added after Awake reach the tables only through the
        /// public Add methods.
        /// </summary>
        private void Awake()
        {
            SoundPlayerBase[] splayers = GetComponentsInChildren<SoundPlayerBase>();
            foreach (var x in splayers)
            {
                AddSoundPlayer(x);
                AddSoundPlayerHandle(x);
                AddParallelList(x);
            }

            SoundGroupBase[] sgroups = GetComponentsInChildren<SoundGroupBase>();
            foreach (var x in sgroups)
            {
                // Groups sharing a GameObject name overwrite each other here, and only the last
                // one found stays reachable by name.
                BassGroupTable[x.name] = x;
            }

            // Override.
            Setup();
        }

        /// <summary>
        /// プレイヤー取得.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="refSoundPlayer"></param>
        /// <returns></returns>
        protected bool OutSoundPlayer(string name, ref  SoundPlayerBase refSoundPlayer)
        {
            // Dictionary lookup with a null name throws ArgumentNullException instead of returning
            // false.
            if (!SoundTable.ContainsKey(name))
            {
                // This is the global Debug class, not UnityEngine.Debug, so an unknown name
                // produces no output and simply returns false.
                Debug.LogError("<color=red>There is NO sound file [" + name + "] !</color>");
                return false;
            }

            refSoundPlayer = SoundTable[name];
            return true;
        }

        /// <summary>
        /// プレイヤー登録.
        /// </summary>
        /// <param name="soundPlayer"></param>
        public void AddSoundPlayer(SoundPlayerBase soundPlayer)
        {
            // On a duplicate name the later player replaces the earlier one in SoundTable, leaving
            // the earlier one reachable only through its handle id.
            if (SoundTable.ContainsKey(soundPlayer.name))
            {
                Debug.LogError("<color=red>There file [" + soundPlayer.name + "] is already entry!</color>");
            }

            SoundTable[soundPlayer.name] = soundPlayer;
        }
        /// <summary>
        /// プレイヤー登録(ハンドル用).
        /// </summary>
        /// <param name="soundPlayer"></param>
        public void AddSoundPlayerHandle(SoundPlayerBase soundPlayer)
        {
            // Ids follow registration order: three players found in Awake get 0, 1 and 2, and the
            // first clone made by a pool then gets 3.
            soundPlayer.id = idCounter;
            SoundHandleTable[soundPlayer.id] = soundPlayer;
            ++idCounter;
        }

        /// <summary>
        /// プレイヤー取得.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="refSoundPlayer"></param>
        /// <returns></returns>
        protected bool OutSoundPlayer(Handle handle, ref SoundPlayerBase refSoundPlayer)
        {
            // A null handle, such as the result of a refused play, throws NullReferenceException
            // at handle.ID instead of returning false.
            if (!SoundHandleTable.ContainsKey(handle.ID))
            {
                Debug.LogError("<color=red>There is NO HANDLE !</color>");
                return false;
            }

            refSoundPlayer = SoundHandleTable[handle.ID];
            return true;
        }

        /// <summary>
        /// ブレンド再生クラス取得.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="refParallelList"></param>
        /// <returns></returns>
        protected bool OutParallelList(string name, ref ParallelList refParallelList)
        {
            // Fails only for names never passed to AddParallelList; since Awake adds a pool for
            // every player, any name found in SoundTable is also found here.
            if (!ParallelTable.ContainsKey(name))
            {
                Debug.LogError("<color=red>There is NO parallel sound file [" + name + "] !</color>");
                return false;
            }

            refParallelList = ParallelTable[name];
            return true;
        }

        /// <summary>
        /// ブレンド再生クラス登録.
        /// </summary>
        /// <param name="soundPlayer"></param>
        public void AddParallelList(SoundPlayerBase soundPlayer)
        {
            if (ParallelTable.ContainsKey(soundPlayer.name))
            {
                Debug.LogError("<color=red>There file [" + soundPlayer.name + "] is already entry!</color>");
            }

            // A duplicate name replaces the pool with a fresh empty one; clones from the old pool
            // stay under the controller and in SoundHandleTable.
            ParallelTable[soundPlayer.name] = new ParallelList(soundPlayer, this);
        }

        /// <summary>
        /// グループ検査.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sgroup"></param>
        /// <returns></returns>
        protected bool OutSoundGroup(string name, ref SoundGroupBase sgroup)
        {
            // Group names come from GameObject names collected in Awake, and the lookup is case
            // sensitive like any string key.
            if (!BassGroupTable.ContainsKey(name))
            {
                Debug.LogError("<color=red>There is NO Bass Group [" + name + "] !</color>");
                return false;
            }

            sgroup = BassGroupTable[name];
            return true;
        }
            #endregion
    }
}
