/*
 * Game-wide singleton. In Awake it loads BuildSettings, and in Start it applies their frame rate
 * to both rendering and the fixed physics step, requests the Game scene and letterboxes the main
 * camera. Each Update recomputes the camera viewport so the target aspect survives window resizes,
 * then lets SceneManager try any pending scene change. calcAspect reads the settings loaded in
 * Awake, so it must not run before Awake.
 */
using UnityEngine;

namespace ellerix
{
    /// <summary>
    /// ゲームクラス.
    /// </summary>
    public class Game : SingletonMonoBehaviour<Game>
    {
        GameData myGameData;
        ScrollCamera scrollCam;
        BuildSettings buildSettings;

        ///////////////////////////////////////////////////////////////////////////////////
        /// @fn void Awake()
        /// @brief AWAKEでプロパティ情報を読み込む
        /// @param[in] 
        /// @param[out] 
        /// @return なし
        ///////////////////////////////////////////////////////////////////////////////////

        void Awake()
        {
            // If the asset is missing or of another type, the as-cast yields null, and Start and
            // calcAspect would then fail when they read it.
            buildSettings = Resources.Load(
                "ellerix/Settings/BuildSettings") as BuildSettings;

            myGameData = GetComponent<GameData>();
        }

        ///////////////////////////////////////////////////////////////////////////////////
        /// @fn void Start()
        /// @brief 基本設定を行う
        /// @param[in] 
        /// @param[out] 
        /// @return なし
        ///////////////////////////////////////////////////////////////////////////////////
        
        void Start()
        {
            // 各マネージャやシーンの構築.
            Application.targetFrameRate = buildSettings.FrameRate;
            // The physics step equals one render frame: at a FrameRate of 60, fixedDeltaTime is
            // about 0.0167 s.
            Time.fixedDeltaTime = 1.0f / buildSettings.FrameRate;

            SceneManager.Instance.RequestScene(SceneManager.SceneType.Game);
            Camera.main.rect = calcAspect();

            // ScrollCam returns null until Start has run.
            scrollCam = Camera.main.GetComponent<ScrollCamera>();
        }

        ///////////////////////////////////////////////////////////////////////////////////
        /// @fn void Update()
        /// @brief 毎フレーム 更新処理を行う
        /// @param[in] 
        /// @param[out] 
        /// @return なし
        ///////////////////////////////////////////////////////////////////////////////////

        void Update()
        {
            // Runs every frame so the viewport follows changes in screen size.
            Camera.main.rect = calcAspect();


            // シーンの更新.
            SceneManager.Instance.TryChangeScene();

        }

        ///////////////////////////////////////////////////////////////////////////////////
        /// @fn void FixedUpdate()
        /// @brief 物理挙動用の固定フレーム周期で更新処理を行う
        /// @param[in] 
        /// @param[out] 
        /// @return なし
        ///////////////////////////////////////////////////////////////////////////////////

        void FixedUpdate()
        {
        }

        public GameData MyGameData
        {
            get { return myGameData; }
        }

        public ScrollCamera ScrollCam
        {
            get { return scrollCam; }
        }

        public Rect calcAspect()
        {
            // The cast makes the division floating point; for example, 1280 by 720 gives about
            // 1.778.
            float n_TargetAspect = (float)buildSettings.ScreenWidth / buildSettings.ScreenHeight;
            float n_ScreenAspect = (float)Screen.width / Screen.height;
            float n_Ratio = n_ScreenAspect / n_TargetAspect;
            Rect n_Camrect = new Rect(0, 0, 1, 1);

            //縮める場合
            if (1.0f > n_Ratio)
            {
                n_Camrect.x = 0.0f;
                n_Camrect.width = 1.0f;

                n_Camrect.y = (1.0f - n_Ratio) / 2.0f;
                n_Camrect.height = n_Ratio;
            }
            //延ばす場合
            else
            {
                // Screen as wide as or wider than the target: invert the ratio so it is at most 1
                // and centre horizontally. Example: a 21:9 screen (2.333) with a 16:9 target gives
                // 1.3125, inverted to about 0.762, so x is about 0.119. Equal aspects give a full
                // rect.
                n_Ratio = 1.0f / n_Ratio;

                n_Camrect.x = (1.0f - n_Ratio) / 2.0f;
                n_Camrect.width = n_Ratio;
                n_Camrect.y = 0;
                n_Camrect.height = 1;
            }

            return n_Camrect;
        }
    }
}
