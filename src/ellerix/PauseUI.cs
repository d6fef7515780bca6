/*
 * Pause panel. Showing it stops environment effects, pauses the current BGM, updates the stage
 * label and pauses all Pauser objects. Hiding it undoes these steps before deactivating.
 */
using UnityEngine;
using UnityEngine.UI;
namespace ellerix{
	public class PauseUI : BaseUI {

		[SerializeField]
		private WorldLabel stageLabel;

		public PauseUI(){
		}

		public override void StartThis(){
			base.StartThis();
			EnvironmentManager.Instance.StopAll();
			Sound.Pause(WorldManager.Instance.NowBGM,1);
			stageLabel.UpdateSelect(WorldManager.Instance.StageCounter);
			Pauser.PauseAll();
		}

		public override void EndThis(){
			Sound.Resume(WorldManager.Instance.NowBGM,1);
			EnvironmentManager.Instance.Init();
			// While a frame-skip pause is active, the pausers stay paused.
			if(!TimeManager.Instance.isFrameSkipPause){
				Pauser.ResumeAll();
			}
			base.EndThis();
		}
	}
}
