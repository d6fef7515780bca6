/*
 * Drives a set of target gimmicks from a switch that tracks what is touching it. Each frame Update
 * polls four child trigger colliders (god power, gimmick, player, enemy), adding entering objects
 * to triggerObjects and removing leaving ones. It also drops entries whose IsSwitchTriggerOff
 * reports true. A Normal switch turns on when triggerObjects gains an entry and off when it
 * empties, sliding its body pressDistance toward SwitchDir and back. A Toggle switch flips on new
 * contacts or thunder hits, and earth god power locks further flips until it leaves.
 */
using UnityEngine;

namespace ellerix
{
    public class SwitchGimmick : Gimmick
    {
        /// <summary>
        /// スイッチのタイプ
        /// </summary>
        private InfoGimmick.SwitchType switchType;

        /// <summary>
        /// スイッチのON/OFFフラグ
        /// </summary>
        private bool onFlag;

        /// <summary>
        /// 押し込み中のフラグ
        /// </summary>
        private bool isPressing;
        /// <summary>
        /// 押される時間
        /// </summary>
        [SerializeField, Header("押される時間")]
        private float pressingTime = 0.5f;
        /// <summary>
        /// Endpoints of the current press slide, in world units. start is where the body was when
        /// the slide began; end is derived from originPos.
        /// </summary>
        private Vector2 start = Vector2.zero;
        private Vector2 end = Vector2.zero;

        /// <summary>
        /// 女神パワーとの接触イベント
        /// </summary>
        private OnTriggerEvents hitGodPower;
        /// <summary>
        /// プレイヤーとの接触イベント
        /// </summary>
        private OnTriggerEvents hitPlayer;
        /// <summary>
        /// 敵との接触イベント
        /// </summary>
        private OnTriggerEvents hitEnemy;
       /// <summary>
        /// その他ギミックとの接触イベント
        /// </summary>
        private OnTriggerEvents hitGimmick;

        /// <summary>
        /// スイッチのトリガー（判定）となるオブジェクトリスト
        /// </summary>
        private System.Collections.Generic.List<ISwitchTrigger> triggerObjects = new System.Collections.Generic.List<ISwitchTrigger>();
        /// <summary>
        /// スイッチのターゲットとなるオブジェクトリスト
        /// </summary>
        private System.Collections.Generic.List<ISwitchTarget> targetObjects = new System.Collections.Generic.List<ISwitchTarget>();

        /// <summary>
        /// 押される時間計測用
        /// </summary>
        private float timer;

        /// <summary>
        /// World position taken from the InfoGimmick at Init. Press and release targets are
        /// measured from it rather than from the current position, so repeated presses do not
        /// drift.
        /// </summary>
        private Vector3 originPos;
        private Vector2 originHitSize;
        private Vector2 originHitCenter;
        /// <summary>
        /// Slide length in world units; for a Down switch at originPos (100, 50), the pressed end
        /// is (100, 40).
        /// </summary>
        private float pressDistance = 10.0f; // Normalスイッチが押される距離

        /// <summary>
        /// 通常見た目
        /// </summary>
        private GameObject normalLook;
        /// <summary>
        /// トグル見た目
        /// </summary>
        private GameObject toggleLook;
        /// <summary>
        /// トグル見た目_ON
        /// </summary>
        private GameObject toggleLookON;
        private GameObject wire; //配線のオブジェクト

        // スイッチ連動中に同じトリガーが再度接触しないようにするためのフラグ
        private bool lockTrigger;

        /// <summary>
        /// ON/OFFフラグ（外部参照用）
        /// </summary>
        public bool OnFlag
        {
            get { return onFlag; }
        }

        protected override void Awake()
        {
            // Componentをあらかじめ取得しておく
            base.Awake();

            type = GimmickManager.GimmickType.Switch;

            // Wireを子クローンする
            wire = this.transform.FindChild("ToggleLook/Wire").gameObject;
            // 子クローンの数
            int countWire = 10; 
            // Each clone is parented under wire with local y equal to wire's local y plus 64 × i,
            // so i = 3 gets wire's y + 192. Because the clones are children, wire.SetActive later
            // shows or hides them all at once.
            for (int i = 0; i < countWire; i++)
            {
                var g = Instantiate(wire.gameObject) as GameObject;
                g.transform.SetParent(wire.transform);
                g.transform.localPosition = new Vector3(0, wire.transform.localPosition.y + 64f * i, 0);
            }
            // Hidden until CheckVisual decides from ToggleWireFlag.
            wire.SetActive(false);
        
            // 接触イベントをあらかじめ取得しておく
            hitGodPower = this.transform.FindChild("HitGodPowerCollider").GetComponent<OnTriggerEvents>();
            // Each collider is found by exact child name; a missing child makes FindChild return
            // null and GetComponent throw.
            hitPlayer = this.transform.FindChild("HitPlayerCollider").GetComponent<OnTriggerEvents>();
            hitEnemy = this.transform.FindChild("HitEnemyCollider").GetComponent<OnTriggerEvents>();
            hitGimmick = this.transform.FindChild("HitGimmickCollider").GetComponent<OnTriggerEvents>();

            normalLook = this.transform.FindChild("NormalLook").gameObject;
            toggleLook = this.transform.FindChild("ToggleLook").gameObject;

            toggleLookON = this.transform.FindChild("ToggleLook/Toggle").gameObject;
            // Starts off; CheckFirstSwitch and the on/off methods later set it from onFlag.
            toggleLookON.SetActive(false);
        }

        /// <summary>
        /// 初期設定
        /// </summary>
        public override void Init(InfoGimmick info)
        {
            // Runs first; CheckVisual, CheckTargets and the Normal press code read the member info
            // rather than the parameter.
            base.Init(info);

            // 情報を取得しておく
            switchType = info.Param.SwitchType;
            // The initial state is applied to targets by CheckFirstSwitch without going through
            // SetSwitchOn, so no switch sound plays here. CheckFirstSwitch must come after
            // CheckTargets because it walks targetObjects.
            onFlag = info.Param.SwitchFlag;

            // 見た目、プレハブが異なるため、ここで処理を行う
            CheckVisual();

            // ターゲットになるギミックの情報を取得しておく
            CheckTargets();

            // 最初にモードがONであるかチェックして、その状態に合わせた処理を行う
            CheckFirstSwitch();

            originPos = info.transform.position;
            isPressing = false;
            lockTrigger = false;
            // Clearing contacts and the lock on each Init means a re-initialised switch starts
            // with nothing counted as pressing it and no lock set.
            triggerObjects.Clear();
        }

        /// <summary>
        /// 見た目のチェック
        /// </summary>
        private void CheckVisual()
        {
            // Only Normal and Toggle are handled; any other SwitchType leaves both looks as they
            // were.
            switch (switchType)
            {
                case InfoGimmick.SwitchType.Normal:
                    normalLook.SetActive(true);
                    toggleLook.SetActive(false);
                    break;
                case InfoGimmick.SwitchType.Toggle:
                    normalLook.SetActive(false);
                    toggleLook.SetActive(true);
                    if (info.Param.ToggleWireFlag)
                    {
                        wire.SetActive(true);
                    }
                    else
                    {
                        wire.SetActive(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// ターゲットになるギミックのチェック
        /// </summary>
        private void CheckTargets()
        {
            // Cleared first, so a repeated Init does not keep targets from the previous one; the
            // early return below therefore leaves the list empty.
            targetObjects.Clear();

            // スイッチの橋は、スイッチがONのまま動かないので動的生成しない
            if (info.transform.parent.name == "SwitchBridge")
            {
                return;
            }

            // Searches every InfoGimmick under the switch's parent, including nested ones, so the
            // switch and its targets must share one parent in the placement data.
            var items = info.transform.parent.GetComponentsInChildren<InfoGimmick>();

            foreach (var item in items)
            {
                // Matching is by name substring only.
                if (item.name.Contains("Mobile") || item.name.Contains("Bridge"))
                {
                    // For example, a sibling named "MobileBlock" or "SwitchBridge2" matches, while
                    // one named "Toge" does not; case matters, since Contains compares ordinally.
                    CreateGimmick(item);
                }
            }
        }

        /// <summary>
        /// 各ギミックを生成する
        /// </summary>
        /// <param name="child"></param>
        private void CreateGimmick(InfoGimmick child)
        {
            // An instance of the sibling's type is requested from GimmickManager. On null the
            // error is logged and that sibling gets no gimmick, so the switch drives fewer
            // targets.
            var gimmick = SingletonMonoBehaviour<GimmickManager>.Instance.GetByType(child.Type);
            if (gimmick == null)
            {
                Debug.LogError("Null gimmick");
                return;
            }

            gimmick.Init(child);

            targetObjects.Add(gimmick);
        }

        /// <summary>
        /// 最初にモードがONであるかチェックして、その状態に合わせた処理を行う
        /// </summary>
        private void CheckFirstSwitch()
        {
            // Targets get SetOnState directly rather than SwitchOn or SwitchOff. toggleLookON is
            // set for Normal switches too, but it sits under the hidden ToggleLook, so it only
            // shows for Toggle.
            if (onFlag)
            {
                // 見た目の更新
                toggleLookON.SetActive(true);

                foreach (var item in targetObjects)
                {
                    item.SetOnState(true);
                }
            }
            else
            {
                toggleLookON.SetActive(false);

                foreach (var item in targetObjects)
                {
                    item.SetOnState(false);
                }
            }
        }

        private void Update()
        {
            // スイッチ（Normalタイプ）が押されている（移動）
            if (isPressing)
            {

                // Scaled time: with pressingTime 0.5 and a steady TimeScale of 1, timer reaches
                // 0.25 halfway, putting the body at the midpoint of start and end. Vector2.Lerp
                // clamps the fraction at 1, so once timer overshoots, the body is held at end.
                timer += Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;
                rigidbody2D.MovePosition(Vector2.Lerp(start, end, timer / pressingTime));
                // The slide only stops once the transform matches end exactly on both axes; until
                // then the body keeps being sent toward end.
                if (transform.position.x == end.x && transform.position.y == end.y)
                {
                    timer = 0;
                    rigidbody2D.MovePosition(end);
                    isPressing = false;
                }
            }

            // Stale contacts are dropped before this frame's trigger events, and all enter
            // handlers run before any exit handler.
            UpdateTriggerObjects();

            OnTriggerEnterGodPower(hitGodPower);
            OnTriggerEnterGimmick(hitGimmick);
            OnTriggerEnterPlayer(hitPlayer);
            OnTriggerEnterEnemy(hitEnemy);

            OnTriggerExitGodPower(hitGodPower);
            OnTriggerExitGimmick(hitGimmick);
            OnTriggerExitPlayer(hitPlayer);
            OnTriggerExitEnemy(hitEnemy);
        }

        /// <summary>
        /// 登録済みのオブジェクトの生存確認
        /// </summary>
        private void UpdateTriggerObjects()
        {
            if (triggerObjects.Count <= 0)
            {
                return;
            }

            // Walks backwards so RemoveAt does not shift an unvisited entry into the current
            // index. Each removal re-evaluates a Normal switch, which only turns off once the list
            // is empty.
            for (int i = triggerObjects.Count - 1; i >= 0; i--)
            {
                if (triggerObjects[i].IsSwitchTriggerOff())
                {
                    triggerObjects.RemoveAt(i);
                    UpdateSwitch();
                }
            }
        }

        /// <summary>
        /// スイッチON
        /// </summary>
        private void SetSwitchOn()
        {
            // 既にON状態の場合は何もしない
            if (onFlag)
            {
                return;
            }

            // Targets are told before onFlag changes. Because of the guard above, a second trigger
            // joining an already-on switch does not notify them again.
            foreach (var item in targetObjects)
            {
                item.SwitchOn();
            }

            onFlag = true;

            switch (switchType)
            {
                case InfoGimmick.SwitchType.Normal:
                    // サウンド
                    Sound.Play(SE.SWITCH_ON, transform.position);
                    
                    // The slide starts from wherever the body is now, so a press that interrupts a
                    // release continues from mid-way instead of jumping.
                    start= new Vector2(transform.position.x, transform.position.y);
                    switch (info.Param.SwitchDir)
                    {
                        case DirectionType.Down:
                            end = originPos + new Vector3(0.0f, -pressDistance, 0.0f);
                            break;
                        case DirectionType.Up:
                            end = originPos + new Vector3(0.0f, pressDistance, 0.0f);
                            break;
                        case DirectionType.Left:
                            end = originPos + new Vector3(-pressDistance, 0.0f, 0.0f);
                            break;
                        case DirectionType.Right:
                            end = originPos + new Vector3(pressDistance, 0.0f, 0.0f);
                            break;
                    }
                  
                    // Resetting timer restarts the Lerp fraction at 0 for the new start-to-end
                    // pair.
                    timer = 0;
                    isPressing = true;
                    break;
                case InfoGimmick.SwitchType.Toggle:
                    // サウンド
                    Sound.Play(SE.TOGGLE_ON, transform.position);

                    // スイッチONにするための見た目の処理を行う
                    toggleLookON.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// スイッチOFF
        /// </summary>
        private void SetSwitchOff()
        {
            // 既にOFF状態の場合は何もしない
            if (!onFlag)
            {
                return;
            }

            foreach (var item in targetObjects)
            {
                item.SwitchOff();
            }

            onFlag = false;

            switch (switchType)
            {
                case InfoGimmick.SwitchType.Normal:
                    // サウンド
                    Sound.Play(SE.SWITCH_OFF, transform.position);

                    start = new Vector2(transform.position.x, transform.position.y);
                    // Release always returns to originPos, the unpressed position recorded at
                    // Init.
                    end = originPos;
                    timer = 0;
                    isPressing = true;
                    break;

                case InfoGimmick.SwitchType.Toggle:
                    // サウンド
                    Sound.Play(SE.TOGGLE_OFF, transform.position);

                    toggleLookON.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// スイッチがOFFからONかの切り替え
        /// </summary>
        private void UpdateSwitch()
        {
            // トグルスイッチでは何もしない
            if (switchType != InfoGimmick.SwitchType.Normal)
            {
                return;
            }

            // Example: a player and an enemy on the switch give Count 2. The player leaving drops
            // it to 1 and the switch stays on; only the enemy leaving too turns it off.
            if (triggerObjects.Count > 0)
            {
                SetSwitchOn();
            }
            else
            {
                SetSwitchOff();
            }
        }

        /// <summary>
        /// スイッチがOFFからONかの切り替え（Toggleタイプのみの処理）
        /// </summary>
        private void ToggleSwitch()
        {
            // トグルスイッチではない場合、何もしない
            if (switchType != InfoGimmick.SwitchType.Toggle)
            {
                return;
            }

            // ロックしていたら切り替えしない
            if (lockTrigger)
            {
                return;
            }

            // Reached only when unlocked. While an earth god power rests on the switch,
            // lockTrigger blocks flips from every source, not only from that power.
            if (onFlag)
            {
                SetSwitchOff();
            }
            else
            {
                SetSwitchOn();
            }
        }

        /// <summary>
        /// 物体CollisionイベントEnter(派生クラスでオーバーライドする)
        /// </summary>
        /// <param name="triggerEvent"></param>
        protected override void OnTriggerEnterGimmick(OnTriggerEvents triggerEvent)
        {
            // 判定された要素が無い場合は何もしない
            if (!triggerEvent.IsEnter)
            {
                return;
            }

            // Each entering collider's parent object goes through GetAttachGimmickComponent, and
            // the result is added without a duplicate check. Remove on exit takes out one matching
            // entry per collider.
            foreach (var item in triggerEvent.EnterColliders)
            {
                var gimmick = GetAttachGimmickComponent(item.transform.parent.gameObject);
                triggerObjects.Add(gimmick);
            }
            // Only one of these acts, depending on switchType; with several colliders entering in
            // one frame, a Toggle switch still flips only once.
            UpdateSwitch();
            ToggleSwitch();
        }

        /// <summary>
        /// プレイヤーCollisionイベントEnter(派生クラスでオーバーライドする)
        /// </summary>
        /// <param name="triggerEvent"></param>
        protected override void OnTriggerEnterPlayer(OnTriggerEvents triggerEvent, Player player)
        {
            // An object already in the list returns before anything is added or toggled, so a
            // player already counted cannot flip a Toggle switch again until removed.
            foreach (var item in triggerObjects)
            {
                // 既にロックしている場合は何もしない
                if (item == player)
                {
                    return;
                }
            }
            triggerObjects.Add(player);
            UpdateSwitch();
            ToggleSwitch();
        }

        /// <summary>
        /// 敵CollisionイベントEnter
        /// </summary>
        /// <param name="triggerEvent"></param>
        protected override void OnTriggerEnterEnemy(OnTriggerEvents triggerEvent, Enemy enemy)
        {
            foreach (var item in triggerObjects)
            {
                // 既にロックしている場合は何もしない
                if (item == enemy)
                {
                    return;
                }
            }
            // Same duplicate guard as for the player.
            triggerObjects.Add(enemy);
            UpdateSwitch();
            ToggleSwitch();
        }

        /// <summary>
        /// 女神パワー_地に触れた(派生クラスでオーバーライドする)
        /// </summary>
        protected override void OnTriggerEnterGodPowerEarth(OnTriggerEvents triggerEvent, BaseGodPower godPower)
        {
            foreach (var item in triggerObjects)
            {
                // 既にロックしている場合は何もしない
                if (item == godPower)
                {
                    return;
                }
            }
            // The lock is set after ToggleSwitch, so this power's own flip goes through. A power
            // already in the list returns above and does not set the lock.
            triggerObjects.Add(godPower);
            UpdateSwitch();
            ToggleSwitch();

            // スイッチ連動中に同じトリガーが再度接触しないようにするためのロック
            lockTrigger = true;
        }

        protected override void OnTriggerExitGimmick(OnTriggerEvents triggerEvent)
        {
            // 判定された要素が無い場合は何もしない
            if (!triggerEvent.IsExit)
            {
                return;
            }

            foreach (var item in triggerEvent.ExitColliders)
            {
                var gimmick = GetAttachGimmickComponent(item.transform.parent.gameObject);
                triggerObjects.Remove(gimmick);
            }
            // Exits never flip a Toggle switch; only a Normal switch reacts, turning off when the
            // list empties.
            UpdateSwitch();
        }

        /// <summary>
        /// プレイヤーCollisionイベントExit(派生クラスでオーバーライドする)
        /// </summary>
        /// <param name="triggerEvent"></param>
        protected override void OnTriggerExitPlayer(OnTriggerEvents triggerEvent, Player player)
        {
            // Remove does nothing if the player was never added.
            triggerObjects.Remove(player);
            UpdateSwitch();
        }

        /// <summary>
        /// 敵CollisionイベントExit
        /// </summary>
        /// <param name="triggerEvent"></param>
        protected override void OnTriggerExitEnemy(OnTriggerEvents triggerEvent, Enemy enemy)
        {
            triggerObjects.Remove(enemy);
            UpdateSwitch();
        }

        /// <summary>
        /// 女神パワー_地に離れた(派生クラスでオーバーライドする)
        /// </summary>
        protected override void OnTriggerExitGodPowerEarth(OnTriggerEvents triggerEvent, BaseGodPower godPower)
        {
            // 地から離れた時点でロック解除
            lockTrigger = false;
            // The lock is released even if this power was not in the list.
            triggerObjects.Remove(godPower);
            UpdateSwitch();
        }

        /// <summary>
        /// 女神パワー_雷に触れた(派生クラスでオーバーライドする)
        /// </summary>
        protected override void OnTriggerEnterGodPowerThunder(OnTriggerEvents triggerEvent, BaseGodPower godPower)
        {
            // サウンド_雷
            Sound.Play(SE.METAL_THUNDER_HIT, transform.position);

            // トグルスイッチの場合は雷で切り替わる
            if (switchType == InfoGimmick.SwitchType.Toggle)
            {
                // Added without a duplicate check. ToggleSwitch still respects lockTrigger, so a
                // thunder hit while an earth power is resting does not flip the switch; Normal
                // switches only get the sound.
                triggerObjects.Add(godPower);
                ToggleSwitch();
            }
        }

        /// <summary>
        /// 女神パワー_水に触れた(派生クラスでオーバーライドする)
        /// </summary>
        protected override void OnTriggerEnterGodPowerWater(OnTriggerEvents triggerEvent, BaseGodPower godPower)
        {
            // サウンド_水
            Sound.Play(SE.METAL_WATER_HIT, transform.position);
        }
    }
}
