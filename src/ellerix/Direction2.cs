/*
 * Tracks a facing as a DirectionType, starting at None. It turns that facing into a 3D or 2D unit
 * vector, or into a yaw rotation that can be applied to a GameObject's local rotation. Left faces
 * by a 180° turn around Y and Right by no turn.
 */
using UnityEngine;

namespace ellerix
{
public class Direction2
{
	private DirectionType _Type = DirectionType.None;
	public DirectionType Type { get{ return _Type; } }


	public Direction2()
	{
	}
	

	public Vector3 Vector
	{
		get{ return GetVector( _Type ); }
	}
	public Vector2 Vector2D
	{
		get{ return GetVector2( _Type ); }
	}
	
	public Quaternion Rotation
	{
		get
		{
			switch( _Type )
			{
			case DirectionType.Left:
				return Quaternion.Euler( 0, 180, 0 );
				
			case DirectionType.Right:
				return Quaternion.Euler( 0, 0, 0 );
				
			default:
				// None, Up and Down have no facing rotation and use identity.
				return Quaternion.identity;
			}
		}
	}
	
	public void Reverse()
	{
		// Only Right becomes Left; every other type, including None, Up and Down, becomes Right.
		_Type = _Type == DirectionType.Right ? DirectionType.Left : DirectionType.Right;
	}
	public void Reverse( GameObject go )
	{
		Reverse();
		go.transform.localRotation = Rotation;
	}
	
	public bool IsRight
	{
		get{ return _Type == DirectionType.Right; }
	}
	
	public bool IsLeft
	{
		get{ return _Type == DirectionType.Left; }
	}
	
	public void Set(DirectionType type, GameObject go)
	{
		_Type = type;
		// With a null object only the stored type changes.
		if( go != null )
		{
			go.transform.localRotation = Rotation;
		}
	}
	
	
	
	public static Vector3 GetVector(DirectionType type)
	{
		switch (type)
		{
		case DirectionType.Left:
			return Vector3.left;
			
		case DirectionType.Right:
			return Vector3.right;
			
		case DirectionType.Up:
			return Vector3.up;
			
		case DirectionType.Down:
			return Vector3.down;
			
		default:
			return Vector3.zero;
		}
	}
    public static Vector2 GetVector2(DirectionType type)
    {
        switch (type)
        {
            case DirectionType.Left:
                // -Vector2.right and -Vector2.up equal the left and down vectors that GetVector
                // returns.
                return -Vector2.right;

            case DirectionType.Right:
                return Vector2.right;

            case DirectionType.Down:
                return -Vector2.up;

            case DirectionType.Up:
                return Vector2.up;

            default:
                return Vector2.zero;
        }
    }  
}
}
