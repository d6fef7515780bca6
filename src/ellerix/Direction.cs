/*
 * Timed sequence controller with three states: None (hidden), Start (counting down the animation
 * time) and End (finished but still visible). StartThis works only from None: it shows the object,
 * loads the timer, resets the sound player and stops environment sounds. The Update countdown then
 * moves the state to End, which isEnd reports. EndThis hides the object, returns to None and
 * reinitialises the EnvironmentManager, so StartThis can run again.
 */
using UnityEngine;

namespace ellerix
{
    public class Direction : MonoBehaviour
    {
        public enum OpeningState
        {
            None = 0,
            Start,
            End,
        }


        [SerializeField]
        [Header("アニメーションの時間")]
        private float m_AnimationTime = 30.0f;
       
        //状態
        private OpeningState m_State;
        //特定の状態の際に経過時間保存しておく変数
        private float m_WorkTime;
        private AnimatorSoundPlayer soundPlayer;

        /// <summary>
        /// 終了したかどうかを調べます
        /// </summary>
        public bool isEnd
        {
            get { return m_State == OpeningState.End; }
        }

        // Use this for initialization
        void Start()
        {
            m_State = OpeningState.None;
            // Deactivated at startup, so Update and its state machine only run after StartThis
            // reactivates the object.
            this.gameObject.SetActive(false);
            soundPlayer = GetComponent<AnimatorSoundPlayer>();
        }
        
        // Update is called once per frame
        void Update()
        {
            switch (m_State)
            {
                case OpeningState.Start:
                    UpdateStart();
                    break;
                case OpeningState.End:
                    UpdateEnd();
                    break;
            }
        }

        public void StartThis()
        {
            // Calls made while the sequence is running or ended are ignored, so a finished
            // sequence must be closed with EndThis before it can start again.
            if (m_State != OpeningState.None)
            {
                return;
            }
            m_State = OpeningState.Start;
            this.gameObject.SetActive(true);
            m_WorkTime = m_AnimationTime;
            soundPlayer.Reset();
            // 鳴っている音を止める
            EnvironmentManager.Instance.StopAll();
        }

        public void EndThis()
        {
            if (m_State == OpeningState.None)
            {
                return;
            }
            m_State = OpeningState.None;
            this.gameObject.SetActive(false);
            // 諸々の初期化
            EnvironmentManager.Instance.Init();
        }

        private void UpdateStart()
        {
            // This uses unscaled Time.deltaTime. With the default of 30, the state reaches End
            // after about 30 seconds of real time.
            m_WorkTime -= Time.deltaTime;
            //時間を過ぎたら消去を始める
            if (m_WorkTime <= 0.0f)
            {
                m_State = OpeningState.End;
            }
        }
        /// <summary>
        /// End needs no per-frame work; the object stays in End until EndThis is called.
        /// </summary>
        private void UpdateEnd()
        {
            //特に何もしない
        }
    }
}
