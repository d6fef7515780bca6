/*
 * Generic base that gives each subclass T one shared instance. The first Awake claims it, and a
 * later duplicate destroys only its own component. Instance falls back to FindObjectOfType when
 * read before any Awake, and logs an error and returns null if none exists.
 */
using UnityEngine;

namespace ellerix
{
/*
 * Singletonパターンベースの継承型クラス
 */
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour
	where T : SingletonMonoBehaviour<T>
{
    // メンバ変数
    private static T instance;

    // コンストラクタ
    protected SingletonMonoBehaviour() { }

    // 静的コンストラクタ
    static SingletonMonoBehaviour() { }


    // 生成
    void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    // リセット
    public virtual void Reset() { }

    // メンバプロパティ
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));

                if (instance == null)
                {
                    Debug.LogError(typeof(T) + "is nothing");
                }
            }

            return instance;
        }
    }
}

}
