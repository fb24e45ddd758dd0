namespace Dradavio
{
    public enum ActorType
    {
        /// <summary>
        /// Actor.csv names the type; ActorSkill.csv gives it as a number, Unit being 0.
        /// </summary>
        Unit = 0,
        Wall = 1,
        Item = 2,
        Trap = 3,
    }
}
