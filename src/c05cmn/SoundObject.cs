/*
 * Links sound objects into a tree that mirrors the transform hierarchy, so each one reads a volume
 * from the one above it. Setup is called on the root first; it makes each direct child point to
 * its parent as master and then recurses into that child. MasterVolume follows these links up to
 * the root, which gives 1.
 */
using UnityEngine;

namespace c05cmn
{
    /// <summary>
    /// SoundObjectFactoryで参照するBase。
    /// </summary>
    public class SoundObject : MonoBehaviour
    {
        /// <summary>
        /// マスター音量。
        /// 
        /// ここで各SoundObjectで使用するSoundPlayerはこの音量が適用される。
        /// SoundPlayerからみて、親がどっちのタイプでも設定されていれば取得出来るイメージ。
        /// </summary>
        [HideInInspector]
        public SoundObject master;

        /// <summary>
        /// このSoundObjectを特定するID。
        /// </summary>
        [HideInInspector]
        public int id;

        public virtual float MasterVolume
        {
            get
            {
                // マスターが設定されていなければ1を返す
                return (master ? master.MasterVolume : 1.0f);
            }
        }

        /// <summary>
        /// 初期化処理。
        /// 
        /// 子のSoundObjectに自身をマスターとして設定する。
        /// </summary>
        public void Setup()
        {
            foreach (Transform child in transform)
            {
                SoundObject obj = child.GetComponent<SoundObject>();
                // Recursion continues only through children that have a SoundObject, so a child
                // without one hides its whole subtree from this setup.
                if (obj != null)
                {
                    obj.master = this;
                    obj.Setup();
                }
            }
        }
    }
}
