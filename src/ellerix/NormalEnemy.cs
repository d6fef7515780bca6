/*
 * Normal enemy: sets its type on Awake and starts the Idle animation of the sprite's Wing child.
 */
using UnityEngine;

namespace ellerix
{
	public class NormalEnemy : Enemy
	{
		private void Awake()
		{
			type = EnemyManager.EnemyType.Normal;
		}

		protected override void SetupVisual()
		{
			base.SetupVisual();
			Transform wing = spriteObject.transform.FindChild( "Wing" );
			animatorWing = wing.GetComponent<Animator>();
			animatorWing.Play( "Idle" );
		}
	}
}
