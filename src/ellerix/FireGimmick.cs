/*
 * Shows a fire column of configurable height whose particles and colliders react to god powers.
 * While in Wait, it polls its god-power trigger. Water puts the fire out over one scaled second,
 * then hides the particles, disables both colliders and plays smoke. Wind or thunder make the fire
 * flare, decaying back over one second. Update rescales particle lifetime, speed and size every
 * frame from the time scale and the flare strength.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
	public class FireGimmick : Gimmick
	{
		public enum Phase
		{
			Wait,

			FireUp,
			FireOut,
		}
		[SerializeField]
		private Phase phase;

		
		private ParticleSystem effect;
		private float fxTimer;
		private float originSize = 70;
		private float originSpeed;
		
		private float height = 1f;
		private OnTriggerEvents hitGodPower;
		private List<BoxCollider2D> hitBoxes = new List<BoxCollider2D>();

		private ParticleSystem smokeEffect;
		
		private float windValue = 0;

		protected override void Awake()
		{
			base.Awake();
			type = GimmickManager.GimmickType.Fire;

			effect = GetComponentInChildren<ParticleSystem>();
			originSpeed = effect.startSpeed;

			hitGodPower = transform.FindChild( "HitGodPowerCollider" ).GetComponent<OnTriggerEvents>();

			hitBoxes.Add( hitGodPower.GetComponent<BoxCollider2D>() );
			hitBoxes.Add( transform.FindChild( "GimmickCollider" ).GetComponent<BoxCollider2D>() );

			smokeEffect = transform.FindChild( "BigSmoke" ).GetComponent<ParticleSystem>();
		}

		public override void Init( InfoGimmick info )
		{
			base.Init( info );

			height = info.Param.FireHeight;
			
			foreach ( var col in hitBoxes ) {
				col.enabled = true;
				// height is in grid cells and the box grows upward from the base cell. For height
				// 3: size is 3 cells and the center is 1 cell up, spanning half a cell below the
				// origin to 2.5 cells above.
				col.center = new Vector2( 0, ( height - 1 ) * Constant.GRID_PX / 2 );
				col.size = new Vector2( Constant.GRID_PX, Constant.GRID_PX * height );
			}

			effect.gameObject.SetActive( true );
			effect.startLifetime = height;
			
			phase = Phase.Wait;

			smokeEffect.Stop();

			windValue = 0;
		}

		private void Update()
		{
			effect.startLifetime = height / TimeManager.Instance.TimeScale;
			// windValue 1 adds a full originSpeed and raises size from 70 to 175; at 0, only the
			// time-scaled speed and size 70 remain.
			effect.startSpeed = originSpeed * TimeManager.Instance.TimeScale + ( originSpeed * windValue );
			effect.startSize = originSize + ( originSize * 1.5f * windValue );
				
			switch ( phase ) {
			case Phase.Wait:		WaitPhase();	break;
			case Phase.FireUp:		FireUpPhase();	break;
			case Phase.FireOut:		FireOutPhase();	break;
			}
		}

		private void WaitPhase()
		{
			// Triggers are only polled here, so hits during FireUp or FireOut are not seen.
			OnTriggerEnterGodPower( hitGodPower );
		}

		private void SetFireUp()
		{
			Sound.Play( SE.FIRE_UP, transform.position );
			phase = Phase.FireUp;
			windValue = 1;
			fxTimer = 1;
		}
		private void FireUpPhase()
		{
			fxTimer -= Time.deltaTime * TimeManager.Instance.TimeScale;
			// Flare strength follows the timer, falling from 1 to 0 over one scaled second.
			windValue = fxTimer;
			if ( fxTimer <= 0 ) {
				windValue = 0;
				phase = Phase.Wait;
			}
		}
		
		private void SetFireOut()
		{
			Sound.Play( SE.FIRE_OUT, transform.position );

			fxTimer = 1;
			phase = Phase.FireOut;
		}
		private void FireOutPhase()
		{
			fxTimer -= Time.deltaTime * TimeManager.Instance.TimeScale;
			// Update sets the full lifetime each frame before this runs; it shrinks with the
			// remaining second.
			effect.startLifetime *= fxTimer;
			
			if ( fxTimer <= 0 ) {
				effect.gameObject.SetActive( false );
				foreach ( var col in hitBoxes ) {
					col.enabled = false;
					smokeEffect.Play();
				}
				phase = Phase.Wait;
			}
		}
	
		protected override void OnTriggerEnterGodPowerWater( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			SetFireOut();
		}

		protected override void OnTriggerEnterGodPowerWind( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			SetFireUp();
		}

		protected override void OnTriggerEnterGodPowerThunder( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			SetFireUp();
		}
	}
}
