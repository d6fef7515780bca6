/*
 * Player character driven by a per-frame state machine built on CharacterObject. Most states have
 * a ...Start step that runs once for setup (colliders, timers, facing) and then advances to its
 * looping state. Stop, PlayStart, PlayDead, SetStateLerpPoisitionStart and ResetToStartPos only
 * set the state, and Update does the work on the next frame. The lerp path eases the player to a
 * point with colliders off, and the mutate path cross-fades the body and wing colour to the next
 * of five visuals.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ellerix
{
    public class Player : CharacterObject
    {
        /// <summary>
        /// _Max is a count marker after the five real visuals; GetNextVisualType and
        /// GetVisualBodyType never return it.
        /// </summary>
        public enum VisualType : int
        {
            Ver01 = 0,
            Ver02,
            Ver03,
            Ver04,
            Ver05,
            _Max,
        }

        public enum VisualWingType : int
        {
            Left,
            Right,
        }

        public enum VisualBodyType : int
        {
            Ver01,
            Ver02,
            Ver03,
            Ver04,
            Ver05,
        }

        /// <summary>
        /// Sub-phases of Mutate: Start waits MutateStartTime, Mutate cross-fades over MutateTime,
        /// and Finished holds until the state changes.
        /// </summary>
        public enum MutateStateType : int
        {
            Start,
            Mutate,
            Finished,
        }

        /// <summary>
        /// None and Wait have no Update case, so in those states the player does nothing per frame
        /// until a call sets another state.
        /// </summary>
        public enum StateType
        {
            None = -1,

            WaitStart = 0,
            Wait,
            UsualStart,
            Usual,
            DeadStart,
            Dead,
            LerpPositionStart,
            LerpPosition,
            MutateStart,
            Mutate,
        }

        /// <summary>
        /// Stays None until Start sets WaitStart.
        /// </summary>
        StateType state = StateType.None;
        /// <summary>
        /// PlayStart enters this state and resets it to UsualStart, so a custom value applies to
        /// one PlayStart only.
        /// </summary>
        StateType playStartState = StateType.UsualStart;

        // Next PositionLerp.
        Vector3 mEndPoint = Vector3.zero;

        PlayerSettings playerSettings;

        /// <summary>
        /// Time limit in seconds for the lerp; zero or less snaps straight to mEndPoint on the
        /// first LerpPosition frame.
        /// </summary>
        float mLerpTime;
        MutateStateType mutateState;
        /// <summary>
        /// Visual currently shown and the starting point for mutation; only SetVisual changes it.
        /// </summary>
        VisualType visualType;
        /// <summary>
        /// Particle object spawned when mutation begins; it is destroyed at the start of the next
        /// mutation.
        /// </summary>
        GameObject mutateFx;

        // コライダー.
        protected OnTriggerEvents hitEnemyEvent;                    //敵判定用ハンドラ
        protected CircleCollider2D playerCollider;

        // Visual.
        Dictionary<VisualBodyType, SpriteRenderer> spriteRenderBodys =
            new Dictionary<VisualBodyType, SpriteRenderer>(
                System.Enum.GetValues(typeof(VisualBodyType)).Length);
        /// <summary>
        /// Both dictionaries are filled once in SetupVisual; Dictionary.Add throws on a duplicate
        /// key, so SetupVisual must not run twice on one instance.
        /// </summary>
        Dictionary<VisualWingType, SpriteRenderer> spriteRenderWings =
            new Dictionary<VisualWingType, SpriteRenderer>(2);

        //--------------------Public--------------------
        public void SetStateLerpPoisitionStart(Vector3 targetPoint, float targetTime, StateType _playStartState = StateType.WaitStart)
        {
            // Only records the target; the move starts on the next Update. When the lerp ends, the
            // player goes to WaitStart, and the given state is the one the following PlayStart
            // enters.
            mEndPoint = targetPoint;
            mLerpTime = targetTime;
            playStartState = _playStartState;

            state = StateType.LerpPositionStart;
        }

        public void ResetToStartPos(Vector3 position)
        {
            // Reset leaves the state at None, so WaitStart is set afterwards; the next frame then
            // reapplies the world's current visual.
            Reset();
            transform.position = position;
            state = StateType.WaitStart;
        }

        public override bool IsDead()
        {
            // True only while in Dead: once the dead handling finishes, the state drops to None
            // and this reads false again.
            return (state == StateType.Dead);
        }

        public override void Stop()
        {
            // Goes through WaitStart, which refreshes the visual before the player settles in
            // Wait.
            state = StateType.WaitStart;
        }

        public override void PlayStart()
        {
            state = playStartState;
            playStartState = StateType.UsualStart;
        }

        public override void PlayDead()
        {
            state = StateType.DeadStart;
        }

        /// <summary>
        /// Unlike IsDead, this also covers the DeadStart frame right after PlayDead.
        /// </summary>
        public override bool IsDeadForCannon()
        {
            return (state == StateType.DeadStart || state == StateType.Dead);
        }

        //--------------------Protected--------------------
        void SetupPlayerSettings()
        {
            playerSettings = Resources.Load(
                "ellerix/Settings/PlayerSettings") as PlayerSettings;
        }

        protected override void Setup()
        {
            base.Setup();

            SetupPlayerSettings();
        }

        /// <summary>
        /// Stops movement, faces right and clears both state fields; callers must set the next
        /// state themselves.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();

            rigidbody2D.velocity = Vector2.zero;
            this.Direction.Set(DirectionType.Right, spriteObject);

            state = StateType.None;
            playStartState = StateType.UsualStart;
        }

        void Start()
        {
            // Setup loads PlayerSettings, which visual and mutation code read later.
            Setup();
            Reset();

            // Start
            state = StateType.WaitStart;
        }

        void Update()
        {
            switch (state)
            {
                case StateType.WaitStart:
                    UpdateWaitStart();

                    break;
                case StateType.LerpPositionStart:
                    UpdateLerpPositionStart();
                    break;
                case StateType.LerpPosition:
                    UpdateLerpPosition();
                    break;
                case StateType.UsualStart:
                    UpdateUsualStart();

                    break;
                case StateType.Usual:
                    UpdateUsual();

                    break;
                case StateType.DeadStart:
                    UpdateDeadStart();
                    break;
                case StateType.Dead:
                    UpdateDead();
                    break;
                case StateType.MutateStart:
                    UpdateMutateStart();

                    break;
                case StateType.Mutate:
                    UpdateMutate();

                    break;
            }
        }

        protected void UpdateLerpPositionStart()
        {
            // Colliders stay off for the whole ease; only UsualStart or MutateStart turn them back
            // on.
            SetEnableColliders(false);

            Timers[TimerType.State] = 0.0f;
            rigidbody2D.velocity = Vector2.zero;

            state = StateType.LerpPosition;
        }

        protected void UpdateLerpPosition()
        {
            LerpVisualPosition(Vector3.zero);

            var timer = Timers[TimerType.State];
            // The lerp ends when the time limit passes, or at once if the limit is not positive,
            // and the player snaps onto the target. Otherwise each frame covers 3 × deltaTime of
            // the remaining distance (about 5% at 60 fps), so the player only approaches the
            // target and the final snap closes the gap.
            if (mLerpTime <= 0.0f || mLerpTime < timer)
            {
                transform.position = mEndPoint;
                state = StateType.WaitStart;
            }
            else
            {
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, 3.0f * Time.deltaTime);
                transform.position = Vector3.Lerp(transform.position, mEndPoint, 3.0f * Time.deltaTime);

                // Uses unscaled Time.deltaTime, while the mutate timer uses DeltaTime.
                timer += Time.deltaTime;
                Timers[TimerType.State] = timer;
            }
        }

        protected override void UpdateWaitStart()
        {
            base.UpdateWaitStart();

            // Picks up the visual chosen by WorldManager each time the player enters WaitStart.
            SetVisual(WorldManager.Instance.NowPlayerVisual);

            state = StateType.Wait;
        }

        protected override void UpdateUsualStart()
        {
            base.UpdateUsualStart();
            // Colliders come back here, after the lerp or death paths turned them off.
            SetEnableColliders(true);

            this.Direction.Set(DirectionType.Right, spriteObject);

            state = StateType.Usual;
        }

        protected override void UpdateUsual()
        {
            base.UpdateUsual();
        }

        protected override void UpdateUsual_Collision()
        {
            base.UpdateUsual_Collision();

            // 衝突Events.
            OnTriggerEnterEnemy(hitEnemyEvent);
        }

        protected override bool UpdateUsual_Status()
        {
            return base.UpdateUsual_Status();
        }

        protected override void UpdateDeadStart()
        {
            base.UpdateDeadStart();
            // Colliders are turned off so a dying player is not hit again.
            SetEnableColliders(false);

            state = StateType.Dead;
        }

        protected override void UpdateDead()
        {
            base.UpdateDead();

            if (isUpdateDeadFinish)
            {
                // Moving to None stops all per-frame work and makes both IsDead and
                // IsDeadForCannon false.
                state = StateType.None;// なんか死んだ判定に
            }
        }

        /// <summary>
        /// Resets the timer and sub-phase, clears any effect left by an earlier mutation, then
        /// moves to Mutate on the next frame.
        /// </summary>
        protected void UpdateMutateStart()
        {
            Timers[TimerType.State] = 0.0f;
            SetEnableColliders(true);

            // 向きをCurrentに.
            this.Direction.Set(DirectionType.Right, spriteObject);

            ResetVisualPosition();
            ResetFx();

            mutateState = MutateStateType.Start;

            GameObjectUtil.SafeDestroy(mutateFx);

            state = StateType.Mutate;
        }

        protected void UpdateMutate()
        {
            // Unlike the lerp, mutation keeps the player moving and colliding with the stage each
            // frame.
            UpdateMutate_Collision();
            UpdateMutate_Velocity();
            UpdateVisualPosition();
            UpdateUsual_Rotation();

            // Timer.
            var timer = Timers[TimerType.State];
            timer += DeltaTime;

            switch (mutateState)
            {
                case MutateStateType.Start:
                    // Each phase returns the timer value to store. A phase returns 0 when it
                    // advances, so the next phase measures time from its own start.
                    timer = UpdateMutate_Start(timer);
                    break;
                case MutateStateType.Mutate:
                    timer = UpdateMutate_Mutate(timer);
                    break;
                case MutateStateType.Finished:
                    timer = UpdateMutate_Finish(timer);
                    break;
            }

            // Update Timer.
            Timers[TimerType.State] = timer;
        }

        protected virtual void UpdateMutate_Collision()
        {
            RaycastStage();

            JudgeSquashing();
            JudgeHitWall();
            JudgeHitGround();
        }

        protected virtual void UpdateMutate_Velocity()
        {
            MainProc_Stage();

            // Keeps the current direction but forces the speed to MutateSpeed. A zero velocity
            // normalizes to zero, so a player standing still stays still.
            rigidbody2D.velocity = Velocity2D.normalized * playerSettings.MutateSpeed;
        }

        protected virtual float UpdateMutate_Start(float timer)
        {
            if (playerSettings.MutateStartTime <= timer)
            {
                mutateState = MutateStateType.Mutate;

                // SE.
                SoundManager.instance.sound.PlayByOrder("fx_good_purify_my_a_01", transform.position);

                // The next body is enabled at alpha 0 next to the current one, so the cross-fade
                // starts from invisible.
                var nextVisual = GetNextVisualType();
                SetEnableVisualBody(true, nextVisual);
                SetAlphaVisualBody(nextVisual, 0.0f);

                mutateFx = GameObjectUtil.CreateGameObject(
                    "ellerix/Prefabs/Effect/Character/Particle/FX_Mutate",
                    transform.position,
                    gameObject,
                    true);

                // Timer.
                return 0.0f;
            }

            return timer;
        }

        protected virtual float UpdateMutate_Mutate(float timer)
        {
            var mutateTime = playerSettings.MutateTime;// Second.
            // alpha runs from 0 to 1 over MutateTime. For example, with a MutateTime of 2 s and a
            // timer of 0.5 s, alpha is 0.25: the current body sits at 0.75 and the next at 0.25.
            // On the last frame alpha can go slightly above 1 before the check below.
            var alpha = timer / mutateTime;
            var nextVisual = GetNextVisualType();

            // Current.
            SetAlphaVisualBody(visualType, 1.0f - alpha);

            // Next.
            SetAlphaVisualBody(nextVisual, alpha);
            // The wing colour is lerped from its already blended colour each frame, so it reaches
            // the target sooner than alpha alone would suggest.
            SetColorVisualWing(playerSettings.WingColors[nextVisual], alpha);

            // Finished.
            if (mutateTime < timer)
            {
                SetVisual(nextVisual);
                mutateState = MutateStateType.Finished;

                // Timer.
                return 0.0f;
            }

            return timer;
        }

        protected virtual float UpdateMutate_Finish(float timer)
        {
            // Finished holds the timer; the player stays in Mutate until something else changes
            // the state.
            return timer;
        }

        protected override GameObject CreateDeadEffect()
        {
            var dead = base.CreateDeadEffect();
            // Only RGB is replaced with the visual's dead-effect colour; each particle system
            // keeps its own start alpha.
            var parts = dead.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < parts.Length; i++)
            {
                var c = parts[i].startColor;
                var vColor = playerSettings.DeadEffectColors[visualType];
                c.r = vColor.r;
                c.g = vColor.g;
                c.b = vColor.b;

                parts[i].startColor = c;
            }

            return dead;
        }

        protected override void SetupColliders()
        {
            base.SetupColliders();

            // 敵接触判定用.
            hitEnemyEvent = transform.FindChild("HitEnemyCollider").GetComponent<OnTriggerEvents>();
            playerCollider = transform.FindChild("PlayerCollider").GetComponent<CircleCollider2D>();

            // Registered with the base list so the base collider handling also covers these two
            // objects.
            colliderObject.Add(hitEnemyEvent.gameObject);
            colliderObject.Add(playerCollider.gameObject);
        }

        protected override void SetEnableColliders(bool enable)
        {
            base.SetEnableColliders(enable);

            // Both the enemy trigger and the body collider switch together, so a disabled player
            // neither hits enemies nor collides.
            hitEnemyEvent.collider2D.enabled = enable;
            playerCollider.enabled = enable;
        }

        protected override void ClearColliders()
        {
            base.ClearColliders();

            hitEnemyEvent.Clear();
        }

        protected override void OnTriggerEnterEnemy(OnTriggerEvents triggerEvent, Enemy enemy)
        {
            // Touching an enemy that is already dead does nothing. Otherwise only the OnDead
            // status is raised, and the state is not changed here.
            if (enemy.IsDead())
            {
                return;
            }

            // 死亡状態へ.
            Status.On(StatusType.OnDead);
        }

        protected override void SetupVisual()
        {
            base.SetupVisual();

            // Visual.
            var wing = spriteObject.transform.FindChild("Wing");
            var body = spriteObject.transform.FindChild("Body");

            // SpriteRenderer.
            spriteRenderBodys.Add(VisualBodyType.Ver01, body.FindChild("Body1").GetComponent<SpriteRenderer>());
            spriteRenderBodys.Add(VisualBodyType.Ver02, body.FindChild("Body2").GetComponent<SpriteRenderer>());
            spriteRenderBodys.Add(VisualBodyType.Ver03, body.FindChild("Body3").GetComponent<SpriteRenderer>());
            spriteRenderBodys.Add(VisualBodyType.Ver04, body.FindChild("Body4").GetComponent<SpriteRenderer>());
            spriteRenderBodys.Add(VisualBodyType.Ver05, body.FindChild("Body5").GetComponent<SpriteRenderer>());

            // The wing renderers are searched among descendants, since they may sit below the
            // WingL and WingR nodes.
            spriteRenderWings.Add(VisualWingType.Left, wing.FindChild("WingL").GetComponentInChildren<SpriteRenderer>());
            spriteRenderWings.Add(VisualWingType.Right, wing.FindChild("WingR").GetComponentInChildren<SpriteRenderer>());

            animatorWing = wing.GetComponent<Animator>();
            animatorWing.Play("Idle");
        }

        protected override void SetEnableVisual(bool enable)
        {
            // Applies to every body at once, and uses the current visual's colour for the wings.
            SetEnableVisualBody(enable);
            SetEnableVisualWing(enable, visualType);
        }

        protected void SetEnableVisual(bool enable, VisualType type)
        {
            // Everything is hidden first, so after enabling only the requested visual remains.
            SetEnableVisual(false);
            SetEnableVisualBody(enable, type);
            SetEnableVisualWing(enable, type);
        }

        protected void SetEnableVisualWing(bool enable, VisualType type)
        {
            // Enableのみ切り替え.
            foreach (var spriteRenderWing in spriteRenderWings.Values)
            {
                spriteRenderWing.enabled = enable;
                if (enable)
                {
                    // Enabling recolours both wings to the type's colour, replacing any partial
                    // blend.
                    spriteRenderWing.color = playerSettings.WingColors[type];
                }
            }
        }

        protected void SetEnableVisualBody(bool enable, VisualType type)
        {
            // 指定したもののみEnable.
            var spriteRender = spriteRenderBodys[GetVisualBodyType(type)];
            spriteRender.enabled = enable;
            if (enable)
            {
                // White also resets alpha to 1, undoing any fade from SetAlphaVisualBody.
                spriteRender.color = Color.white;
            }
        }

        protected void SetEnableVisualBody(bool enable)
        {
            // 全てのEnableをfalseに.
            foreach (var spriteRenderBody in spriteRenderBodys.Values)
            {
                spriteRenderBody.enabled = enable;
                if (enable)
                {
                    spriteRenderBody.color = Color.white;
                }
            }
        }

        protected void SetVisual(VisualType type)
        {
            visualType = type;

            SetEnableVisual(false);
            SetEnableVisualBody(true, type);
            SetEnableVisualWing(true, type);
        }

        protected void SetAlphaVisualBody(VisualType type, float alpha)
        {
            var spriteRenderer = spriteRenderBodys[GetVisualBodyType(type)];
            var c = spriteRenderer.color;
            c.a = alpha;
            spriteRenderer.color = c;
        }

        protected void SetColorVisualWing(Color c, float rate)
        {
            foreach (var spriteRenderer in spriteRenderWings.Values)
            {
                spriteRenderer.color = Color.Lerp(spriteRenderer.color, c, rate);
            }
        }

        /// <summary>
        /// Cycles Ver01 → Ver02 → Ver03 → Ver04 → Ver05 → Ver01; any other value, such as _Max,
        /// also gives Ver01.
        /// </summary>
        protected VisualType GetNextVisualType()
        {
            switch (visualType)
            {
                case VisualType.Ver01:
                    return VisualType.Ver02;
                case VisualType.Ver02:
                    return VisualType.Ver03;
                case VisualType.Ver03:
                    return VisualType.Ver04;
                case VisualType.Ver04:
                    return VisualType.Ver05;
                case VisualType.Ver05:
                    return VisualType.Ver01;
            }

            return VisualType.Ver01;
        }

        /// <summary>
        /// Both enums use the same numbering; unmatched values such as _Max fall back to body
        /// Ver01.
        /// </summary>
        protected VisualBodyType GetVisualBodyType(VisualType type)
        {
            switch (type)
            {
                case VisualType.Ver01:
                    return VisualBodyType.Ver01;
                case VisualType.Ver02:
                    return VisualBodyType.Ver02;
                case VisualType.Ver03:
                    return VisualBodyType.Ver03;
                case VisualType.Ver04:
                    return VisualBodyType.Ver04;
                case VisualType.Ver05:
                    return VisualBodyType.Ver05;
            }

            return VisualBodyType.Ver01;
        }
    }
}
