/*
 * Keeps one GameObjectPool per prefab name and offers allocate, recycle, release and destroy calls
 * keyed by that name, plus static helpers reached through the singleton. CreatePool must run for a
 * name before Allocate can return anything other than null. Each pool gets its own child transform
 * named after the prefab, which DestroyPool later looks up by name. Recycle finds the pool from
 * the object's name, which matches because pooled clones are renamed to the prefab name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 池管理器
/// </summary>
public class GameObjectPoolManager : MonoBehaviour
{

    /// <summary>
    /// Keyed by prefab name. CreatePool adds entries with Dictionary.Add, so creating a second pool
    /// with the same name throws an ArgumentException.
    /// </summary>
    Dictionary<string, GameObjectPool> poolDict = new Dictionary<string, GameObjectPool>();
    /// <summary>  
    /// 在对象池中获取GameObject对象  
    /// </summary>  
    public GameObject Allocate(string poolName)
    {
        GameObjectPool allocatePool = null;
        if (poolDict.TryGetValue(poolName, out allocatePool))
        {
            return allocatePool.Allocate();
        }
        return null;
    }
   
    /// <summary>  
    /// 返回GameObject对象  
    /// </summary>  
    public void Recycle(GameObject go)
    {
        GameObjectPool allocatePool = null;
        // The lookup uses go.name. An object renamed after allocation, or one never taken from a
        // pool, only logs an error and stays active.
        if (poolDict.TryGetValue(go.name, out allocatePool))
        {
            allocatePool.Recycle(go);
        }
        else
        {
            Debug.LogError("没有找到池:" + go.name);
        }
    }

    /// <summary>  
    /// 获取池  
    /// </summary>  
    public GameObjectPool GetPool(string poolName)
    {
        GameObjectPool targetPool = null;
        if (poolDict.TryGetValue(poolName, out targetPool))
        {
            return targetPool;
        }
        return null;
    }

    /// <summary>  
    /// 释放池  
    /// </summary>  
    public void ReleasePool(string poolName)
    {
        GameObjectPool targetPool = null;
        if (poolDict.TryGetValue(poolName, out targetPool))
        {
            targetPool.Release();
        }
        else
        {
            Debug.LogError("没有找到池:" + poolName);
        }

    }

    public GameObjectPool CreatePool(GameObject prefab, int count)
    {
        // A new empty GameObject becomes the pool's root. It is named after the prefab and
        // parented to the manager so that DestroyPool can find it with transform.Find.
        Transform transform = new GameObject().transform;
        transform.name = prefab.name;
        transform.SetParent(this.transform, false);
        GameObjectPool pool = new GameObjectPool(prefab,transform);
        poolDict.Add(prefab.name, pool);
        // Prewarms the pool: count inactive clones are created now, and a count of zero or less
        // creates none.
        pool.Spawn2Cache(count);
        return pool;
    }
    public void DestroyPool(string poolName)
    {
        GameObjectPool pool = null;
        if (poolDict.TryGetValue(poolName, out pool))
        {
            // Release destroys only the cached, inactive clones, because objects currently handed
            // out are not held in the pool's stack.
            pool.Release();
            poolDict.Remove(poolName);
            // The root is found by the pool name, which matches because CreatePool named it after
            // the prefab.
            Destroy(transform.Find(poolName).gameObject);
        }
        else
        {
            Debug.LogError("没有找到池:" + poolName);
        }

    }


}

public static class GameObjectPoolManagerHelper {
    public static GameObjectPool CreatePool(GameObject prefab, int count)
    {
        return MonoSingletonProperty<GameObjectPoolManager>.Instance.CreatePool(prefab, count);
    }
    public static void Recycle2Pool(this GameObject go)
    {
        MonoSingletonProperty<GameObjectPoolManager>.Instance.Recycle(go);
    }

    /// <summary>
    /// Sets the world position and rotation first, then reparents while keeping the world pose. The
    /// given pose therefore holds whatever the parent's transform is.
    /// </summary>
    public static GameObject Allocate(string poolName,Vector3 position,Quaternion rotation, Transform parent)
    {
        GameObject go = MonoSingletonProperty<GameObjectPoolManager>.Instance.Allocate(poolName);
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.transform.SetParent(parent, true);
        return go;
    }

    public static GameObject Allocate(string poolName, Vector3 position, Quaternion rotation)
    {
        GameObject go = MonoSingletonProperty<GameObjectPoolManager>.Instance.Allocate(poolName);
        go.transform.position = position;
        go.transform.rotation = rotation;
        return go;
    }

    public static GameObject Allocate(string poolName, Vector3 position)
    {
        GameObject go = MonoSingletonProperty<GameObjectPoolManager>.Instance.Allocate(poolName);
        go.transform.position = position;
        return go;
    }
    public static GameObject Allocate(string poolName)
    {
        return MonoSingletonProperty<GameObjectPoolManager>.Instance.Allocate(poolName);
    }
    /// <summary>
    /// Returns null with an error log when no pool has this name.
    /// </summary>
    public static GameObject Allocate(string poolName, Transform parent, bool worldPositionStays = true)
    {
        GameObject go = MonoSingletonProperty<GameObjectPoolManager>.Instance.Allocate(poolName);
        if (go == null)
        {
            Debug.LogError("获取池对象失败：" + poolName);
            return null;
        }
        go.transform.SetParent(parent, worldPositionStays);
        return go;
    }
}
