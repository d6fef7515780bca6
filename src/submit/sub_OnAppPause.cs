/*
 * Forwards each application pause and resume to the SoundEnvInterface found once in Awake; it does
 * nothing if none was found.
 */
using UnityEngine;

namespace submit
{
	public class sub_OnAppPause : MonoBehaviour
	{

		//private
		private SoundEnvInterface mSoundEnvInterface = null;

		void Awake()
		{
			mSoundEnvInterface = FindObjectOfType<SoundEnvInterface>();
			
		}
		void OnApplicationPause(bool pauseStatus)
		{

			if (mSoundEnvInterface)
			{
				mSoundEnvInterface.OnApplicationPauseAdd(pauseStatus);
			}
		}
	}
}
