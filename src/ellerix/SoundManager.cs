/*
 * Sound layer over the c05cmn base classes. SoundManager is a scene singleton holding the
 * SoundController, and the static Sound class is the game's entry point: it turns SE, BGM and
 * SEGroup values into sound names through SoundFile and passes them to the controller.
 * SoundController adds lookup of players and groups by name, mute control and pause/resume.
 * SoundPlayer adds a pause that waits for a fade-out to reach silence. SoundFile's name tables
 * fill on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using c05cmn;

/// <summary>
/// Generic scene singleton: the instance is found with FindObjectOfType on first access, then
/// cached separately for each closed type T.
/// </summary>
public class IMonoSingleton<T> : MonoBehaviour where T : IMonoSingleton<T> {
	// インスタンスに access するためのプロパティ
	public static T instance
	{
		get 
		{
			if(mInstance==null)
			{
				T found = FindObjectOfType(typeof(T)) as T;

				// When no object exists, the error is logged, null is returned, and the search
				// runs again on the next access.
				if (found == null) 
				{
					Debug.LogError(typeof(T).ToString()+"is nothing");
				} 
				else
				{
					mInstance = found;
				}
			}

			return mInstance;
		}
	}

	// クラスのインスタンスを保存するための static 変数
	private static T mInstance;
}


namespace ellerix{
	public class SoundManager : IMonoSingleton<SoundManager>
	{
		[HideInInspector]
		public SoundController sound;
		/// <summary>
		/// Awake caches the SoundController from the same object; until then, Sound.Controller
		/// returns null.
		/// </summary>
		void Awake()
		{
			sound = GetComponent<SoundController>();
		}
	}

	public static class Sound
	{
		/// <summary>
		/// Every Sound call resolves the controller through the singleton, so a SoundManager must
		/// be in the scene.
		/// </summary>
		public static SoundController Controller { get { return SoundManager.instance.sound; } }
		//Gameクラスのゲームデータを再設定する際に呼ぶ
		public static void Refresh(){
			GameData data = Game.Instance.MyGameData;
			if(data.MySE>0.0f){
				Controller.GetSoundGroup("SE").Mute=false;
			}
			else{
				Controller.GetSoundGroup("SE").Mute=true;
			}
			if(data.MyBGM>0.0f){
				Controller.GetSoundGroup("BGM").Mute=false;
			}
			else{
				Controller.GetSoundGroup("BGM").Mute=true;
			}
		}
		public static void Play(string name,int id=0) { Controller.PlayByOrder(name,id); }
		/// <summary>
		/// The enum overloads map the value to a sound name through SoundFile; a value missing from
		/// the table makes the lookup throw KeyNotFoundException.
		/// </summary>
		public static void Play(SE name,int id=0) { Controller.PlayByOrder(SoundFile.Get(name),id); }
		public static void Play(SE name, Vector3 pos,int id=0) { Controller.PlayByOrder(SoundFile.Get(name), pos,id); }
		public static void Play(BGM name,int id=0) { Controller.PlayByOrder(SoundFile.Get(name),id); }
		public static void Pause(BGM name,int id=0) { Controller.Pause(SoundFile.Get(name),id); }
		public static void Resume(BGM name,int id=0) { Controller.Resume(SoundFile.Get(name),id); }
		public static void StopByOrder(string name,int id=0) { Controller.StopByOrder(name,id); }
		public static void StopByOrder(SE name,int id=0) { Controller.StopByOrder(SoundFile.Get(name),id); }
		/// <summary>
		/// A BGM stop is forwarded only when that BGM is playing; SE and name stops are forwarded
		/// without this check.
		/// </summary>
		public static void StopByOrder(BGM name,int id=0) { 
			if(Controller.IsPlaying(SoundFile.Get(name))){
				Controller.StopByOrder(SoundFile.Get(name),id);
			}
		}

		/// <summary>
		/// Mutes only the gimmick, god-power and player groups, leaving UI, environment, OP and ED
		/// sounds audible; UnmuteInGame reverses exactly these three.
		/// </summary>
		public static void MuteInGame(){
			MuteGroup(SEGroup.GIMMICK);
			MuteGroup(SEGroup.GODPOWER);
			MuteGroup(SEGroup.PLAYER);
		}
		public static void UnmuteInGame(){
			UnmuteGroup(SEGroup.GIMMICK);
			UnmuteGroup(SEGroup.GODPOWER);
			UnmuteGroup(SEGroup.PLAYER);
		}
		public static void MuteGroup(SEGroup name) { Controller.MuteGroup(SoundFile.Get(name)); }
		public static void UnmuteGroup(SEGroup name) { Controller.UnmuteGroup(SoundFile.Get(name)); }

	}

	public class SoundController : SoundControllerBase 
	{
		/// <summary>
		/// Looks up a player by name through the base class and casts it; returns null when the
		/// name is unknown or the player is not a SoundPlayer.
		/// </summary>
		public SoundPlayer GetSoundPlayer(string name)
		{
			SoundPlayerBase retPlayer = null;
			if (OutSoundPlayer(name, ref retPlayer))
				return retPlayer as SoundPlayer;
			return null;
		}

		/// <summary>
		/// Same lookup for groups; MuteGroup and UnmuteGroup skip unknown names without effect.
		/// </summary>
		public SoundGroup GetSoundGroup(string name)
		{
			SoundGroupBase retGroup = null;
			if (OutSoundGroup(name, ref retGroup))
				return retGroup as SoundGroup;
			return null;
		}

		public void MuteGroup(string name)
		{
			SoundGroup grp = GetSoundGroup(name);
			if (grp != null)
				grp.Mute = true;
		}

		public void UnmuteGroup(string name)
		{
			SoundGroup grp = GetSoundGroup(name);
			if (grp != null)
				grp.Mute = false;
		}
			
		/// <summary>
		/// The id picks the player setting inside PauseByOrder, which fades out first when that
		/// setting has a fade-out time.
		/// </summary>
		public void Pause(string name, int id)
		{
			SoundPlayer player = GetSoundPlayer(name);
			player.PauseByOrder(id);

		}

		public void Resume(string name, int id)
		{
			SoundPlayer player = GetSoundPlayer(name);
			player.Resume(id);
		}

		// BGMの再生
		public string[] GetPlayingBGM()
		{
			List<string> names = new List<string>();

			// Collects the MEMO of every entry in SoundTable that is playing.
			foreach(KeyValuePair<string, SoundPlayerBase> pair in SoundTable)
			{
				if (pair.Value.IsPlaying())
				{
					names.Add(pair.Value.MEMO);
				}
			}

			return names.ToArray();
		}
		// SEの再生
		public string[] GetPlayingSE()
		{
			List<string> names = new List<string>();

			foreach(KeyValuePair<int, SoundPlayerBase> pair in SoundHandleTable)
			{
				// Entries with a non-empty MEMO are skipped, so only players without one are
				// reported, by their object name.
				if (pair.Value.MEMO != string.Empty) continue;

				if (pair.Value.IsPlaying())
				{
					names.Add(pair.Value.name);
				}
			}

			return names.ToArray();
		}
	}

	public class SoundGroup : SoundGroupBase 
	{

	}

	public class SoundPlayer : SoundPlayerBase
	{
		/// <summary>
		/// Set when a fade-out is meant to end in a pause; Update completes the pause once the
		/// volume reaches zero.
		/// </summary>
		private bool IsPrePause = false;
		public void FadeOutPause()
		{
			FadeOut();
			IsPrePause = true;
		}

		public void Resume(int id)
		{
			// Setting(id) is applied first, so Play and FadeIn use that setting.
			Setting(id);
			Play();
			FadeIn();
		}
		public void PauseByOrder(int id){
			Setting(id);
			// With a fade-out time, the pause waits until the fade reaches silence; without one,
			// it pauses at once.
			if(Current.FadeOutSec>0){
				FadeOutPause();
			}else{
				Pause();
			}
		}
		protected override void Update()
		{
			base.Update();
			// The volume must be exactly 0.0 for the deferred pause to run, after which the flag
			// is cleared.
			if (IsPrePause && GetVolume() == 0.0f)
			{
				Pause();
				IsPrePause = false;
			}
		}
	}

	public class SoundFilter : SoundFilterBase 
	{
	}

	public static class SoundFile{
		/// <summary>
		/// Name tables for the enum lookups, each filled by the first Get call that finds it empty
		/// and reused after that.
		/// </summary>
		private static Dictionary<SEGroup, string> GroupTable = new Dictionary<SEGroup, string>();
		private static Dictionary<BGM, string> BGMTable = new Dictionary<BGM, string>();
		private static Dictionary<SE, string> SETable = new Dictionary<SE, string>();

		public static string Get(SEGroup grp)
		{
			// Filled only while empty; a key still missing after filling makes the indexer throw
			// KeyNotFoundException.
			if (GroupTable.Count == 0)
			{
				GroupTable[SEGroup.UI]      = "<ui>";
				GroupTable[SEGroup.GIMMICK] = "<gimmick>";
				GroupTable[SEGroup.GODPOWER]  = "<godpower>";
				GroupTable[SEGroup.PLAYER]  = "<pl>";
				GroupTable[SEGroup.ENV]     = "<env>";
				GroupTable[SEGroup.OP]      = "<op>";
				GroupTable[SEGroup.ED]      = "<ed>";
			}

			return GroupTable[grp];
		}
		public static string Get(BGM bgm)
		{
			// Only the four stage tracks have names here.
			if(BGMTable.Count==0)
			{
				BGMTable[BGM.STAGE01]= "m01_stage-site_silhouette_intro_loop_sus";
				BGMTable[BGM.STAGE02]= "m02_stage-jungle_silhouette_intro_loop_sus";
				BGMTable[BGM.STAGE03]= "m03_stage-night_silhouette_intro_loop_sus";
				BGMTable[BGM.STAGE04]= "m04_stage-sky_silhouette_intro_loop_sus";
			}
			return BGMTable[bgm];
		}
		public static string Get(SE se)
		{
			// Every SE value passed to Sound.Play or StopByOrder needs an entry in this table.
			if(SETable.Count==0)
			{
				//UI
				SETable[SE.UI_ENTER]				= "ui_touch_enter_my_l_01";
				SETable[SE.UI_SELECT]				= "ui_touch_select_my_e_01";
				
				//FX
				SETable[SE.FX_GOAL]					= "fx_good_clear_my_c_01";					//ゴール演出（タイプAのみ）
				SETable[SE.FX_STAGE_GOAL]			= "fx_good_clear_my_d_01";					//ステージクリア演出
				SETable[SE.FX_RAIN]					= "fx_water_rain_my_a_01";					//雨が降る演出
				SETable[SE.FX_THUNDER]				= "fx_thunder_m_my_b_01";					//雷が落ちる演出
				SETable[SE.FX_WIND]					= "whoosh_m_wind_my_a_01";					//風が吹く演出
				SETable[SE.FX_ROCK]					= "impact_fall_stone_my_a_01";				//岩落下演出
				SETable[SE.FX_ROCK_BREAK]			= "impact_explosion_s_stone_my_b_01";		//岩を壊す
				SETable[SE.FX_ROCK_WALL]			= "impact_hit_m_stone_my_a_02";				//岩の壁
				SETable[SE.FIRE_OUT]				= "fx_fire_extinguish_my_a_01";					//火消える
				SETable[SE.FIRE_UP]					= "fx_fire_burst_my_a_01";					//火ブースト
				
				//FX：Object変化系
				SETable[SE.METAL_WATER_HIT]			= "fx_water_on_metal_my_a_01";				//金属を錆びさせる
				SETable[SE.METAL_THUNDER_HIT]		= "fx_thunder_m_on_metal_my_a_01";			//金属を磁化させる
				SETable[SE.METAL_ROCK_HIT]			= "impact_hit_s_metal_my_c_01";				//金属を岩化させる
				SETable[SE.SEED_HIT]				= "impact_hit_s_leaf_my_a_01";				//種を落とす
				SETable[SE.SEED_GROW]				= "fx_good_grow_tree_my_a_01";				//種を木に変える、成長させる
				SETable[SE.SEED_SWAY]				= "foley_movement_sway_leaf_my_a_01";		//種が揺れる
				SETable[SE.SEED_SMOKE]				= "fx_smoke_my_c_01";						//種にから出る煙
				SETable[SE.IVY_FALL]				= "impact_fall_tree_my_a_01";
				SETable[SE.IVY_SHRINK]				= "fx_bad_shrink_tree_my_a_01";				//蔦を岩化（縮小させるとき用）

				//Gimmick
				SETable[SE.SWITCH_ON]				= "foley_prop_push_button_my_a_01";			//スイッチのON
				SETable[SE.SWITCH_OFF]				= "foley_prop_release_button_my_a_01";		//スイッチのOFF
				SETable[SE.TOGGLE_ON]				= "foley_prop_switch_on_my_a_01";			//トグルのON
				SETable[SE.TOGGLE_OFF]				= "foley_prop_switch_off_my_a_01";			//トグルのOFF
				SETable[SE.MOBILE_MOVE]				= "foley_movement_block_my_a_01";			//可動ギミックの移動開始（繰り返し再生あり）
				SETable[SE.CANNON_VACUUM]			= "foley_prop_cannon_vacuum_my_a_01";		//砲弾吸い込み
				SETable[SE.CANNON_SWING]			= "foley_prop_cannon_swing_my_a_01";		//砲弾照準動作
				SETable[SE.CANNON_SHOT]				= "foley_prop_cannon_shot_my_a_01";			//砲台発射
				SETable[SE.CANNON_SHOT_BLOCKED]		= "foley_prop_cannon_shot_my_b_01";			//砲台発射（撃てないとき）
				
				//プレイヤー関連
				SETable[SE.PLAYER_DEATH]			= "death_crash_my_a_01";					//プレイヤーの死亡（衝突Ver）
				SETable[SE.PLAYER_RAIN_HIT]			= "foley_movement_vibrate_my_a_01";			//プレイヤーの雨衝突
				SETable[SE.PLAYER_NUMB]				= "foley_movement_numb_my_a_01";			//プレイヤーの痺れ
				SETable[SE.PLAYER_PURIFY]			= "fx_good_purify_my_a_01";					//プレイヤー浄化
				
				//OBJ
				SETable[SE.OP_FALL]					= "impact_fall_ground_my_a_01";				//高所からの落下
				SETable[SE.OP_HIT_METAL]			= "impact_hit_s_metal_my_b_01";				//金属製へのヒット
				
				//ENV
				SETable[SE.ENV_WORLD_1]				= "env_under_remains_my_a_01_lp";					//遺跡入り口の環境音
				SETable[SE.ENV_WORLD_2]				= "env_jungle_my_a_01_lp";							//ジャングルの環境音
				SETable[SE.ENV_WORLD_3]				= "env_metropolitan_my_a_01_lp";					//廃都の環境音
				SETable[SE.ENV_WORLD_4]				= "env_skycity_my_a_01_lp";
				SETable[SE.ENV_BIRD_1]				= "env_bird_chirp_my_a_01";					//小鳥の環境音Lv1
				SETable[SE.ENV_BIRD_2]				= "env_bird_chirp_my_a_02";					//小鳥の環境音Lv2
				SETable[SE.ENV_BIRD_3]				= "env_bird_chirp_my_a_03";					//小鳥の環境音Lv3
				SETable[SE.ENV_BIRD_4]				= "env_bird_chirp_my_a_04";					//小鳥の環境音Lv4
				SETable[SE.ENV_INSECT_1]			= "env_insect_chrip_my_a_01";				//虫の環境音Lv1
				SETable[SE.ENV_INSECT_2]			= "env_insect_chrip_my_a_02";				//虫の環境音Lv2
				SETable[SE.ENV_INSECT_3]			= "env_insect_chrip_my_a_03";				//虫の環境音Lv3
				SETable[SE.ENV_INSECT_4]			= "env_insect_chrip_my_a_04";				//虫の環境音Lv4
			}

			
			return SETable[se];
		}
	}

}
