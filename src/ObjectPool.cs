using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 缺少对于回收对象的池管理，即有可能获取到同一对象。
/// </summary>
public class ObjectPool<T>
{
    protected IObjectFactory<T> factory;

    protected Stack<T> cacheStack = new Stack<T>();


    /// <summary>  
    /// 获取当前池对象数量  
    /// </summary>  
    public int Count
    {
        get
        {
            return cacheStack.Count;
        }
    }

    /// <summary>  
    /// 从池中获取一个对象  
    /// </summary>  
    public virtual T Allocate()
    {
        return cacheStack.Count > 0 ? cacheStack.Pop() : factory.Create();
    }
    /// <summary>  
    /// 回收一个对象到池  
    /// </summary>  
    /// <param name="obj"></param>  
    public virtual void Recycle(T obj)
    {
        cacheStack.Push(obj);
    }
    /// <summary>  
    /// 实例化指定数量的对象到池  
    /// </summary>  
    /// <param name="count"></param>  
    public virtual void Spawn2Cache(int count)
    {
        if (count <= 0)
        {
            return;
        }
        for (int i = 0; i < count; i++)
        {
            T t = factory.Create();
            cacheStack.Push(t);
        }
    }
    /// <summary>  
    /// 释放池资源。此方法中，一般只对池中的对象进行释放  
    /// </summary>  
    public virtual void Release()
    {
    }
}

/// <summary>  
/// 抽象的对象工厂  
/// </summary>  
/// <typeparam name="T"></typeparam>  
public interface IObjectFactory<T>
{
    T Create();
}

/// <summary>  
/// 默认的对象工厂  
/// </summary>  
public class DefaultObjectFactory<T> : IObjectFactory<T> where T : new()
{
    /// <summary>  
    /// 从对象工厂中获取实例  
    /// </summary>  
    /// <returns></returns>  
    public T Create()
    {
        return new T();
    }
}

/// <summary>  
/// 自定义的对象工厂  
/// </summary>  
public class CustomObjectFactory<T> : IObjectFactory<T>
{
    protected Func<T> factoryMethod;

    public CustomObjectFactory(Func<T> factoryMethod)
    {
        this.factoryMethod = factoryMethod;
    }

    public T Create()
    {
        return factoryMethod();
    }
}

/// <summary>  
/// 安全的对象池  
/// </summary>  
/// <typeparam name="T"></typeparam>  
public class SafeObjectPool<T> : ObjectPool<T> where T : IPoolAble, new()
{
    public SafeObjectPool()
    {
        factory = new DefaultObjectFactory<T>();
    }
    public override void Recycle(T obj)
    {
        base.Recycle(obj);
        obj.OnRecycled();
    }
}

/// <summary>  
/// 对象池接口
/// </summary>  
public interface IPoolAble
{
    void OnRecycled();
}
