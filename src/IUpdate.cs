/*
 * Declares small callback contracts: an enable flag, a per-frame update given delta time, a node
 * update with a count reset, late and fixed updates with no time value, a persistent update with
 * delta, and a string-keyed task table.
 */
namespace Dradavio
{
    public interface IEnable
    {
        public bool CurEnable { get; set; }
    }
    //声明一个可以Update的接口
    public interface IUpdate
    {
        public void OnUpdate(float deltaTime);
    }

    //更新器官
    public interface IUpdateNode
    {
        /// <summary>
        /// Spelled UpDate, not OnUpdate, so one class can implement both IUpdate and IUpdateNode
        /// with separate methods.
        /// </summary>
        public void UpDate(float deltaTime);

        public void ClearCount();
    }

    //声明一个可以LateUpdate的接口
    public interface ILateUpdate
    {
        public void OnLateUpdate();
    }

    public interface IFixedUpdate
    {
        public void OnFixedUpdate();
    }

    public interface IPersistentUpdate
    {
        public void OnPersistentUpdate(float deltaTime);
    }

    public interface ITimeTask
    {
        /// <summary>
        /// Keys are strings, so the table holds at most one Action per key.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, System.Action> TaskDic { get; }
    }
}
