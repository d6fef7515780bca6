using System;
using System.Collections.Generic;
using UnityEngine;

namespace ellerix
{
    public class EnvironmentManager : SingletonMonoBehaviour<EnvironmentManager>
    {
        [SerializeField]
        [Header("環境音再生するか")]
        private bool playEnv = true;

        [Serializable]
        public class WorldEnv
        {
            [Header("ずっと再生される環境音")]
            public SE EnvClip = SE.ENV_WORLD_1;

			[Header("EnvClipのループ時間")]
			public float LoopTime = 1f;

			[Header("ランダム再生の環境音")]
            public List<SE> RandomClip = new List<SE>();
        }

		[Header("ランダム再生の最短時間")]
		[SerializeField]
		private float randomMinSec = 2f;

		[Header("ランダム再生の最長時間")]
		[SerializeField]
		private float randomMaxSec = 5f;

		[Header("環境音")]
        [SerializeField]
        private List<WorldEnv> worldEnvList = new List<WorldEnv>();

		private float randomTimer;
		private float envTimer;
		private float randomTime;

		private int selectedWorld;

		public bool PlayEnv
        {
			set { playEnv = value;  }
        }

        // Use this for initialization
        void Start()
        {
			// World counter is used directly as the index into worldEnvList, so the list needs one
			// entry per world.
			selectedWorld = WorldManager.Instance.WorldCounter;
			Init ();
        }

        // Update is called once per frame
        void Update()
        {
			if (!playEnv)
			{
				return;
			}

			//環境音の再生
			UpdateEnvPlayer();

			//ランダム再生制御
			UpdateRandomPlayer();

			//切り替わっているか比較
			if (selectedWorld != WorldManager.Instance.WorldCounter)
			{
				selectedWorld = WorldManager.Instance.WorldCounter;
				UpdateSelect();
			}
        }

		/// <summary>
		/// Stays silent until Init sets playEnv back to true.
		/// </summary>
		public void StopAll()
        {
			playEnv = false;
			Stop();
        }

		private void Stop()
        {
			foreach(var world in worldEnvList)
            {
				Sound.StopByOrder(world.EnvClip, 0);
				foreach (var se in world.RandomClip)
					Sound.StopByOrder(se, 0);
			}
        }

        public void Init()
        {
			playEnv = true;
			randomTimer = 0;
			envTimer = 0f;
            // The next random clip plays after an interval somewhere between the min and max
            // times.
            randomTime = UnityEngine.Random.Range(randomMinSec, randomMaxSec);

            UpdateSelect();
        }

		private void UpdateEnvPlayer()
        {
			envTimer += Time.deltaTime;
			if(envTimer > worldEnvList[selectedWorld].LoopTime)
            {
				Sound.Play(worldEnvList[selectedWorld].EnvClip, 0);
				envTimer = 0f;
			}
			
		}

		private void UpdateRandomPlayer()
        {
			// A world with no random clips skips the random timer.
			if (worldEnvList[selectedWorld].RandomClip.Count <= 0)
				return;

			randomTimer += Time.deltaTime;
			if(randomTimer > randomTime)
            {

				// Random clips play at a random point within one stage size centered on the
				// camera.
				var pos = Game.Instance.ScrollCam.transform.position
						+ new Vector3(
					UnityEngine.Random.Range(-Constant.STAGE_PX.x / 2, Constant.STAGE_PX.x / 2),
					UnityEngine.Random.Range(-Constant.STAGE_PX.y / 2, Constant.STAGE_PX.y / 2),
					0f
					);

				// Integer Range excludes the maximum, so index is always in range.
				var index = UnityEngine.Random.Range(0, worldEnvList[selectedWorld].RandomClip.Count);
				Sound.Play(worldEnvList[selectedWorld].RandomClip[index], pos, 0);

				randomTime = UnityEngine.Random.Range(randomMinSec, randomMaxSec);
				randomTimer = 0f;
			}
		}

		private void UpdateSelect()
        {
			envTimer = 0f;

			Stop();
			Sound.Play(worldEnvList[selectedWorld].EnvClip, 0);

		}
	}
}
