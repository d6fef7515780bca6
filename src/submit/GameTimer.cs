/*
 * Frame-driven timer that adds Time.deltaTime to leftTime and exposes progress as timeRate, which
 * is leftTime divided by limitTime. The caller advances it with Update once per frame and reads
 * the returned flag or IsTimeUp. The type decides what happens at the limit: NORMAL holds at 1,
 * ONE_SHOT reports once, LOOP restarts from zero, LOOP_SMOOTH carries the overshoot into the next
 * lap, and LOOP_PINGPONG reverses direction. Reset rewinds to zero and re-arms ONE_SHOT.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


/// <summary>
/// 汎用タイマー.副作用予防の為、Scene毎に破棄して。
/// </summary>
namespace submit
{
	[Serializable]
    public class GameTimer
    {
        public enum TYPE
        {
            NORMAL,
            ONE_SHOT,			// 一回のみ
            LOOP,				// ループ
			LOOP_SMOOTH,		// ループ。制限時間丁度に残り時間がリセットされない。制限時間を超えている。
			LOOP_PINGPONG,		// ping-pongループ。timeRateを逆方向に動かす用。
        }

		public float limitTime;		// 制限時間[sec]
        public float leftTime;		// 残り時間[sec]
        public TYPE type;		// タイプ

		private bool mIsEndOneShot;
		private bool mIsTimeUp;		//時間切れ。
		private bool mIsPingPongUp = true;	//ping-pongの進行方向

		public GameTimer()
		{
		}
		public GameTimer(float _limitTime)
		{
			limitTime = _limitTime;
		}
		public GameTimer(float _limitTime, TYPE _type)
		{
			limitTime = _limitTime;
			type = _type;
		}

        /// <summary>
        /// 制限時間に対する割合(0～1)
        /// </summary>
		public float timeRate
        {
            get;
            private set;
        }
        /// <summary>
        /// 逆評価用　1 - rate
        /// </summary>
        public float timeInverseRate
        {
            get { return 1f-timeRate; }
        }
        /// <summary>
        /// 経過時間(leftTimeが数えている)
        /// </summary>
        public float elapsedTime
        {
            get { return leftTime; }
        }

        /// <summary>
        /// 時を進めるメソッド
        /// </summary>
        /// <returns>時間切れの場合 true</returns>
        public bool Update()
        {
			return Update(1f);
        }
		
		/// <summary>
		/// 時を進めるメソッド
		/// </summary>
		/// <returns>時間切れの場合 true</returns>
		public bool Update(float scale)
		{
			// A zero limit would divide by zero below, so it counts as finished at once: timeRate
			// is 1 and the result is true on every call, or for ONE_SHOT true on the first call
			// only.
			if (limitTime == 0)
			{
				// 一回だけの場合は false
				if (type == TYPE.ONE_SHOT)
				{
					if (mIsEndOneShot == false)
					{
						mIsEndOneShot = true;
						return true;
					}
					return false;
				}
				
				timeRate = 1;
				return true;
			}

			//--------
			//方向によって残り時間を割り引く
			if( false == this.mIsPingPongUp && TYPE.LOOP_PINGPONG == type )
			{
				// leftTime counts up from 0 despite its name; only the downward half of a
				// ping-pong subtracts.
				leftTime -= Time.deltaTime * scale;
			}
			else
			{
				leftTime += Time.deltaTime * scale;
			}
			
			switch( type )
			{
			case TYPE.NORMAL:
				leftTime = Mathf.Min( leftTime, limitTime);
				timeRate = leftTime/limitTime;
				mIsTimeUp = timeRate >= 1;
				break;
			case TYPE.ONE_SHOT:
				leftTime = Mathf.Min( leftTime, limitTime);
				timeRate = leftTime/limitTime;
				mIsTimeUp = timeRate >= 1;
				
				// ONE_SHOT returns true only on the frame the limit is first reached; later calls
				// return false while timeRate stays 1, until Reset.
				if(mIsTimeUp && false == mIsEndOneShot)
				{
					mIsEndOneShot	= true;
					mIsTimeUp		= true;
				}
				else
				{
					mIsTimeUp = false;
				}
				break;
			case TYPE.LOOP:
				leftTime = Mathf.Min( leftTime, limitTime);
				timeRate = leftTime / limitTime;
				mIsTimeUp = timeRate >= 1;
				if (mIsTimeUp)
				{
					// leftTime restarts at 0, but timeRate keeps the 1 just computed until the
					// next Update, so IsTimeUp still reads true for that frame.
					leftTime = 0;
				}
				break;
			case TYPE.LOOP_SMOOTH:
				// Example: limit 1, leftTime 0.98 plus a 0.05 frame gives 1.03, which reports time
				// up and keeps 0.03, so the next lap starts at rate 0.03 rather than 0.
				mIsTimeUp = leftTime >= limitTime;
				if (mIsTimeUp)
				{
					leftTime -= limitTime;
				}
				timeRate = leftTime / limitTime;
				break;
			case TYPE.LOOP_PINGPONG:
				// 端に着いたら時間切れを返し、向きを変える
				leftTime = Mathf.Clamp( leftTime, 0, limitTime);
				timeRate = leftTime / limitTime;
				// Going up, a rate of 1 flips the direction; going down, a rate of 0 flips it
				// back, so the rate sweeps 0→1→0 and returns true at each end.
				mIsTimeUp = mIsPingPongUp ? timeRate >= 1 : timeRate <= 0;
				if (mIsTimeUp)
				{
					mIsPingPongUp = !mIsPingPongUp;
				}
				break;
			}
			
			return mIsTimeUp;
		}
		
        /// <summary>
        /// 時間をゼロにするメソッド
        /// </summary>
        public void Reset()
        {
            leftTime = 0f;
            timeRate = 0f;
			mIsEndOneShot = false;
        }
		/// <summary>
		/// 時間をFullにするメソッド
		/// </summary>
		public void SetFullTime()
		{
			leftTime = limitTime;
			timeRate = 1;
		}

		/// <summary>
		/// 時間を直に指定
		/// </summary>
		public void SetLeftTime(float time)
		{
			leftTime = time;
			timeRate = leftTime / limitTime;
		}
		/// <summary>
		/// 割合を直に指定
		/// </summary>
		public void SetTimeRate(float rate)
		{
			timeRate = rate;
			leftTime = limitTime * rate;
		}
		/// <summary>
		/// 時間が切れているか取得
		/// </summary>
		public bool IsTimeUp()
		{
			// Recomputed from timeRate alone, so for ONE_SHOT it keeps returning true after the
			// limit while Update returns false.
			mIsTimeUp = timeRate >= 1;
			return mIsTimeUp;
		}
    }
}
