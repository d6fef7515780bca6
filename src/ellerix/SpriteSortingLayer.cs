/*
 * Sets the Renderer's sortingOrder, not its sorting layer, to the integer value of layerID on
 * Awake and on SetLayer.
 */
using UnityEngine;

namespace ellerix
{

public class SpriteSortingLayer : MonoBehaviour
{
    // 描画順
    [SerializeField]
    private SortingLayerID layerID;

    void Awake()
    {
        GetComponent<Renderer>().sortingOrder = (int)layerID;
    }

    public void SetLayer(SortingLayerID id)
    {
        layerID = id;
        GetComponent<Renderer>().sortingOrder = (int)layerID;
    }
}

}
