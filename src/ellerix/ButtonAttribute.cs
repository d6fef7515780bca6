using UnityEngine;

namespace ellerix
{
/// <summary>
/// メソッドをインスペクタからボタンをと書いて呼び出せるようにする。
/// 
/// 実装例) 
/// [Button("Say", "Say Shhh")] public bool shhh; 
/// public void Say(string str)
/// {
///		Debug.Log(str);
/// }
/// 
/// </summary>
[System.AttributeUsageAttribute(System.AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public sealed class ButtonAttribute : PropertyAttribute
{
    /// デリゲートの名前
	public string Func { get; private set; }
    /// インスペクタに表示されるボタンの名前
	public string Name { get; private set; }
    /// メソッドの引数
    public object[] Param { get; private set; }
    
    /// <param name="function">デリゲートの名前</param>
    /// <param name="name">インスペクタに表示されるボタンの名前</param>
    /// <param name="parameters">メソッドの引数</param>
    public ButtonAttribute(string function, string name, params object[] parameters)
    {
		// Func is a method name to call and Param its arguments, passed as given.
		this.Func = function;
		this.Name = name;
		this.Param = parameters;
    }
}
}
