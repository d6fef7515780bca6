/*
 * Marks a stage goal. Init copies position, rotation and goal type from an InfoGoal and shows
 * either the normal or the end-goal model. Each frame Update hands the child "HitPlayerCollider"
 * trigger events to the inherited player-contact check. The two-argument player override sets
 * OnFlag and plays a goal sound chosen by type.
 */
using UnityEngine;

namespace ellerix
{
    public class GoalObject : BaseObject
    {
        /// <summary>
        /// LastStage and ClearStage share the end-goal model; only ClearStage plays a different
        /// sound on contact.
        /// </summary>
        public enum GoalType
        {
            Normal,
            LastStage,
            ClearStage,
        }

        /// <summary>
        /// ゴールタイプ
        /// </summary>
        private GoalType type;
        public GoalType Type
        {
            get { return type; }
            // Setting Type only changes the stored value; the visible model is chosen in Init.
            set { type = value; }
        }

        private OnTriggerEvents hitPlayer;
        private bool onFlag;
        public bool OnFlag
        {
            get { return onFlag; }
        }

        /// <summary>
        /// 通常ゴール
        /// </summary>
        [SerializeField, Header("通常ゴール")]
        private GameObject normalGoal;
        /// <summary>
        /// 最終ゴール
        /// </summary>
        [SerializeField, Header("最終ゴール")]
        private GameObject endGoal;

        private void Awake()
        {
            // Child lookup by exact name: if there is no "HitPlayerCollider" child, FindChild
            // gives null and GetComponent throws here.
            hitPlayer = this.transform.FindChild("HitPlayerCollider").GetComponent<OnTriggerEvents>();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="info"></param>
        public void Init(InfoGoal info)
        {
            // データベースから座標等を受け取る
            this.transform.position = info.transform.position;
            this.transform.rotation = info.transform.rotation;
            type = info.type;

            // ゴールのタイプによって、見た目が異なる
            switch (type)
            {
            // 通常ゴール
            case GoalType.Normal:
                endGoal.SetActive(false);
                normalGoal.SetActive(true);
                break;
            // 最終ゴールタイプ
            case GoalType.LastStage:
            case GoalType.ClearStage:
                endGoal.SetActive(true);
                normalGoal.SetActive(false);
                break;
            }

            // Cleared last, so a goal that is initialised again starts unreached.
            onFlag = false;
        }

        void Update()
        {
            OnTriggerEnterPlayer(hitPlayer);
        }

        /// <summary>
        /// プレイヤーCollisionイベントEnter(派生クラスでオーバーライドする)
        /// </summary>
        /// <param name="triggerEvent"></param>
        protected override void OnTriggerEnterPlayer(OnTriggerEvents triggerEvent, Player player)
        {
            // Set on every call and cleared only by Init, so OnFlag stays true until the next
            // Init.
            onFlag = true;

            switch (type)
            {
                // 通常ゴール
                case GoalType.Normal:
                    Sound.Play(SE.FX_STAGE_GOAL);
                    break;
                // 最終ゴールタイプ
                case GoalType.LastStage:
                    Sound.Play(SE.FX_STAGE_GOAL);
                    break;
                // ゲームクリアタイプ
                case GoalType.ClearStage:
                    Sound.Play(SE.FX_GOAL);
                    break;
            }
        }
    }
}
