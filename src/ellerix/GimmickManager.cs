/*
 * Pools gimmick objects by type. At Awake, each inspector container prebuilds Count inactive
 * gimmicks parked off-screen. GetByType reuses the first inactive one or grows the pool, and
 * Return, AreaCheck and Reset deactivate them. Awake also builds a single goal object, which
 * GetGoalObj hands out. PlayActive and StopActive forward start and stop only to active gimmicks
 * in allPool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ellerix
{
    public class GimmickManager : SingletonMonoBehaviour<GimmickManager>
    {
		/// <summary>
		/// ギミック情報コンテナクラス
		/// インスペクターから設定して、起動時にマネジャー用のオブジェクトを生成するために使用
		/// </summary>
		[Serializable]
		public class GimmickContainer
		{
            public GimmickType Type = GimmickType.None;
			public int Count = 10;
			/// <summary>
			/// Gimmicks appended by growth go to the end, so they are the last tried for reuse.
			/// </summary>
			public List<Gimmick> Pool = new List<Gimmick>();
		}

		public enum GimmickType
		{
			None = -1,
			Toge = 0,
			Fire,
			Cannon,
			/// <summary>
			/// Seed is pinned to 3, which matches its implicit position after Cannon. Values run
			/// from 0 to 10 and must follow containerList order, since GetByType indexes the list
			/// by them.
			/// </summary>
			Seed = 3,
			Ivy,
			Switch,
			Bridge,
			SwitchBridge,
			BalanceSet,
			BalancePlate,
			Mobile,
		}

		[SerializeField]
		private List<GimmickContainer> containerList = new List<GimmickContainer>();

		private GoalObject goalObj;

		public List<Sprite> InfoSpriteList = new List<Sprite>();

        private List<Gimmick> allPool = new List<Gimmick>();

		private Vector3 deadPos = new Vector3(-1000, 0, 0);

		public GoalObject GoalObj
        {
			get { return goalObj; }
        }

		private void Awake()
		{
			foreach (var container in containerList)
			{
				Init(container);
			}

			// Only one goal exists; GetGoalObj returns this same instance every time.
			goalObj = CreateGoal();
		}

		private GoalObject CreateGoal()
		{
			string path = "GoalObject";

			var obj = (GameObject)Instantiate(
									  Resources.Load("ellerix/Prefabs/BaseObject/" + path),
									  deadPos,
									  Quaternion.identity);

			obj.transform.parent = transform;
			obj.SetActive(false);
			var goal = obj.GetComponent<GoalObject>();


			return goal;
		}

		/// <summary>
		/// 指定のリストを初期化して、指定オブジェクトを配列分つくる
		/// </summary>
		/// <param name="container"></param>
		private void Init(GimmickContainer container)
		{
			// A Count of 0 or less leaves the pool empty, and GetByType then creates on first
			// request.
			if (container.Count <= 0)
				return;

			for (var i = 0; i < container.Count; ++i)
			{
				var obj = Create(container.Type);
				container.Pool.Add(obj);
			}
		}

		/// <summary>
		/// ギミックオブジェクトを生成する
		/// </summary>
		private Gimmick Create(GimmickType type)
		{
			// The prefab name is the enum name plus Gimmick, so Toge loads TogeGimmick.
			var path = type.ToString() + "Gimmick";

			var obj = (GameObject)Instantiate(
									  Resources.Load("ellerix/Prefabs/BaseObject/Gimmick/" + path),
									  deadPos,
									  Quaternion.identity);

			obj.transform.parent = transform;
			obj.SetActive(false);
			var g = obj.GetComponent<Gimmick>();
			allPool.Add(g);
			return g;
		}

        public override void Reset()
        {
			// The goal object is not in allPool, so Reset leaves it untouched.
			foreach (var obj in allPool)
            {
				obj.transform.position = deadPos;
				if (obj.gameObject.activeSelf)
				{
					Return(obj);
					obj.gameObject.SetActive(false);
				}
			}


		}

		/// <summary>
		/// 画面外に出たギミックを無効化する
		/// </summary>
		public void AreaCheck()
        {
			foreach(var obj in allPool)
            {
				if (obj.gameObject.activeSelf)
				{
					Vector3 camPos = Game.Instance.ScrollCam.transform.position;
					// Same cut as for enemies: half a stage width left of the camera, which is the
					// left screen edge.
					if (obj.transform.position.x < camPos.x - Constant.STAGE_PX.x / 2)
					{
						obj.gameObject.SetActive(false);
					}
				}
			}
        }

		public GoalObject GetGoalObj()
        {
			// Activates the single goal on each call, so a second caller receives the same object
			// again.
			goalObj.gameObject.SetActive(true);
			return goalObj;
        }

		/// <summary>
		/// 指定したタイプのギミックを取得する
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public Gimmick GetByType(GimmickType type)
        {
			// Container order must follow the enum: Fire (1) reads containerList[1].
			var pool = containerList[(int)type].Pool;
			foreach(var gimmick in pool)
            {
				if(!gimmick.gameObject.activeSelf)//非アクティブなものは再利用
                {
					gimmick.gameObject.SetActive(true);
					return gimmick;
				}
            }

			//空が見つからなかったので追加作成してリストに登録
			var g = Create(type);
			containerList[(int)type].Pool.Add(g);
			return g;
        }


		/// <summary>
		/// 使用したギミックはここで無効化しておく
		/// </summary>
		/// <param name="gm"></param>
		public void Return(Gimmick gm)
        {
        	gm.transform.position = deadPos;
			gm.gameObject.SetActive(false);
		}

		#region ON/OFF

		/// <summary>
		/// ON動作開始
		/// </summary>
		public void PlayActive()
        {
			callbackActiveSelf(e =>{
				e.PlayStart();
			});
        }

		/// <summary>
		/// OFF動作終了
		/// </summary>
		public void StopActive()
        {
			callbackActiveSelf(e =>{
				e.Stop();
			});
		}

		/// <summary>
		/// 起動しているもののみのコールバック呼び出し
		/// </summary>
		/// <param name="proc"></param>
		private void callbackActiveSelf(Action<Gimmick> proc)
		{
			// Only gimmicks active at the time of the call receive the callback.
			foreach (Gimmick g in allPool)
			{
				if (g.gameObject.activeSelf)
				{
					proc(g);
				}
			}
		}

		#endregion
	}
}
