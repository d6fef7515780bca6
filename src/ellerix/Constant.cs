/*
 * Holds fixed game identifiers, grid dimensions and the Resources folder prefixes that load calls
 * join to asset names. STAGE_PX is computed once from GRID_SIZE and GRID_PX when the class
 * initializes: 13 × 64 by 10 × 64 gives 832 × 640 px. It does not follow later changes to
 * GRID_SIZE.
 */
using UnityEngine;

namespace ellerix
{
public static class Constant
{
	#region Define

	public const string TEAM_ID = "ellerix";
	public const string TITLE_ID = "iamgod";

	// 1マスのpx
	public const float GRID_PX = 64f;

	// ステージサイズ(横,縦)
	public static Vector2 GRID_SIZE = new Vector2( 13f, 10f );

	// ステージサイズいろんな単位
	public static Vector2 STAGE_PX = new Vector2( GRID_SIZE.x * GRID_PX, GRID_SIZE.y * GRID_PX );
	#endregion
	#region Path

	/// <summary>
	/// Each path ends with a slash and is joined directly to an asset name, as in STAGE +
	/// "Misc/StageMask".
	/// </summary>
	public static class ResourcePath
	{
		public const string SETTINGS			= "ellerix/Settings/";

		public const string PREFAB				= "ellerix/Prefabs/";

		/// <summary>
		/// These subfolder paths spell out the full PREFAB prefix, so changing PREFAB does not
		/// change them.
		/// </summary>
		public const string BASE_OBJECT			= "ellerix/Prefabs/BaseObject/";
		public const string ENEMY				= "ellerix/Prefabs/BaseObject/Enemy/";
		public const string PLAYER				= "ellerix/Prefabs/BaseObject/Player/";
		public const string GIMMICK				= "ellerix/Prefabs/BaseObject/Gimmick/";
		public const string GROUND				= "ellerix/Prefabs/BaseObject/Ground/";

		public const string GODPOWER			= "ellerix/Prefabs/GodPower/";
		public const string UI					= "ellerix/Prefabs/UI/";

		public const string EFFECT				= "ellerix/Prefabs/Effect/";
		public const string EFFECT_CHAR			= "ellerix/Prefabs/Effect/Character/";
		public const string EFFECT_CHAR_ANIM	= "ellerix/Prefabs/Effect/Character/Anim/";
		public const string EFFECT_CHAR_PARTICLE = "ellerix/Prefabs/Effect/Character/Particle/";
		public const string EFFECT_GIM			= "ellerix/Prefabs/Effect/Gimmick/";

		public const string BACKGROUND			= "ellerix/Prefabs/Background/";

		public const string STAGE				= "ellerix/Prefabs/Stage/";
	}

	#endregion
}
}
