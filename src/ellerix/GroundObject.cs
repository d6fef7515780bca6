/*
 * Floor pieces placed from InfoGround data. The base Ground positions the piece, picks its
 * decoration sprite and puts its Rigidbody2D to sleep. Each subclass fixes its GroundType in Awake
 * and owns one extra collider that stays disabled until SetMobile marks the floor as moving.
 * SetMobile wakes the body and enables that collider, and Reset hands the piece back to the
 * GroundManager singleton. Awake must run before Init, since Init uses the renderer, body and
 * collider that Awake caches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ellerix
{
    public class Ground : BaseObject, IMobile
    {
        /// <summary>
        /// Stays None until a subclass Awake overwrites it after calling base.Awake.
        /// </summary>
        protected GroundManager.GroundType type = GroundManager.GroundType.None;
        public GroundManager.GroundType Type
        {
            get { return type; }
        }

        protected GroundManager.GroundDeco decoType;
        public GroundManager.GroundDeco DecoType
        {
            get { return decoType; }
        }

        /// <summary>
        /// どの装飾を適用するか
        /// </summary>
        [SerializeField]
        protected List<Sprite> decoSpriteList = new List<Sprite>();
        protected SpriteRenderer decoRender;

        /// <summary>
        /// リジットボディ（床に被さっているモノの座標を変更してあげるのに必要）
        /// </summary>
        public Rigidbody2D rigid;

        protected virtual void Awake()
        {
            // Expects a child at path "Sprite/Deco" holding a SpriteRenderer; otherwise FindChild
            // gives null and GetComponent throws.
            decoRender = transform.FindChild("Sprite/Deco").GetComponent<SpriteRenderer>();
            rigid = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// 最初に呼ばれる初期化処理
        /// </summary>
        public virtual void Init(InfoGround info)
        {
            transform.position = info.transform.position;
            transform.rotation = info.transform.rotation;

            // 装飾の種類
            decoType = info.DecoType;
            // The enum value is the list index: decoration value 2 takes decoSpriteList[2]. The
            // serialized list therefore needs an entry for every GroundDeco value, in enum order,
            // or this throws ArgumentOutOfRangeException.
            decoRender.sprite = decoSpriteList[(int)decoType];

            // 床が動くのに合わせて、床の上にあるものも移動させるため
            rigid.Sleep();
        }

        public override void Reset()
        {
            base.Reset();

            // Runs after base.Reset, so the piece is already reset when the manager takes it back
            // through Return.
            SingletonMonoBehaviour<GroundManager>.Instance.Return(this);
        }

        public virtual void SetMobile(MobileGimmick mobile)
        {
            rigid.WakeUp();
        }

        /// <summary>
        /// Base pieces always report available; subclasses may override this.
        /// </summary>
        public virtual bool IsAvailable()
        {
            return true;
        }
    }

    public class NormalGround : Ground
    {
        private BoxCollider2D mobileCollider;

        protected override void Awake()
        {
            base.Awake();

            type = GroundManager.GroundType.Normal;

            // GetComponentInChildren checks this object first, then its children, and takes the
            // first BoxCollider2D found; that one becomes the moving-floor collider.
            mobileCollider = GetComponentInChildren<BoxCollider2D>();
        }

        public override void Init(InfoGround info)
        {
            base.Init(info);

            // Disabled after base.Init on every Init, so a piece only gets this collider back
            // through SetMobile.
            mobileCollider.enabled = false;
        }

        public override void SetMobile(MobileGimmick mobile)
        {
            base.SetMobile(mobile);

            mobileCollider.enabled = true;
        }
    }

    public class SlopeGround : Ground
    {
        private PolygonCollider2D mobileCollider;

        protected override void Awake()
        {
            base.Awake();

            type = GroundManager.GroundType.Slope;

            // Same pattern as NormalGround, using the first PolygonCollider2D found.
            mobileCollider = GetComponentInChildren<PolygonCollider2D>();
        }

        public override void Init(InfoGround info)
        {
            base.Init(info);

            mobileCollider.enabled = false;
        }

        public override void SetMobile(MobileGimmick mobile)
        {
            base.SetMobile(mobile);

            mobileCollider.enabled = true;
        }
    }

    public class ThinGround : Ground
    {
        private BoxCollider2D mobileCollider;

        protected override void Awake()
        {
            base.Awake();

            type = GroundManager.GroundType.Thin;

            // Same collider pattern as NormalGround, with its own GroundType.
            mobileCollider = GetComponentInChildren<BoxCollider2D>();
        }

        public override void Init(InfoGround info)
        {
            base.Init(info);

            mobileCollider.enabled = false;
        }

        public override void SetMobile(MobileGimmick mobile)
        {
            base.SetMobile(mobile);

            mobileCollider.enabled = true;
        }
    }
}
