/*
 * Rock-type power built on BaseGodPower that passes its lifecycle and cannon events on to a
 * RockGimmick. StartThis and EndThis run the base activation or parking, start or end the gimmick,
 * and reset the stone state. StartThis also spawns the summon effect at the rock's position.
 * m_IsUse is true between StartThis and EndThis and gates CrashEffect, so the break sound and
 * effect only play while the rock is in use.
 */
using UnityEngine;

namespace ellerix
{
    public class EarthPower : BaseGodPower, ICannon, IMass
    {
        public bool IsHitGround = false;                // 地面にあたった判定
        [SerializeField]
        private RockGimmick m_Gimmick;                  // ギミック

        [SerializeField]
        private GameObject m_CrashEffect;               // 割れた際のエフェクト

        [SerializeField]
        private GameObject m_CreateEffect;              //　召喚された際のエフェクト

        /// <summary>
        /// Reset to None on both StartThis and EndThis; other code can change it through the State
        /// property.
        /// </summary>
        private RockGimmick.StoneState m_State;         // ギミックの状態（省略用）

        private bool m_IsUse;                           // 岩を使用しているかどうかの判定
        /// <summary>
        /// Value reported by GetMass, 3 by default.
        /// </summary>
        [SerializeField]
        private int m_Mass = 3;


        public RockGimmick.StoneState State
        {
            get { return m_State; }
            set { m_State = value; }
        }

        public override void StartThis()
        {
            base.StartThis();
            m_Gimmick.StartThis();
            m_IsUse = true;
            // The summon effect is a separate, unparented object placed at the rock's position, so
            // it stays where the rock appeared.
            GameObject effect = Instantiate(m_CreateEffect) as GameObject;
            effect.transform.position = this.transform.position;
            m_State = RockGimmick.StoneState.None;
        }
        
        public override void EndThis()
        {
            base.EndThis();
            m_Gimmick.EndThis();
            m_IsUse = false;
            m_State = RockGimmick.StoneState.None;
        }
       
        public void CrashEffect()
        {
            // A parked rock, or one that was never started, makes no sound or effect.
            if (!m_IsUse)
            {
                return;
            }
            Sound.Play(SE.FX_ROCK_BREAK, this.transform.position, 0);
            GameObject n_Effect = Instantiate(m_CrashEffect) as GameObject;
            n_Effect.transform.position = this.transform.position;
        }

        // マスの取得
        public virtual int GetMass()
        {
            return m_Mass;
        }

        // キャノンに入った際の挙動
        public virtual void InCannon(CannonGimmick cannon)
        {
            // Entering and leaving a cannon only changes the gimmick's state; the rock's own state
            // field is not touched.
            m_Gimmick.ChangeStateCannon(cannon); 
        }
        
        // キャノンから出た際の判定
        public virtual void OutCannon()
        {
            m_Gimmick.ChangeStateShot(); 
        }

        public bool IsKillYou
        {
            get { return m_Gimmick.IsKillYou; }
        }

        // 消滅の条件
        public virtual bool IsDeadForCannon()
        {
            // Always returns false, so a cannon never counts this rock as dead.
            return false;
        }


    }
}
