/*
 * Spawns one background prefab per world under this object, stacking them vertically one stage
 * height apart, and keeps the child scroll camera's viewport rect matched to the game's aspect.
 * Each prefab is loaded by the name of its list entry from that world's resource folder.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ellerix
{
    public class BackgroundManager : SingletonMonoBehaviour<BackgroundManager>
    {
        public List<GameObject> WorldBGObjects = new List<GameObject>();

		private ScrollCamera bgCamera = null;

		public ScrollCamera BGCamera
        {
			get { return bgCamera; }
        }

		private void Awake()
		{
			bgCamera = transform.GetComponentInChildren<ScrollCamera> ();
			for (int i = 0; i < WorldBGObjects.Count; ++i)
			{
				// World i sits i stage heights up, so index 2 gives y = 2 * STAGE_PX.y.
				Vector3 pos = new Vector3 (0f,
					i * Constant.STAGE_PX.y, 0f);
				string worldFolder = "World";
				// Folders are 1-based, so index 0 loads from World1/.
				worldFolder += (i + 1).ToString () + "/";

				// A null slot skips its world but keeps its index, so later worlds keep their
				// folder and height.
				if (WorldBGObjects [i] == null)
					continue;

				var obj = (GameObject)Instantiate(
					Resources.Load ("ellerix/Prefabs/Background/" + worldFolder + WorldBGObjects [i].name),
					pos,
					Quaternion.identity);

				obj.transform.SetParent (transform);
			}
		}

		// Use this for initialization
		void Start ()
        {
			bgCamera.camera.rect = Game.Instance.calcAspect();
		}
		
		// Update is called once per frame
		void Update ()
        {
			// The rect is re-applied every frame so that a change in screen aspect reaches the
			// background camera.
			bgCamera.camera.rect = Game.Instance.calcAspect ();

		}
    }
}
