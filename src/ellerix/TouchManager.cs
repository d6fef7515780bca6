/*
 * Gathers touch, flick and button input once per frame for other code to poll. Update clears the
 * current flags, reads the EventSystem's selected object and detects a vertical mouse flick. It
 * then builds per-finger held, down and up flags for finger ids below m_TouchNum. Finally it
 * tracks one finger as the in-game touch, with its world position and a grid-snapped position.
 * LateUpdate counts down the delay that re-enables CurrentUI buttons after a Twitter press and
 * clears the one-frame button state, so ButtonState is seen only between SetPushButton and the end
 * of that frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//タッチ、ボタン
namespace ellerix
{
    public class TouchManager : SingletonMonoBehaviour<TouchManager>
    {


        //カメラ
        Camera m_GameCamera;

        //CAN Systemタッチ
        [SerializeField]
        [Header("イベントシステム")]
        EventSystem m_EventSystem;

        //Gameタッチを有効にするか
        [SerializeField]
        [Header("インゲームタッチ 有効/無効")]
        bool m_IsGameTouch;
        //UIタッチを有効にするか
        [Header("UIタッチ 有効/無効")]
        [SerializeField]
        bool m_IsUiTouch;

        //インゲームで有効なエリア
        [Header("インゲームタッチの有効矩形")]
        [SerializeField]
        Rect m_GameRect;
        [SerializeField]
        [Header("ポーズボタンの矩形")]
        Rect m_PauseRect;

        //グリッドの情報を増やす
        [Header("グリッド情報")]
        [SerializeField]
        int m_GridRenge = 64;
        [Header("フリック判定量")]
        [SerializeField]
        int m_FlickValue = 10;
        /// <summary>
        /// Half-angle of the cone around straight up or straight down that still counts as a
        /// vertical flick.
        /// </summary>
        float m_FlickDegree = 45f;

        //何点タッチするか
        int m_TouchNum = 2;

        bool[] m_IsTouch;
        /// <summary>
        /// Not cleared by ResetTouch, because the down and up edges come from comparing it with the
        /// current frame.
        /// </summary>
        bool[] m_IsTouchPrev;
        bool[] m_IsTouchDown;
        bool[] m_IsTouchUp;
        Vector2[] m_TouchPoint;

        //インゲームに触れているタッチ情報
        int m_InGameTouchId;
        bool m_IsInGameTouch;
        bool m_IsInGameTouchUp;
        Vector2 m_TouchPointWorld;//絶対値（カメラ移動にも影響される）
        Vector2 m_TouchPointGrid;//４８のグリッド化

        Vector2 m_FlickPoint;
        bool m_IsFlickUp;
        bool m_IsFlickDown;

        //CurrentObjectを外部取得（SE用）
        GameObject m_CurrentObject;
        public GameObject CurrentObject{get{ return m_CurrentObject; }}

        /// <summary>
        /// Seconds left before CurrentUI buttons are turned back on; 0 when no countdown is
        /// running.
        /// </summary>
        float m_TwitterTimeWork;
        float m_TwitterTime = 2.0f;

        BaseUI.PushedButton m_PushButton;
        public BaseUI.PushedButton ButtonState { get { return m_PushButton; } }

        public BaseUI CurrentUI;

        /// <summary>
        /// Unlike m_PushButton, this is not cleared in LateUpdate, so it keeps the last accepted
        /// button.
        /// </summary>
        BaseUI.PushedButton m_PushedButton;
        public BaseUI.PushedButton PushedButtonState { get { return m_PushedButton; } }

        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {
            m_GameCamera = Camera.main;

            m_IsTouch = new bool[m_TouchNum];
            m_IsTouchPrev = new bool[m_TouchNum];
            m_IsTouchDown = new bool[m_TouchNum];
            m_IsTouchUp = new bool[m_TouchNum];
            m_TouchPoint = new Vector2[m_TouchNum];

            // -1 marks that no finger is tracked as the in-game touch.
            m_InGameTouchId = -1;
        }

        /// <summary>
        /// 処理
        /// </summary>
        void Update()
        {
            UpdateTouch();
        }

        void LateUpdate()
        {
            LateUpdateUIButton();
        }

        /// <summary>
        /// 各フラグをオールクリア
        /// </summary>
        void ResetTouch()
        {
            for (int i = 0; i < m_TouchNum; i++)
            {
                m_IsTouch[i] = false;
                m_IsTouchDown[i] = false;
                m_IsTouchUp[i] = false;
            }
        }

        /// <summary>
        /// タッチを処理
        /// </summary>
        void UpdateTouch()
        {
            // 前回の処理をそくしてくださいませ
            ResetTouch();

            // UIからのタッチ情報を決める
            UpdateSystemTouch();

            // ゲームからのタッチ情報を決める
            UpdateGameTouch();

        }

        /// <summary>
        /// CanUIからのタッチ情報を決める
        /// </summary>
        void UpdateSystemTouch()
        {
            m_CurrentObject = m_EventSystem.currentSelectedGameObject;
            
            //フリックの処理
            CheckFlick();

            //UIタッチの処理
            CheckTouch();
        }

        /// <summary>
        /// フリック処理
        /// </summary>
        void CheckFlick()
        {
            m_IsFlickUp = false;
            m_IsFlickDown = false;

            // Reads the mouse button, not touches; the press position is kept until the release in
            // a later frame.
            if(Input.GetMouseButtonDown(0))
            {
                m_FlickPoint = Input.mousePosition;
            }
            else if(Input.GetMouseButtonUp(0))
            {
                Vector2 vec = (Vector2)Input.mousePosition - m_FlickPoint;


                // The squared pixel distance is compared with m_FlickValue, so the default 10
                // needs a move of a little over 3 pixels. Example: a drag of (0,5) gives 25,
                // normalizes to (0,1), and its dot of 1 with up is above cos 45 degrees (about
                // 0.71), so it is an up flick. Up and down cannot both be set because that cosine
                // is positive.
                if(vec.sqrMagnitude >= m_FlickValue)
                {
                    float dot;

                    //上フリック
                    dot = Vector3.Dot(vec.normalized, new Vector3(0, 1));

                    if (dot >= Mathf.Cos(Mathf.Deg2Rad * m_FlickDegree))
                    {
                        m_IsFlickUp = true;
                    }


                    //下フリック
                    dot = Vector3.Dot(vec.normalized, new Vector3(0, -1));

                    if(dot >= Mathf.Cos(Mathf.Deg2Rad * m_FlickDegree))
                    {
                        m_IsFlickDown = true;
                    }
                }
            }
        }

        /// <summary>
        /// システムの入力
        /// </summary>
        void CheckTouch()
        {
            // タッチ判定
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);

                // 取得番目がタッチ上限数以下なら取得。それ以上はエディタでのデバッグ用。
                if (t.fingerId >= m_TouchNum) continue;

                int num = t.fingerId;

                // Stored before the phase check, so an Ended touch still leaves its release
                // position here.
                m_TouchPoint[num] = t.position;//最後の座標を確保（離した座標になってしまう為）

                // Ended and Canceled touches leave the held flag false, which the loop below turns
                // into an up edge.
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
                {
                    m_IsTouch[num] = true;
                }
            }


            // 今回のタッチと前回のタッチからトリガー判定を行う
            for (int i = 0; i < m_TouchNum; i++)
            {
                //前回タッチなしかつ今回タッチした場合
                if (m_IsTouch[i] && !m_IsTouchPrev[i]) m_IsTouchDown[i] = true;

                //前回タッチ中かつ今回離した場合
                if (!m_IsTouch[i] && m_IsTouchPrev[i]) m_IsTouchUp[i] = true;

                m_IsTouchPrev[i] = m_IsTouch[i];
            }
        }

        /// <summary>
        /// ゲーム画面の入力
        /// </summary>
        void UpdateGameTouch()
        {
            m_IsInGameTouch = false;
            m_IsInGameTouchUp = false;

            //初期出ない場合は終了
            if (!m_IsGameTouch)
            {
                // Turning in-game touch off drops any tracked finger, so a fresh press is needed
                // after it is turned back on.
                m_InGameTouchId = -1;
                return;
            }

            //有効なタッチIDを探す
            if (m_InGameTouchId == -1)
            {
                //ゲーム画面内をタッチしてる場合
                for (int i = 0; i < m_TouchNum; i++)
                {
                    //触れた瞬間でない場合はスルー
                    if (!m_IsTouchDown[i]) continue;

                    Vector2 tempPosition = m_GameCamera.ScreenToWorldPoint(m_TouchPoint[i]);

                    // The loop does not break, so if both fingers begin inside in the same frame,
                    // the higher index is tracked.
                    if (CheckInGameRect(tempPosition))
                    {
                        m_InGameTouchId = i;
                    }
                }
            }

            //有効なタッチがある場合
            if (m_InGameTouchId != -1)
            {
                // 指が離れた場合
                if (m_IsTouchUp[m_InGameTouchId])
                {
                    // The release frame reports only IsInGameTouchUp; the last world and grid
                    // points are kept for it.
                    m_IsInGameTouchUp = true;
                    m_IsInGameTouch = false;

                    m_InGameTouchId = -1;
                }
                else
                {
                    //Stayした時
                    Vector2 tempPosition = m_GameCamera.ScreenToWorldPoint(m_TouchPoint[m_InGameTouchId]);

                    // Stayした時ゲーム画面内にいるかをチェックする
                    if (CheckInGameRect(tempPosition))
                    {
                        m_IsInGameTouch = true;

                        m_TouchPointWorld = tempPosition;

                        // グリッド情報を取得
                        tempPosition = m_TouchPointWorld + new Vector2(480f, 320f);
                        // Only x is snapped. The position is shifted by (480, 320), cut to a
                        // multiple of m_GridRenge, moved to the middle of that cell, then shifted
                        // back. Example with 64: world x 10 becomes 490, 490 / 64 = 7, 7 * 64 + 32
                        // = 480, back to 0. The int cast truncates toward zero, and y passes
                        // through unchanged.
                        tempPosition.x = ((int)tempPosition.x / m_GridRenge) * m_GridRenge + (m_GridRenge / 2);
                        m_TouchPointGrid = tempPosition - new Vector2(480f, 320f);
                    }
                    else
                    {
                        m_IsInGameTouch = false;
                        // Sliding out of the valid area ends tracking without raising the up flag.
                        m_InGameTouchId = -1;
                    }
                }
            }
        }

        /// <summary>
        /// インゲームの判定場所
        /// </summary>
        /// <param name="pos">タッチした座標</param>
        bool CheckInGameRect(Vector2 pos)
        {
            //インゲームで有効なエリアにいるか
            pos -= (Vector2)m_GameCamera.transform.position;

            // The point is taken relative to the camera. Each Rect's x and y act as lower bounds
            // and its width and height as upper bounds, not as sizes. Points on the game area
            // edges pass.
            if (pos.x > m_GameRect.width || pos.x < m_GameRect.x
             || pos.y > m_GameRect.height || pos.y < m_GameRect.y)
            {
                return false;
            }

            //pauseボタンのエリアにいるか    
            if (pos.x <= m_PauseRect.width && pos.x >= m_PauseRect.x
             && pos.y <= m_PauseRect.height && pos.y >= m_PauseRect.y)
            {
                // Points inside the pause rectangle, edges included, are not in-game touches.
                return false;
            }


            return true;
        }

        void LateUpdateUIButton()
        {
            if(m_TwitterTimeWork > 0)
            {
                m_TwitterTimeWork -= Time.deltaTime;

                if (m_TwitterTimeWork <= 0)
                {
                    // CurrentUI has to be set by the time the countdown ends, since ButtonActive
                    // is called on it.
                    CurrentUI.ButtonActive(true);
                    m_TwitterTimeWork = 0;            
                }
            }

            // Cleared every frame, so each accepted press is visible for one frame only.
            m_PushButton = BaseUI.PushedButton.None;
        }

        public void SetPushButton(BaseUI.PushedButton button, SE se)
        {
            // Only the first press in a frame is taken; later ones in that frame are ignored,
            // including their sound.
            if(m_PushButton != BaseUI.PushedButton.None)
            {
                return;
            }

            m_PushButton = button;
            m_PushedButton = button;

            if (se != SE.NONE)
            {
                Sound.Play(se);
            }

            if (m_PushButton == BaseUI.PushedButton.Twitter)
            {
                // Starts the delay that LateUpdateUIButton counts down before re-enabling the
                // buttons.
                m_TwitterTimeWork = m_TwitterTime;
            }
        }

        public void CloseUI()
        {
            if (CurrentUI != null)
            {
                CurrentUI.CloseUI();
            }
        }

        /// <summary> 現在のインゲームのタッチポイント </summary>
        public Vector2 TouchPointWorld { get { return m_TouchPointWorld; } }
        
        /// <summary> 現在のインゲームのタッチポイント ４８間隔 </summary>
        public Vector2 TouchPointGrid { get { return m_TouchPointGrid; } }

        /// <summary> インゲームにタッチしている </summary>
        public bool IsInGameTouch { get { return m_IsInGameTouch; } }
        /// <summary> インゲームからタッチを離した </summary>
        public bool IsInGameTouchUp { get { return m_IsInGameTouchUp; } }
        public bool IsFlickUp { get { return m_IsFlickUp; } }
        public bool IsFlickDown { get { return m_IsFlickDown; } }

        public bool GameTouchActive { get { return m_IsGameTouch; } set { m_IsGameTouch = value; } }
        public bool UiTouchActive
        {
            get { return m_IsUiTouch; }
            set
            {
                m_IsUiTouch = value;
                // Keeps the flag and the EventSystem's enabled state in step.
                m_EventSystem.enabled = m_IsUiTouch;
            }
        }
    }
}
