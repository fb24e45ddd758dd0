/*
 * Keeps one persistent component that turns Unity Input System actions for keyboard and gamepad
 * into calls on OpManager.Instance, and tracks whether keyboard/mouse or gamepad is in use. Awake
 * runs Init once; Init binds each action in two InputActionSets from the matching HotkeySet
 * entries and then subscribes handlers. Button actions report press, release, short tap and long
 * press, and the two gamepad sticks also report their live vector, a thresholded flick and one
 * direction per push. Taps and long presses share one timer, elapsed_btn, which Update advances
 * each frame; under 0.5 seconds is a tap, and past it Update sends persistent long-press input
 * each frame until the press is released or another press restarts the timer. Update also returns
 * to keyboard mode when the mouse moves or a mouse button is held, and CurInputMode broadcasts
 * each change of mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Dradavio
{
	/// <summary>
	/// Singleton MonoBehaviour; every handler it subscribes closes over this instance and reads or
	/// writes its shared press-tracking fields.
	/// </summary>
	public class CustomInputManager : MonoBehaviour
	{
		/// <summary>
		/// Set by the first Awake and never cleared here, so Instance is null until that Awake has
		/// run.
		/// </summary>
		private static CustomInputManager _instance;

		public static CustomInputManager Instance
		{
			get
			{
				return CustomInputManager._instance;
			}
		}

		private void Awake()
		{
			// Only the first instance becomes the singleton and is kept across scene loads; a
			// later instance removes itself without binding any actions.
			if (CustomInputManager._instance == null)
			{
				CustomInputManager._instance = this;
				UnityEngine.Object.DontDestroyOnLoad(this);
			}
			else if (CustomInputManager._instance != this)
			{
				UnityEngine.Object.Destroy(this);
				return;
			}
			// Guards Init so the same instance never subscribes its handlers twice, which would
			// double every OpManager call.
			if (!this.inited)
			{
				this.inited = true;
				this.Init();
			}
		}

		/// <summary>
		/// Binding and subscribing go as a pair for each action: AddBinding attaches the device
		/// path taken from the HotkeySet, then InitV2Input or InitAsButton adds the handlers and
		/// enables the action.
		/// </summary>
		private void Init()
		{
			this.KeyboardSet = new HotkeySet(InputMode.Keyboard);
			this.GamepadSet = new HotkeySet(InputMode.Gamepad);
			// Replaces the InputActionSets created by the field initializers, so only these
			// instances carry bindings and handlers.
			this.kb = new InputActionSet();
			this.pad = new InputActionSet();
			// With a gamepad already connected the mode starts as Gamepad; otherwise it keeps the
			// field's default value, and Update may still change it on mouse activity.
			if (Gamepad.current != null)
			{
				this.CurInputMode = InputMode.Gamepad;
			}
			// Only the gamepad sticks go through InitV2Input; every other action below is treated
			// as a button.
			CustomInputManagerExtension.AddBinding(this.pad.MoveStick, "gamepad", this.GamepadSet.MoveStick, null);
			this.InitV2Input(this.pad.MoveStick, HotkeyDefine.DirectionMove, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.RightStick, "gamepad", this.GamepadSet.RightStick, null);
			this.InitV2Input(this.pad.RightStick, HotkeyDefine.RightStick, InputMode.Gamepad);
			// Each keyboard move action gets two bindings, the main key and the arrow-key entry,
			// so either one drives the same action and handlers.
			CustomInputManagerExtension.AddBinding(this.kb.MoveUp, "keyboard", this.KeyboardSet.MoveUp, null);
			CustomInputManagerExtension.AddBinding(this.kb.MoveUp, "keyboard", this.KeyboardSet.ArrowMoveUp, null);
			// Gamepad move actions pass the d-pad control as the extra AddBinding argument; other
			// bindings pass null.
			CustomInputManagerExtension.AddBinding(this.pad.MoveUp, "gamepad", this.GamepadSet.MoveUp, "dpad/up");
			this.InitAsButton(this.kb.MoveUp, HotkeyDefine.MoveUp, InputMode.Keyboard);
			this.InitAsButton(this.pad.MoveUp, HotkeyDefine.MoveUp, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.MoveDown, "keyboard", this.KeyboardSet.MoveDown, null);
			CustomInputManagerExtension.AddBinding(this.kb.MoveDown, "keyboard", this.KeyboardSet.ArrowMoveDown, null);
			CustomInputManagerExtension.AddBinding(this.pad.MoveDown, "gamepad", this.GamepadSet.MoveDown, "dpad/down");
			this.InitAsButton(this.kb.MoveDown, HotkeyDefine.MoveDown, InputMode.Keyboard);
			this.InitAsButton(this.pad.MoveDown, HotkeyDefine.MoveDown, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.MoveLeft, "keyboard", this.KeyboardSet.MoveLeft, null);
			CustomInputManagerExtension.AddBinding(this.kb.MoveLeft, "keyboard", this.KeyboardSet.ArrowMoveLeft, null);
			CustomInputManagerExtension.AddBinding(this.pad.MoveLeft, "gamepad", this.GamepadSet.MoveLeft, "dpad/left");
			this.InitAsButton(this.kb.MoveLeft, HotkeyDefine.MoveLeft, InputMode.Keyboard);
			this.InitAsButton(this.pad.MoveLeft, HotkeyDefine.MoveLeft, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.MoveRight, "keyboard", this.KeyboardSet.MoveRight, null);
			CustomInputManagerExtension.AddBinding(this.kb.MoveRight, "keyboard", this.KeyboardSet.ArrowMoveRight, null);
			CustomInputManagerExtension.AddBinding(this.pad.MoveRight, "gamepad", this.GamepadSet.MoveRight, "dpad/right");
			this.InitAsButton(this.kb.MoveRight, HotkeyDefine.MoveRight, InputMode.Keyboard);
			this.InitAsButton(this.pad.MoveRight, HotkeyDefine.MoveRight, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.Escape, "keyboard", this.KeyboardSet.Escape, null);
			CustomInputManagerExtension.AddBinding(this.pad.Escape, "gamepad", this.GamepadSet.Escape, null);
			this.InitAsButton(this.kb.Escape, HotkeyDefine.Escape, InputMode.Keyboard);
			this.InitAsButton(this.pad.Escape, HotkeyDefine.Escape, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.Confirm, "keyboard", this.KeyboardSet.Confirm, null);
			CustomInputManagerExtension.AddBinding(this.pad.Confirm, "gamepad", this.GamepadSet.Confirm, null);
			this.InitAsButton(this.kb.Confirm, HotkeyDefine.Confirm, InputMode.Keyboard);
			this.InitAsButton(this.pad.Confirm, HotkeyDefine.Confirm, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.Detail, "keyboard", this.KeyboardSet.Detail, null);
			CustomInputManagerExtension.AddBinding(this.pad.Detail, "gamepad", this.GamepadSet.Detail, null);
			this.InitAsButton(this.kb.Detail, HotkeyDefine.Detail, InputMode.Keyboard);
			this.InitAsButton(this.pad.Detail, HotkeyDefine.Detail, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.GiveUp, "keyboard", this.KeyboardSet.GiveUp, null);
			CustomInputManagerExtension.AddBinding(this.pad.GiveUp, "gamepad", this.GamepadSet.GiveUp, null);
			this.InitAsButton(this.kb.GiveUp, HotkeyDefine.GiveUp, InputMode.Keyboard);
			this.InitAsButton(this.pad.GiveUp, HotkeyDefine.GiveUp, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.Inventory, "keyboard", this.KeyboardSet.Inventory, null);
			CustomInputManagerExtension.AddBinding(this.pad.Inventory, "gamepad", this.GamepadSet.Inventory, null);
			this.InitAsButton(this.kb.Inventory, HotkeyDefine.Inventory, InputMode.Keyboard);
			this.InitAsButton(this.pad.Inventory, HotkeyDefine.Inventory, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.PageLeft, "keyboard", this.KeyboardSet.PageLeft, null);
			CustomInputManagerExtension.AddBinding(this.pad.PageLeft, "gamepad", this.GamepadSet.PageLeft, null);
			this.InitAsButton(this.kb.PageLeft, HotkeyDefine.PageLeft, InputMode.Keyboard);
			this.InitAsButton(this.pad.PageLeft, HotkeyDefine.PageLeft, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.PageRight, "keyboard", this.KeyboardSet.PageRight, null);
			CustomInputManagerExtension.AddBinding(this.pad.PageRight, "gamepad", this.GamepadSet.PageRight, null);
			this.InitAsButton(this.kb.PageRight, HotkeyDefine.PageRight, InputMode.Keyboard);
			this.InitAsButton(this.pad.PageRight, HotkeyDefine.PageRight, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.ResetOrReroll, "keyboard", this.KeyboardSet.ResetOrReroll, null);
			CustomInputManagerExtension.AddBinding(this.pad.ResetOrReroll, "gamepad", this.GamepadSet.ResetOrReroll, null);
			this.InitAsButton(this.kb.ResetOrReroll, HotkeyDefine.ResetOrReroll, InputMode.Keyboard);
			this.InitAsButton(this.pad.ResetOrReroll, HotkeyDefine.ResetOrReroll, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.GallerySkillLvUp, "keyboard", this.KeyboardSet.GallerySkillLvUp, null);
			CustomInputManagerExtension.AddBinding(this.pad.GallerySkillLvUp, "gamepad", this.GamepadSet.GallerySkillLvUp, null);
			this.InitAsButton(this.kb.GallerySkillLvUp, HotkeyDefine.GallerySkillLvUp, InputMode.Keyboard);
			this.InitAsButton(this.pad.GallerySkillLvUp, HotkeyDefine.GallerySkillLvUp, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.GallerySkillLvDown, "keyboard", this.KeyboardSet.GallerySkillLvDown, null);
			CustomInputManagerExtension.AddBinding(this.pad.GallerySkillLvDown, "gamepad", this.GamepadSet.GallerySkillLvDown, null);
			this.InitAsButton(this.kb.GallerySkillLvDown, HotkeyDefine.GallerySkillLvDown, InputMode.Keyboard);
			this.InitAsButton(this.pad.GallerySkillLvDown, HotkeyDefine.GallerySkillLvDown, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.EnterCultivation, "keyboard", this.KeyboardSet.EnterCultivation, null);
			CustomInputManagerExtension.AddBinding(this.pad.EnterCultivation, "gamepad", this.GamepadSet.EnterCultivation, null);
			this.InitAsButton(this.kb.EnterCultivation, HotkeyDefine.EnterCultivation, InputMode.Keyboard);
			this.InitAsButton(this.pad.EnterCultivation, HotkeyDefine.EnterCultivation, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.SwitchExperiment, "keyboard", this.KeyboardSet.SwitchExperiment, null);
			CustomInputManagerExtension.AddBinding(this.pad.SwitchExperiment, "gamepad", this.GamepadSet.SwitchExperiment, null);
			this.InitAsButton(this.kb.SwitchExperiment, HotkeyDefine.SwitchExperiment, InputMode.Keyboard);
			this.InitAsButton(this.pad.SwitchExperiment, HotkeyDefine.SwitchExperiment, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.TrainOpenSetting, "keyboard", this.KeyboardSet.TrainOpenSetting, null);
			CustomInputManagerExtension.AddBinding(this.pad.TrainOpenSetting, "gamepad", this.GamepadSet.TrainOpenSetting, null);
			this.InitAsButton(this.kb.TrainOpenSetting, HotkeyDefine.TrainOpenSetting, InputMode.Keyboard);
			this.InitAsButton(this.pad.TrainOpenSetting, HotkeyDefine.TrainOpenSetting, InputMode.Gamepad);
			// These two actions are bound on the keyboard set only, so a gamepad never raises
			// them.
			CustomInputManagerExtension.AddBinding(this.kb.SkillNodeComponentOp, "keyboard", this.KeyboardSet.SkillNodeComponentOp, null);
			this.InitAsButton(this.kb.SkillNodeComponentOp, HotkeyDefine.SkillNodeComponentOp, InputMode.Keyboard);
			CustomInputManagerExtension.AddBinding(this.kb.SkillNodeRecycle, "keyboard", this.KeyboardSet.SkillNodeRecycle, null);
			this.InitAsButton(this.kb.SkillNodeRecycle, HotkeyDefine.SkillNodeRecycle, InputMode.Keyboard);
			// Gamepad-only actions from here through the SkillWorkShop group, with no keyboard
			// counterpart.
			CustomInputManagerExtension.AddBinding(this.pad.GeneralLB, "gamepad", this.GamepadSet.GeneralLB, null);
			this.InitAsButton(this.pad.GeneralLB, HotkeyDefine.GeneralLB, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.GeneralRB, "gamepad", this.GamepadSet.GeneralRB, null);
			this.InitAsButton(this.pad.GeneralRB, HotkeyDefine.GeneralRB, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.Retry, "keyboard", this.KeyboardSet.Retry, null);
			CustomInputManagerExtension.AddBinding(this.pad.Retry, "gamepad", this.GamepadSet.Retry, null);
			this.InitAsButton(this.kb.Retry, HotkeyDefine.Retry, InputMode.Keyboard);
			this.InitAsButton(this.pad.Retry, HotkeyDefine.Retry, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.Reserve, "keyboard", this.KeyboardSet.Reserve, null);
			CustomInputManagerExtension.AddBinding(this.pad.Reserve, "gamepad", this.GamepadSet.Reserve, null);
			this.InitAsButton(this.kb.Reserve, HotkeyDefine.Reserve, InputMode.Keyboard);
			this.InitAsButton(this.pad.Reserve, HotkeyDefine.Reserve, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.ReserveOp, "keyboard", this.KeyboardSet.ReserveOp, null);
			CustomInputManagerExtension.AddBinding(this.pad.ReserveOp, "gamepad", this.GamepadSet.ReserveOp, null);
			this.InitAsButton(this.kb.ReserveOp, HotkeyDefine.ReserveOp, InputMode.Keyboard);
			this.InitAsButton(this.pad.ReserveOp, HotkeyDefine.ReserveOp, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.kb.ResetOp, "keyboard", this.KeyboardSet.ResetOp, null);
			CustomInputManagerExtension.AddBinding(this.pad.ResetOp, "gamepad", this.GamepadSet.ResetOp, null);
			this.InitAsButton(this.kb.ResetOp, HotkeyDefine.ResetOp, InputMode.Keyboard);
			this.InitAsButton(this.pad.ResetOp, HotkeyDefine.ResetOp, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.SkillWorkShopA, "gamepad", this.GamepadSet.SkillWorkShopA, null);
			this.InitAsButton(this.pad.SkillWorkShopA, HotkeyDefine.SkillWorkShopA, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.SkillWorkShopX, "gamepad", this.GamepadSet.SkillWorkShopX, null);
			this.InitAsButton(this.pad.SkillWorkShopX, HotkeyDefine.SkillWorkShopX, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.SkillWorkShopY, "gamepad", this.GamepadSet.SkillWorkShopY, null);
			this.InitAsButton(this.pad.SkillWorkShopY, HotkeyDefine.SkillWorkShopY, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.SkillWorkShopB, "gamepad", this.GamepadSet.SkillWorkShopB, null);
			this.InitAsButton(this.pad.SkillWorkShopB, HotkeyDefine.SkillWorkShopB, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.SkillWorkShopRB, "gamepad", this.GamepadSet.SkillWorkShopRB, null);
			this.InitAsButton(this.pad.SkillWorkShopRB, HotkeyDefine.SkillWorkShopRB, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.SkillWorkShopLB, "gamepad", this.GamepadSet.SkillWorkShopLB, null);
			this.InitAsButton(this.pad.SkillWorkShopLB, HotkeyDefine.SkillWorkShopLB, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.SkillWorkShopLT, "gamepad", this.GamepadSet.SkillWorkShopLT, null);
			this.InitAsButton(this.pad.SkillWorkShopLT, HotkeyDefine.SkillWorkShopLT, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.SkillWorkShopRT, "gamepad", this.GamepadSet.SkillWorkShopRT, null);
			this.InitAsButton(this.pad.SkillWorkShopRT, HotkeyDefine.SkillWorkShopRT, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.SkillWorkShopComponent, "gamepad", this.GamepadSet.SkillWorkShopComponent, null);
			this.InitAsButton(this.pad.SkillWorkShopComponent, HotkeyDefine.SkillWorkShopComponent, InputMode.Gamepad);
			// GeneralKbX is keyboard-only, while the Start and Select actions below are
			// gamepad-only.
			CustomInputManagerExtension.AddBinding(this.kb.GeneralKbX, "keyboard", this.KeyboardSet.GeneralKbX, null);
			this.InitAsButton(this.kb.GeneralKbX, HotkeyDefine.GeneralKbX, InputMode.Keyboard);
			CustomInputManagerExtension.AddBinding(this.pad.GeneralPadStart, "gamepad", this.GamepadSet.GeneralPadStart, null);
			this.InitAsButton(this.pad.GeneralPadStart, HotkeyDefine.GeneralPadStart, InputMode.Gamepad);
			CustomInputManagerExtension.AddBinding(this.pad.GeneralPadSelect, "gamepad", this.GamepadSet.GeneralPadSelect, null);
			this.InitAsButton(this.pad.GeneralPadSelect, HotkeyDefine.GeneralPadSelect, InputMode.Gamepad);
		}

		/// <summary>
		/// Runs each frame: first the long-press timer, then mouse-driven mode switching.
		/// </summary>
		private void Update()
		{
			// A null elapsed_btn means no press is being timed; the handlers set it to 0 when a
			// press starts and back to null when it ends.
			if (this.elapsed_btn != null)
			{
				this.elapsed_btn = this.elapsed_btn + Time.deltaTime;
				float? num = this.elapsed_btn;
				float num2 = 0.5f;
				// Once past 0.5 seconds this fires every frame, not just once; for example at 60
				// fps a one-second hold sends roughly 30 persistent calls. lastLongPress records
				// the key so a later different press can send it a stop.
				if (num.GetValueOrDefault() > num2 & num != null && this.curLongPress != null)
				{
					this.lastLongPress = this.curLongPress;
					OpManager.Instance.CustomLongPressPersistentInput(this.curLongPress.Value, this.longPressPs);
				}
			}
			Mouse current = Mouse.current;
			if (current != null)
			{
				Vector2 v = ((Pointer)current).position.ReadValue();
				// The first frame with a mouse only records its position and returns, so no mode
				// switch can happen before there is a previous position to compare with.
				if (this.lastFrameMousePos == null)
				{
					this.lastFrameMousePos = new Vector2?(v);
					return;
				}
				// Outside keyboard mode, either moving the pointer or holding a left or right
				// mouse button switches to keyboard mode.
				if (this.CurInputMode != InputMode.Keyboard)
				{
					if (v != this.lastFrameMousePos.Value)
					{
						this.CurInputMode = InputMode.Keyboard;
						this.lastFrameMousePos = new Vector2?(((Pointer)Mouse.current).position.ReadValue());
					}
					if (this.MouseAnyBtn())
					{
						this.CurInputMode = InputMode.Keyboard;
						return;
					}
				}
				else
				{
					// In keyboard mode the position is refreshed every frame so a later switch
					// away compares against the latest pointer position.
					this.lastFrameMousePos = new Vector2?(v);
				}
			}
		}

		/// <summary>
		/// True only while the left or right button reads non-zero; returns false with no mouse.
		/// </summary>
		private bool MouseAnyBtn()
		{
			Mouse current = Mouse.current;
			return current != null && (((InputControl<float>)current.leftButton).ReadValue() != 0f || ((InputControl<float>)current.rightButton).ReadValue() != 0f);
		}

		/// <summary>
		/// Per axis keeps whichever component has the larger absolute value, with ties going to v1;
		/// for example (0.3, -0.8) and (-0.5, 0.4) give (-0.5, -0.8). Used to keep the peak of a
		/// stick flick.
		/// </summary>
		private Vector2 CompareV2Input(Vector2 v0, Vector2 v1)
		{
			Vector2 result = new Vector2((Math.Abs(v0.x) > Math.Abs(v1.x)) ? v0.x : v1.x, (Math.Abs(v0.y) > Math.Abs(v1.y)) ? v0.y : v1.y);
			return result;
		}

		/// <summary>
		/// Zeroes each axis whose absolute value is under 0.2; for example (0.15, 0.9) becomes (0,
		/// 0.9), leaving only the dominant axis of a mostly straight flick.
		/// </summary>
		private Vector2 ThresholdV2Input(Vector2 v2)
		{
			Vector2 result = new Vector2((Math.Abs(v2.x) < 0.2f) ? 0f : v2.x, (Math.Abs(v2.y) < 0.2f) ? 0f : v2.y);
			return result;
		}

		/// <summary>
		/// Stick handler for the live value and the short-flick gesture, storing its state in
		/// curPerformedV2Btn and curPerformedV2Value.
		/// </summary>
		private Action<InputAction.CallbackContext> PerformedV2(HotkeyDefine hotkey, InputMode mode)
		{
			return delegate(InputAction.CallbackContext context)
			{
				Vector2 vector = context.ReadValue<Vector2>();
				// A reading under 0.05 is treated as the stick returning to centre, the same as a
				// cancel for this hotkey.
				if (vector.magnitude < 0.05f)
				{
					HotkeyDefine? hotkeyDefine = this.curPerformedV2Btn;
					if (hotkey == hotkeyDefine.GetValueOrDefault() & hotkeyDefine != null)
					{
						OpManager.Instance.CustomHotkeyInput(hotkey, Vector2.zero);
						hotkeyDefine = this.curPerformedV2Btn;
						HotkeyDefine hotkeyDefine2 = hotkey;
						if (hotkeyDefine.GetValueOrDefault() == hotkeyDefine2 & hotkeyDefine != null)
						{
							float? num = this.elapsed_btn;
							float num2 = 0.5f;
							// A flick counts only if the stick came back before the shared timer
							// reached 0.5 seconds and some reading reached 0.2; for example a push
							// to (0.9, 0.1) released after 0.3 seconds sends (0.9, 0).
							if (num.GetValueOrDefault() < num2 & num != null && this.curPerformedV2Value != null)
							{
								this.curPerformedV2Value = new Vector2?(this.ThresholdV2Input(this.curPerformedV2Value.Value));
								OpManager.Instance.CustomV2ButtonInput(hotkey, this.curPerformedV2Value.Value);
							}
							// Cleared after every release of this stick, flick or not, so the next
							// push starts a new peak.
							this.curPerformedV2Btn = default(HotkeyDefine?);
							this.curPerformedV2Value = null;
						}
					}
					return;
				}
				// Any real stick movement also switches the input mode to this handler's mode.
				this.CurInputMode = mode;
				OpManager.Instance.CustomHotkeyInput(hotkey, vector);
				// Readings under 0.2 are reported live but never enter the stored peak.
				if (vector.magnitude >= 0.2f)
				{
					if (this.curPerformedV2Value == null)
					{
						this.curPerformedV2Value = new Vector2?(vector);
					}
					else
					{
						this.curPerformedV2Value = new Vector2?(this.CompareV2Input(this.curPerformedV2Value.Value, vector));
					}
				}
				this.curPerformedV2Btn = new HotkeyDefine?(hotkey);
			};
		}

		/// <summary>
		/// Cancel path for the stick: sends a zero live value and finishes the flick check the same
		/// way PerformedV2 does on a near-zero reading.
		/// </summary>
		private Action<InputAction.CallbackContext> CanceledV2(HotkeyDefine hotkey, InputMode mode)
		{
			return delegate(InputAction.CallbackContext context)
			{
				this.CurInputMode = mode;
				// The value is read and discarded; only the hotkey matters here.
				context.ReadValue<Vector2>();
				OpManager.Instance.CustomHotkeyInput(hotkey, Vector2.zero);
				HotkeyDefine? hotkeyDefine = this.curPerformedV2Btn;
				HotkeyDefine hotkeyDefine2 = hotkey;
				if (hotkeyDefine.GetValueOrDefault() == hotkeyDefine2 & hotkeyDefine != null)
				{
					float? num = this.elapsed_btn;
					float num2 = 0.5f;
					if (num.GetValueOrDefault() < num2 & num != null && this.curPerformedV2Value != null)
					{
						this.curPerformedV2Value = new Vector2?(this.ThresholdV2Input(this.curPerformedV2Value.Value));
						OpManager.Instance.CustomV2ButtonInput(hotkey, this.curPerformedV2Value.Value);
					}
					this.curPerformedV2Btn = default(HotkeyDefine?);
					this.curPerformedV2Value = null;
				}
			};
		}

		/// <summary>
		/// Starts the shared long-press timer for a stick; the persistent input itself is sent from
		/// Update.
		/// </summary>
		private Action<InputAction.CallbackContext> PerformedLongPressV2(HotkeyDefine hotkey)
		{
			return delegate(InputAction.CallbackContext context)
			{
				Vector2 vector = context.ReadValue<Vector2>();
				if (vector.magnitude < 0.05f)
				{
					if (this.curLongPress != null && this.curLongPress.Value == hotkey)
					{
						this.curLongPress = default(HotkeyDefine?);
						this.elapsed_btn = default(float?);
					}
					return;
				}
				// Updated on every non-centred reading, so Update's persistent calls always carry
				// the latest stick vector.
				this.longPressPs = vector;
				// Only a new hotkey restarts the timer; further readings from the same stick keep
				// the running count.
				if (this.curLongPress == null || hotkey != this.curLongPress.Value)
				{
					this.curLongPress = new HotkeyDefine?(hotkey);
					this.elapsed_btn = new float?(0f);
					// Starting a different long press sends a stop for the key that last crossed
					// the threshold before it is forgotten.
					if (this.lastLongPress != null)
					{
						OpManager.Instance.CustomLongPressStopInput(this.lastLongPress.Value);
						this.lastLongPress = default(HotkeyDefine?);
					}
				}
			};
		}

		/// <summary>
		/// Stops timing only if this stick still owns the long press, leaving a press from another
		/// action untouched.
		/// </summary>
		private Action<InputAction.CallbackContext> CanceledLongPressV2(HotkeyDefine hotkey)
		{
			return delegate(InputAction.CallbackContext context)
			{
				if (this.curLongPress != null && this.curLongPress.Value == hotkey)
				{
					this.curLongPress = default(HotkeyDefine?);
					this.elapsed_btn = default(float?);
				}
			};
		}

		/// <summary>
		/// Sends one direction event per push: CustomV2DirectionInput fires when the stick first
		/// leaves the 0.2 dead zone and not again until it returns under 0.05 or the action
		/// cancels.
		/// </summary>
		private Action<InputAction.CallbackContext> PerformedV2Direction(HotkeyDefine hotkey)
		{
			return delegate(InputAction.CallbackContext context)
			{
				Vector2 vector = context.ReadValue<Vector2>();
				if (vector.magnitude < 0.05f)
				{
					this.StopDirInput();
					return;
				}
				// Readings between 0.05 and 0.2 neither start nor stop the direction, giving
				// hysteresis around the centre.
				if (vector.magnitude > 0.2f)
				{
					InputDirection dir = CustomInputManagerExtension.ToInputDirection(vector);
					HotkeyDefine? hotkeyDefine = this.curDirInput;
					HotkeyDefine hotkeyDefine2 = hotkey;
					// Only curDirInput is compared, so turning the stick to another direction
					// while held sends nothing new.
					if (!(hotkeyDefine.GetValueOrDefault() == hotkeyDefine2 & hotkeyDefine != null))
					{
						this.StartDirInput(hotkey, dir);
						return;
					}
				}
			};
		}

		/// <summary>
		/// Records the active hotkey and direction, then notifies OpManager once.
		/// </summary>
		private void StartDirInput(HotkeyDefine hotkey, InputDirection dir)
		{
			this.curDirInput = new HotkeyDefine?(hotkey);
			this.curDir = new InputDirection?(dir);
			OpManager.Instance.CustomV2DirectionInput(hotkey, dir);
		}

		private Action<InputAction.CallbackContext> CanceledV2Direction(HotkeyDefine hotkey)
		{
			return delegate(InputAction.CallbackContext context)
			{
				this.StopDirInput();
			};
		}

		/// <summary>
		/// Clears both fields so the next push past 0.2 is reported as a new direction.
		/// </summary>
		private void StopDirInput()
		{
			this.curDirInput = default(HotkeyDefine?);
			this.curDir = default(InputDirection?);
		}

		/// <summary>
		/// Handler order matters: PerformedV2 and CanceledV2 read elapsed_btn for the flick check
		/// before the long-press handlers, added after them, reset or null it.
		/// </summary>
		private InputAction InitV2Input(InputAction input, HotkeyDefine hotkey, InputMode mode)
		{
			input.performed += this.PerformedV2(hotkey, mode);
			input.performed += this.PerformedLongPressV2(hotkey);
			input.performed += this.PerformedV2Direction(hotkey);
			input.canceled += this.CanceledV2(hotkey, mode);
			input.canceled += this.CanceledLongPressV2(hotkey);
			input.canceled += this.CanceledV2Direction(hotkey);
			input.Enable();
			return input;
		}

		/// <summary>
		/// Each press reports true to OpManager and marks the key as pressed for the tap check on
		/// release.
		/// </summary>
		private Action<InputAction.CallbackContext> PerformedButton(HotkeyDefine hotkey, InputMode mode)
		{
			return delegate(InputAction.CallbackContext context)
			{
				this.CurInputMode = mode;
				OpManager.Instance.CustomHotkeyInput(hotkey, true);
				this.curPerformedBtn.Add(hotkey);
			};
		}

		/// <summary>
		/// Release logic: report false, then decide tap or long-press end from the shared timer.
		/// For example a press released after 0.3 seconds sends CustomButtonInput, while one held
		/// 0.8 seconds sends CustomLongPressStopInput.
		/// </summary>
		private Action<InputAction.CallbackContext> CanceledButton(HotkeyDefine hotkey, InputMode mode)
		{
			return delegate(InputAction.CallbackContext context)
			{
				this.CurInputMode = mode;
				OpManager.Instance.CustomHotkeyInput(hotkey, false);
				// A tap needs the key still marked pressed and the timer below 0.5; a null timer
				// fails this check.
				if (this.curPerformedBtn.Contains(hotkey))
				{
					float? num = this.elapsed_btn;
					float num2 = 0.5f;
					if (num.GetValueOrDefault() < num2 & num != null)
					{
						OpManager.Instance.CustomButtonInput(hotkey);
						// The key leaves curPerformedBtn only through this tap path.
						this.curPerformedBtn.Remove(hotkey);
						return;
					}
				}
				// Past the threshold the release ends the long press; curLongPress is cleared
				// here, before CanceledLongPressBtn runs.
				HotkeyDefine? hotkeyDefine = this.curLongPress;
				HotkeyDefine hotkeyDefine2 = hotkey;
				if (hotkeyDefine.GetValueOrDefault() == hotkeyDefine2 & hotkeyDefine != null)
				{
					float? num = this.elapsed_btn;
					float num2 = 0.5f;
					if (num.GetValueOrDefault() >= num2 & num != null)
					{
						OpManager.Instance.CustomLongPressStopInput(this.curLongPress.Value);
						this.curLongPress = default(HotkeyDefine?);
					}
				}
			};
		}

		/// <summary>
		/// Starts the shared timer at 0 for this key, taking it over from any other key being
		/// timed.
		/// </summary>
		private Action<InputAction.CallbackContext> PerformedLongPressBtn(HotkeyDefine hotkey)
		{
			return delegate(InputAction.CallbackContext context)
			{
				if (this.curLongPress == null || hotkey != this.curLongPress.Value)
				{
					this.curLongPress = new HotkeyDefine?(hotkey);
					this.elapsed_btn = new float?(0f);
					if (this.lastLongPress != null)
					{
						OpManager.Instance.CustomLongPressStopInput(this.lastLongPress.Value);
						this.lastLongPress = default(HotkeyDefine?);
					}
				}
			};
		}

		/// <summary>
		/// Stops timing only if this key still owns the long press.
		/// </summary>
		private Action<InputAction.CallbackContext> CanceledLongPressBtn(HotkeyDefine hotkey)
		{
			return delegate(InputAction.CallbackContext context)
			{
				if (this.curLongPress != null && this.curLongPress.Value == hotkey)
				{
					this.curLongPress = default(HotkeyDefine?);
					this.elapsed_btn = default(float?);
				}
			};
		}

		/// <summary>
		/// PerformedButton and CanceledButton are added before the long-press handlers so
		/// CanceledButton reads elapsed_btn before CanceledLongPressBtn can null it.
		/// </summary>
		private InputAction InitAsButton(InputAction input, HotkeyDefine hotkey, InputMode mode)
		{
			input.performed += this.PerformedButton(hotkey, mode);
			input.performed += this.PerformedLongPressBtn(hotkey);
			input.canceled += this.CanceledButton(hotkey, mode);
			input.canceled += this.CanceledLongPressBtn(hotkey);
			input.Enable();
			return input;
		}

		/// <summary>
		/// Assigned on every handled input, not only when the device changes.
		/// </summary>
		public InputMode CurInputMode
		{
			get
			{
				return this.curInputMode;
			}
			private set
			{
				// EventHub is notified only on an actual change, so repeated input from the same
				// device sends no events.
				if (this.curInputMode != value)
				{
					this.curInputMode = value;
					SingletonObj<EventHub>.I.NotifyInputModeChangeTo(this.curInputMode);
				}
				// Applied on every assignment, so the cursor shows only in keyboard mode even if
				// other code changes its visibility.
				Cursor.visible = (this.curInputMode == InputMode.Keyboard);
			}
		}

		/// <summary>
		/// Set once by Awake before Init runs.
		/// </summary>
		private bool inited;

		/// <summary>
		/// Bindings for keyboard actions; created in Init.
		/// </summary>
		private HotkeySet KeyboardSet;

		private HotkeySet GamepadSet;

		/// <summary>
		/// Keyboard actions; the gamepad set below holds their gamepad counterparts and the two
		/// sticks.
		/// </summary>
		private InputActionSet kb = new InputActionSet();

		private InputActionSet pad = new InputActionSet();

		/// <summary>
		/// The key whose long press last crossed 0.5 seconds in Update; a later different press
		/// sends it a stop and clears it.
		/// </summary>
		private HotkeyDefine? lastLongPress;

		/// <summary>
		/// The single key currently timed for a long press; a new press of another key replaces it.
		/// </summary>
		private HotkeyDefine? curLongPress;

		/// <summary>
		/// Seconds since the current timed press began, shared by every button and stick; null when
		/// nothing is timed.
		/// </summary>
		private float? elapsed_btn;

		/// <summary>
		/// Latest stick vector passed with persistent long-press input.
		/// </summary>
		private Vector2 longPressPs;

		/// <summary>
		/// Matches the 0.5f literal used for every tap and long-press comparison in this class.
		/// </summary>
		public const float longPressThreshold = 0.5f;

		/// <summary>
		/// Null until the first frame that has a mouse.
		/// </summary>
		private Vector2? lastFrameMousePos;

		/// <summary>
		/// Keys pressed and not yet resolved as taps.
		/// </summary>
		private HashSet<HotkeyDefine> curPerformedBtn = new HashSet<HotkeyDefine>();

		/// <summary>
		/// The stick whose flick peak is being tracked; null between pushes.
		/// </summary>
		private HotkeyDefine? curPerformedV2Btn;

		/// <summary>
		/// Largest per-axis stick reading at or above 0.2 during the current push.
		/// </summary>
		private Vector2? curPerformedV2Value;

		/// <summary>
		/// The stick whose direction has been sent for the current push; null when centred.
		/// </summary>
		private HotkeyDefine? curDirInput;

		/// <summary>
		/// Direction sent for the current push; stored but not read by this class.
		/// </summary>
		private InputDirection? curDir;

		/// <summary>
		/// Backing field for CurInputMode; write through the property so changes are broadcast.
		/// </summary>
		private InputMode curInputMode;
	}
}
