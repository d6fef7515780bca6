/*
 * Contract for switch-driven objects: on, off, or forced to a state.
 */
namespace ellerix
{
	interface ISwitchTarget
	{
		// スイッチが入った時の処理
		void SwitchOn();
		// スイッチが切れた時の処理
		void SwitchOff();
		// 強制的にスイッチを切り替える時に使用
		void SetOnState(bool onFlag);
	}
}
