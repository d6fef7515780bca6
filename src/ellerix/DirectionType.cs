namespace ellerix
{
    /// <summary>
    /// 上下左右の方向
    /// </summary>
    public enum DirectionType
    {
        /// <summary>
        /// None and _Max lie outside 0 to 3, the valid directions.
        /// </summary>
        None = -1,	// 無し
        
        Up   = 0,	// 上
        Down = 1,	// 下
        Left = 2,	// 左
        Right = 3,	// 右
        
        /// <summary>
        /// Count of real directions, for loops and arrays.
        /// </summary>
        _Max = 4,
    }
}
