/*
 * Base behaviour for a timed effect object. On Start it can reparent itself under the
 * EffectManager instance, and it moves the ParticleSystems on itself and its children onto the
 * "Effect" sorting layer. Each frame it counts its lifetime down by game-scaled time and destroys
 * its GameObject once the lifetime reaches zero. Subclasses change these steps by overriding
 * StartEffect, UpdateEffect or EndEffect.
 */
using UnityEngine;

namespace ellerix
{
    public class BaseEffect : MonoBehaviour
    {
        [SerializeField]
        [Header("生存時間")]
        protected float m_LifeTime = 1.0f;

        [SerializeField]
        [Header("エフェクトマネージャーの子供にするかどうか")]
        protected bool m_ChildOfEffectManager = true;
        /// <summary>
        /// アタッチしてあるオブジェクトでの初期化
        /// </summary>
        void Start()
        {
            StartEffect();
            foreach (ParticleSystem p in this.GetComponents<ParticleSystem>())
            {
                p.renderer.sortingLayerName = "Effect";
            }
            // GetComponentsInChildren also returns the object's own components, so particle
            // systems on the root are visited by both loops.
            foreach (ParticleSystem p in this.GetComponentsInChildren<ParticleSystem>())
            {
                p.renderer.sortingLayerName = "Effect";
            }
        }

        /// <summary>
        /// パーティクルを削除するかどうかだけを調べる
        /// </summary>
        void Update()
        {
            UpdateEffect();
        }
        
        //生まれたてのエフェクトの処理
        protected virtual void StartEffect()
        {
            if(m_ChildOfEffectManager)
            {
                this.transform.parent = EffectManager.Instance.transform;
            }
        }

        //実行中のエフェクトの更新処理
        protected virtual void UpdateEffect()
        {
            // Scaling by TimeManager's TimeScale ties the lifetime to game time: with a scale of
            // 0.5, a lifetime of 1.0 lasts about 2 real seconds, and a scale of 0 freezes it.
            float elapsed = Time.deltaTime * TimeManager.Instance.TimeScale;
            m_LifeTime -= elapsed;
            
            // Using <= means a lifetime that overshoots below zero still ends the effect.
            if (m_LifeTime <= 0.0f)
            {
                EndEffect();
            }
        }
        
        //終了時の初期化
        public virtual void EndEffect()
        {
            Destroy(this.gameObject);
        }
    }
}
