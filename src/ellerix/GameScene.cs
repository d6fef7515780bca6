/*
 * Runs the whole game flow as a per-frame state machine. Update dispatches on the current state,
 * and each handler either waits for input or a finished effect or moves the state on. Most states
 * come in pairs: a one-frame setup state ending in Start, then a state that polls every frame.
 * Transitions that need a screen fade go through FadeStart, which stores the target in nextState.
 * UpdateFadeIn then runs the matching reset while the screen is covered, and UpdateFadeOut hands
 * control to nextState. Pause also uses nextState to remember where Resume returns, and
 * Preparation must run first because it creates the player, UI and direction objects every later
 * handler uses.
 */
using UnityEngine;

namespace ellerix
{
	/// <summary>
	/// ゲームシーン.
	/// </summary>
	public class GameScene : Scene
	{
		/// <summary>
		/// ゲームに使う様々な状態.
		/// </summary>
		public enum StateType
		{
			/// <summary>
			/// Update has no case for None, so nothing runs until Start moves the state to
			/// PreparationStart.
			/// </summary>
			None = -1, 	//初期状態
		
			PreparationStart, //準備開始
			Preparation,      //準備中
		
			TitleStart,   //タイトル開始
			Title,        //タイトル中
			
			OpeningStart,   //ストーリー開始
			Opening,        //オープニング中
			
			TapToStartStart, //TAP TO START開始
			TapToStart,      //TAP TO START中
		
			/// <summary>
			/// Update has no handler for WorldStart; it serves only as a fade target. WorldReset
			/// replaces nextState with TapToStartStart before the fade-out ends, so state never
			/// actually holds WorldStart.
			/// </summary>
			WorldStart, //ワールド開始
	
			PlayStageStart,   //ステージ開始シーン開始
			PlayStage, 		  //ステージ内のプレイ中
			
			ResultStart,   //リザルト開始
			Result,        //リザルト中
			
			EndingStart,   //エンディング開始
			Ending,        //エンディング中
	
			RankingStart,  //ランキング開始
			Ranking,	   //ランキング表示中
			
			OptionStart,   //オプション開始
			Option,        //オプション表示中
			
			Credit, 	//クレジット表示中
	
			PauseStart,   //ポーズ開始
			Pause,        //ポーズ中
	
			/// <summary>
			/// No handler in this class moves into TestPlayStart; it can only be reached through
			/// the public State setter.
			/// </summary>
			TestPlayStart,
			TestPlay,
	
			FadeIn, 	//フェードイン中
			FadeOut, 	//フェードアウト中
		}

		//プレイヤー.
		private Player player;

		//GodPowerCreater作成クラス.
		private GodPowerCreater godPowerCreater;

		//UIたち.
		private TitleUI titleUI;
		private OptionUI optionUI;
		private RankingUI rankingUI;
		private GameUI gameUI;
		private ResultUI resultUI;
		private PauseUI pauseUI;
		private CreditUI creditUI;

		//Fade用オブジェクト.
		private FadeObject fadeUI;

		//Opening用オブジェクト.
		private Direction opening;

		//Ending用オブジェクト.
		private Direction ending;
		
		/// <summary>
		/// Serialized, so the current state shows in the Inspector and can be set there.
		/// </summary>
		[SerializeField]
		private StateType state = StateType.None;//現在のステートタイプ.
		/// <summary>
		/// Shared by pause and fade. Entering pause stores the state that Resume returns to, and
		/// FadeStart stores the state to enter once the fade-out ends. Whichever writes last wins.
		/// </summary>
		private StateType nextState = StateType.None;//次のステートタイプ
		
	
		public Player GamePlayer{ get { return player; } }
		public TitleUI TitleUI { get { return titleUI; } }
	
		/// <summary>
		/// Setting this skips whatever setup the normal path would run first, and it leaves
		/// nextState unchanged.
		/// </summary>
		public StateType State { get { return state; } set { state = value; } }

		/// <summary>
		/// GameScene declares its own Awake, Start and Update instead of overriding the AwakeScene,
		/// StartScene and UpdateScene hooks of Scene.
		/// </summary>
		private void Awake()
		{

		}
	
		private void Start()
		{
			// The first Update after this runs UpdatePreparationStart, which hands off to the
			// object creation in Preparation one frame later.
			state = StateType.PreparationStart;
		}
	
	
		private void Update()
		{
			// Exactly one handler runs per frame, so a state set inside a handler only takes
			// effect on the next frame.
			switch (state){
	
			case StateType.PreparationStart:  UpdatePreparationStart();      break;
			case StateType.Preparation:       UpdatePreparation();      break;
	
			case StateType.TitleStart:		  UpdateTitleStart();		break;
			case StateType.Title:             UpdateTitle();            break;
	
			case StateType.OpeningStart:      UpdateOpeningStart();     break;
			case StateType.Opening:           UpdateOpening();          break;
		
			case StateType.TapToStartStart:   UpdateTapToStartStart();  break;
			case StateType.TapToStart:        UpdateTapToStart();       break;
	
			case StateType.PlayStageStart:    UpdatePlayStageStart();   break;
			case StateType.PlayStage:         UpdatePlayStage();        break;
			
			case StateType.ResultStart:       UpdateResultStart();      break;
			case StateType.Result:            UpdateResult();           break;
			
			case StateType.EndingStart:       UpdateEndingStart();      break;
			case StateType.Ending:            UpdateEnding();           break;
			
			case StateType.RankingStart:      UpdateRankingStart();     break;
			case StateType.Ranking:           UpdateRanking();          break;
			
			case StateType.OptionStart:       UpdateOptionStart();      break;
			case StateType.Option:            UpdateOption();           break;
			
			case StateType.Credit:            UpdateCredit();           break;
	
			case StateType.PauseStart:   UpdatePauseStart();  break;
			case StateType.Pause:        UpdatePause();       break;
	
			case StateType.TestPlayStart: UpdateTestPlayStart();  break;
			case StateType.TestPlay:      UpdateTestPlay();  break;
			
			case StateType.FadeIn: UpdateFadeIn(); break;
			case StateType.FadeOut: UpdateFadeOut(); break;
			}
		}

		/// <summary>
		/// 準備初期化開始.
		/// </summary>
		private void UpdatePreparationStart()
		{
			state = StateType.Preparation;
		}
	
		/// <summary>
		/// 準備初期化開始.
		/// </summary>
		private void UpdatePreparation()
		{
			//プレイヤーを作成する.
			player = GameObjectUtil.CreateGameObject ( "ellerix/Prefabs/BaseObject/Player/Player" ,
                                           Vector3.zero, 
                                           this.gameObject).GetComponent<Player>();
            // The player stays hidden through the title and the opening; WorldReset activates it
            // when a world starts.
            player.gameObject.SetActive(false);
            //GodPowerクリエイター作成.
			godPowerCreater = GameObjectUtil.CreateGameObject ( "ellerix/Prefabs/GodPower/GodPower" ,
                                                   Vector3.zero, 
                                                   this.gameObject).GetComponentInChildren<GodPowerCreater>();

			//UIたちのオブジェクトを取得する.
			titleUI = GameObjectUtil.CreateGameObject("ellerix/Prefabs/UI/TitleUI", Vector3.zero, this.gameObject).GetComponent<TitleUI>();
			optionUI = GameObjectUtil.CreateGameObject("ellerix/Prefabs/UI/OptionUI", Vector3.zero, this.gameObject).GetComponent<OptionUI>();
			creditUI = GameObjectUtil.CreateGameObject("ellerix/Prefabs/UI/CreditUI", Vector3.zero, this.gameObject).GetComponent<CreditUI>();
			rankingUI = GameObjectUtil.CreateGameObject("ellerix/Prefabs/UI/RankingUI", Vector3.zero, this.gameObject).GetComponent<RankingUI>();
			gameUI = GameObjectUtil.CreateGameObject("ellerix/Prefabs/UI/GameUI", Vector3.zero, this.gameObject).GetComponent<GameUI>();
			resultUI = GameObjectUtil.CreateGameObject("ellerix/Prefabs/UI/ResultUI", Vector3.zero, this.gameObject).GetComponent<ResultUI>();
			pauseUI = GameObjectUtil.CreateGameObject("ellerix/Prefabs/UI/PauseUI", Vector3.zero, this.gameObject).GetComponent<PauseUI>();
			fadeUI = GameObjectUtil.CreateGameObject("ellerix/Prefabs/UI/FadeUI", Vector3.zero, this.gameObject).GetComponent<FadeObject>();
			
			//ダイレクトオブジェクトを取得する.
			opening = GameObjectUtil.CreateGameObject ("ellerix/Prefabs/Direction/OpeningDirect", 
			                                      Vector3.zero, 
			                                      this.gameObject).GetComponent<Direction>();
			
			ending = GameObjectUtil.CreateGameObject ("ellerix/Prefabs/Direction/EndingDirect", 
			                                          new Vector3 ( 960,1920,0 ), 
			                                          this.gameObject).GetComponent<Direction>();

			//ステート変更.
			state = StateType.TitleStart;

			// Called directly because this route to the title skips FadeStart, whose fade-in would
			// otherwise run it. It needs every object created above, so it must come after them.
			TitleReset();
		}
	
		/// <summary>
		/// タイトル開始.
		/// </summary>
		private void UpdateTitleStart()
		{
			// The title is re-entered from result, pause, ending, ranking and option, so the
			// player is hidden again each time.
			player.gameObject.SetActive(false);
			titleUI.StartThis();
			state = StateType.Title;
		}
		
		/// <summary>
		/// タイトル中.
		/// </summary>
		private void UpdateTitle()
		{
			//ボタンが押されたらそこで処理を終了.
			switch ( TouchManager.Instance.ButtonState )
			{
			case BaseUI.PushedButton.Resume :
				// A save with world and stage both at 0 plays the opening first; any other
				// progress fades straight into the world.
				if ( WorldManager.Instance.WorldCounter == 0 &&
				     WorldManager.Instance.StageCounter == 0 ){
					FadeStart ( StateType.OpeningStart, 0.5f );
				}else{
					FadeStart ( StateType.WorldStart, 0.5f );
				}
				break;
			// Option and ranking open without a fade, and both later return to TitleStart
			// directly.
			case BaseUI.PushedButton.Option : state = StateType.OptionStart;break;
			case BaseUI.PushedButton.Ranking : state = StateType.RankingStart;break;
			default:
				//フリックされたらワールドをスクロールする.
				if      ( TouchManager.Instance.IsFlickUp ){   WorldManager.Instance.WorldScrollDown(); }
				else if ( TouchManager.Instance.IsFlickDown ){ WorldManager.Instance.WorldScrollUp();   }
				break;
			}
		}
	
		/// <summary>
		/// オープニング開始.
		/// </summary>
		private void UpdateOpeningStart()
		{
			state = StateType.Opening;
		}
		
		/// <summary>
		/// オープニング.
		/// </summary>
		private void UpdateOpening()
		{
			// A mouse-button release skips the opening only when OPFlag is already true. The flag
			// is set the first time this condition passes, so if OPFlag starts false the first
			// viewing has to reach isEnd.
			if( opening.isEnd || ( Input.GetMouseButtonUp(0) && Game.Instance.MyGameData.OPFlag ) ){
				Game.Instance.MyGameData.OPFlag = true;
				FadeStart ( StateType.WorldStart, 1.0f ); 
			}
		}
	
		/// <summary>
		/// タップして開始する前の開始.
		/// </summary>
		private void UpdateTapToStartStart()
		{
			//もしスクロール中ならこの後の処理をしない.
			if ( Game.Instance.ScrollCam.IsScrolling ){ return; }

			// The early return while the camera scrolls leaves the state unchanged, so this step
			// retries every frame until the scroll ends. Only then are god powers reset.
			godPowerCreater.ResetThis();
			
			// In the StageClear phase there is no tap prompt: the player starts and play begins at
			// once.
			if ( WorldManager.Instance.WorldPhase == WorldManager.Phase.StageClear ){
				player.PlayStart();
				state = StateType.PlayStageStart;
			}else{
			
				gameUI.StartTapToStart();
				state = StateType.TapToStart;
			}
		}
	
		/// <summary>
		/// タップして開始する前.
		/// </summary>
		private void UpdateTapToStart()
		{
			//テキストがタップされたら開始.
			if ( TouchManager.Instance.ButtonState == BaseUI.PushedButton.Resume ){
				// The timer is reset here, not in PlayStageStart. Resuming from pause into
				// PlayStageStart therefore keeps the elapsed time.
				gameUI.EndTapToStart();
				TimeManager.Instance.ResetPlay();
				
				player.PlayStart();
				GimmickManager.Instance.PlayActive();
				EnemyManager.Instance.PlayActive();
				
				state = StateType.PlayStageStart;
			
			//ポーズボタンが押されていたらポーズ開始へ.
			}else if ( TouchManager.Instance.ButtonState == BaseUI.PushedButton.Pause ){
			
				state = StateType.PauseStart;
				// Resume goes back through TapToStartStart, which resets god powers and shows the
				// prompt again.
				nextState = StateType.TapToStartStart;
				TouchManager.Instance.CloseUI();
			}
		}
	
		/// <summary>
		/// ステージ開始開始.
		/// </summary>
		private void UpdatePlayStageStart()
		{
			//音声関連.
			Sound.UnmuteInGame();
			
			//UIのボタンをアクティブ.
			gameUI.ButtonActive(true);
			
			//触れるようにする.
			TouchManager.Instance.GameTouchActive = true;
			TouchManager.Instance.UiTouchActive = true;
			
			//スローをリセットして開始.
			TimeManager.Instance.TimeScaleNormalSpeed();
			// PlayStageStart is also the resume target after pause, so this step re-enables touch,
			// normal speed and Play after UpdatePauseStart stopped time.
			TimeManager.Instance.Play();
			
			//ステートを再生中に.
			state = StateType.PlayStage;
		}
	
		/// <summary>
		/// ステージ開始.
		/// </summary>
		private void UpdatePlayStage()
		{
			// While OnFlag is set, this block stops the player and enemies on every frame. The
			// death and pause checks below still run in the same frame.
			if ( GimmickManager.Instance.GoalObj.OnFlag  )
			{
				player.Stop();
				EnemyManager.Instance.StopActive();
			
				switch ( GimmickManager.Instance.GoalObj.Type )
				{
					//ゴール時.
				case GoalObject.GoalType.Normal:
				case GoalObject.GoalType.LastStage:
					// Both Normal and LastStage goals lead to the result screen.
					state = StateType.ResultStart;
					break;
					
					//クリアステージ時.
				case GoalObject.GoalType.ClearStage:
					// A ClearStage goal advances the world first. If the counter then reaches
					// MaxWorld, no fade starts and state stays PlayStage. For example, with
					// MaxWorld 4, counter 3 becomes 4, which is not below 4.
					WorldManager.Instance.NextWorld();
					
					if ( WorldManager.Instance.WorldCounter < WorldManager.Instance.MaxWorld){
						FadeStart(StateType.WorldStart,0.5f);
					}
					break;
				}
			}
			
			// This check runs after the goal check, so a player who dies in the same frame
			// replaces ResultStart with a respawn fade.
			if ( player.IsDead()){ 
				FadeStart(StateType.TapToStartStart,0.5f);
			}
			else if ( TouchManager.Instance.ButtonState == BaseUI.PushedButton.Pause ){
				state = StateType.PauseStart;
				nextState = StateType.PlayStageStart;
				TouchManager.Instance.CloseUI();
			}
			
			// Any exit from PlayStage this frame, a fade included, turns game touch off;
			// PlayStageStart turns it back on.
			if ( state != StateType.PlayStage ){TouchManager.Instance.GameTouchActive = false;}
		}
	
		/// <summary>
		/// リザルト開始.
		/// </summary>
		private void UpdateResultStart()
		{
			//ゲーム内サウンドをオフにしてリザルトへ.
			Sound.MuteInGame();
			
			TimeManager.Instance.Stop();
			resultUI.StartThis();
		
			//時間をゲットしてセーブ.
			resultUI.Minutes = TimeManager.Instance.GameTimeMinutes;
			resultUI.Second = TimeManager.Instance.GameTimeSecond;
			
			int	world = WorldManager.Instance.WorldCounter;
			int stage = WorldManager.Instance.StageCounter;
			float time = TimeManager.Instance.GameTime;
			
			// SaveRank is called before GetRank for the same world, stage and time. The rank
			// returned is what CheckNewRecord receives.
			Game.Instance.MyGameData.SaveRank ( world, stage, time );
			int rank = Game.Instance.MyGameData.GetRank ( world, stage, time );
			
			resultUI.CheckNewRecord ( rank );
			
			//最後のステージだったら舟の音を止める.
			if( world >= WorldManager.Instance.MaxWorld -1 &&
			   stage >= WorldManager.Instance.MaxStage -1 ){
				// This is the final stage when both counters sit at their last index. For example,
				// with MaxWorld 4 and MaxStage 5, that is world 3 and stage 4.
				Sound.StopByOrder( BGM.STAGE04,0);
			}
			state = StateType.Result;
		}
	
		/// <summary>
		/// リザルト.
		/// </summary>
		private void UpdateResult()
		{
            {
				// No result input is handled while a submit popup is shown.
				if ( submit.PopupWindow.Instance.IsPopupWindow () ){  return; }
			}
		
			//上ウィンドウが開いてたらそれぞれの処理.
			if ( resultUI.Window.IsOpen){
			
				// While the result window is open, Twitter posts the tweet text and any other
				// button only closes the window.
				if(TouchManager.Instance.ButtonState == BaseUI.PushedButton.Twitter ){
					TwitterUtility.tweet(resultUI.GetTweetMessage());
				}else if ( TouchManager.Instance.ButtonState != BaseUI.PushedButton.None ){ 
					TouchManager.Instance.CloseUI();
				}
			}else{
			
				//ボタンが押されたらそれぞれの処理.
				switch ( TouchManager.Instance.PushedButtonState ){
				case BaseUI.PushedButton.Title:
					FadeStart(StateType.TitleStart, 0.5f);
					break;
				case BaseUI.PushedButton.Retry:
					FadeStart(StateType.TapToStartStart, 0.5f);
					break;
				case BaseUI.PushedButton.Resume:
					resultUI.EndThis();
					
					// Resume advances the stage without a fade. The player moves to the new start
					// position over the camera's scroll time, and TapToStartStart waits for that
					// scroll to finish.
					WorldManager.Instance.NextStage();
					
					// Once StageCounter reaches MaxStage, the god power UI is changed and the
					// player enters MutateStart instead of UsualStart.
					if ( WorldManager.Instance.StageCounter < WorldManager.Instance.MaxStage ){
						player.SetStateLerpPoisitionStart(WorldManager.Instance.NowStage.StartPos,Game.Instance.ScrollCam.ScrollTime,
						                                  Player.StateType.UsualStart);
					}else{
                        GodPowerManager.Instance.InvGodPowerUI();
						player.SetStateLerpPoisitionStart(WorldManager.Instance.NowStage.StartPos,Game.Instance.ScrollCam.ScrollTime,Player.StateType.MutateStart);
					}
					
					state = StateType.TapToStartStart;
					break;
				case BaseUI.PushedButton.Credit:
					FadeStart ( StateType.EndingStart, 0.5f );
					break;
				
				}
			}
		}


		/// <summary>
		/// エンディング開始.
		/// </summary>
		private void UpdateEndingStart()
		{
			state = StateType.Ending;
		}
		
		/// <summary>
		/// エンディング.
		/// </summary>
		private void UpdateEnding()
		{
			// Uses the same skip rule as the opening, but with EDFlag. WorldCounter is set back to
			// 0 before the fade to the title.
			if( ending.isEnd || ( Input.GetMouseButtonUp(0) && Game.Instance.MyGameData.EDFlag ) ){
				WorldManager.Instance.WorldCounter = 0;
				Game.Instance.MyGameData.EDFlag = true;
				FadeStart ( StateType.TitleStart, 1.0f ); 
			}
		}

		/// <summary>
		/// ランキング開始.
		/// </summary>
		private void UpdateRankingStart()
		{
			rankingUI.StartThis();
			state = StateType.Ranking;
		}

		/// <summary>
		/// ランキング表示中.
		/// </summary>
		private void UpdateRanking()
		{
			//上ウィンドウが開いてたらそれぞれの処理.
			if ( rankingUI.Window.IsOpen){
			
				// While the ranking window is open, any button only closes it. Once it is closed,
				// the next frame ends the ranking and restarts the title without a fade.
				if ( TouchManager.Instance.ButtonState != BaseUI.PushedButton.None ){ 
					TouchManager.Instance.CloseUI();
				}
			
			//ランキング画面越しのボタン押下.
			}else{
				rankingUI.EndThis();
				//タイトルに戻る.
				state = StateType.TitleStart;
			}
		}
	
		/// <summary>
		/// オプション開始.
		/// </summary>
		private void UpdateOptionStart()
		{
			optionUI.StartThis();
			state = StateType.Option;
		}

		/// <summary>
		/// オプション表示中.
		/// </summary>
		private void UpdateOption()
		{
			//上ウィンドウが開いてたらそれぞれの処理.
			if ( optionUI.Window.IsOpen){
			
				if ( TouchManager.Instance.ButtonState != BaseUI.PushedButton.None ){ 
					TouchManager.Instance.CloseUI();
				}
				
			//オプション画面越しのボタン押下.
			}else{
				
				// Credit opens the credits. The default case catches every other value, None
				// included, so a closed window with no button pushed also returns to the title.
				switch ( TouchManager.Instance.PushedButtonState ){
				//クレジットに飛ぶ.
				case BaseUI.PushedButton.Credit:
					optionUI.EndThis();
					creditUI.StartThis();
					state = StateType.Credit;
					break;

				default: 
					optionUI.EndThis();
					//タイトルに戻る.
					state = StateType.TitleStart;
					break;
				}
			}
		}

		/// <summary>
		/// クレジット表示中.
		/// </summary>
		private void UpdateCredit()
		{
			//上ウィンドウが開いてたらそれぞれの処理.
			if ( creditUI.Window.IsOpen){
			
				if ( TouchManager.Instance.ButtonState != BaseUI.PushedButton.None ){ 
					TouchManager.Instance.CloseUI();
				}
			
			//クレジット画面越しのボタン押下.
			}else{
				// Returns straight to Option and calls optionUI.StartThis here, because
				// OptionStart is skipped.
				creditUI.EndThis();
				optionUI.StartThis();
				state = StateType.Option;
			}
		}
	
		/// <summary>
		/// ポーズ開始.
		/// </summary>
		private void UpdatePauseStart()
		{
			pauseUI.StartThis();
			// Time stays stopped until resuming leads back into PlayStageStart, which calls Play.
			TimeManager.Instance.Stop();
			
			state = StateType.Pause;
		}
		
		/// <summary>
		/// ポーズ.
		/// </summary>
		private void UpdatePause()
		{
			//上ウィンドウが開いてたらそれぞれの処理.
			if ( pauseUI.Window.IsOpen){
			
				if ( TouchManager.Instance.ButtonState != BaseUI.PushedButton.None ){ 
					TouchManager.Instance.CloseUI();
				}
			
			//通常画面でのボタン押下.
			}else{
			
				//ボタンが押されたらそれぞれの処理.
				switch ( TouchManager.Instance.PushedButtonState ){
				case BaseUI.PushedButton.Resume : 
					pauseUI.EndThis();
					// Returns to whichever state entered the pause: TapToStartStart from the tap
					// prompt, or PlayStageStart from play or from OnApplicationPause.
					state = nextState;
					break;
				
				case BaseUI.PushedButton.Title:
					// FadeStart overwrites nextState with the fade target, so the stored resume
					// state is lost.
					FadeStart(StateType.TitleStart, 0.5f);
					break;
				
				case BaseUI.PushedButton.Retry:
					
					FadeStart(StateType.TapToStartStart, 0.5f);
					
					break;
				}
			}
		}
		
		/// <summary>
		/// フェードイン.
		/// </summary>
		private void UpdateFadeIn()
		{
			//Fadeが終わったら状態遷移.
			if (fadeUI.IsEnd())
			{
				//フェードアップ.
				fadeUI.Fade( FadeObject.FADE_TYPE.FADE_OUT, 0.5f);
				
				// The fade-out always lasts 0.5 seconds, whatever the fade-in time was. State is
				// set before the reset runs, so WorldReset can still redirect nextState.
				state = StateType.FadeOut;
				
				//次に行うべき処理.
				switch ( nextState ){
				// Each reset runs while the screen is fully covered and prepares the objects its
				// target state needs.
				case StateType.OpeningStart: 	OpeningReset(); 	break;
				case StateType.EndingStart: 	EndingReset(); 	break;
				case StateType.WorldStart: 	WorldReset(); 	break;
				case StateType.TitleStart:   TitleReset();   break;
				case StateType.TapToStartStart:   RespawnReset();   break;
				// An unexpected target is only logged; FadeOut still switches to it afterwards.
				default: Debug.LogError("GameScene:UpdateFadeOut 遷移先のstateが不正です"+ nextState); break;
				}
			}
		}
		
		/// <summary>
		/// フェードアウト.
		/// </summary>
		private void UpdateFadeOut()
		{
			//Fadeが終わったら状態遷移.
			if (fadeUI.IsEnd()){
				// This is the only point where a fade target becomes the current state.
				state = nextState;
			}
		}
		
		
		/// <summary>
		/// 次の状態へのフェードを開始する.
		/// </summary>
		/// <param name="next">次のステート.</param>
		/// <param name="time">フェードの時間.</param>
		public void FadeStart( StateType next, float time = 0.5f )
		{
			//次の状態を保持.
			nextState = next;
			
			//フェードインの状態へ.
			state = StateType.FadeIn;
			
			//フェード開始.
			fadeUI.Fade( FadeObject.FADE_TYPE.FADE_IN, time);
		}
		
		/// <summary>
		/// タイトル状態へのリセット.
		/// </summary>
		private void TitleReset()
		{
			// Returns every play-time object and UI to the title layout. It runs from Preparation
			// and from a fade to TitleStart, after which UpdateTitleStart starts the title UI
			// again.
			gameUI.EndThis();
			resultUI.EndThis();
			pauseUI.EndThis();
			titleUI.StartThis();
		
			titleUI.Refresh();
		
			ending.EndThis();
		
			//管理クラスを使ってのオブジェクトのリセット.
			EnemyManager.Instance.Reset();
			GimmickManager.Instance.Reset();
			GroundManager.Instance.Reset();
			godPowerCreater.ResetThis();
			GodPowerManager.Instance.ResetThis();
			TouchManager.Instance.GameTouchActive = false;
			player.gameObject.SetActive(false);
			
			//ワールドをタイトル状態に戻す.
			WorldManager.Instance.Reset();
			// WorldManager.Reset comes before InitTitle, which puts the world into its title
			// layout.
			WorldManager.Instance.InitTitle();
			EffectManager.Instance.ResetThis();
		}
		
		/// <summary>
		/// スタート地点からリスポーンするための初期化.
		/// </summary>
		private void RespawnReset(){
	
			// Unlike WorldReset, this keeps world and stage progress: WorldManager and
			// GodPowerManager are not reset, only the current stage and its objects.
			pauseUI.EndThis();
			resultUI.EndThis();
		
			godPowerCreater.ResetThis();
		
			//管理クラスを使ってのオブジェクトのリセット.
			EnemyManager.Instance.Reset();
			GimmickManager.Instance.Reset();
			GroundManager.Instance.Reset();
		
			//現在のステージのセットアップ.
			WorldManager.Instance.NowStage.Init ( true );
		
			//プレイヤーを初期位置に.
			player.ResetToStartPos ( WorldManager.Instance.NowStage.StartPos );
			EffectManager.Instance.ResetThis();
		}
		
		/// <summary>
		/// ワールド進行のためのリセット.
		/// </summary>
		private void WorldReset()
		{
			opening.EndThis();
			titleUI.EndThis();
			resultUI.EndThis();
		
			//管理クラスを使ってのオブジェクトのリセット.
			EnemyManager.Instance.Reset();
			GimmickManager.Instance.Reset();
			GroundManager.Instance.Reset();
			gameUI.StartThis();
		
			WorldManager.Instance.Reset();
			// Reset then StartGame sets up the world, and its NowStage supplies the start position
			// used below.
			WorldManager.Instance.StartGame();
		
			godPowerCreater.ResetThis();
			GodPowerManager.Instance.ResetThis();
			// The world number passed is one above the counter; for example, WorldCounter 0 passes
			// 1.
			GodPowerManager.Instance.SetOpenTypeWorld ( WorldManager.Instance.WorldCounter+1 );
			player.gameObject.SetActive(true);
		
			//プレイヤーを初期位置に.
			player.ResetToStartPos ( WorldManager.Instance.NowStage.StartPos );
			EffectManager.Instance.ResetThis();
			// Redirects the pending fade. UpdateFadeIn has already set FadeOut, so when the fade
			// ends the state becomes TapToStartStart instead of WorldStart.
			nextState = StateType.TapToStartStart;
		}
		
		/// <summary>
		/// オープニングへの初期化.
		/// </summary>
		private void OpeningReset()
		{
			titleUI.EndThis();
			opening.StartThis();
		}
		
		/// <summary>
		/// エンディングへの初期化.
		/// </summary>
		private void EndingReset()
		{
			gameUI.EndThis();
			resultUI.EndThis();
			ending.StartThis();
		}
		
		/// <summary>
		/// テストプレイへの初期化.
		/// </summary>
		private void UpdateTestPlayStart()
		{
			// Unlike WorldReset, this does not call StartGame, activate the player or move it to a
			// start position.
			titleUI.EndThis();
			gameUI.StartThis();
			
			WorldManager.Instance.Reset();
			
			TimeManager.Instance.Play();
			TouchManager.Instance.GameTouchActive = true;
			state = StateType.TestPlay;
		}
		
		
		/// <summary>
		/// テストプレイ中.
		/// </summary>
		private void UpdateTestPlay()
		{
			if ( player.IsDead() )
			{
				// A death here respawns immediately, without a fade.
				RespawnReset();
			}
		}

		/// <summary>
		/// アプリが中断されたらプレイ中ならポーズにする.
		/// </summary>
		private void OnApplicationPause( bool pause )
		{
			// Only a suspension during stage play pauses the game. The code sets Pause directly,
			// so it repeats the setup PauseStart would do, also turns game touch off, and makes
			// Resume return to PlayStageStart.
			if ( pause && state == StateType.PlayStage &&
			     WorldManager.Instance.WorldPhase == WorldManager.Phase.Stage ){
				pauseUI.StartThis();
				state = StateType.Pause;
				TimeManager.Instance.Stop();
				TouchManager.Instance.GameTouchActive = false;
				nextState = StateType.PlayStageStart;
			}
		}
	}
}
