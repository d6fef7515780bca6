/*
 * Computes a bus group's volume as the product of its inspector BassVolume, a runtime local volume
 * and the master's volume when a master is set, with Mute and a system mute forcing 0. Start
 * resets the local volume to 1, so an earlier SetVolume call is overwritten.
 */
using UnityEngine;

namespace c05cmn
{
    /// <summary>
    /// SEバスグループ.
    /// </summary>
    public class SoundGroupBase : SoundObject
    {
        [Header("消音")] public bool Mute = false;
        [SerializeField] [Header("バス音量")] [Range(0.0f, 1.0f)] private float BassVolume = 1.0f;
        [SerializeField] [Header("システムミュート")] private bool systemMute = false;

        /// <summary>
        /// Written only by SetVolume: a copy of the local volume and a snapshot of the effective
        /// volume, not kept up to date afterwards.
        /// </summary>
        public float __LocalVolume = 1.0f;
        public float __MasterVolume = 1.0f;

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
                    // Example: BassVolume 0.5, localVolume 0.8 and a master reporting 0.5 give
                    // 0.2; with no master the last factor is 1.
                    return Mute ? 0.0f : BassVolume * localVolume * (master ? master.MasterVolume :  1.0f);
                }
            }
        }

        private float localVolume = 1.0f;

        /// <summary>
        /// グループ音量取得.
        /// </summary>
        /// <returns></returns>
        public float GetVolume()
        {
            return localVolume;
        }

        /// <summary>
        /// グループ音量設定.
        /// </summary>
        /// <param name="volume"></param>
        public void SetVolume(float volume)
        {
            __LocalVolume = localVolume = volume;
            __MasterVolume = MasterVolume;
        }

        /// <summary>
        /// [システム]強制消音.
        /// </summary>
        /// <param name="isMute"></param>
        public void _SetAdminMute(bool isMute)
        {
            systemMute = isMute;
        }

        /// <summary>
        /// 強制消音ステータス.
        /// </summary>
        /// <returns></returns>
        public bool _GetAdminMute()
        {
            return systemMute;
        }

        /// <summary>
        /// 音量リセット.
        /// </summary>
        public void Reset()
        {
            // Unity also calls a MonoBehaviour method named Reset in the editor when the component
            // is added or reset.
            SetVolume(1.0f);
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        void Start()
        {
            Reset();
        }
    }
}
