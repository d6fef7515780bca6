/*
 * Component with no members; attaching it adds no behaviour.
 */
using UnityEngine;

namespace submit
{
    public class DebugWindow : MonoBehaviour
    {
    }
}
