/*
 * Holds a placed ground piece's type, slope shape and decoration. On Init it takes a pooled piece
 * of that type from GroundManager and passes itself to it, unless creation on Init is switched
 * off.
 */
using UnityEngine;
using System;

namespace ellerix
{
    /// <summary>
    /// 地面に設定する情報クラス情報のみを扱う
    /// </summary>
    public class InfoGround : BaseInfo
    {
        public TriangleType SlopeType = TriangleType.None;
        [SerializeField]
        [Header("地形の種類")]
        private GroundManager.GroundType type;

        [SerializeField]
        [Header("追加見た目")]
        private GroundManager.GroundDeco decoType = GroundManager.GroundDeco.None;

        public GroundManager.GroundType Type
        {
            get { return type; }
            set { type = value; }
        }

        public GroundManager.GroundDeco DecoType
        {
            get { return decoType; }
            set { decoType = value; }
        }

        /// <summary>
        /// 三角形の種類
        /// </summary>
        public enum TriangleType
        {
            None = 0,
            BottomLeft,
            BottomRight,
            TopLeft,
            TopRight,
        }

        protected override void Awake()
        {
            base.Awake();
            // Makes InfoSprite read GroundManager's sprite list for this marker.
            baseType = BaseInfoType.Ground;
        }

        public override void Init()
        {
            base.Init();

            //自動でマネジャーのなかに入らないように設定する
            if (!initOnCreate)
            {
                return;
            }

            // type must match a GroundManager container index; Normal reads containerList[0].
            Ground obj = GroundManager.Instance.GetByType(type);
            // GetByType creates a piece when none is free, so null arises only if the prefab has
            // no Ground component.
            if (obj == null)
            {
                return;
            }

            obj.Init(this);
        }
    }
}
