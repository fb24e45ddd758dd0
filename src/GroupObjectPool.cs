/*
 * Keeps a separate stack of idle objects per group name. Get(groupName) pops from that group's
 * stack, or creates an object through CreateNewOne(groupName) and remembers its group, so Release
 * can push it back onto the right stack. The parameterless CreateNewOne only logs an error and
 * returns null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 按组区分的非可视对象池基类
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class GroupObjectPool<T> : ObjectPool<T> where T : class, IPoolItem
{
    /// <summary>
    /// 对象池子
    /// </summary>
    private readonly Dictionary<string, Stack<T>> m_Stack = new Dictionary<string, Stack<T>>();

    /// <summary>
    /// 用来记录对象从属于哪个组
    /// </summary>
    private readonly Dictionary<T, string> groupItemGroupNameDic = new Dictionary<T, string>();

    /// <summary>
    /// 对象池唯一实例
    /// </summary>
    public new static GroupObjectPool<T> I;

    /// <summary>
    /// Sums idle objects over all groups, so the inherited countActive covers every group.
    /// </summary>
    public override int countInactive
    {
        get { return Count(); }
    }

    protected GroupObjectPool()
    {
    }

    public override void Init()
    {
        base.Init();
        I = this;
    }

    public int Count(string key)
    {
        if (!m_Stack.ContainsKey(key))
            return 0;

        return m_Stack[key].Count;
    }

    public int Count()
    {
        return m_Stack.Sum(kv => kv.Value.Count);
    }

    protected override T CreateNewOne()
    {
        Debug.LogError($"must has groupName when  {typeof(T).Name} get newone");
        return null;
    }

    /// <summary>
    /// 池中获取对象
    /// </summary>
    /// <returns></returns>
    public T Get(string groupName)
    {
        if (!m_Stack.ContainsKey(groupName))
            m_Stack[groupName] = new Stack<T>();

        T element;
        if (m_Stack[groupName].Count == 0)
        {
            element = CreateNewOne(groupName);
            // Only newly created elements are recorded, and each keeps its group for life.
            groupItemGroupNameDic[element] = groupName;
            ++countAll;
        }
        else
        {
            element = m_Stack[groupName].Pop();
        }

        element.OnGet();
        return element;
    }

    /// <summary>
    /// 释放element回收到池中
    /// </summary>
    /// <param name="element"></param>
    public override void Release(T element)
    {
        element.OnRelease();
        // The group is looked up from the creation record, so an element not created by
        // Get(groupName) throws KeyNotFoundException.
        m_Stack[groupItemGroupNameDic[element]].Push(element);
    }

    protected abstract T CreateNewOne(string groupName);
}
