/*
 * Freezes and restores game objects as a group: each Pauser adds itself to a static list in Start
 * and leaves it in OnDestroy, and PauseAll and ResumeAll walk that list. Pause records which
 * Behaviours on the object were enabled, turns them off, and puts any Rigidbody2D to sleep after
 * saving its velocities. Resume turns back on only the Behaviours that had been enabled, restores
 * the velocities and drops the cached arrays. The shared m_IsPause flag changes only after the
 * whole list has been walked, so the per-object guards let each call through during PauseAll and
 * ResumeAll and block repeated calls afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
    /// <summary>
    /// 大元を止めればいい
    /// </summary>
    public class Pauser : MonoBehaviour
    {
        /// <summary> 管理クラスリスト </summary>
        static List<Pauser> m_PauseList = new List<Pauser>();
        /// <summary> ポーズフラグ </summary>
        static bool m_IsPause = false;

        /// <summary> コンポーネントのリスト </summary>
        Behaviour[] m_MonoList;
        /// <summary> Ridigbodyのキャッシュ </summary>
        Rigidbody2D m_Rigid;
        /// <summary> 現在の速度保存用 </summary>
        Vector2 m_RigitVel;
        /// <summary> 現在の回転を保存 </summary>
        float m_RigitAVel;
        /// <summary> ブールのリスト </summary>
        bool[] m_EnableMono;

        void Start()
        {
            // Registration happens in Start, so an object that has not run Start yet is not in the
            // list and keeps running through a PauseAll.
            m_PauseList.Add(this);
        }

        void OnDestroy()
        {
            m_PauseList.Remove(this);
        }

        public static void PauseAll()
        {
            // A second PauseAll while paused returns here, so the saved enabled states and
            // velocities are not overwritten with the already-disabled ones.
            if (m_IsPause) return;
            foreach (Pauser pauser in m_PauseList)
            {
                pauser.Pause();
            }

            m_IsPause = true;
        }

        public static void ResumeAll()
        {
            if (!m_IsPause) return;
            foreach (Pauser pauser in m_PauseList)
            {
                pauser.Resume();
            }

            m_IsPause = false;
        }

        /// <summary>
        /// ポーズmap
        /// </summary>
        public void Pause()
        {
            // ポーズ中でなければ
            if (m_IsPause) return;

            // 全てのコンポーネントリストを取得
            m_MonoList = GetComponents<Behaviour>();
            m_Rigid = GetComponent<Rigidbody2D>();

            // ブールリストを作成
            m_EnableMono = new bool[m_MonoList.Length];

            // This component is itself a Behaviour and is disabled with the rest; the static calls
            // still reach it through m_PauseList, and Resume turns it back on.
            for (int i = 0; i < m_MonoList.Length; i++)
            {
                // ブールを記録
                m_EnableMono[i] = m_MonoList[i].enabled;
                // tureならポーズにする
                if (m_EnableMono[i])
                {
                    m_MonoList[i].enabled = false;
                }
            }

            // ヌルエックスイェヌ
            if (m_Rigid != null)
            {
                m_RigitVel = m_Rigid.velocity;
                m_RigitAVel = m_Rigid.angularVelocity;
                m_Rigid.Sleep();
            }
        }
        public void Resume()
        {
            // ポーズ中でなければ
            if (!m_IsPause) return;

            if (m_MonoList != null)
            {
                for (int i = 0; i < m_MonoList.Length; i++)
                {
                    // 記録していた場合再開
                    if (m_EnableMono[i] == true)
                    {
                        m_MonoList[i].enabled = true;
                    }
                }
            }

            // ヌルでなければ
            if (m_Rigid != null)
            {
                m_Rigid.WakeUp();
                m_Rigid.velocity = m_RigitVel;
                m_Rigid.angularVelocity = m_RigitAVel;
            }

            // キャッシュポイント解除
            m_MonoList = null;
            m_Rigid = null;
            m_EnableMono = null;
        }
    }
}
