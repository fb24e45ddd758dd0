/*
 * Groups the named input actions as plain fields: movement, menu and confirm keys, paging, and
 * screen-specific buttons. Each field is built with the parameterless InputAction constructor, so
 * it starts with no bindings and stays disabled until Enable is called. Bindings must be added to
 * an action before it reports any input.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.Utilities;

namespace Dradavio
{
	public class InputActionSet
	{
		/// <summary>
		/// The two stick actions are separate from the four directional Move actions, so analog and
		/// digital movement each have their own action.
		/// </summary>
		public InputAction MoveStick = new InputAction();
		public InputAction RightStick = new InputAction();
		public InputAction MoveUp = new InputAction();
		public InputAction MoveDown = new InputAction();
		public InputAction MoveLeft = new InputAction();
		public InputAction MoveRight = new InputAction();
		public InputAction Escape = new InputAction();
		public InputAction Detail = new InputAction();
		public InputAction GiveUp = new InputAction();
		public InputAction Confirm = new InputAction();
		public InputAction Inventory = new InputAction();
		public InputAction PageLeft = new InputAction();
		public InputAction PageRight = new InputAction();

		/// <summary>
		/// From here, fields are named after specific screens or pad and keyboard buttons, and are
		/// used as they stand.
		/// </summary>
		public InputAction ResetOrReroll = new InputAction();
		public InputAction GallerySkillLvUp = new InputAction();
		public InputAction GallerySkillLvDown = new InputAction();
		public InputAction EnterCultivation = new InputAction();
		public InputAction SwitchExperiment = new InputAction();
		public InputAction SkillNodeComponentOp = new InputAction();
		public InputAction SkillNodeRecycle = new InputAction();
		public InputAction SkillWorkShopA = new InputAction();
		public InputAction SkillWorkShopX = new InputAction();
		public InputAction SkillWorkShopY = new InputAction();
		public InputAction SkillWorkShopB = new InputAction();
		public InputAction SkillWorkShopRB = new InputAction();
		public InputAction SkillWorkShopLB = new InputAction();
		public InputAction SkillWorkShopLT = new InputAction();
		public InputAction SkillWorkShopRT = new InputAction();
		public InputAction SkillWorkShopComponent = new InputAction();
		public InputAction TrainOpenSetting = new InputAction();
		public InputAction GeneralLB = new InputAction();
		public InputAction GeneralRB = new InputAction();
		public InputAction Retry = new InputAction();
		public InputAction Reserve = new InputAction();
		public InputAction ReserveOp = new InputAction();
		public InputAction ResetOp = new InputAction();
		public InputAction GeneralKbX = new InputAction();
		public InputAction GeneralPadStart = new InputAction();
		public InputAction GeneralPadSelect = new InputAction();
	}
}
