/*
 * Enemy placement marker: Awake tags it Enemy. Init asks EnemyManager for an enemy of the set
 * type, hands this marker to that enemy's Init and then deactivates itself.
 */
using UnityEngine;

namespace ellerix
{
	public class InfoEnemy : BaseInfo {
		
		//敵の種類
		[SerializeField]
		[HeaderAttribute("敵の種類")]
		EnemyManager.EnemyType type = EnemyManager.EnemyType.None;
		public EnemyManager.EnemyType Type
		{
			get{ return type;}
			set{ type = value;}
		}

		//向いている方向
		public DirectionType DirType = DirectionType.Right;

		protected override void Awake ()
		{
			base.Awake ();

			base.baseType = BaseInfoType.Enemy;
		}

		//ゲーム開始時の初期化
		public override void Init()
		{
			base.Init ();

			//生成した敵の種類を取得して初期化処理を行う
			Enemy enemy = SingletonMonoBehaviour<EnemyManager>.Instance.GetByType(type);

			//ナルチェック
			if(enemy == null)
			{
				//ぬるならなにもしない
				return;
			}

			//初期化処理
			enemy.Init(this);

			//情報オブジェクトを消す
			gameObject.SetActive(false);
		}
	}
}
