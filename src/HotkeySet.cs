/*
 * Holds per-device tables of Input System control paths: the constructor fills the keyboard set
 * for InputMode.Keyboard and the gamepad set for every other mode, and leaves every other field
 * null. Each field is read by the same name as its InputActionSet action, so a field left null
 * means that action gets no control on the device.
 */
namespace Dradavio
{
    /// <summary>
    /// The fixed control paths of one device, one per action of InputActionSet (same member names),
    /// plus the arrow keys that the keyboard directions also take. A null path means the action has
    /// no control on that device. Paths use the Input System syntax "&lt;Layout&gt;/control".
    /// </summary>
    public class HotkeySet
    {
        /// <summary>
        /// Set only in the gamepad branch; the keyboard reaches movement through the WASD and arrow
        /// fields instead.
        /// </summary>
        public string MoveStick;
        public string RightStick;
        /// <summary>
        /// On the gamepad the digital directions come from the d-pad, which CustomInputManager
        /// binds separately, so these stay null there.
        /// </summary>
        public string MoveUp;
        public string MoveDown;
        public string MoveLeft;
        public string MoveRight;
        /// <summary>
        /// The arrow fields are filled only for the keyboard, giving it a second set of direction
        /// keys beside WASD.
        /// </summary>
        public string ArrowMoveUp;
        public string ArrowMoveDown;
        public string ArrowMoveLeft;
        public string ArrowMoveRight;
        /// <summary>
        /// Escape, Detail, Confirm, GiveUp, Inventory, PageLeft and PageRight get a control on both
        /// devices.
        /// </summary>
        public string Escape;
        public string Detail;
        public string GiveUp;
        public string Confirm;
        public string Inventory;
        public string PageLeft;
        public string PageRight;
        public string ResetOrReroll;
        public string GallerySkillLvUp;
        public string GallerySkillLvDown;
        public string EnterCultivation;
        public string SwitchExperiment;
        public string SkillNodeComponentOp;
        public string SkillNodeRecycle;
        /// <summary>
        /// The workshop fields are filled only on the gamepad, so those actions have no keyboard
        /// control.
        /// </summary>
        public string SkillWorkShopA;
        public string SkillWorkShopX;
        public string SkillWorkShopY;
        public string SkillWorkShopB;
        public string SkillWorkShopRB;
        public string SkillWorkShopLB;
        public string SkillWorkShopLT;
        public string SkillWorkShopRT;
        public string SkillWorkShopComponent;
        public string TrainOpenSetting;
        /// <summary>
        /// GeneralLB and GeneralRB are set only on the gamepad and share the shoulder buttons with
        /// PageLeft and PageRight.
        /// </summary>
        public string GeneralLB;
        public string GeneralRB;
        public string Retry;
        public string Reserve;
        public string ReserveOp;
        public string ResetOp;
        /// <summary>
        /// GeneralKbX is filled only for the keyboard, and the two Pad fields only for the gamepad.
        /// </summary>
        public string GeneralKbX;
        public string GeneralPadStart;
        public string GeneralPadSelect;

        /// <summary>
        /// Any mode other than Keyboard takes the gamepad branch.
        /// </summary>
        public HotkeySet(InputMode mode)
        {
            if (mode == InputMode.Keyboard)
            {
                // No two keyboard paths below are the same, so each keyboard action has a key of
                // its own.
                MoveUp = "<Keyboard>/w";
                MoveDown = "<Keyboard>/s";
                MoveLeft = "<Keyboard>/a";
                MoveRight = "<Keyboard>/d";
                ArrowMoveUp = "<Keyboard>/upArrow";
                ArrowMoveDown = "<Keyboard>/downArrow";
                ArrowMoveLeft = "<Keyboard>/leftArrow";
                ArrowMoveRight = "<Keyboard>/rightArrow";
                Escape = "<Keyboard>/escape";
                Confirm = "<Keyboard>/enter";
                Detail = "<Keyboard>/tab";
                GiveUp = "<Keyboard>/backspace";
                Inventory = "<Keyboard>/i";
                PageLeft = "<Keyboard>/q";
                PageRight = "<Keyboard>/e";
                ResetOrReroll = "<Keyboard>/r";
                GallerySkillLvUp = "<Keyboard>/equals";
                GallerySkillLvDown = "<Keyboard>/minus";
                EnterCultivation = "<Keyboard>/c";
                SwitchExperiment = "<Keyboard>/v";
                TrainOpenSetting = "<Keyboard>/o";
                // SkillNodeComponentOp and SkillNodeRecycle have no gamepad path, so they stay
                // null on the gamepad.
                SkillNodeComponentOp = "<Keyboard>/leftShift";
                SkillNodeRecycle = "<Keyboard>/delete";
                Retry = "<Keyboard>/t";
                Reserve = "<Keyboard>/f";
                ReserveOp = "<Keyboard>/space";
                ResetOp = "<Keyboard>/z";
                GeneralKbX = "<Keyboard>/x";
            }
            else
            {
                MoveStick = "<Gamepad>/leftStick";
                RightStick = "<Gamepad>/rightStick";
                // Escape and Confirm use the east and south face buttons, which SkillWorkShopB and
                // SkillWorkShopA reuse.
                Escape = "<Gamepad>/buttonEast";
                Confirm = "<Gamepad>/buttonSouth";
                // Detail uses the same select control as GeneralPadSelect.
                Detail = "<Gamepad>/select";
                GiveUp = "<Gamepad>/buttonWest";
                // buttonNorth is the path of seven actions: Inventory, ResetOrReroll,
                // EnterCultivation, TrainOpenSetting, Retry, ReserveOp and SkillWorkShopY.
                // buttonWest is the path of five: GiveUp, SwitchExperiment, Reserve, ResetOp and
                // SkillWorkShopX.
                Inventory = "<Gamepad>/buttonNorth";
                PageLeft = "<Gamepad>/leftShoulder";
                PageRight = "<Gamepad>/rightShoulder";
                ResetOrReroll = "<Gamepad>/buttonNorth";
                // The triggers serve both the gallery level-up and level-down actions and
                // SkillWorkShopRT/LT.
                GallerySkillLvUp = "<Gamepad>/rightTrigger";
                GallerySkillLvDown = "<Gamepad>/leftTrigger";
                EnterCultivation = "<Gamepad>/buttonNorth";
                SwitchExperiment = "<Gamepad>/buttonWest";
                TrainOpenSetting = "<Gamepad>/buttonNorth";
                Retry = "<Gamepad>/buttonNorth";
                Reserve = "<Gamepad>/buttonWest";
                ReserveOp = "<Gamepad>/buttonNorth";
                ResetOp = "<Gamepad>/buttonWest";
                GeneralLB = "<Gamepad>/leftShoulder";
                GeneralRB = "<Gamepad>/rightShoulder";
                SkillWorkShopA = "<Gamepad>/buttonSouth";
                SkillWorkShopB = "<Gamepad>/buttonEast";
                SkillWorkShopX = "<Gamepad>/buttonWest";
                SkillWorkShopY = "<Gamepad>/buttonNorth";
                SkillWorkShopLB = "<Gamepad>/leftShoulder";
                SkillWorkShopRB = "<Gamepad>/rightShoulder";
                SkillWorkShopLT = "<Gamepad>/leftTrigger";
                SkillWorkShopRT = "<Gamepad>/rightTrigger";
                // start is the path of both SkillWorkShopComponent and GeneralPadStart.
                SkillWorkShopComponent = "<Gamepad>/start";
                GeneralPadStart = "<Gamepad>/start";
                GeneralPadSelect = "<Gamepad>/select";
            }
        }
    }
}
