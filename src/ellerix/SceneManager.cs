/*
 * Swaps the running scene prefab in two steps. RequestScene stores one pending scene type.
 * TryChangeScene later destroys the current scene object, instantiates the prefab that Start
 * loaded for that type, parents it under the Game object and clears the request. Start puts only
 * the Game type into the prefab dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
    public class SceneManager : SingletonMonoBehaviour<SceneManager>
    {
        public enum SceneType
        {
            None = -1,

            Game,
        };

        private GameObject activeSceneObject;
        private SceneType requestSceneType = SceneType.None;
        private SceneType activeSceneType = SceneType.None;
        private Dictionary<SceneType, Object> sceneResourceObjects = new Dictionary<SceneType, Object>();

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // シーンリソース読み込み
            sceneResourceObjects.Add(SceneType.Game, Resources.Load("ellerix/Prefabs/Scenes/GameScene"));
        }

        /// <summary>
        /// シーン管理リセット
        /// </summary>
        public override void Reset()
        {
            requestSceneType = SceneType.None;
            activeSceneType = SceneType.None;
            activeSceneObject = null;
        }

        /// <summary>
        /// シーンリクエスト
        /// リクエスト保留可能
        /// </summary>
        public bool RequestScene(SceneType type)
        {
            // Only one request can be pending; later ones get false until TryChangeScene consumes
            // it. Requesting None returns true but leaves nothing pending.
            if (requestSceneType == SceneType.None)
            {
                requestSceneType = type;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 渡したシーンが現在のアクティブシーンかどうか
        /// </summary>
        public bool IsActiveScene(SceneType type) { return activeSceneType == type; }

        /// <summary>
        /// シーンチェンジを試みる
        /// </summary>
        public bool TryChangeScene()
        {
            // シーンのリクエストがなかったら何もしない
            if (requestSceneType == SceneType.None) return false;

            if (activeSceneObject != null)
            {
                Destroy(activeSceneObject);
                activeSceneObject = null;
            }

            // リクエストされたシーンを走らせる
            activeSceneObject = Instantiate(sceneResourceObjects[requestSceneType], Vector3.zero, Quaternion.identity) as GameObject;

            // Parenting needs Game.Instance to exist at the moment the change runs.
            activeSceneObject.transform.SetParent(Game.Instance.gameObject.transform);

            // activeSceneType only changes here and in Reset, so IsActiveScene reflects the last
            // completed change, not a pending request.
            activeSceneType = requestSceneType;

            // リセット
            requestSceneType = SceneType.None;

            // 処理終了
            return true;
        }

        /// <summary>
        /// 任意のシーン取得
        /// </summary>
        public T GetActiveScene<T>() where T : Scene
        {
            // Returns null when no scene is active or when the active scene object has no T
            // component.
            return activeSceneObject != null ? activeSceneObject.GetComponent<T>() : null;
        }
    }
}
