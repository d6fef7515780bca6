using UnityEngine;

namespace ellerix
{
	public class GodPowerManager : SingletonMonoBehaviour<GodPowerManager> {

		/// <summary>
		/// Bit flags, so several elements can be combined in one mask.
		/// </summary>
		public enum ElementType
		{
			None	 = 0,
			Earth	 = 1 << 0,
			Wind	 = 1 << 1,
			Water	 = 1 << 2,
			Thunder  = 1 << 3,
			All		 = Earth | Wind | Water | Thunder,
		}
		private ElementType m_MyType;
		/// <summary>
		/// 使用可能フラグ
		/// </summary>
		private int m_OpenType;

		private GameObject m_UIFrame = null;

		// Use this for initialization
		void Start () {
			m_MyType = ElementType.Earth;
			// All elements start available until SetOpenTypeWorld or SetOpenType replaces the
			// mask.
			m_OpenType = (int)ElementType.All;
		}
	
		// Update is called once per frame
		void Update () {
			
		}

		/// <summary>
		/// 使用可能かのフラグ
		/// </summary>
		/// <param name="type"></param>
		public bool IsOpenType( ElementType type)
		{
			if( ( m_OpenType & (int)type) != 0){
				return true;
			}
			return false;
		}

		/// <summary>
		/// システムからつかえる力をみせる
		/// </summary>
		/// <param name="type"></param>
		public void SetOpenType(int type)
		{
			m_OpenType = type;
		}

		/// <summary>
		/// Opens the first worldNo element bits and selects the newest. Example: worldNo 3 gives
		/// mask 0b111 and selects Water.
		/// </summary>
		public void SetOpenTypeWorld(int worldNo)
		{
			m_OpenType = 0;
            for (int i = 0; i < worldNo; i++)
            {
				m_OpenType += 1 << i;
			}
			// worldNo 0 shifts by -1; C# masks the count to 31, which sets the top bit and matches
			// no element.
			m_MyType = (ElementType)(1 << (worldNo - 1));
		}
		
		/// <summary>
		/// 状態のリセット
		/// </summary>
		public void ResetThis()
		{
			Type = ElementType.Earth;

			if(null != m_UIFrame)
			{
				m_UIFrame.SetActive(true);
			}
			
		}

		/// <summary>
		/// 自分は持たなくてもよい
		/// </summary>
		public void InvGodPowerUI()
		{
			Type = ElementType.None;
			if(null != m_UIFrame)
			{
				m_UIFrame.SetActive(false);
			}
		}

		/// <summary>
		/// ゲームオブジェクトセット
		/// </summary>
		/// <param name="obj"></param>
		public void SetGodPowerUI( GameObject obj )
		{
			m_UIFrame = obj;
		}

		/// <summary>
		/// 種類プロパティー
		/// </summary>
		public ElementType Type{
			get{
				return m_MyType;
			}
			set{
				m_MyType = value;
			}
		}
	}
}
