/*
 * Holds the settings of one placed gimmick: its type and a bag of per-type parameters. On Init it
 * asks GimmickManager for a pooled gimmick of that type and passes itself to it. In Awake, markers
 * of type Bridge, BalancePlate or Mobile switch off InitOnCreate, and so does any block set as
 * MobileBlockInfo. For those, Init stops before fetching a gimmick.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace ellerix
{
	public class InfoGimmick : BaseInfo
	{
		[SerializeField]
		[Header("ギミックの種類")]
		private GimmickManager.GimmickType type = GimmickManager.GimmickType.None;

		#region パラメータ

		/// <summary>
		/// パラメーター
		/// </summary>
		public Params Param = new Params();

		/// <summary>
		/// パラメーター
		/// </summary>
		[Serializable]
		public class Params
		{
			/// <summary>
			/// トゲギミックの種類
			/// </summary>
			public TogeType TogeType;
			public DirectionType SwitchDir = DirectionType.Down;

			public float BalanceTopRange = 1.0f;
			public float BalanceBottomRange = 1.0f;

			public DirectionType CannonType = DirectionType.Right;

			public int FireHeight;

			public int TreeHeight;
			public TreeType TreeType;
			public float BridgeAngle;
			public bool BridgePost;
			public BridgeType BridgeType;
			public SwitchType SwitchType;
			public bool SwitchFlag;
			public bool ToggleWireFlag;
			public float MobileSpeed = 0.75f;

			/// <summary>
			/// Replaced in Awake by a BaseInfo found among this object's children.
			/// </summary>
			public BaseInfo MobileBlockInfo;
			public Transform MobileTargetKey;

			public InfoGimmick BridgeInfo;
			public InfoGimmick SwitchInfo;

			//バランスセット用
			public InfoGimmick BalancePlateA;
			public InfoGimmick BalancePlateB;

			// 変数の値をから異なるクラス(インスタンス)のメンバ変数に一括入力
			public Params Clone() {
				Params result = new Params();
				// GetFields() returns public fields, and every field of Params is public, so all
				// of them are copied. The copy is shallow: InfoGimmick, BaseInfo and Transform
				// references are shared, not duplicated.
				FieldInfo[] members = GetType().GetFields ();
				foreach (FieldInfo info in members) {
					info.SetValue (result, info.GetValue (this));
				}
				return result;
			}
		}

        #endregion

		public GimmickManager.GimmickType Type
		{
			set { this.type = value; }
			get { return this.type; }
		}

		protected override void Awake()
		{
			base.Awake();
			// Marks this as a gimmick, which makes InfoSprite read GimmickManager's sprite list.
			baseType = BaseInfoType.Gimmick;

			if (Param.MobileBlockInfo != null)
			{
				AwakeMobileBlock();
			}

			//配置種類先に配置しないとだめなやつを判別
			if (type == GimmickManager.GimmickType.Bridge ||
				type == GimmickManager.GimmickType.BalancePlate ||
				type == GimmickManager.GimmickType.Mobile)
			{
				this.InitOnCreate = false;
			}

		}

		private void AwakeMobileBlock()
		{
			// Stops the block from pulling its own pooled object when Init runs on it.
			Param.MobileBlockInfo.InitOnCreate = false;
			foreach (BaseInfo info in this.GetComponentsInChildren<BaseInfo>())
            {
				// GetComponentsInChildren includes this object's own components, hence the check;
				// the loop keeps overwriting, so the last other BaseInfo found wins.
				if (info != this)
                {
					Param.MobileBlockInfo = info;
                }
            }
		}

		public override void Init()
		{
			base.Init();
			if (!InitOnCreate)
			{
				return;
			}

            // type must be a real container index, so a marker left at None cannot fetch a
            // gimmick.
            var obj = GimmickManager.Instance.GetByType(type);
			if (obj == null)
			{
				// GetByType creates an object when none is free, so null here means the prefab has
				// no Gimmick component.
				Debug.LogError("Null gimmick");
				return;
			}
			obj.Init(this);

		}

        public enum TogeType
        {
			OneSide = 0,
			AllSide
        }

        public enum TreeType
        {
			Up = 0,
			Right = 1,
			Left = 2,
        }
        public enum BridgeType
        {
			Right = 0,
			Left = 1,
        }

        public enum SwitchType
        {
			Normal = 0,
			Toggle = 1,
        }
	}
}
