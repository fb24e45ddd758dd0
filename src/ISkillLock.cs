/*
 * Exposes one read-write IsLock flag, false until something sets it.
 */
namespace Dradavio
{
    public interface ISkillLock
    {
        public bool IsLock { get; set; }
    }
}
