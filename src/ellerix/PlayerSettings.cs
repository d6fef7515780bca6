/*
 * Asset of player tuning values: the delay, duration and speed of the transformation, plus
 * per-form death-effect and wing colors, all exposed read-only. Both color maps cover the five
 * VisualType values, with Ver05 fixed to white.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix{
public class PlayerSettings : ScriptableObject {

	[SerializeField]
	[Header("変身が始まるまでの時間")]
	private float mutateStartTime = 3.0f;

	public float MutateStartTime{get{ return mutateStartTime;}}

	[Header("変身にかかる時間")]
	[SerializeField]
	private float mutateTime=2.0f;
	public float MutateTime{get{ return mutateTime;}}

	[SerializeField]
	[Header("変身時の移動速度")]
	private float mutateSpeed;
	public float MutateSpeed{get{ return		 mutateSpeed;}}

	[SerializeField]
	[Header("第一形態の死亡エフェクトカラー")]
	private Color deadEffectColor_Ver01=Color.black;
	[Header("第二形態の死亡エフェクトカラー")]
	[SerializeField]
	private Color deadEffectColor_Ver02=Color.black;

	[SerializeField]
	[Header("第三形態の死亡エフェクトカラー")]
	private Color deadEffectColor_Ver03=Color.black;

	[SerializeField]
	[Header("第四形態の死亡エフェクトカラー")]
	private Color deadEffectColor_Ver04=Color.black;

	/// <summary>
	/// Builds a new dictionary on every read, so it always reflects the current serialized fields
	/// and changes made by a caller are not kept.
	/// </summary>
	public Dictionary<Player.VisualType,Color>DeadEffectColors{
		get{
			Dictionary<Player.VisualType,Color>list =
				new Dictionary<Player.VisualType,Color>();
			list[Player.VisualType.Ver01] = deadEffectColor_Ver01;
			list[Player.VisualType.Ver02] = deadEffectColor_Ver02;
			list[Player.VisualType.Ver03] = deadEffectColor_Ver03;
			list[Player.VisualType.Ver04] = deadEffectColor_Ver04;
			list[Player.VisualType.Ver05] = Color.white;
			return list;
		}
		
	}

	[SerializeField]
	[Header("第一形態の羽カラー")]
	private Color wingColor_Ver01=Color.black;
	
	[Header("第二形態の羽カラー")]
	[SerializeField]
	private Color wingColor_Ver02=Color.gray;
	[Header("第三形態の羽カラー")]
	[SerializeField]
	private Color wingColor_Ver03=Color.gray;

	[SerializeField]
	[Header("第四形態の羽カラー")]
	private Color wingColor_Ver04=Color.white;
	
	/// <summary>
	/// Lazily built cache for WingColors; it stays null until the first read.
	/// </summary>
	private Dictionary<Player.VisualType,Color> wingColors=null;
	public Dictionary<Player.VisualType,Color>WingColors{
		get{
			// Built only once per instance, so later changes to the wing color fields are not
			// picked up and all callers share the same dictionary.
			if(wingColors==null){
				// Capacity is the number of VisualType values.
				wingColors = new Dictionary<Player.VisualType,Color>(
					System.Enum.GetValues(typeof(Player.VisualType)).Length);
				// Going through the property here works: wingColors is already non-null, so the
				// getter returns the new dictionary instead of rebuilding it.
				WingColors.Add(Player.VisualType.Ver01,wingColor_Ver01);
				WingColors.Add(Player.VisualType.Ver02,wingColor_Ver02);
				WingColors.Add(Player.VisualType.Ver03,wingColor_Ver03);
				WingColors.Add(Player.VisualType.Ver04,wingColor_Ver04);
				WingColors.Add(Player.VisualType.Ver05,Color.white);
			}
			return wingColors;
		}

		

	}
}
}
