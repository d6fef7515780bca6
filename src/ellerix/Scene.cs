namespace ellerix
{
	using UnityEngine;
	
	/// <summary>
	/// シーンを作る際に使用する抽象クラス.
	/// </summary>
	public abstract class Scene : MonoBehaviour
	{
		/// <summary>
		/// Unity calls these private messages. Subclasses hook in through the virtual methods
		/// below.
		/// </summary>
		void Awake()
		{
			AwakeScene();
		}
		
		void Start()
		{
			StartScene();
		}
		
		void Update()
		{
			UpdateScene();
		}

		/// <summary>
		/// Awakeの代わりのメソッド.
		/// </summary>
		protected virtual void AwakeScene()
		{
		}
		
		/// <summary>
		/// Startの代わりのメソッド.
		/// </summary>
		protected virtual void StartScene()
		{
		}
		
		/// <summary>
		/// Updateの代わりのメソッド.
		/// </summary>
		protected virtual void UpdateScene()
		{
		}
	}
}
