/*
 * A stack-based pool for one item type T. The constructor runs Init, which can pre-fill the stack
 * and then publishes the pool through the static I, so the most recently constructed pool for T
 * wins. Get pops an idle item or creates one and calls OnGet; Release calls OnRelease and pushes
 * the item back. countAll counts every object created, and countActive is derived from it.
 */
using System.Collections.Generic;

/// <summary>
/// 非可视对象池基类
/// 可视对象池应从PrefabPool中继承
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class ObjectPool<T> : PoolBase where T : class, IPoolItem
{
    /// <summary>
    /// 对象池的创建语句
    /// </summary>
    /// <returns></returns>
    protected abstract T CreateNewOne();

    /// <summary>
    /// 是否要初始化栈
    /// false表示栈初始化为空，并在第一次时从class中new
    /// true表示创建initialCapacity个，并压入栈中
    /// </summary>
    protected virtual bool initialStack { get; }

    /// <summary>
    /// 初始化个数
    /// </summary>
    protected virtual int initialCapacity { get; }


    /// <summary>
    /// 对象池子
    /// </summary>
    private readonly Stack<T> m_Stack = new Stack<T>();

    /// <summary>
    /// 对象池唯一实例
    /// </summary>
    public static ObjectPool<T> I;

    /// <summary>
    /// 对象池中对象总数
    /// </summary>
    public int countAll { get; protected set; }

    /// <summary>
    /// 已经分配出去的对象的数量
    /// </summary>
    public int countActive
    {
        // For example, 5 objects created with 2 idle gives 3 handed out.
        get { return countAll - countInactive; }
    }

    /// <summary>
    /// 池中空闲对象数量
    /// </summary>
    public virtual int countInactive
    {
        get { return m_Stack.Count; }
    }
    
    /// <summary>
    /// 从class实例化
    /// </summary>
    public ObjectPool()
    {
        // Init is virtual and runs from this constructor, so subclass overrides and the
        // initialStack and initialCapacity properties run before the subclass constructor body.
        Init();
    }

    public virtual void Init()
    {
        if (initialStack)
        {
            // Items of types implementing IPoolItemWithInitialCapacity are pushed straight in
            // after OnInitialCreate, without OnGet or OnRelease. Other items are all taken out
            // before any is released, so the stack holds initialCapacity distinct objects;
            // releasing each one at once would let the next Get pop the same one again.
            if (typeof(T).GetInterface(nameof(IPoolItemWithInitialCapacity)) != null)
            {
                for (int i = 0; i < initialCapacity; i++)
                {
                    var t = CreateNewOne();
                    (t as IPoolItemWithInitialCapacity).OnInitialCreate();
                    ++countAll;
                    m_Stack.Push(t);
                }
            }
            else
            {
                List<T> list = new List<T>();
                for (int i = 0; i < initialCapacity; i++)
                    list.Add(Get());

                foreach (var r in list)
                    Release(r);
            }
        }
            
        I = this;
    }

    /// <summary>
    /// 池中获取对象
    /// </summary>
    /// <returns></returns>
    public T Get()
    {
        var capLimit = this as IPoolItemWithMaxCapacity;

        // The limit applies only when the pool itself implements IPoolItemWithMaxCapacity. With a
        // limit of 10, 10 objects created and none idle, Get returns null; once one is released,
        // it is popped again.
        if (capLimit != null && countAll >= capLimit.CapacityLimit && countInactive == 0)
            return null;
        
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
        // Repeats are not detected, so each element must be released once; pushing it twice would
        // let two Gets return it.
        element.OnRelease();
        m_Stack.Push(element);
    }
}
