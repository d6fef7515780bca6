/*
 * Contract for switch sources that report whether their output is off.
 */
namespace ellerix
{
	interface ISwitchTrigger
	{
		// スイッチのオフ出力
		bool IsSwitchTriggerOff();
	}
}
