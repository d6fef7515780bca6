/*
 * Component whose public OnTap can receive the message GUI_Button sends.
 */
namespace submit
{
	public class TwitterButton : UnityEngine.MonoBehaviour
	{
	    public void OnTap()
	    {
	    }
	}
}
