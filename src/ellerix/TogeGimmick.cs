/*
 * Places a spike gimmick that reacts to god power with sounds only. Init picks the spike sprite by
 * TogeType. Update polls the child "HitGodPowerCollider" each frame, and water and thunder hits
 * each play their metal impact sound at the spike's position.
 */
using UnityEngine;

namespace ellerix
{
    public class TogeGimmick : Gimmick
    {
        /// <summary>
        /// Sprite
        /// </summary>
        [SerializeField, Header("トゲのSprite")]
        private Sprite[] sprites;
        private SpriteRenderer render;

        /// <summary>
        /// 女神パワーとの接触イベント
        /// </summary>
        private OnTriggerEvents hitGodPower;

        protected override void Awake()
        {
            base.Awake();

            type = GimmickManager.GimmickType.Toge;

            // 接触イベントをあらかじめ取得しておく
            hitGodPower = this.transform.FindChild("HitGodPowerCollider").GetComponent<OnTriggerEvents>();

            // スプライトは子オブジェクトに存在するため、取得しておく
            render = GetComponentInChildren<SpriteRenderer>();
        }

        /// <summary>
        /// 初期設定
        /// </summary>
        public override void Init(InfoGimmick info)
        {
            // base.Init runs first. The sprite index is the TogeType value, so sprites needs one
            // entry per TogeType in enum order.
            base.Init(info);

            // タイプによってスプライトを変更する
            render.sprite = sprites[(int)info.Param.TogeType];
        }

        private void Update()
        {
            // Only god-power contact is polled here; player and enemy contacts are not handled in
            // this class.
            OnTriggerEnterGodPower(hitGodPower);
        }

        /// <summary>
        /// 女神パワー_水に触れた(派生クラスでオーバーライドする)
        /// </summary>
        protected override void OnTriggerEnterGodPowerWater(OnTriggerEvents triggerEvent, BaseGodPower godPower)
        {
            // サウンド_水
            Sound.Play(SE.METAL_WATER_HIT, transform.position);
        }

        /// <summary>
        /// 女神パワー_雷に触れた(派生クラスでオーバーライドする)
        /// </summary>
        protected override void OnTriggerEnterGodPowerThunder(OnTriggerEvents triggerEvent, BaseGodPower godPower)
        {
            // サウンド_雷
            Sound.Play(SE.METAL_THUNDER_HIT, transform.position);
        }
    }
}
