/*
 * Routes 2D trigger events from an OnTriggerEvents object to typed virtual hooks that subclasses
 * override. Each dispatcher checks the event's enter, stay or exit flag, walks that phase's
 * collider list and finds a Player, Enemy, BaseGodPower or Gimmick for each collider. It then
 * calls a matching overload, or a per-type hook chosen from the god power element or the gimmick
 * type. Player and Enemy are read only from the collider's direct parent. God powers and gimmicks
 * are found by climbing the hierarchy. Every hook here is empty, so nothing happens until a
 * subclass overrides one.
 */
using UnityEngine;
namespace ellerix {

// ----------------------------------------------------------------------------
// BaseObject.cs
//
// ベースとなるスクリプトです
// 
// 2013/09/03 作成
// ----------------------------------------------------------------------------
public class BaseObject : MonoBehaviour {

	#region  triggerEnter

	// プレイヤーに侵入した際の処理
	virtual protected void OnTriggerEnterPlayer(OnTriggerEvents triggerEvent) {
		// The IsEnter flag gates the whole method: when it is false, no hook runs even if
		// EnterColliders holds entries. The same event object can therefore be handed to both the
		// enter and exit dispatchers.
		if (!(triggerEvent.IsEnter)) {
			return;
		}
		
		// The Player is read only from the collider's direct parent, not from the collider's own
		// object or any higher ancestor. Each collider is therefore expected to sit under a parent
		// transform.
		foreach (Collider2D col in triggerEvent.EnterColliders) {
			
			// Playerを探す
			Player player = col.gameObject.transform.parent.GetComponent<Player>();
			
			// 見つからなかったら終わり
			if (player == null) {
				// Skips only this collider; later colliders in the same event are still handled.
				continue;
			}
			// Runs once per matching collider. If two colliders sit under the same Player and
			// enter in one event, this overload is called twice with the same player.
			OnTriggerEnterPlayer(triggerEvent, player);
		}
	}

	// プレイヤーが侵入した際の処理
	virtual protected void OnTriggerEnterPlayer(OnTriggerEvents triggerEvent, Player player){
		
	}

	#endregion
	
	#region  triggerExit

	// プレイヤーが退出したときの処理
	virtual protected void OnTriggerExitPlayer(OnTriggerEvents triggerEvent) {
		// Gated by IsExit; the exit list is read only when that flag is set.
		if (!(triggerEvent.IsExit)) {
			return;
		}
		
		// The Player is looked up on each exiting collider's direct parent, as in the enter path.
		foreach (Collider2D col in triggerEvent.ExitColliders) {
			
			// Playerを探す
			Player player = col.gameObject.transform.parent.GetComponent<Player>();
			
			// 見つからなかったら終わり
			if (player == null) {
				// Skips only this collider; the exiting colliders after it are still handled.
				continue;
			}
			
			// Runs once per exiting collider whose parent holds a Player, so a Player with several
			// exiting colliders gets several calls.
			OnTriggerExitPlayer(triggerEvent, player);
		}	
	}

	// プレイヤーが退出した際の処理
	virtual protected void OnTriggerExitPlayer(OnTriggerEvents triggerEvent, Player player){}

	#endregion
	
	
	// 敵に侵入した際の処理
	virtual protected void OnTriggerEnterEnemy(OnTriggerEvents triggerEvent){
		// Same gate as the Player enter path; Enemy dispatch is independent of it, so one event
		// can reach both.
		if (!(triggerEvent.IsEnter)) {
			return;
		}
		
		// The Enemy is read from the direct parent only, like the Player lookup.
		foreach (Collider2D col in triggerEvent.EnterColliders) {
			
			// Enemyを探す
			Enemy enemy = col.gameObject.transform.parent.GetComponent<Enemy>();
			
			// 見つからなかったら終わり
			if (enemy == null) {
			  // Skips only this collider; remaining colliders in EnterColliders are still handled.
			  continue;
			}
			
			// Runs once per collider; duplicate enemies in the list produce duplicate calls.
			OnTriggerEnterEnemy(triggerEvent, enemy);
		}
	}
	
	// 敵が侵入した際の処理
	virtual protected void OnTriggerEnterEnemy(OnTriggerEvents triggerEvent , Enemy enemy) {}
	
	
	// 敵が退出したときの処理
	virtual protected void OnTriggerExitEnemy(OnTriggerEvents triggerEvent) {
		// Nothing runs unless the event reports an exit.
		if (!(triggerEvent.IsExit)) {
			return;
		}
		
		// Exiting colliders are resolved to an Enemy through their direct parent.
		foreach (Collider2D col in triggerEvent.ExitColliders) {
			
			// Enemyを探す
			Enemy enemy = col.gameObject.transform.parent.GetComponent<Enemy>();
			
			// 見つからなかったら終わり
			if (enemy == null) {
			  // Skips only this exiting collider; later ones are still handled.
			  continue;
			}
			
			// Runs once per exiting collider with an Enemy parent.
			OnTriggerExitEnemy(triggerEvent, enemy);
		}
	}
	
	// 敵が退出した際の処理
	virtual protected void OnTriggerExitEnemy(OnTriggerEvents triggerEvent , Enemy enemy) {}
	
	#region god power

	// ゴッドパワーコンポーネントを得る
	BaseGodPower GetAttachGodPowerComponent( GameObject go)
	{
		// Unlike the Player lookup, this one checks the starting object first and then each
		// ancestor. Example: a collider on C under P under root R, with the component on R only,
		// checks C, then P, then R and returns R's component.
		BaseGodPower godPower = null;

		// Walks up the parent chain until a BaseGodPower is found or an object with no parent is
		// reached, the root included; returns null if the walk ends without one.
		while (godPower == null) {
		 	// The nearest object that carries a BaseGodPower wins, so a component on P hides one
		 	// on R.
		 	godPower = go.GetComponent<BaseGodPower>();
		 	if (godPower == null) {
				// もう親が無い場合は抜ける
				if (go.transform.parent == null) {
					// Reached after the root has been checked and nothing was found, which leaves
					// godPower null.
					break;
				}
			 	// Moving to the parent keeps the loop going; the while condition ends it as soon
			 	// as a component is found.
			 	go = go.transform.parent.gameObject;
		 	}
		}
		
		// Returns null when no object in the chain carries a BaseGodPower.
		return godPower;
	}


	// 神の力に侵入した際の処理
	virtual protected void OnTriggerEnterGodPower(OnTriggerEvents triggerEvent){
		// Gated by IsEnter, like the Player and Enemy enter paths.
		if (!(triggerEvent.IsEnter)) {
			return;
		}
		
		foreach (Collider2D col in triggerEvent.EnterColliders) {
			
			// The search starts at the collider's own object, so a BaseGodPower on the collider
			// itself is found.
			BaseGodPower godPower = GetAttachGodPowerComponent(col.transform.gameObject);
			
			// 見つからなかったら終わり
			if (godPower == null) {
				// A collider without a BaseGodPower above it is skipped; colliders later in
				// EnterColliders are still handled in this event.
				continue;
			}
			
			// 種類に合わせて処理する
			switch (godPower.Type) {
				// Each element type maps to exactly one hook. A Type value outside these four
				// cases calls no hook and is skipped silently.
				case GodPowerManager.ElementType.Earth:
					OnTriggerEnterGodPowerEarth(triggerEvent, godPower);
					break;
				case GodPowerManager.ElementType.Water:
					OnTriggerEnterGodPowerWater(triggerEvent, godPower);
					break;
				case GodPowerManager.ElementType.Wind:
					OnTriggerEnterGodPowerWind(triggerEvent, godPower);
					break;
				case GodPowerManager.ElementType.Thunder:
					OnTriggerEnterGodPowerThunder(triggerEvent, godPower);
					break;
			}
		}
	}
	
	#region element
	
	/// <summary>
	/// The element enter hooks are empty in the base class. A subclass overrides only the elements
	/// it reacts to.
	/// </summary>
	virtual protected void OnTriggerEnterGodPowerWind(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	virtual protected void OnTriggerEnterGodPowerWater(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	virtual protected void OnTriggerEnterGodPowerEarth(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	virtual protected void OnTriggerEnterGodPowerThunder(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	#endregion

	// 神の力滞在した際の処理
	virtual protected void OnTriggerStayGodPower(OnTriggerEvents triggerEvent){
		// Gated by IsStay. Stay dispatch reads StayColliders, not the enter or exit lists.
		if (!(triggerEvent.IsStay)) {
			return;
		}
		
		// Each staying collider is handled on its own, so several colliders under one god power
		// give several calls.
		foreach (Collider2D col in triggerEvent.StayColliders) {
						
			// Searches from the collider's own object upward, the same as the enter path.
			BaseGodPower godPower = GetAttachGodPowerComponent(col.transform.gameObject);
			// 見つからなかったら終わり
			if (godPower == null) {
			// A collider without a BaseGodPower above it is skipped; the remaining stay colliders
			// are still handled.
			continue;
			}
		
		// 種類に合わせて処理する
			switch (godPower.Type) {
				// The stay hooks use the same element-to-hook mapping as enter; other Type values
				// are ignored.
				case GodPowerManager.ElementType.Earth:
					OnTriggerStayGodPowerEarth(triggerEvent, godPower);
					break;
				case GodPowerManager.ElementType.Water:
					OnTriggerStayGodPowerWater(triggerEvent, godPower);
					break;
				case GodPowerManager.ElementType.Wind:
					OnTriggerStayGodPowerWind(triggerEvent, godPower);
					break;
				case GodPowerManager.ElementType.Thunder:
					OnTriggerStayGodPowerThunder(triggerEvent, godPower);
					break;
			}
		}
	}
	
	#region element
	
	/// <summary>
	/// Empty stay hooks; override per element to react while overlapping.
	/// </summary>
	virtual protected void OnTriggerStayGodPowerWind(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	virtual protected void OnTriggerStayGodPowerWater(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	virtual protected void OnTriggerStayGodPowerEarth(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	virtual protected void OnTriggerStayGodPowerThunder(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	#endregion

	// 神の力から退出した際の処理
	virtual protected void OnTriggerExitGodPower(OnTriggerEvents triggerEvent){
		// Nothing is dispatched unless the event reports an exit.
		if (!(triggerEvent.IsExit)) {
			return;
		}
		
		foreach (Collider2D col in triggerEvent.ExitColliders) {
			
			// Exiting colliders are resolved from their own object upward.
			BaseGodPower godPower = GetAttachGodPowerComponent(col.transform.gameObject);
			
			// 見つからなかったら終わり
			if (godPower == null) {
				// Skips an exiting collider without a BaseGodPower above it.
				continue;
			}
			
			// 種類に合わせて処理する
			switch (godPower.Type) {
				// The exit hooks use the same four-way mapping as enter and stay.
				case GodPowerManager.ElementType.Earth:
					OnTriggerExitGodPowerEarth(triggerEvent, godPower);
					break;
				case GodPowerManager.ElementType.Water:
					OnTriggerExitGodPowerWater(triggerEvent, godPower);
					break;
				case GodPowerManager.ElementType.Wind:
					OnTriggerExitGodPowerWind(triggerEvent, godPower);
					break;
				case GodPowerManager.ElementType.Thunder:
					OnTriggerExitGodPowerThunder(triggerEvent, godPower);
					break;
			}
		}
	}
	
	#region element
	
	/// <summary>
	/// Empty exit hooks; override per element as needed.
	/// </summary>
	virtual protected void OnTriggerExitGodPowerWind(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	virtual protected void OnTriggerExitGodPowerWater(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	virtual protected void OnTriggerExitGodPowerEarth(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	virtual protected void OnTriggerExitGodPowerThunder(OnTriggerEvents triggerEvent, BaseGodPower godPower) {}
	
	#endregion
	
	#endregion
	
	
	
	#region Gimmick

	// ギミックコンポーネントを得る
	public Gimmick GetAttachGimmickComponent( GameObject go)
	{
		// Public, unlike the god power lookup, so other classes can find a Gimmick from any
		// object. The walk rules are the same: nearest first, null if the root is passed without a
		// match.
		Gimmick gimmick = null;

		// Same upward walk as the god power lookup: stops at the first Gimmick found or when an
		// object with no parent has been checked, returning null otherwise.
		while (gimmick == null) {
		 	// The first Gimmick found on the nearest object ends the search.
		 	gimmick = go.GetComponent<Gimmick>();
		 	if (gimmick == null) {
				// もう親が無い場合は抜ける
				if (go.transform.parent == null) {
					break;
				}
			 	go = go.transform.parent.gameObject;
		 	}
		}
		
		return gimmick;
	}

	// ギミックに侵入した際の処理
	virtual protected void OnTriggerEnterGimmick(OnTriggerEvents triggerEvent){
		// Gated by IsEnter.
		if (!(triggerEvent.IsEnter)) {
			return;
		}
		
		foreach (Collider2D col in triggerEvent.EnterColliders) {
			
			// The search starts at the collider's parent, not the collider itself. A Gimmick on
			// the collider's own object is therefore missed, and the collider must have a parent.
			Gimmick gimmick = GetAttachGimmickComponent(col.transform.parent.gameObject);
			
			// 見つからなかったら終わり
			if (gimmick == null) {
				// A collider without a Gimmick above its parent is skipped; later colliders in this
				// event are still handled.
				continue;
			}
			
			// 種類に合わせて処理する
			switch (gimmick.Type) {
				// Eight gimmick types each map to one hook; any other Type value calls nothing.
				case GimmickManager.GimmickType.Bridge:
					OnTriggerEnterGimmickBridge(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Fire:
					OnTriggerEnterGimmickFire(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Ivy:
					OnTriggerEnterGimmickIvy(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Seed:
					OnTriggerEnterGimmickSeed(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Switch:
					OnTriggerEnterGimmickSwitch(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.SwitchBridge:
					OnTriggerEnterGimmickSwitchBridge(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Toge:
					OnTriggerEnterGimmickToge(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.BalancePlate:
					OnTriggerEnterGimmickBalancePlate(triggerEvent, gimmick);
					break;
			}
		}
	}
	
	#region entergimmick
	
	/// <summary>
	/// The gimmick enter hooks are empty in the base class; a subclass overrides the ones it needs.
	/// </summary>
	virtual protected void OnTriggerEnterGimmickBridge(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerEnterGimmickFire(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerEnterGimmickIvy(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerEnterGimmickSeed(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerEnterGimmickSwitch(OnTriggerEvents triggerEvent, Gimmick gimmick) {}

	virtual protected void OnTriggerEnterGimmickSwitchBridge(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerEnterGimmickToge(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerEnterGimmickBalancePlate(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	#endregion

	// ギミック滞在した際の処理
	virtual protected void OnTriggerStayGimmick(OnTriggerEvents triggerEvent){
		// Gated by IsStay; reads StayColliders only.
		if (!(triggerEvent.IsStay)) {
			return;
		}
		
		foreach (Collider2D col in triggerEvent.StayColliders) {
						
			// Like enter, the search starts at the parent of each staying collider.
			Gimmick gimmick = GetAttachGimmickComponent(col.transform.parent.gameObject);
			
			// 見つからなかったら終わり
			if (gimmick == null) {
			// Skips a stay collider with no Gimmick above its parent; the remaining ones are still
			// handled.
			continue;
			}
		
		// 種類に合わせて処理する
			switch (gimmick.Type) {
				// The stay mapping mirrors the enter mapping, type for type.
				case GimmickManager.GimmickType.Bridge:
					OnTriggerStayGimmickBridge(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Fire:
					OnTriggerStayGimmickFire(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Ivy:
					OnTriggerStayGimmickIvy(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Seed:
					OnTriggerStayGimmickSeed(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Switch:
					OnTriggerStayGimmickSwitch(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.SwitchBridge:
					OnTriggerStayGimmickSwitchBridge(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Toge:
					OnTriggerStayGimmickToge(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.BalancePlate:
					OnTriggerStayGimmickBalancePlate(triggerEvent, gimmick);
					break;
			}
		}
	}
	#region Staygimmick

	/// <summary>
	/// Empty stay hooks for each gimmick type.
	/// </summary>
	virtual protected void OnTriggerStayGimmickBridge(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerStayGimmickFire(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerStayGimmickIvy(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerStayGimmickSeed(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerStayGimmickSwitch(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerStayGimmickSwitchBridge(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerStayGimmickToge(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerStayGimmickBalancePlate(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	#endregion

	// ギミック退出した際の処理
	virtual protected void OnTriggerExitGimmick(OnTriggerEvents triggerEvent){
		// Nothing runs unless the event reports an exit.
		if (!(triggerEvent.IsExit)) {
			return;
		}
		
		foreach (Collider2D col in triggerEvent.ExitColliders) {
			
			// Exiting colliders are resolved from their parent upward, matching enter and stay.
			Gimmick gimmick = GetAttachGimmickComponent(col.transform.parent.gameObject);
			
			// 見つからなかったら終わり
			if (gimmick == null) {
				// Skips an exiting collider with no Gimmick above its parent.
				continue;
			}
			
			// 種類に合わせて処理する
			switch (gimmick.Type) {
				// The exit mapping uses the same eight types as enter and stay.
				case GimmickManager.GimmickType.Bridge:
					OnTriggerExitGimmickBridge(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Fire:
					OnTriggerExitGimmickFire(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Ivy:
					OnTriggerExitGimmickIvy(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Seed:
					OnTriggerExitGimmickSeed(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Switch:
					OnTriggerExitGimmickSwitch(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.SwitchBridge:
					OnTriggerExitGimmickSwitchBridge(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.Toge:
					OnTriggerExitGimmickToge(triggerEvent, gimmick);
					break;
				case GimmickManager.GimmickType.BalancePlate:
					OnTriggerExitGimmickBalancePlate(triggerEvent, gimmick);
					break;
			}
		}
	}
	
	#region Exitgimmick
	
	/// <summary>
	/// Empty exit hooks for each gimmick type. A subclass that reacts to enter usually needs the
	/// matching exit override to undo that state.
	/// </summary>
	virtual protected void OnTriggerExitGimmickBridge(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerExitGimmickFire(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerExitGimmickIvy(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerExitGimmickSeed(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerExitGimmickSwitch(OnTriggerEvents triggerEvent, Gimmick gimmick) {}

	virtual protected void OnTriggerExitGimmickSwitchBridge(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerExitGimmickToge(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	
	virtual protected void OnTriggerExitGimmickBalancePlate(OnTriggerEvents triggerEvent, Gimmick gimmick) {}
	#endregion
	
	#endregion
	
    // リセット
    public virtual void Reset()
    {
    }

}
}
