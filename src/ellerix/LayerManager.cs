/*
 * Caches Unity layer numbers for the game's layer names at Start, so IsLayer can compare an
 * object's layer with a LayerType. getLayerMask builds bit masks from lists of layer names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ellerix
{
    public class LayerManager : SingletonMonoBehaviour<LayerManager>
    {
		public enum LayerType
		{
            Player = 0,
            Enemy,
            Gimmick,
			GodPower,

			//全くのステージ外
            Stage,
			Wall,

			//ステージ上の当たり判定を持つもの
			Ground,
			Foot,
			Face,
		}
		/// <summary>
		/// 各レイヤー名を格納
		/// </summary>
		Dictionary<LayerType, int> layerMap = new Dictionary<LayerType, int>();

		void Start()
		{
			// Filled only in Start, so IsLayer called before Start finds no key and throws. A name
			// missing from the project maps to -1, which no object's layer equals.
			layerMap.Add(LayerType.Player, LayerMask.NameToLayer("Player"));
			layerMap.Add(LayerType.Enemy, LayerMask.NameToLayer("Enemy"));
			layerMap.Add(LayerType.Gimmick, LayerMask.NameToLayer("Gimmick"));
			layerMap.Add(LayerType.GodPower, LayerMask.NameToLayer("GodPower"));

			layerMap.Add(LayerType.Stage, LayerMask.NameToLayer("Stage"));
			layerMap.Add(LayerType.Wall, LayerMask.NameToLayer("Wall"));

			layerMap.Add(LayerType.Ground, LayerMask.NameToLayer("Ground"));
			layerMap.Add(LayerType.Foot, LayerMask.NameToLayer("Foot"));
			layerMap.Add(LayerType.Face, LayerMask.NameToLayer("Face"));
		}


		public bool IsLayer( LayerType type,  int layer )
		{
			return layerMap[type] == layer;
		}

		// 複数選択で指定する
		public int getLayerMask( string[] layers )
		{
			// An empty array yields 0, a mask with no layers.
			int rtn = 0;
			for (var i = 0; i < layers.Length; i++) {
				// An unknown name gives -1 and adds no layer.
				int layer = LayerMask.NameToLayer(layers[i]);
				if (layer < 0) {
					continue;
				}
				// Each found layer sets its own bit; layers 8 and 9 give 768.
				rtn |= 1 << layer;
			}
			return rtn;
		}
	}
}
