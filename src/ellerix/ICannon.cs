/*
 * Contract for objects a cannon gimmick draws in and later releases.
 */
namespace ellerix
{
	interface ICannon
	{
		// 大砲中に入った
		void InCannon( CannonGimmick cannon );
		// 大砲から出る
		void OutCannon();
		// 大砲に吸い込まれている時にダメージを受けたか
		bool IsDeadForCannon();
	}
}
