/*
 * Shared string constants for the animation state machine: state names, direction names, and keys
 * for its AddFlag dictionary. The fields are static but not readonly, so any code can reassign one
 * and change the value every user sees.
 */
namespace AnimationDradavio
{
    /// <summary>
    /// 动作状态名称
    /// </summary>
    public class AnimationStateName
    {
        public static string Idle = "idle";
        public static string Attack = "attack";
        public static string Hurt = "hurt";
        public static string Die = "death";
        public static string Move = "move";
        public static string Dodge = "dodge";
        public static string Active = "active";
        public static string InActive = "inactive";
        public static string InActiveIdle = "inactiveidle";
        public static string ActiveIdle = "activeidle";
        public static string Born = "born";
        public static string Reborn = "reborn";
        public static string Skill = "skill";
        public static string Skill1 = "skill1";
        public static string Skill2 = "skill2";
        public static string GainLoot = "gainloot";
    }
    /// <summary>
    /// 动作方向枚举
    /// </summary>
    public class AnimationDirection
    {
        public static string Front = "back";
        public static string Left = "left";
        public static string Back = "front";
        public static string Right = "right";
    }
    /// <summary>
    /// 动作状态机用来参数传递的Key
    /// </summary>
    public class AnimationStateAddFlag
    {
        public static string Direction = "Direction";
        /// <summary>
        /// The presence of this key in AnimationBaseMachine.AddFlag makes IsIgnoreFreeze true; the
        /// stored value is not read there.
        /// </summary>
        public static string IgnoreFreeze = "IgnoreFreeze";
        public static string StateLenth = "StateLenth";
    }
}
