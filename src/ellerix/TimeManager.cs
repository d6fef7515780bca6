/*
 * Keeps a clamped game clock and a lag-aware time scale. Each FixedUpdate first mirrors the
 * frame-skip state of submit.FrameSkipManager onto Pauser.PauseAll and ResumeAll. It then compares
 * the time since the previous FixedUpdate with safeTime, scaling TimeScale down when steps come
 * late. Last, it advances m_Time, but only while the clock is not stopped. ResetThis, which Start
 * calls, leaves the clock stopped at zero, so Play or ResetPlay must be called before it counts.
 */
using UnityEngine;

/// <summary>
/// ゲームの経過時間
/// </summary>
namespace ellerix
{
    public class TimeManager : SingletonMonoBehaviour<TimeManager>
    {
        [SerializeField]
        [Header("最大経過時間")]
        float m_TimeMax = 5999;//見た目0で最大値
        [SerializeField]
        [Header("通常速度")]
        float m_NormalTimeScale = 1.0f;
        [Header("早送り")]
        [SerializeField]
        float m_HighTimeScale = 2.0f;           //早送り用の倍速


        float m_Time;
        bool m_IsStop;

        float safeTime = 0.05f; //処理遅延が発生し始める秒数
        float m_GameTimeScale;//実際のゲーム速度
        float m_SystemTimeScale = 1.0f;//システム上のゲーム速度

        float oldTime;
        bool m_FrameSkipPause;


        public float TimeMax { get { return m_TimeMax; } }//見た目0で最大値
        public int GameTime { get { return (int)m_Time; } }
        public int GameTimeMinutes { get { return (int)m_Time / 60; } }
        public int GameTimeSecond { get { return (int)m_Time % 60; } }
        public string TextMinutes { get { return TimeToString(GameTimeMinutes); } }
        public string TextSecond { get { return TimeToString(GameTimeSecond); } }

        public float TimeScale { get { return m_GameTimeScale; } }

        public bool AccelFlag;

        public bool isFrameSkipPause { get { return m_FrameSkipPause; } }

        public string TimeToString(int value)
        {
            // Gives two characters for values below 100: 7 gives "07", while 123 gives "12" + "3".
            return (value / 10).ToString() + (value % 10).ToString();
        }

        void Start()
        {
            ResetThis();            
        }


        /// <summary>
        /// タイムスケールの設定
        /// </summary>
        void FixedUpdate()
        {
            if (submit.FrameSkipManager.Instance.isFrameSkip)
            {
                // m_FrameSkipPause makes the pause and the resume run once per change of the
                // frame-skip state, not on every step.
                if (!m_FrameSkipPause)
                {
                    Pauser.PauseAll();
                    m_FrameSkipPause = true;
                }
            }
            else
            {
                if (m_FrameSkipPause)
                {
                    Pauser.ResumeAll();
                    m_FrameSkipPause = false;
                }
            }

            //変化あるの
            float elapsed = Time.time - oldTime;
            // Example: a gap of 0.1 s gives scale 0.5 and halves TimeScale. A zero gap gives
            // positive infinity under float division, which takes the unscaled branches below.
            float scale = safeTime / elapsed;
            if (elapsed > safeTime)
            {
                m_GameTimeScale = m_SystemTimeScale * scale;//スケールを広げるゾ
            }
            else
            {
                m_GameTimeScale = m_SystemTimeScale;//ここが基本値

                // Fast-forward applies only when steps arrive on time; in the late branch the
                // system scale is scaled down instead.
                if (AccelFlag) m_GameTimeScale = m_HighTimeScale;//r早送り要求あり
            }

            
            //ゲージの消費
            if (!m_IsStop)
            {
                //何を基準にするかの意味
                if (scale <= 1.0f)
                {
                    m_Time += Time.deltaTime * scale;
                }
                else
                {
                    m_Time += Time.deltaTime;
                }

                if (m_Time >= m_TimeMax) m_Time = m_TimeMax;
                if (m_Time < 0) m_Time = 0;
            }

            oldTime = Time.time;
        }

        /// <summary>
        /// リセット
        /// </summary>
        public void ResetThis()
        {
            m_Time = 0;
            // The clock is left stopped here; ResetPlay also zeroes the time but starts the clock
            // and keeps the current time scales.
            m_IsStop = true;

            m_GameTimeScale = m_NormalTimeScale;
            m_SystemTimeScale = m_NormalTimeScale;
        }
        /// <summary>
        /// 再生
        /// </summary>
        public void Play()
        {
            m_IsStop = false;
        }
        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            m_IsStop = true;
        }
        /// <summary>
        /// 初期化→再生
        /// </summary>
        public void ResetPlay()
        {
            m_Time = 0;
            m_IsStop = false;
        }

        /// <summary>
        /// タイムスケールを戻す
        /// </summary>
        public void TimeScaleNormalSpeed()
        {
            m_SystemTimeScale = m_NormalTimeScale;
        }
        /// <summary>
        /// タイムスケールを倍速にもどして
        /// </summary>
        public void TimeScaleHighSpeed()
        {
            m_SystemTimeScale = m_HighTimeScale;
        }
    }
}
