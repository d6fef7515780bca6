/*
 * Builds a grid of background sprites as children of this object when it starts. Start loads a
 * prefab from a Resources path made from folderName and the prefab's name, and creates
 * loopVertical × loopHorizontal copies. Each copy is placed at offset plus its grid step,
 * optionally shifted by up to half a step and given a random Z rotation. With isLoopAll, the
 * column count is derived from loopPos.x so the copies cover twice a 960-unit width.
 */
using UnityEngine;

namespace ellerix
{
	[System.Serializable]
	public class LoopBGObject : MonoBehaviour
	{
		[SerializeField, Header("Spriteのプレハブ")]
		private GameObject prefab;

		[SerializeField, Header("ランダム性座標")]
		private bool isRandomPosX = false;
		[SerializeField, Header("ランダム性座標")]
		private bool isRandomPosY = false;
		[SerializeField, Header("ランダム性向き")]
		private bool isRandomRot = false;

		[SerializeField, Header("初期座標")]
		private Vector3 offset = new Vector3(-480f, -320f, 0);

		[SerializeField, Header("Loop座標")]
		private Vector2 loopPos = Vector2.zero;

		[SerializeField, Header("縦にループ指定")]
		private int loopVertical = 1;

		[SerializeField, Header("横にループ指定")]
		private int loopHorizontal = 1;

		[SerializeField, Header("限界までループする")]
		private bool isLoopAll = true;

		// 960*2としているため゙reenも同じように参照する
		private float screenCount = 2;

		[SerializeField, Header("Resourcesフォルダ名")]
		private string folderName = "World1";

		void Start()
		{
			// 画面スクロールしても無限ループする位置を計算する
			if (isLoopAll)
			{
				// Example: loopPos.x 300 gives (2 × 960) / 300 = 6.4, cast to 6, plus 1 makes 7
				// columns.
				loopHorizontal = (int)((screenCount * 960) / loopPos.x) + 1;
			}
			for (int j = 0; j < loopVertical; j++)
			{
				for (int i = 0; i < loopHorizontal; i++)
				{
					// The prefab field supplies only a name; the object created is the asset
					// loaded from that Resources path.
					GameObject obj = Instantiate(Resources.Load("ellerix/Prefabs/Background/" + folderName + "/Object/" + prefab.name)) as GameObject;
					obj.transform.SetParent(transform);
					RandomPos(obj.transform, i, j, loopHorizontal);
					RandomRot(obj.transform);
				}
			}
		}

		private void RandomPos(Transform trans, int i, int j, int count = 1)
		{
			// Z is count − i, so with 7 columns column 0 gets z 7 and column 6 gets z 1.
			Vector3 pos = offset + new Vector3(i * loopPos.x, j * loopPos.y, count - i);

			if(isRandomPosX)
			{
				pos = offset + new Vector3(i * loopPos.x + Random.Range(-loopPos.x/2,loopPos.x/2), j * loopPos.y, count - i);
			}
			// This branch rebuilds pos from the unshifted X, so when both flags are set only the Y
			// shift remains.
			if(isRandomPosY)
			{
				pos = offset + new Vector3(i * loopPos.x, j * loopPos.y + Random.Range(-loopPos.y/2,loopPos.y/2), count - i);
			}
			trans.localPosition = pos;
		}

		private void RandomRot(Transform trans)
		{
			if (isRandomRot)
			{
				// Rotates around Z only, by a random angle from 0 to 360 degrees.
				trans.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
			}
		}
	}
}
