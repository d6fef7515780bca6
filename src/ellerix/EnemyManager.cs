/*
 * Pools enemy objects by type. At Awake, each inspector container prebuilds Count inactive enemies
 * parked off-screen. GetByType hands out the first inactive enemy or grows the pool. Return,
 * AreaCheck and Reset deactivate enemies so they can be reused. PlayActive and StopActive forward
 * start and stop only to active ones. Every created enemy is also kept in allPool, which the
 * sweeps walk regardless of type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ellerix
{
    public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
    {
        /// <summary>
        /// エネミー情報コンテナクラス
        /// インスペクターから設定して、起動時にマネジャー用のオブジェクトを生成するために使用
        /// </summary>
        [Serializable]
        public class EnemyContainer
        {
            /// <summary>
            /// Also selects the prefab name in Create; a container's position in containerList must
            /// equal this value's integer, because GetByType indexes the list by it.
            /// </summary>
            public EnemyType Type = EnemyType.None;
            public int Count = 10;
            /// <summary>
            /// GetByType scans this list in order, so enemies appended by growth are tried last.
            /// </summary>
            public List<Enemy> Pool;
        }

        public enum EnemyType
        {
            /// <summary>
            /// None is -1, so it cannot serve as a containerList index.
            /// </summary>
            None = -1,
            Normal = 0,
        }

        [SerializeField]
        private List<EnemyContainer> containerList = new List<EnemyContainer>();

        public List<Sprite> InfoSpriteList = new List<Sprite>();

        private List<Enemy> allPool = new List<Enemy>();

        /// <summary>
        /// Parking spot far left of the stage for inactive enemies.
        /// </summary>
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
        private void Init(EnemyContainer container)
        {
            // A Count of 0 or less builds nothing, leaving GetByType to create on first request.
            for (var i = 0; i < container.Count; ++i)
            {
                var obj = Create(container.Type);
                container.Pool.Add(obj);
            }
        }

        /// <summary>
        /// エネミーオブジェクトを生成する
        /// </summary>
        private Enemy Create(EnemyType type)
        {
            // The prefab name is the enum name plus Enemy, so Normal loads NormalEnemy.
            var path = type.ToString() + "Enemy";

            var obj = (GameObject)Instantiate(
                                          Resources.Load("ellerix/Prefabs/BaseObject/Enemy/" + path),
                                          deadPos,
                                          Quaternion.identity);

            obj.transform.parent = transform;
            // Created inactive so that GetByType treats it as free.
            obj.SetActive(false);
            var enemy = obj.GetComponent<Enemy>();
            // allPool keeps every enemy ever made, including those added by pool growth.
            allPool.Add(enemy);
            return enemy;
        }

        /// <summary>
        /// エネミーの範囲チェック
        /// </summary>
        public void AreaCheck()
        {
            foreach (var enemy in allPool)
            {
                if (enemy.gameObject.activeSelf)
                {
                    Vector3 camPos = Game.Instance.ScrollCam.transform.position;
                    // An enemy is dropped once its x is more than half a stage width left of the
                    // camera, which is past the left screen edge; with width 1280 and camera x
                    // 2000 the cut is below 1360. It is only deactivated here, not moved to
                    // deadPos.
                    if (enemy.transform.position.x < camPos.x - Constant.STAGE_PX.x / 2)
                    {
                        enemy.gameObject.SetActive(false);
                    }
                }
            }
        }

        public override void Reset()
        {
            foreach (var enemy in allPool)
            {
                // Every pooled enemy is parked, including inactive ones.
                enemy.transform.position = deadPos;
                if (enemy.gameObject.activeSelf)
                {
                    Return(enemy);
                    enemy.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 指定したタイプのエネミーを取得する
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Enemy GetByType(EnemyType type)
        {
            // The enum's integer picks the container, so Normal uses containerList[0].
            var pool = containerList[(int)type].Pool;
            foreach (var enemy in pool)
            {
                if (!enemy.gameObject.activeSelf)
                {
                    // Activating it marks it taken; positioning is left to the caller.
                    enemy.gameObject.SetActive(true);
                    return enemy;
                }
            }

            //空が見つからなかったので追加作成してリストに登録
            var created = Create(type);
            // Growth is permanent: the new enemy stays in both its type pool and allPool.
            containerList[(int)type].Pool.Add(created);
            return created;
        }

        /// <summary>
        /// 戻す
        /// </summary>
        /// <param name="em"></param>
        public void Return(Enemy em)
        {
            em.transform.position = deadPos;
            em.gameObject.SetActive(false);
        }

        #region ON/OFF

        /// <summary>
        /// ON動作開始
        /// </summary>
        public void PlayActive()
        {
            callbackActiveSelf(e => { e.PlayStart(); });
        }

        /// <summary>
        /// OFF動作終了
        /// </summary>
        public void StopActive()
        {
            callbackActiveSelf(e => { e.Stop(); });
        }

        /// <summary>
        /// 起動しているもののみのコールバック呼び出し
        /// </summary>
        /// <param name="proc"></param>
        private void callbackActiveSelf(Action<Enemy> proc)
        {
            // Only enemies active at the time of the call are touched; inactive ones get no start
            // or stop.
            foreach (Enemy e in allPool)
            {
                if (e.gameObject.activeSelf)
                {
                    proc(e);
                }
            }
        }

        #endregion ON/OFF
    }
}
