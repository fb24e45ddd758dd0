/*
 * Three achievements that reuse ClearGameByCharacter and differ only in the character ID each one
 * supplies.
 */
namespace Dradavio.Achievement {
    public class BloodandSand : ClearGameByCharacter {
        public override int CharacterID {
            get;
        } = 23;
    }
    public class LightSpeed : ClearGameByCharacter {
        public override int CharacterID {
            get;
        } = 20;
    }
    public class Universe : ClearGameByCharacter {
        public override int CharacterID {
            get;
        } = 6;
    }
}
