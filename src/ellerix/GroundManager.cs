/*
 * Pools ground pieces by type. At Awake, inspector containers prebuild inactive pieces parked
 * off-screen. GetByType reuses the first inactive piece or creates more, and AreaCheck, Reset and
 * Return deactivate them. Unlike the enemy and gimmick pools, Return also appends the piece to its
 * type's pool if it is missing, choosing the pool by the piece's own Type. AreaCheck keeps pieces
 * until they are a full stage width behind the camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ellerix
{
    public class GroundManager : SingletonMonoBehaviour<GroundManager>
    {
        /// <summary>
        /// 追加見た目の種類
        /// </summary>
        [Serializable]
        public enum GroundDeco
        {
			None = 0,
			Grass,
			Rocky,
        }

		/// <summary>
		/// コンテナクラス
		/// インスペクターから設定して、起動時にマネジャー用のオブジェクトを生成するために使用
		/// </summary>
		[Serializable]
        public class GroundContainer
        {
            public GroundType Type = GroundType.None;
            public int Count = 10;
            public List<Ground> Pool;
        }

        /// <summary>
        /// 作成される地形の分類
        /// </summary>
        [Serializable]
        public enum GroundType
        {
            /// <summary>
            /// None is -1 and is not a valid container index; Normal, Slope and Thin map to
            /// containerList 0, 1 and 2.
            /// </summary>
            None = -1,
            Normal = 0,
            Slope = 1,
			Thin = 2,
        }

        [SerializeField]
        private List<GroundContainer> containerList = new List<GroundContainer>();

        public List<Sprite> InfoSpriteList = new List<Sprite>();

        private List<Ground> allPool = new List<Ground>();

        private Vector3 deadPos = new Vector3(-1000, 0, 0);

        private void Awake()
        {
            foreach (var container in containerList)
            {
                Init(container);
            }
        }

        /// <summary>
        /// 指定のリストを初期化して、指定オブジェクトを配列分つくる
        /// </summary>
        /// <param name="container"></param>
        private void Init(GroundContainer container)
        {
            // A Count of 0 or less leaves the pool empty until GetByType grows it.
            for (var i = 0; i < container.Count; ++i)
            {
                var obj = Create(container.Type);
                container.Pool.Add(obj);
            }
        }

        /// <summary>
        /// 地面オブジェクトを生成する
        /// </summary>
        private Ground Create(GroundType type)
        {
            // Slope loads SlopeGround from the Ground prefab folder.
            var path = type.ToString() + "Ground";

            var obj = (GameObject)Instantiate(
                                          Resources.Load("ellerix/Prefabs/BaseObject/Ground/" + path),
                                          deadPos,
                                          Quaternion.identity);

            obj.transform.parent = transform;
            obj.SetActive(false);
            var ground = obj.GetComponent<Ground>();
            allPool.Add(ground);
            return ground;
        }

        /// <summary>
        /// 地形の範囲チェック
        /// </summary>
        public void AreaCheck()
        {
            foreach (var ground in allPool)
            {
                if (ground.gameObject.activeSelf)
                {
                    Vector3 camPos = Game.Instance.ScrollCam.transform.position;
                    // Uses a full stage width, twice the enemy and gimmick margin, so a piece
                    // survives half a screen past the left edge; with width 1280 and camera x 2000
                    // the cut is below 720.
                    if (ground.transform.position.x < camPos.x - Constant.STAGE_PX.x)
                    {
                        ground.gameObject.SetActive(false);
                    }
                }
            }
        }

        public override void Reset()
        {
            foreach (var ground in allPool)
            {
                // Parks every piece, whether active or not.
                ground.transform.position = deadPos;
                if (ground.gameObject.activeSelf)
                {
                    // Return leaves the pool as it is, since the piece is already in it.
                    Return(ground);
                    ground.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 指定したタイプの地形を取得する
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Ground GetByType(GroundType type)
        {
            // Pieces are reused in list order, and the first inactive one wins.
            var pool = containerList[(int)type].Pool;
            foreach (var ground in pool)
            {
                if (!ground.gameObject.activeSelf)
                {
                    ground.gameObject.SetActive(true);
                    return ground;
                }
            }

            //空が見つからなかったので追加作成してリストに登録
            var g = Create(type);
            containerList[(int)type].Pool.Add(g);
            return g;
        }

        /// <summary>
        /// Parks and turns off the piece, then appends it to its type pool unless the pool already
        /// holds it.
        /// </summary>
        public void Return(Ground gr)
        {
            gr.transform.position = deadPos;
            gr.gameObject.SetActive(false);
			//リストに入る検索が短くなる
			if (!containerList[(int)gr.Type].Pool.Contains(gr))
			{
				// The index comes from the piece's own Type, so that Type must name an existing
				// container; Contains scans the whole pool, so each Return costs time linear in
				// its size.
				containerList[(int)gr.Type].Pool.Add(gr);
			}
        }
    }
}
