/*
 * Runs an ivy gimmick as a small state machine: Update dispatches on phase each frame to a handler
 * for waiting, growing, shrinking or falling. Init lays out a tree of height segments spaced 64
 * units apart (top, centre parts, bottom, root) and sizes every collider to the grown box. SetGrow
 * then sinks the sprite below its base and lerps it back up, revealing each part as it nears the
 * origin. A thunder hit collapses the tree and hands its info to a seed gimmick, and a
 * sideways-rolling earth hit rotates a Right-type tree 90 degrees around a corner anchor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
	/// <summary>
	/// ============================================================
	/// 
	/// 弦
	/// 
	/// ============================================================
	/// </summary>
	public class IvyGimmick : Gimmick
	{
		#region Field

		//
		//	木の動き
		//
		/// <summary>
		/// 伸びる時間
		/// </summary>
		[Header("伸びる時間")]
		[SerializeField]
		private float growingTime = 0.5f;

		//
		//	コリジョン
		//
		/// <summary>
		/// ヒットの開始サイズ
		/// </summary>
		private Vector2 hitStartSize = new Vector2(64, 0.0f);
		/// <summary>
		/// ヒットの開始位置
		/// </summary>
		private Vector2 hitStartCenter = new Vector2(0, -32);

		//
		//	ツルのパーツ
		//
		/// <summary>
		/// 中のパーツ(本体)
		/// </summary>
		private List<Transform> centerParts = new List<Transform>();
		/// <summary>
		/// いまのパーツ
		/// </summary>
		[SerializeField]
		private List<Transform> activeParts = new List<Transform>();

		//	固定値
		/// <summary>
		/// 死んでるときの位置
		/// </summary>
		private Vector2 deadPos = new Vector2(0, -64);

		#endregion

		#region Property

		/// <summary>
		/// フェーズ
		/// </summary>
		public Phase GimmickPhase
		{
			get { return phase; }
		}

		#endregion

		//	Unityからのイベント

		#region UnityMethod

		/// <summary>
		/// 最初のフレームの前に呼ばれる
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			//	識別用のタイプを設定
			type = GimmickManager.GimmickType.Ivy;

			// These children are looked up by name and must exist, since later steps use them
			// without checking for null.
			treeObj = transform.FindChild("Object");
			nowAnchor = transform.FindChild("Anchor");
			root = transform.FindChild("Root");

			// Includes colliders on every child, so Init and the phases resize them all together.
			hitBoxes = GetComponentsInChildren<BoxCollider2D>();

			hitGodPower = treeObj.FindChild("HitGodPowerCollider").GetComponent<OnTriggerEvents>();

			tree = treeObj.FindChild("Sprite");

			top = tree.FindChild("Top");
			bottom = tree.FindChild("Bottom");
			//
			//	中のパーツを確保
			//
			SpriteRenderer[] renderers 
				= tree.FindChild("Repeat").GetComponentsInChildren<SpriteRenderer>();

			// Only renderers named exactly "Center" become centre parts, and their hierarchy order
			// decides which segment each one fills in CreateTree.
			foreach(SpriteRenderer r in renderers)
			{
				if (r.name == "Center")
				{
					centerParts.Add(r.transform);
				}
			}
		}

		/// <summary>
		///	更新
		/// </summary>
		private void Update()
		{
			switch (phase)
			{
			case Phase.Wait: WaitPhase(); break;
			case Phase.Growing: GrowingPhase(); break;
			case Phase.Shrinking: ShrinkingPhase(); break;
			case Phase.Falling: FallingPhase(); break;
			}
		}

		#endregion

		//	全体に結びつく関数

		#region LocalMethod

		//
		//	初期化
		//

		/// <summary>
		/// オールリセット
		/// </summary>
		private void InitAllIvy()
		{
			// Parks every part one segment below the base at deadPos and hides the centre parts,
			// so any centre parts beyond the current height stay hidden.
			top.localPosition = deadPos;
			bottom.localPosition = deadPos;

			foreach (Transform trans in centerParts)
			{
				trans.localPosition = deadPos;
				trans.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// ツリーの生成
		/// </summary>
		private void CreateTree()
		{
			// Rebuilt on each Init, so activeParts holds only the parts for the current height,
			// with the top first and the root last.
			activeParts.Clear();
			
			//	回転初期化
			treeObj.SetParent(transform);
			// A fall leaves treeObj parented to nowAnchor and rotated; the reparent above and
			// these resets put the tree back upright at the gimmick's origin.
			treeObj.localEulerAngles = Vector3.zero;
			treeObj.localPosition = Vector3.zero;

			nowAnchor.localEulerAngles = Vector3.zero;

			tree.localPosition = Vector3.zero;

			root.localPosition = Vector3.zero;

			//	トップ
			top.gameObject.SetActive(true);
			Vector3 v = top.localPosition;
			// The top takes the highest segment: for height 4, y = 3 * 64 = 192, the centre parts
			// sit at 64 and 128, and the bottom at 0.
			v.y = (height - 1) * 64;
			top.localPosition = v;
			activeParts.Add(top);

			//	中
			for (int i = 0; i < height - 2; ++i)
			{
				// centerParts must hold at least height - 2 entries or this index goes out of
				// range; height 2 skips the loop entirely.
				centerParts[i].gameObject.SetActive(true);
				Vector3 p = centerParts[i].localPosition;
				p.y = (i + 1) * 64;
				centerParts[i].localPosition = p;
				activeParts.Add(centerParts[i]);
			}

			//	ボトム
			bottom.gameObject.SetActive(true);
			bottom.localPosition = Vector3.zero;
			activeParts.Add(bottom);

			//	根
			root.gameObject.SetActive(true);
			root.localPosition = Vector3.zero;
			activeParts.Add(root);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override void Init(InfoGimmick info)
		{
			base.Init(info);

			// This world position is the threshold CheckGrowingParts measures parts against.
			originPos = info.transform.position;

			height = info.Param.TreeHeight;
			treeType = info.Param.TreeType;

			// For height 4 the grown box is (62, 256) centred at y = (3 * 64) / 2 = 96, halfway
			// between the bottom segment at 0 and the top at 192.
			grownSize = new Vector2(62, 64 * height);
			grownCenter = new Vector2(0, ((height - 1) * 64) / 2f);

			// Only a Right-type tree can be tipped over by an earth power.
			canFall = false;

			if(info.Param.TreeType == InfoGimmick.TreeType.Right)
			{
				canFall = true;
			}

			foreach(BoxCollider2D box in hitBoxes)
			{
				box.size = grownSize;
				box.center = grownCenter;
			}

			// InitAllIvy has to run before CreateTree so that centre parts unused at this height
			// stay hidden.
			InitAllIvy();
			CreateTree();
			
			phase = Phase.Wait;
		}

		#endregion

		#region Phase

		/// <summary>
		/// 待機フェーズ
		/// </summary>
		private void WaitPhase()
		{
			// While waiting, hands the trigger relay to the inherited handler every frame; the
			// hit-type overrides below react to what it finds.
			OnTriggerEnterGodPower(hitGodPower);
		}

		//
		//	ギミックから伸ばされる
		//
		/// <summary>
		/// 伸ばす
		/// </summary>
		/// <param name="info"></param>
		public void SetGrow(InfoGimmick info)
		{
			// Init builds the full grown layout first; the steps below collapse it so that
			// GrowingPhase can animate back to that layout.
			Init(info);

			foreach (BoxCollider2D box in hitBoxes)
			{
				box.size = hitStartSize;
				box.center = hitStartCenter;
			}
		
			// Drops the sprite by the full height, e.g. height 4 gives y = -256, so the tree
			// starts entirely below its base and end (zero) is the grown position.
			tree.localPosition = Vector3.zero - new Vector3(0, height * 64, 0);
			root.localPosition = tree.localPosition;

			start = tree.localPosition;
			end = Vector3.zero;

			timer = 0f;

			//	アクティブなパーツ全てを非アクティブにする
			foreach (Transform t in activeParts)
			{
				// Every part starts hidden so that CheckGrowingParts can reveal them one at a time
				// as they rise.
				t.gameObject.SetActive(false);
			}

			phase = Phase.Growing;
		}
		/// <summary>
		/// 成長フェーズ
		/// </summary>
		private void GrowingPhase()
		{
			timer += Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;

			foreach (BoxCollider2D box in hitBoxes)
			{
				// Progress is timer / (growingTime * height); with the default 0.5 and height 4
				// the grow takes 2 seconds, and Lerp clamps progress at 1 after that.
				box.size = Vector2.Lerp(hitStartSize, grownSize, timer / (growingTime * height));
				box.center = Vector2.Lerp(hitStartCenter, grownCenter, timer / (growingTime * height));
			}

			tree.localPosition = Vector3.Lerp(start, end, timer/(growingTime * height));
			root.localPosition = tree.localPosition;

			//	一個ずつアクティブにする
			foreach(Transform t in activeParts)
			{
				CheckGrowingParts(t.gameObject);
			}

			// By the time this holds, the frame has already lerped with progress above 1, so the
			// colliders and sprite are left fully grown.
			if(growingTime * height < timer)
			{
				phase = Phase.Wait;
			}
		}
		/// <summary>
		/// 各パーツの判定
		/// </summary>
		/// <param name="parts"></param>
		private void CheckGrowingParts(GameObject parts)
		{
			// A hidden part is shown once its world position comes within one segment (64 units)
			// of originPos along the growth direction; parts that are already active are not
			// touched.
			switch (treeType)
			{
				case InfoGimmick.TreeType.Up:
					if (!parts.activeSelf)
					{
						if (parts.transform.position.y >= originPos.y - 64)
						{
							parts.SetActive(true);
						}
					}
					break;
				case InfoGimmick.TreeType.Left:
					if (!parts.activeSelf)
					{
						if (parts.transform.position.x <= originPos.x + 64)
						{
							parts.SetActive(true);
						}
					}
					break;
				case InfoGimmick.TreeType.Right:
					if (!parts.gameObject.activeSelf)
					{
						if (parts.transform.position.x >= originPos.x - 64)
						{
							parts.SetActive(true);
						}
					}
					break;
			}
		}
		/// <summary>
		/// 各パーツの判定
		/// </summary>
		/// <param name="parts"></param>
		private void CheckShrinkingParts(GameObject parts)
		{
			switch (treeType)
			{
				case InfoGimmick.TreeType.Up:
					if (parts.activeSelf)
					{
						if (parts.transform.position.y <= originPos.y)
						{
							parts.SetActive(false);
						}
					}
					break;
				case InfoGimmick.TreeType.Left:
					if (parts.activeSelf)
					{
						if (parts.transform.position.x >= originPos.x)
						{
							parts.SetActive(false);
						}
					}
					break;
				case InfoGimmick.TreeType.Right:
					if (parts.activeSelf)
					{
						if (parts.transform.position.x <= originPos.x)
						{
							parts.SetActive(false);
						}
					}
					break;
			}
		}

		//
		//	縮みきる	
		//

		/// <summary>
		/// 縮みきる
		/// </summary>
		private void SetShrink()
		{
			// end is zero, the grown position, so the sprite goes back to its laid-out place while
			// every part is hidden.
			foreach (BoxCollider2D box in hitBoxes)
			{
				box.size = hitStartSize;
				box.center = hitStartCenter;
			}

			tree.localPosition = end;
			root.localPosition = tree.localPosition;

			//	アクティブなパーツ全てを非アクティブにする
			foreach (Transform t in activeParts)
			{
				t.gameObject.SetActive(false);
			}

			phase = Phase.Shrinking;
		}
		/// <summary>
		/// 収縮フェーズ
		/// </summary>
		private void ShrinkingPhase()
		{
			// The phase only changes when CreateSeed gets a seed, so this retries every frame
			// until GimmickManager has one to give.
			CreateSeed();
		}

		//
		//	倒れる(外から呼ばれる)
		//

		/// <summary>
		/// 左に倒れる
		/// </summary>
		private void SetFallLeft()
		{
			// The pivot is the lower-left corner of the bottom segment, half a segment (32) each
			// way, and +90 degrees about z turns counter-clockwise, tipping the tree to the left.
			nowAnchor.localPosition = new Vector3(-32, -32, 0);
			endTurn = 90;

			SetFall();
		}

		/// <summary>
		/// 右に倒れる
		/// </summary>
		private void SetFallRight()
		{
			// This mirrors SetFallLeft: a lower-right pivot with -90 degrees turns clockwise,
			// tipping the tree to the right.
			nowAnchor.localPosition = new Vector3(32, -32, 0);
			endTurn = -90;

			SetFall();
		}

		/// <summary>
		/// 倒れる
		/// </summary>
		private void SetFall()
		{
			// Cleared first so that a later earth hit cannot restart the fall; only Init sets it
			// again.
			canFall = false;

			// Once parented to the anchor, rotating the anchor swings the whole tree around that
			// corner.
			treeObj.SetParent(nowAnchor);

			timer = 0f;
			// CreateTree zeroed the anchor's angle, so a fall normally starts from 0.
			startTurn = nowAnchor.localEulerAngles.z;

			phase = Phase.Falling;
		}

		/// <summary>
		/// 落ちる
		/// </summary>
		private void FallingPhase()
		{
			timer += Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;

			// The fall lasts growingTime alone, with no height factor, so at the default value a
			// tree of any height falls in 0.5 seconds.
			float value = Mathf.LerpAngle(startTurn, endTurn, timer/growingTime);
			nowAnchor.localEulerAngles = new Vector3(0, 0, value);

			//	終了時
			if (growingTime < timer)
			{
				timer = 0;
				phase = Phase.Wait;
			}
		}

		//
		//	ギミックの生成
		//

		/// <summary>
		/// しぼんだ時の種の生成
		/// </summary>
		private void CreateSeed()
		{
			// The cast yields null if the pooled gimmick is not a SeedGimmick, and that case is
			// handled below like an empty pool.
			SeedGimmick seed =
				(SingletonMonoBehaviour<GimmickManager>.Instance.GetByType(GimmickManager.GimmickType.Seed) as SeedGimmick);

			if(seed == null)
			{
				return;
			}
			// The seed receives this ivy's info and takes its placement.
			seed.SetGrow(info);

			// Reset clears info and returns this ivy to GimmickManager, so info has to be passed
			// to the seed before this call.
			Reset();
			phase = Phase.Wait;
		}

		#endregion

		#region Instance

		/// <summary>
		/// 雷とぶつかった時
		/// </summary>
		/// <param name="triggerEvent"></param>
		/// <param name="godPower"></param>
		protected override void OnTriggerEnterGodPowerThunder(OnTriggerEvents triggerEvent, BaseGodPower godPower)
		{
			Sound.Play(SE.IVY_SHRINK, transform.position, 0);

			//	しおれる
			GameObject smoke = Instantiate(Resources.Load("ellerix/Prefabs/Effect/Gimmick/BigSmoke")) as GameObject;
			// The smoke is placed at the placement info rather than the current transform, so a
			// tipped tree still smokes at its base.
			smoke.transform.position = info.transform.position;

			SetShrink();
		}

		/// <summary>
		/// 土とぶつかった時
		/// </summary>
		/// <param name="triggerEvent"></param>
		/// <param name="godPower"></param>
		protected override void OnTriggerEnterGodPowerEarth(OnTriggerEvents triggerEvent, BaseGodPower godPower)
		{
			//	条件を満たしていない時
			if(!canFall)
			{ return; }

			// Earth powers more than one segment (64 units) above the ivy's base are ignored, so
			// only a hit near ground level counts.
			if(godPower.transform.position.y - info.transform.position.y > 64)
			{ return; }

			Sound.Play(SE.IVY_FALL, transform.position, 0);

			// Only RollLeft or RollRight tips the tree; in any other state the sound still plays,
			// but the tree stands and canFall stays true.
			if (godPower.GetComponent<EarthPower>().State == RockGimmick.StoneState.RollLeft)
			{
				SetFallLeft();
			}
			if (godPower.GetComponent<EarthPower>().State == RockGimmick.StoneState.RollRight)
			{
				SetFallRight();
			}
		}

		/// <summary>
		/// 水とぶつかった時
		/// </summary>
		/// <param name="triggerEvent"></param>
		/// <param name="godPower"></param>
		protected override void OnTriggerEnterGodPowerWater(OnTriggerEvents triggerEvent, BaseGodPower godPower)
		{
			Sound.Play(SE.SEED_SWAY, transform.position, 0);
		}

		#endregion

		//	変数

		/// <summary>
		/// フェーズ
		/// </summary>
		public enum Phase
		{
			Wait = 0,	//	待機中
			Growing,	//	生長中
			Shrinking,	//	収縮する
			Falling,	//	倒れる
		}
		[SerializeField]
		private Phase phase;				//	フェーズ
		/// <summary>
		/// Measured in 64-unit segments; it sets both the layout and the grow duration.
		/// </summary>
		private int height;					//	高さ

		//	**これを超えてはならない**
		private Vector2 grownSize;							//	成長しきった大きさ
		private Vector2 grownCenter;						//	成長しきった位置
		private Vector3 originPos;							//	生えるときの始点

		private Transform treeObj;							//	木全体
		private Transform tree;								//	木のやつを伸縮するやつ
		private Transform top;								//	木の上
		private Transform bottom;							//	木の下
		private Transform nowAnchor;						//	現在の軸
		private Transform root;								//	根っこ

		//	情報
		private InfoGimmick.TreeType treeType;				//	生える方向のタイプ

		//	タイマー
		private float timer;								//	タイマー
		/// <summary>
		/// Rotation angles in degrees for FallingPhase, read from the anchor and set by SetFallLeft
		/// or SetFallRight.
		/// </summary>
		private float startTurn;
		private float endTurn;

		//	コリジョン
		private BoxCollider2D[] hitBoxes;					//	ヒットするコリジョン

		private OnTriggerEvents hitGodPower;

		private bool canFall;

		//	位置
		private Vector3 start = Vector3.zero;
		/// <summary>
		/// The sprite's start and end positions for GrowingPhase; end stays zero, the grown
		/// position.
		/// </summary>
		private Vector3 end = Vector3.zero;
	}
}
