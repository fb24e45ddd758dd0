/*
 * Moves a 2D camera to its target every LateUpdate, keeping the camera's z and clamping to the
 * current map's CameraArea, and raises OnMove only when the position really changes. It also sets
 * the viewport to the screen shape: it adds side bars past the max ratio and top and bottom bars
 * below the standard ratio, with a fixed orthographic size.
 */
using System;
using UnityEngine;

namespace Dradavio
{
    public class Camera2D : MonoBehaviour
    {
        public float DampTime = 0.03f;
        private Vector3 velocity = Vector3.zero;

        private Transform target;
        public Transform Target
        {
            get { return target; }
            // A null value is ignored, so the old target stays; a new target snaps the camera to
            // it at once.
            set
            {
                if (value != null)
                {
                    target = value;
                    SetPos();
                }
            }
        }

        private Camera m_camera;
        public Camera Camera
        {
            get
            {
                if (m_camera == null)
                {
                    m_camera = GetComponent<Camera>();
                }

                return m_camera;
            }
            private set { m_camera = value; }
        }

        /// <summary>
        /// Static hooks shared by whichever instance last ran Awake.
        /// </summary>
        public static Action OnMove;
        public static Camera2D Instance;
        public static bool NotFollowPlayer;

        public const float screenWidth = 30;
        public const float screenHeight = 16.875f;
        public const float standardRatio = 1.7777778f; //参考比例
        private const float maxRatio = 2.3333333f;     //最大比例
        private const float minRatio = 1.3333334f;     //最小比例

        private void Awake()
        {
            Instance = this;
            EventHub.I.OnScreenResolutionChanged += SetCamera;
            SetCamera();
        }

        private void OnDestroy()
        {
            EventHub.I.OnScreenResolutionChanged -= SetCamera;
        }

        //摄像机位置更新
        public void UpdatePos()
        {
            // SetPos skips this flag, so a manual set still moves the camera when following is
            // off.
            if (NotFollowPlayer) return;
            if (target == null) return;

            Vector3 pos = CalcCameraPos();

            if (transform.position != pos)
            {
                transform.position = pos;
                OnMove?.Invoke();
            }
        }

        public void SetPos()
        {
            if (target == null) return;

            Vector3 pos = CalcCameraPos();

            if (transform.position != pos)
            {
                transform.position = pos;
                OnMove?.Invoke();
            }
        }

        private void SetCamera()
        {
            float ratio = (float) Screen.width / Screen.height;

            // Side bars: at 2560x1080 the ratio is about 2.370, so the width is 2.3333/2.370 ≈
            // 0.984, centred at x ≈ 0.008.
            if (ratio > maxRatio)
            {
                float width = maxRatio / ratio;
                Camera.rect = new Rect((1 - width) / 2, 0, width, 1);
                Camera.orthographicSize = screenHeight / 2;
                return;
            }

            // Top and bottom bars: at 4:3 the ratio is 1.333, so the height is 0.75, starting at y
            // = 0.125.
            if (ratio < standardRatio)
            {
                float height = ratio / standardRatio;
                Camera.rect = new Rect(0, (1 - height) / 2, 1, height);
                Camera.orthographicSize = screenHeight / 2;
                return;
            }

            Camera.rect = new Rect(0, 0, 1, 1);
            // All three branches use the same half height (8.4375), so vertical view size never
            // changes.
            Camera.orthographicSize = screenHeight / 2;
        }

        //计算摄像机位置
        private Vector3 CalcCameraPos()
        {
            Vector3 targetPos = target.position;
            Vector3 pos = new Vector3(targetPos.x, targetPos.y, transform.position.z);
            if (MapSceneManager.CurMapScene != null)
            {
                Rect mapRect = MapSceneManager.CurMapScene.CameraArea;
                // The scene's CameraArea is applied through Clamp only when a map scene exists.
                pos = pos.Clamp(mapRect);
            }

            return pos;
        }

        private void LateUpdate()
        {
            UpdatePos();
        }
    }
}
