namespace ellerix
{
	/// <summary>
	/// BGMの種類
	/// </summary>
	public enum BGM
	{
		/// <summary>
		/// Values are 0 to 3 in order, usable as indices.
		/// </summary>
		STAGE01 = 0,
		STAGE02 = 1,
		STAGE03 = 2,
		STAGE04 = 3
	}
}
