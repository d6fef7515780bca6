/*
 * Sorting layer identifiers whose values rise from the rearmost entries to the front ones. Belt
 * sits below every background entry, and the background groups run from -100 to -65. The stage
 * mask is at -50, fire at -10 so it shows in front of the backgrounds, gimmicks from -6 to -2, and
 * player, enemy and power layers from 0 up to 60. The spacing leaves room to slot in new layers
 * between neighbours.
 */
namespace ellerix
{
	/// <summary>
	/// SortingLayerのID
	/// </summary>
	public enum SortingLayerID
	{
		//---Behindカメラ------
		Belt = -101,
		
		//===背景===============
		BG_Back = -100,
		BG1_Rock = -99,
		BG1_Pillar = -97,
		BG1_Crepu = -95,
		BG1_Wall = -93,
		BG2_Building = -90,
		BG2_GrassBack = -89,
		BG2_TreeA = -88,
		BG2_TreeB = -87,
		BG2_TreeC = -86,
		BG2_TreeTop = -85,
		BG2_GrassTall = -84,
		BG2_GrassShort = -83,
		BG3_Star = -80,
		BG3_MidBuilding = -79,
		BG3_FrontBuilding = -78,
		BG3_Bridge = -77,
		BG2_TreeFront = -71,
		BG4_ColorA = -70,
		BG4_ColorB = -69,
		BG4_ColorC = -68,
		BG4_Light = -67,
		BG4_Fence = -65,
		
		//===フェード===========
		StageMask = -50,
		
		//===FX系===============
		FX_Fire = -10, //炎は背景の手前に見せたい。			
		
		//===ギミック系=========
		Gimmick_GlowBack = -6,
		Gimmick_Glow = -5,
		Gimmick_Default = -2,
		
		//===ギミック前=========
		Base = 0,
		PL_WingBack = 10,
		PL_Body01 = 11,
		PL_Body02 = 12,
		PL_Body03 = 13,
		PL_Body04 = 14,
		PL_Body05 = 15,
		PL_WingFront = 16,
		EM_WingBack = 21,
		EM_Body = 22,
		EM_WingFront = 23,
		GP_GlowEarth = 27,
		GP_Earth = 28,
		Gimmick_Front = 30,
		
		//---神力陣----
		GP_Grow = 40,
		GP_Thunder = 41,
		GP_Water = 42,
		
		//---Frontカメラ----
		Ground = 50,
		GP_Wind = 60,
	}
}
