using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 可视对象的对象池基类
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class PrefabPool<T> : PoolBase where T : MonoBehaviour, IPoolItem
{
    /// <summary>
    /// 对象池的创建语句
    /// </summary>
    /// <returns></returns>
    protected abstract T CreateNewOne();

    /// <summary>
    /// ParentTrans is stored for CreateNewOne; Init is not called here and must be called
    /// separately.
    /// </summary>
    public PrefabPool(Transform trans)
    {
        ParentTrans = trans;
    }

    /// <summary>
    /// 实例化对象所挂载的Transform
    /// </summary>
    public Transform ParentTrans { get; private set; }

    /// <summary>
    /// 是否要初始化栈
    /// false表示栈初始化为空，并在第一次时从class中new
    /// true表示创建initialCount个，并压入栈中
    /// </summary>
    protected virtual bool initialStack { get; }

    /// <summary>
    /// 初始化个数
    /// </summary>
    protected virtual int initialCount { get; }

    /// <summary>
    /// 对象池子
    /// </summary>
    private readonly Stack<T> m_Stack = new Stack<T>();


    /// <summary>
    /// 对象池中对象总数
    /// </summary>
    public int countAll { get; private set; }

    /// <summary>
    /// 已经分配出去的对象的数量
    /// </summary>
    public int countActive
    {
        get { return countAll - countInactive; }
    }

    /// <summary>
    /// 池中空闲对象数量
    /// </summary>
    public int countInactive
    {
        get { return m_Stack.Count; }
    }

    public virtual void Init()
    {
        if (initialStack)
        {
            List<T> list = new List<T>();
            // Gets all items first so initialCount distinct objects are created, then returns them
            // to the pool.
            for (int i = 0; i < initialCount; i++)
                list.Add(Get());

            foreach (var r in list)
                Release(r);
        }
    }

    /// <summary>
    /// 池中获取对象
    /// </summary>
    /// <returns></returns>
    public T Get()
    {
        T element;

        if (m_Stack.Count == 0)
        {
            element = CreateNewOne();
            ++countAll;
        }
        else
        {
            element = m_Stack.Pop();
        }

        element.OnGet();
        return element;
    }

    /// <summary>
    /// 释放element回收到池中
    /// </summary>
    /// <param name="element"></param>
    public virtual void Release(T element)
    {
        element.OnRelease();
        m_Stack.Push(element);
    }
}
