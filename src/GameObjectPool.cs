/*
 * Pools GameObject clones of one prefab under a shared root. The base stack hands objects out and
 * takes them back, while this subclass supplies the cloning factory. It activates objects when
 * they are handed out, and deactivates and reparents them when they are returned.
 */
using UnityEngine;
public class GameObjectPool : ObjectPool<GameObject>
{
    protected GameObject prefab;
    protected Transform root;

    public GameObjectPool(GameObject prefab,Transform root)
    {
        this.prefab = prefab;
        this.root = root;
        factory = new CustomObjectFactory<GameObject>(factoryMethod);
    }

    public override GameObject Allocate()
    {
        GameObject go= base.Allocate();
        go.SetActive(true);
        return go;
    }

    public GameObject Allocate(Vector3 pos,Quaternion rotation)
    {
        GameObject go = base.Allocate();
        go.transform.position = pos;
        go.transform.rotation= rotation;
        go.SetActive(true);
        return go;
    }

    GameObject factoryMethod()
    {
        GameObject obj = Object.Instantiate<GameObject>(prefab,root);
        obj.SetActive(false);
        // Each clone takes the prefab's name instead of the usual "(Clone)" suffix, so the manager
        // can find this pool from the object's name when it is recycled.
        obj.name = prefab.name;
        return obj;
    }

    public override void Recycle(GameObject obj)
    {
        base.Recycle(obj);
        if (obj.transform.parent != root)
        {
            obj.transform.SetParent(root,false);
        }
        obj.SetActive(false);
    }
    public override void Release()
    {
        while (cacheStack.Count>0)
        {
            Object.Destroy(cacheStack.Pop());
        }
    }


}
