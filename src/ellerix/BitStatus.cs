/*
 * Keeps a set of flags packed into one int. Each T value is converted with ToInt32 and used as a
 * bit mask, so the values should be distinct powers of two. On ORs masks in, Off clears them, and
 * Set picks one of the two. The two queries combine all the given masks before testing them
 * against the status.
 */
using System;


namespace ellerix
{
/// <summary>
/// フラグを管理するクラス
/// </summary>
public class BitStatus<T> where T : System.IConvertible
{
    private int _Status;
	public int Value { get{ return _Status; } }
	
	public BitStatus()
	{
	}

	
    /// <summary>
    /// ステータスを0クリアする。
    /// </summary>
    public void Reset()
    {
        _Status = 0;
    }

    /// <summary>
    /// 指定したステータスを有効にする。
    /// </summary>
    public void On( params T[] statusArray )
    {
        foreach( var i in statusArray )
		{
            this._Status |= i.ToInt32( null );
		}
    }

    /// <summary>
    /// 指定したステータスを無効にする。
    /// </summary>
    public void Off( params T[] statusArray )
    {
        foreach( var i in statusArray )
		{
            this._Status &= ~i.ToInt32( null );
		}
    }

    /// <summary>
    /// ステータスを指定して、有効・無効を明示的に設定する。
    /// </summary>
    public void Set( bool on, params T[] statusArray )
    {
        if( on )
		{
            On( statusArray );
		}
        else
		{
            Off( statusArray );
		}
    }

	/// <summary>
	/// ステータスを指定して、どのステータスか有効になっているか調べる。
	/// </summary>
	public bool IsEither( params T[] statusArray )
	{
		int checkBit = 0;
		foreach ( var i in statusArray )
		{
			checkBit |= i.ToInt32( null );
		}
		
		// True when any requested bit is set; with no arguments the mask is 0, so this is false.
		return 0 < ( _Status & checkBit );
	}

    /// <summary>
    /// ステータスが有効かどうかを調べる。
    /// </summary>
    public bool IsStatus( params T[] statusArray )
    {
		int checkBit = 0;
        foreach( var i in statusArray )
		{
            checkBit |= i.ToInt32( null );
		}

        // True only when every requested bit is set: status 5 with masks 1 and 4 gives 5 == 5.
        // With no arguments the mask is 0, so this is true.
        return checkBit == ( _Status & checkBit );
    }

	/// <summary>
	/// 一方をtrueし、一方をfalseする
	/// </summary>
	public void OnOff(T on, T off)
	{
		On( on );
		// Off runs last, so passing the same flag for both leaves it cleared.
		Off( off );
	}
}
}
