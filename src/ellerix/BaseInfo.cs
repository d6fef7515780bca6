/*
 * Base for map-chip placement objects: Awake hides every SpriteRenderer on the object and its
 * children, so the object draws nothing. It holds a type tag that stays None unless a subclass
 * sets it, and a virtual Init for game start.
 */
using UnityEngine;

namespace ellerix
{
	//マップチップのInfo情報
	public class BaseInfo : MonoBehaviour {
		
		public enum BaseInfoType
		{
			None = -1,
			Ground,
			Gimmick,
			Enemy
		}
	
		protected BaseInfoType baseType = BaseInfoType.None;
		public BaseInfoType BaseType
		{
			get
			{
				return baseType;
			}
		}

		protected bool initOnCreate = true;
		public bool InitOnCreate
		{
			get
			{
				return this.initOnCreate;
			}
			set
			{
				this.initOnCreate = value;
			}
		}

		protected virtual void Awake()
		{
			var sr = GetComponent<SpriteRenderer>();

			if(sr != null)
			{
				sr.enabled = false;
			}
			
			var child = GetComponentsInChildren<SpriteRenderer>();
			
			if(child.Length > 0)
			{
				foreach(SpriteRenderer render in child)
				{
					render.enabled = false;
				}
			}
		}

		//ゲーム開始時の初期化
		public virtual void Init()
		{

		}
	}
}
