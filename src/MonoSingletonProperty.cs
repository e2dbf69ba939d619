/*
 * Lazily resolves one instance of component T. It looks first for an existing scene object, then
 * for a Resources prefab named after the type, and finally creates a new GameObject with T added.
 * The result is cached in a static field shared by all callers.
 */
using UnityEngine;

public class MonoSingletonProperty<T> where T : MonoBehaviour
{
    static T _ins;
    public static T Instance
    {
        get
        {
            if (_ins == null)
            {
                _ins = UnityEngine.GameObject.FindObjectOfType<T>();
                
                //从Resources加载预制体T
                if (_ins == null)
                {
                    UnityEngine.GameObject go= Resources.Load<GameObject>(typeof(T).Name);
                    if (go!=null)
                    {
                        _ins = GameObject.Instantiate(go).GetComponent<T>();
                    }
                }

                //制作T
                if (_ins == null)
                {
                    _ins = new GameObject().AddComponent<T>();
                    _ins.name = typeof(T).Name;
                }
            }

            return _ins;
        }
    }



}
