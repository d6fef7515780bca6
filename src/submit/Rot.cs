/*
 * Spins its object by -3 degrees about the Z axis each frame, which is 180 degrees per second at
 * 60 fps.
 */
using UnityEngine;

namespace submit
{
	public class Rot : MonoBehaviour
	{
	    void Update()
	    {
	        transform.Rotate(Vector3.forward * (-3.0f));
	    }
	}
}
