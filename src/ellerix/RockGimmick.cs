/*
 * Drives a rock that rests, falls onto a 64-unit column grid, rolls down slopes, and can be drawn
 * into a cannon and fired sideways. All of this runs in FixedUpdate and only while the game scene
 * is in PlayStage. Each step, UpdateRayCast casts short rays to build the m_HitRay flags (it is
 * skipped in the cannon state), and OnCollisionStay2D records a contact kind in m_HitCol. The
 * update for the current state reads both values, and FixedUpdate then clears them. The
 * ChangeState methods swap the circle and box colliders, set the roll direction and copy the new
 * state into m_EarthPower. Start leaves the rock in None until StartThis is called, and IsKillYou
 * is true only while it is falling, rolling or shot.
 */
using UnityEngine;

namespace ellerix
{
  //========================================
  //	投げられるオブジェクトクラス
  //========================================
  public class RockGimmick : MonoBehaviour
  {
    [SerializeField]
    [Header( "落下速度" )]
    private float	m_FallValue = 100;
    [SerializeField]
    [Header( "移動速度" )]
    private float	m_MoveValue = 100;
    [SerializeField]
    [Header("大砲移動速度")]
    private float   m_CannonValue = 300;

    /// <summary>
    /// Seconds spent in Standby before the first fall; UpdateStandby counts it down with
    /// Time.fixedDeltaTime, so the TimeManager scale does not stretch it.
    /// </summary>
    [SerializeField]
    [Header( "生成までの待ち時間" )]
    private float	m_StartTime = 0.2f;

    [Header("状態")]
    [SerializeField]
    private StoneState	m_StartState;
    private StoneState	m_State;

    [Header( "当たり判定" )]
    [SerializeField]
    private Collider2D			m_ColGodPower;
    /// <summary>
    /// The circle collider is enabled while falling, rolling or shot, and the box while staying;
    /// ChangeStateCannon turns both off.
    /// </summary>
    [SerializeField]
    private Collider2D			m_ColCircle;
    [SerializeField]
    private Collider2D			m_ColBox;

    [Header("リジットボディ")]
    [SerializeField]
    private Rigidbody2D			m_Rigitbody2d;

    [Header("回転オブジェクト")]
    [SerializeField]
    private ellerix.RollObject   m_RollObject;

    [Header("神の力")]
    [SerializeField]
    private EarthPower          m_EarthPower;

    // 移動方向ベクトル
    private Vector2				m_RollVec;

    // タッチしているレイヤーマスク
    int		m_LayerMask;

    // タッチしている当たり判定
    int		m_HitRay;
    /// <summary>
    /// A single HitState value (SlopeRight, SlopeLeft or Ground) written by OnCollisionStay2D, not
    /// a combination; a later qualifying contact in the same step overwrites an earlier one.
    /// </summary>
    int   m_HitCol;

    // スタートするまでの時間
    private float	m_StartTimeWork = 0;

    // 座標値のワーク
    private Vector3		m_StartPos;
    private Vector3		m_EndPos;
    /// <summary>
    /// Counts down from 0.5 during the cannon approach and doubles as the lerp factor and the
    /// scale.
    /// </summary>
    private float		m_LerpTime;

    // 使用している大砲オブジェクト
    private CannonGimmick	m_Cannon;

    /// <summary>
    /// Recomputed every FixedUpdate from the current state.
    /// </summary>
    private bool m_IsKillYou = false;
    public bool IsKillYou { get { return m_IsKillYou; } }

    private GameScene m_MainScene;

    // 当たり判定用レイセット
    private const float RayValue = 40;
    /// <summary>
    /// Vertical rays reach 40 units and horizontal rays 35, starting from points 10 units off the
    /// centre.
    /// </summary>
    private const float RayWall = 35;
    private Vector3 RayOffsetLeft  = new Vector3( -10,   0, 0 );
    private Vector3 RayOffsetRight = new Vector3( +10,   0, 0 );
    private Vector3 RayOffsetDown  = new Vector3(   0, -10, 0 );
    private Vector3 RayOffsetUp    = new Vector3(   0, 10, 0 );
    /// <summary>
    /// Minimum free gap between ceiling and floor, or between the two side walls; a smaller gap
    /// crushes the rock.
    /// </summary>
    private float CrashValue = 42;

    // スタート
    void Start()
    {
      // FixedUpdate reads this scene's State on every step.
      m_MainScene = SingletonMonoBehaviour<ellerix.SceneManager>.Instance.GetActiveScene<ellerix.GameScene>();

      // The None state has no case in FixedUpdate's switch, so the rock does nothing until
      // StartThis.
      EndThis();

      m_StartTimeWork		= -1;

      // マスクするレイヤーを設定する
      m_LayerMask  = ( 1 << LayerMask.NameToLayer( "Stage" ) );
      m_LayerMask += ( 1 << LayerMask.NameToLayer( "Toge" ) );
      m_LayerMask += ( 1 << LayerMask.NameToLayer( "Mobile" ) );
    }


    // 固定長更新
    void FixedUpdate()
    {
      // 更新状態じゃなければ抜ける
      if( m_MainScene.State != GameScene.StateType.PlayStage )
      {
        // Outside PlayStage the rock is held still, and no hit or state logic runs.
        m_Rigitbody2d.velocity = Vector2.zero;
        return;
      }
      
      // タッチしているかをチェック
      if( m_State != StoneState.Cannon )
      {
        // In the cannon state no rays are cast, so no crush check or wall bits are evaluated while
        // the rock travels into the cannon.
        UpdateRayCast();
      }

      // 状態が更新処理
      switch( m_State )
      {
        case StoneState.Stay:
          UpdateStay();
          m_IsKillYou = false;
          break;

        case StoneState.Fall:
          UpdateFall();
          m_IsKillYou = true;
          break;

        case StoneState.RollLeft:
        case StoneState.RollRight:
          UpdateRoll();
          m_IsKillYou = true;
          break;

        case StoneState.Standby:
          UpdateStandby();
          m_IsKillYou = false;
          break;

        case StoneState.Cannon:
          UpdateCannnon();
          m_IsKillYou = false;
          break;

        case StoneState.ShotLeft:
        case StoneState.ShotRight:
          UpdateShot();
          m_IsKillYou = true;
          break;
      }

      // 当たり判定関係の初期化
      m_HitRay = 0;
      m_HitCol = 0;

      return;
    }

    //========================================
    //  当たり判定系統
    //========================================

    // タッチ判定
    private void UpdateRayCast()
    {
      // The sentinels mean no ceiling and no floor; the gap stays far above CrashValue unless both
      // are found.
      float nearValue = 9999;
      float farValue = -9999;

      // アーム部分
      //  上
      var hit = Physics2D.Raycast( transform.position + RayOffsetLeft, Vector2.up, RayValue, m_LayerMask );
      if( hit.transform != null )
      {     
        // Only faces whose normal points almost straight down count as a ceiling.
        if( hit.normal.y <= -0.9f )
        {
          // Keeps the smallest upward distance of the two rays.
          if( nearValue > hit.point.y - this.transform.position.y )
          {
            nearValue = hit.point.y - this.transform.position.y;
          }
        }
      }

      hit = Physics2D.Raycast( transform.position + RayOffsetRight, Vector2.up, RayValue, m_LayerMask );
      if( hit.transform != null )
      {
        if( hit.normal.y <= -0.9f )
        {
          if( nearValue > hit.point.y - this.transform.position.y )
          {
            nearValue = hit.point.y - this.transform.position.y;
          }
        }
      }

      // 下
      bool left = false;
      bool right = false;
      bool leftK = false; 
      bool rightK = false;

      hit = Physics2D.Raycast( transform.position + RayOffsetLeft, -Vector2.up, RayValue, m_LayerMask );
      if( hit.transform != null )
      {
        // A normal.y of at least 0.8 counts as flat ground, 0.6 to 0.8 as a slope (a 45° face
        // gives about 0.707), and anything lower is ignored.
        if( hit.normal.y >= 0.6f )
        {
          if( hit.normal.y >= 0.8f )
          {
            left = true;
          }
          else
          {
            leftK = true;
          }
          // Keeps the highest floor point, which is the nearest one below because these offsets
          // are negative.
          if( farValue < hit.point.y - this.transform.position.y )
          {
            farValue = hit.point.y - this.transform.position.y;
          }
        }
      }

      hit = Physics2D.Raycast( transform.position + RayOffsetRight, -Vector2.up, RayValue, m_LayerMask );
      if( hit.transform != null )
      {
        if( hit.normal.y >= 0.6f )
        {
          if( hit.normal.y >= 0.8f )
          {
            right = true;
          }
          else
          {
            rightK = true;
          }
          if( farValue < hit.point.y - this.transform.position.y )
          {
            farValue = hit.point.y - this.transform.position.y;
          }
        }
      }

      // 押しつぶされる判定
      bool isLeft = false;
      float nearL = 9999;
      float farL = -9999;
      // Rightward rays hit faces whose normal points left, meaning a wall on the right; they set
      // isLeft, which later adds WallRight.
      hit = Physics2D.Raycast( transform.position + RayOffsetDown, Vector2.right, RayWall, m_LayerMask );
      if( hit.transform != null )
      {
        if( hit.normal.x <= -0.9f )
        {
          isLeft = true;
          if( nearL > hit.point.x - this.transform.position.x )
          {
            nearL = hit.point.x - this.transform.position.x;
          }
        }
      }

      hit = Physics2D.Raycast( transform.position + RayOffsetUp, Vector2.right, RayWall, m_LayerMask );
      if( hit.transform != null )
      {
        if( hit.normal.x <= -0.9f )
        {
          isLeft = true;
          if( nearL > hit.point.x - this.transform.position.x )
          {
            nearL = hit.point.x - this.transform.position.x;
          }
        }
      }

      bool isRight = false;
      // Leftward rays find a wall on the left; they set isRight, which later adds WallLeft.
      hit = Physics2D.Raycast( transform.position + RayOffsetDown, -Vector2.right, RayWall, m_LayerMask );
      if( hit.transform != null )
      {
        if( hit.normal.x >= 0.9f )
        {
          isRight = true;
          if( farL < hit.point.x - this.transform.position.x )
          {
            farL = hit.point.x - this.transform.position.x;
          }
        }
      }

      hit = Physics2D.Raycast( transform.position + RayOffsetUp, -Vector2.right, RayWall, m_LayerMask );
      if( hit.transform != null )
      {
        if( hit.normal.x >= 0.9f )
        {
          isRight = true;
          if( farL < hit.point.x - this.transform.position.x )
          {
            farL = hit.point.x - this.transform.position.x;
          }
        }
      }

      // 潰される判定
      if( nearValue - farValue < CrashValue )
      {
        m_EarthPower.CrashEffect();
        m_EarthPower.EndThis();
      }
      if( nearL - farL < CrashValue )
      {
        m_EarthPower.CrashEffect();
        m_EarthPower.EndThis();
      }

      // 判定結果の反映
      if( right )
      {
        m_HitRay += (int)HitState.GroundRight;
      }
      if( left )
      {
        m_HitRay += (int)HitState.GroundLeft;
      }
      if( rightK )
      {
        m_HitRay += (int)HitState.SlopeRight;
      }
      if( leftK )
      {
        m_HitRay += (int)HitState.SlopeLeft;
      }
      if( isRight )
      {
        m_HitRay += (int)HitState.WallLeft;
      }
      if( isLeft )
      {
        m_HitRay += (int)HitState.WallRight;
      }
    }

    //========================================
    //  各状態での更新処理
    //========================================
    // 停止状態
    private void UpdateStay()
    {

      // Keeps pressing the rock downward at fall speed even while resting.
      m_Rigitbody2d.velocity = new Vector2( 0, -m_FallValue ) * ellerix.SingletonMonoBehaviour<ellerix.TimeManager>.Instance.TimeScale;

      // 地面に接触していなければ落下状態へ
      if( ( m_HitRay & (int)HitState.Ground ) == 0 )
      {
        ChangeStateFall();
      }
    }

    // 落下状態
    private void UpdateFall()
    {
      // x方向の位置を修正する
      Vector3 pos = this.transform.position;
      // Rounds x to the nearest multiple of 64, with ties going up, for x ≥ 32; e.g. 100 →
      // (int)(68/64)=1 → 128, and 95 → 0 → 64.
      pos.x = (int)( ( pos.x - 32 ) / 64 ) * 64 + 64;

      float moveX = pos.x - this.transform.position.x;


      // The horizontal speed equals the remaining offset (28 in the example above), so the rock
      // slides onto the column more slowly as it gets closer.
      m_Rigitbody2d.velocity = new Vector2( moveX, -m_FallValue ) * ellerix.SingletonMonoBehaviour<ellerix.TimeManager>.Instance.TimeScale;

      // 斜面から下りてきたら
      if( m_HitCol == (int)HitState.SlopeLeft && ( m_HitRay & (int)HitState.Slope ) != 0 )
      {
        Sound.Play( SE.FX_ROCK, this.transform.position );
        ChangeStateRoll( -Vector2.right );
      }
      else if( m_HitCol == (int)HitState.SlopeRight && ( m_HitRay & (int)HitState.Slope ) != 0 )
      {
        Sound.Play( SE.FX_ROCK, this.transform.position );
        ChangeStateRoll( Vector2.right );
      }
      else if( m_HitCol == (int)HitState.Ground || ( m_HitRay & (int)HitState.Ground ) != 0 )
      {
        Sound.Play( SE.FX_ROCK, this.transform.position );
        ChangeStateStay();
      }
    }

    // 回転状態
    private void UpdateRoll()
    {
      Vector2 moveVec = m_RollVec;
      // When the contact is a slope or missing, the Ground bits are clear and the speed drops to
      // 55%.
      if( ( m_HitCol & (int)HitState.Ground ) == 0 )
      {
        moveVec *= 0.55f;
      }
      // m_RollVec is diagonal, e.g. (-0.707, -0.707) for a left roll, giving about 70.7 units per
      // axis at full speed.
      m_Rigitbody2d.velocity = moveVec * m_MoveValue * ellerix.SingletonMonoBehaviour<ellerix.TimeManager>.Instance.TimeScale;
      // A wall ahead ends the roll; ChangeStateStay zeros the velocity that was just set.
      if( m_RollVec.x > 0 && ( m_HitRay & (int)HitState.WallRight ) != 0 )
      {
        // 右に移動中に左に当たっていたら
        ChangeStateStay();
        Sound.Play( SE.FX_ROCK_WALL, this.transform.position );
      }
      else if( m_RollVec.x < 0 && ( m_HitRay & (int)HitState.WallLeft ) != 0 )
      {
        // 左に移動中に右にあたっていたら
        ChangeStateStay();
        Sound.Play( SE.FX_ROCK_WALL, this.transform.position);
      }

      // 地面に接触していなければ落下状態へ
      else if( m_HitRay == 0 )
      {
        ChangeStateFall();
      }
    }

    // 待機状態
    private void UpdateStandby()
    {
      // With -1 the rock stays in Standby with no countdown; StartThis arms it with m_StartTime.
      if( m_StartTimeWork > 0 )
      {
        m_StartTimeWork -= Time.fixedDeltaTime;
        if( m_StartTimeWork <= 0 )
        {
          ChangeStateFall();
          m_StartTimeWork = -1;
        }
      }
    }

    // 回転状態へ遷移
    private void ChangeStateRoll( Vector2 vec )
    {
      // (1,0) - (0,1) normalized gives (0.707, -0.707), aimed down the slope; the vector is set
      // before the early return, so a call while already rolling only changes direction.
      m_RollVec = ( vec - Vector2.up ).normalized;
      if( m_State == StoneState.RollLeft || m_State == StoneState.RollRight ) return;

      if( vec.x > 0 )
      {
        m_RollObject.State = RollObject.RollState.Right;
        m_State = StoneState.RollRight;
      }
      else
      {
        m_RollObject.State = RollObject.RollState.Left;
        m_State = StoneState.RollLeft;
      }
      m_ColCircle.enabled = true;
      m_ColBox.enabled = false;
      m_EarthPower.IsHitGround = true;
      m_EarthPower.State = m_State;
    }

    // 停止状態へ遷移
    private void ChangeStateStay()
    {
      // The velocity is zeroed even when the rock is already staying.
      m_Rigitbody2d.velocity = Vector2.zero;
      if( m_State == StoneState.Stay )
      {
        // 既に停止状態だったらそのまま
        return;
      }
      m_RollObject.State = RollObject.RollState.None;
      m_ColCircle.enabled = false;
      m_ColBox.enabled = true;
      m_State = StoneState.Stay;
      m_EarthPower.IsHitGround = true;
      m_EarthPower.State = m_State;
    }

    // 落下状態へ遷移
    private void ChangeStateFall()
    {
      // Unlike the other transitions, this one leaves m_EarthPower.IsHitGround untouched.
      if( m_State == StoneState.Fall ) return;

      m_ColCircle.enabled = true;
      m_ColBox.enabled = false;
      m_State = StoneState.Fall;
      m_EarthPower.State = m_State;
    }

    // 開始
    public void StartThis()
    {
      // Also resets the hit data and the roll object, restores the scale after a cannon shrink,
      // and re-enables the god-power collider.
      m_Rigitbody2d.velocity = Vector2.zero;
      m_State = StoneState.Standby;
      m_EarthPower.State = m_State;
      m_HitRay = 0;
      m_HitCol = 0;
      m_StartTimeWork = m_StartTime;
      this.transform.localScale = Vector3.one;
      m_RollObject.ResetThis();
      m_ColGodPower.enabled = true;

      m_IsKillYou = false;
    }

    // 終了
    public void EndThis()
    {
      // Unlike StartThis, it leaves the colliders as they were.
      m_Rigitbody2d.velocity = Vector2.zero;
      m_State = StoneState.None;
      m_EarthPower.State = m_State;
      m_HitRay = 0;
      m_HitCol = 0;
      m_StartTimeWork = -1;
      this.transform.localScale = Vector3.one;
      m_RollObject.ResetThis();

      m_IsKillYou = false;
    }

    // 岩石の状態
    public enum StoneState
    {
      /// <summary>
      /// None is -1 so that the other states count up from 0.
      /// </summary>
      None = -1,
      Stay,
      Standby,
      Fall,
      RollLeft,
      RollRight,
      Cannon,
      ShotLeft,
      ShotRight,
    }

    // 物体が触っているとのチェック
    public enum HitState
    {
      /// <summary>
      /// Single-bit flags, with Ground and Slope as masks covering both sides; values are summed
      /// into m_HitRay.
      /// </summary>
      None			= 0x00000000,	// 何もなし
      GroundRight		= 0x00000001,	// 地面に触れている（右側）
      GroundLeft		= 0x00000002,	// 地面に触れている（左側）
      Ground			= 0x00000003,	// 地面に触れている（全体）
      WallRight		    = 0x00000004,	// 右の壁に触れている
      WallLeft		    = 0x00000008,	// 左の壁に触れている
      SlopeRight		= 0x00000010,	// 右の傾斜に触れている
      SlopeLeft		    = 0x00000020,	// 左の傾斜に触れている
      Slope			    = 0x00000030,	// 傾斜に触れている
      All				= 0x0000FFFF,	// 全てに触れている
    }

    //========================================
    //  大砲からの発射処理
    //========================================
    // 発射処理
    private void UpdateCannnon()
    {
      m_Rigitbody2d.velocity = Vector2.zero;
      // Example: at t = 0.5 the Lerp gives the midpoint between the cannon end point and the start
      // point at half scale; as t falls to 0, the rock reaches the end point at zero scale.
      if( m_LerpTime > 0 )
      {
        m_LerpTime -= Time.fixedDeltaTime * ellerix.SingletonMonoBehaviour<ellerix.TimeManager>.Instance.TimeScale;

        this.transform.position = Vector3.Lerp( m_EndPos, m_StartPos, m_LerpTime );
        this.transform.localScale = Vector3.one * m_LerpTime;

        // Snaps exactly onto the end point and hides the rock, since the last step can overshoot
        // below zero.
        if( m_LerpTime <= 0 )
        {
          m_LerpTime = 0;
          this.transform.position = m_EndPos;
          this.transform.localScale = Vector3.zero;
        }
      }
    }

    // 大砲に入る状態へチェンジ
    public void ChangeStateCannon( ellerix.CannonGimmick cannon )
    {
      m_State						= StoneState.Cannon;
      m_LerpTime					= 0.5f;
      m_StartPos						= this.transform.position;
      // The target is 5 units below the cannon's centre.
      m_EndPos= cannon.transform.position + new Vector3( 0, -5, 0 );
      m_Rigitbody2d.velocity		= Vector2.zero;
      m_Cannon= cannon;
      // All three colliders are turned off, so nothing touches the rock while it is drawn in.
      m_ColCircle.enabled			= false;
      m_ColBox.enabled             = false;
      m_ColGodPower.enabled        = false;
      m_EarthPower.State = m_State;
    }

    //========================================
    //  大砲から撃たれた時の処理
    //========================================
    // 発射の更新処理
    private void UpdateShot()
    {

      // Movement is horizontal only, and there is no fall check, so the rock travels until a wall
      // bit in its direction stops it.
      m_Rigitbody2d.velocity = m_RollVec * m_CannonValue * ellerix.SingletonMonoBehaviour<ellerix.TimeManager>.Instance.TimeScale;

      // 右に移動中に左に当たっていたら
      if( m_RollVec.x > 0 && ( m_HitRay & (int)HitState.WallRight ) != 0 )
      {
        ChangeStateStay();
      }	

      // 左に移動中に右にあたっていたら
      else if( m_RollVec.x < 0 && ( m_HitRay & (int)HitState.WallLeft ) != 0 )
      {
        ChangeStateStay();
      }
    }


    // 発射状態へ変更
    public void ChangeStateShot()
    {
      // Works only from the cannon state, which also guarantees m_Cannon was set.
      if( m_State != StoneState.Cannon ) { return; }
      m_ColGodPower.enabled        = true;

      this.transform.localScale = Vector3.one;
      if( m_Cannon.DirType == DirectionType.Left )
      {
        m_RollVec						= -Vector2.right;
        // Appears 64 units out on the cannon's facing side, at the same 5-unit drop used on entry.
        this.transform.position			= m_Cannon.transform.position + new Vector3( -64, -5, 0 );
        m_RollObject.State                  = RollObject.RollState.Left;
        m_State							= StoneState.ShotLeft;
      }
      else
      {
        m_RollVec						= Vector2.right;
        this.transform.position			= m_Cannon.transform.position + new Vector3( 64, -5, 0 );
        m_RollObject.State                  = RollObject.RollState.Right;
        m_State							= StoneState.ShotRight;
      }
      m_ColCircle.enabled			= true;
      m_ColBox.enabled = false;
      m_EarthPower.IsHitGround = true;
      m_EarthPower.State = m_State;
    }

    //------------------------------
    //	ステージとの当たり判定
    //------------------------------
    void OnCollisionStay2D( Collision2D col )
    {
      // Accepts the same three layers as m_LayerMask.
      if( col.transform.gameObject.layer != LayerMask.NameToLayer( "Stage" ) &&
       col.transform.gameObject.layer != LayerMask.NameToLayer( "Toge" ) &&
       col.transform.gameObject.layer != LayerMask.NameToLayer("Mobile"))
      {
        return;
      }

      // Only the first contact's normal is read.
      Vector2 vec = col.contacts[ 0 ].normal;

      // 斜面の右
      if( vec.x > 0.6f && vec.x < 0.8f )
      {
        m_HitCol = (int)HitState.SlopeRight;
      }
      // 斜面の左
      else if( vec.x < -0.6f && vec.x > -0.8f )
      {
        m_HitCol = (int)HitState.SlopeLeft;
      }
      // 地面
      else if( vec.y > 0.8f )
      {
        m_HitCol = (int)HitState.Ground;
      }

    }
    //------------------------------
    //	他のオブジェクト得
    //------------------------------
    public StoneState State
    {
      get { return m_State; }
    }
  }
}//namespace ellerix
