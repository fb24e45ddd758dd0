/*
 * Turns the player's keyboard, mouse or vector input into a movement vector and sends move, stop,
 * attack and roll requests through the event hub. Hotkey booleans and vector input update move and
 * continueMove as they arrive. When mouse movement is on in keyboard mode, Update recomputes both
 * from the mouse each frame. Each fixed step then either sends the vector as a direction input or
 * sends a stop. Regist and UnRegist connect and disconnect the handlers, and LevelTransState
 * blocks player movement during level transitions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace Dradavio
{
    /// <summary>
    /// 玩家角色，输入模拟，根据外部按键状态，取得真正的输入，转换成 MoveInput/DirInput
    /// </summary>
    public class PlayerController : MonoBehaviour, IFixedUpdate
    {
        /// <summary>
        /// Set to the last instance that ran Awake.
        /// </summary>
        public static PlayerController Instance;

        Transform trans;

        ActorObj ao;

        public static bool Enabled = true;

        /// <summary>
        /// Regist relies on ao, so Awake must run before Regist is called.
        /// </summary>
        void Awake()
        {
            Instance = this;
            trans = transform;
            ao = GetComponent<ActorObj>();

        }

        void Update()
        {
            UpdateMoveByMouse();
        }

        /// <summary>
        /// Binds the hub events directly to ao's methods; calling Regist twice without UnRegist
        /// subscribes every handler twice.
        /// </summary>
        public void Regist()
        {
            SingletonObj<EventHub>.I.OnStartMove += StartMove;
            SingletonObj<EventHub>.I.OnStopMove += ao.StopMove;
            SingletonObj<EventHub>.I.OnNormalAttack += ao.NormalAttack;
            SingletonObj<EventHub>.I.OnSpecialAttack += ao.OnSpecialAttack;
            SingletonObj<EventHub>.I.OnDodgeRoll += ao.DodgeRoll;
            OpManager.Instance.OnCustomInputV2 += OnCustomInput;
            OpManager.Instance.OnCustomInputBool += OnCustomInputBool;
            UIExt.RegFixedUpdate(this);
        }

        /// <summary>
        /// Also clears the held-key state and the movement vector, so nothing carries over to the
        /// next Regist.
        /// </summary>
        public void UnRegist()
        {
            SingletonObj<EventHub>.I.OnStartMove -= StartMove;    
            SingletonObj<EventHub>.I.OnStopMove -= ao.StopMove;
            SingletonObj<EventHub>.I.OnNormalAttack -= ao.NormalAttack;
            SingletonObj<EventHub>.I.OnSpecialAttack -= ao.OnSpecialAttack;
            SingletonObj<EventHub>.I.OnDodgeRoll -= ao.DodgeRoll;
           
            OpManager.Instance.OnCustomInputV2 -= OnCustomInput;
            OpManager.Instance.OnCustomInputBool -= OnCustomInputBool;
            UIExt.RegFixedUpdate(this, false);

            move = Vector2.zero;
            continueMove = false;
            move_up = false;
            move_down = false;
            move_left = false;
            move_right = false;
            last_up = false;
            last_right = false;
        }

        #region Hotkey操作输入
        bool move_up = false;
        bool move_down = false;
        bool move_left = false;
        bool move_right = false;
        /// <summary>
        /// last_up and last_right record which of two opposing keys was pressed most recently, to
        /// settle the conflict when both are held.
        /// </summary>
        bool last_up = false;
        bool last_right = false;

        Vector2 move = Vector2.zero;
        bool continueMove = false;
        private void OnCustomInputBool(HotkeyDefine hotkey, bool b)
        {
            switch (hotkey)
            {
                case HotkeyDefine.MoveUp:
                    move_up = b;
                    if (b) last_up = true;
                    break;
                case HotkeyDefine.MoveDown:
                    move_down = b;
                    if (b) last_up = false;
                    break;
                case HotkeyDefine.MoveLeft:
                    move_left = b;
                    if (b) last_right = false;
                    break;
                case HotkeyDefine.MoveRight:
                    move_right = b;
                    if (b) last_right = true;
                    break;
            }
            UpdateMoveInput();
        }

        /// <summary>
        /// Move points from the player toward the cursor in world space, and a cursor less than one
        /// unit away counts as no movement. With no mouse device, movement stops.
        /// </summary>
        void UpdateMoveByMouse()
        {
            if (GameData.GetData().MouseMove == false)
                return;
            if(CustomInputManager.Instance.CurInputMode != InputMode.Keyboard)
                return;

            if (Mouse.current == null)
            {
                move = Vector2.zero;
            }
            else
            {
                Vector2 mousePos = Mouse.current.position.ReadValue();
                // The Vector2 cast drops z, so only the planar offset counts.
                Vector2 dir = (Vector2)(Camera.main.ScreenToWorldPoint(mousePos) - this.transform.position);
                if (dir.sqrMagnitude < 1f)
                {
                    move = Vector2.zero;
                }
                else
                {
                    move = dir.normalized;
                }
            }
            continueMove = (move != Vector2.zero);
        }

        /// <summary>
        /// Skipped when the mouse drives movement, so key events don't fight UpdateMoveByMouse.
        /// Each axis is solved on its own: holding up and down after pressing down last gives y =
        /// -1. Diagonals yield (1, 1) and are not normalized.
        /// </summary>
        void UpdateMoveInput()
        {
            if (GameData.GetData().MouseMove && CustomInputManager.Instance.CurInputMode == InputMode.Keyboard)
                return;
            if (move_up && move_down)
            {
                move = new Vector2(move.x, (last_up ? 1 : -1));
            }
            else if (move_up || move_down)
            {
                move = new Vector2(move.x, (move_up ? 1 : -1));
            }
            else
            {
                move = new Vector2(move.x, 0);
            }

            if (move_left && move_right)
            {
                move = new Vector2(((last_right ? 1 : -1)), move.y);
            }
            else if (move_left || move_right)
            {
                move = new Vector2((move_right ? 1 : -1), move.y);
            }
            else
            {
                move = new Vector2(0, move.y);
            }
            continueMove = (move != Vector2.zero);
        }

        void OnDestroy()
        {

        }

        /// <summary>
        /// While idle, this sends a stop request on every fixed step, not only once.
        /// </summary>
        public void OnFixedUpdate()
        {
            if (continueMove)
            {
                MoveInput(move.x, move.y);
            }
            else
            {
                StopMoveInput();
            }
        }


        void DirInput(float h, float v)
        {
            Vector2 dir = new Vector2(h, v);
            SingletonObj<EventHub>.I.NotifyDirInput(trans.position, dir);
        }

        /// <summary>
        /// Vector input arrives under the MoveUp hotkey only and replaces move as a whole; other
        /// hotkeys are ignored.
        /// </summary>
        private void OnCustomInput(HotkeyDefine hotkey, Vector2 v2)
        {
            switch (hotkey)
            {
                case HotkeyDefine.MoveUp:
                    move = v2;
                    continueMove = (move != Vector2.zero);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Dropped while the static Enabled flag is false.
        /// </summary>
        public void MoveInput(float x, float y)
        {
            if (!Enabled) return;
            DirInput(x, y);
        }

        /// <summary>
        /// Ignored during a level transition; otherwise wraps the caller's callbacks so each
        /// progress point and the completion point are also announced on the hub.
        /// </summary>
        void StartMove(List<Vector2> pts,Action<Vector2> moving=null,Action<Vector2> end=null)
        {
            if (!CanMoveByPLayer)
            {
                return;
            }

            ao.Move(pts, p1 =>
            {
                moving?.Invoke(p1);
                SingletonObj<EventHub>.I.NotifyMoving(p1);
            },p2 =>
            {
                end?.Invoke(p2);
                SingletonObj<EventHub>.I.NotifyCompleteMove(p2);
            });
        }

        public void NormalAttackInput()
        {
            SingletonObj<EventHub>.I.NotifyNormalAttackInput(ao.Actor);
        }

        public void SpecialAttackInput()
        {
            SingletonObj<EventHub>.I.NotifySpecialAttackInput(ao.Actor);
        }

        /// <summary>
        /// 滚动输入
        /// </summary>
        public void DodgeRollInput()
        {
            SingletonObj<EventHub>.I.NotifyDodgeRollInput(ao.Actor);
        }

        /// <summary>
        /// Gated by CanMoveByPLayer, not by Enabled.
        /// </summary>
        public void StopMoveInput()
        {
            if(!CanMoveByPLayer)
            {
                return;
            }

            SingletonObj<EventHub>.I.NotifyStopMove(null);
        }

        public void Interact()
        {
            SingletonObj<EventHub>.I.NotifyInteract();
        }

        bool CanMoveByPLayer = true;
        /// <summary>
        /// 转场状态(不能用专门方法，如移动方法等，需要用此来统一)
        /// </summary>
        public void LevelTransState(bool enter)
        {
            // Entering a transition blocks player move and stop requests and sets
            // Camera2D.NotFollowPlayer to match; leaving restores both.
            CanMoveByPLayer = !enter;
            Camera2D.NotFollowPlayer = enter;
        }
    }
}
