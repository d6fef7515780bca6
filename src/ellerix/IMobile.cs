/*
 * Contract for objects that accept a mobile gimmick and report whether they can connect.
 */
namespace ellerix
{
    interface IMobile
    {
        // ムーバブルギミックをセットする
		void SetMobile(MobileGimmick mobile);
        // 接続可能か
        bool IsAvailable();
    }
}
