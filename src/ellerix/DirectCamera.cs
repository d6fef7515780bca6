using UnityEngine;

namespace ellerix
{
    //カメラをタイトルの時だけアスペクト比固定にする
    public class DirectCamera : MonoBehaviour
    {
        private Camera cam;

        // Use this for initialization
        void Start()
        {
            cam = this.GetComponent<Camera>();
            // The camera rect must be set again each frame, because the screen size can change
            // while the game runs.
            cam.rect = Game.Instance.calcAspect();
        }

        // Update is called once per frame
        void Update()
        {
            cam.rect = Game.Instance.calcAspect();
        }
    }
}
