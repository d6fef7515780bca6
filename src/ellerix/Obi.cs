using UnityEngine;

namespace ellerix
{
public class Obi : MonoBehaviour
{
    [SerializeField]
    private Vector2 loopPos = Vector2.zero;
    [SerializeField]
    private int tileV = 1;	// 縦にタイル移動を行う時は、画面外からの擬似ループのためにタイルは奇数で

    void Awake()
    {
        // Integer division gives tileV / 2 copies on each side of the centre one; tileV 3 gives
        // i = -1, 0 and 1, so an odd count keeps the layout symmetric around the origin.
        for(int i = -tileV / 2; i <= tileV / 2; i++)
        {
            GameObject belt = Instantiate(Resources.Load("ellerix/Prefabs/Background/ObiBelt")) as GameObject;
            belt.transform.SetParent(this.transform);
            belt.transform.localPosition = new Vector3(i * loopPos.x, 0, 2.0f);
        }
    }
}

}
