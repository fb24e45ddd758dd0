/*
 * Extension helpers for Unity UI and scene objects: typed child lookup by path, child iteration
 * and destruction, color formatting, pointer-over-UI tests, scroll positioning, update
 * registration, and shortcuts that open shared tip and confirm windows through UIManager. The Get
 * overloads return results through out parameters so callers can fill fields in one call. The
 * raycast helpers build a PointerEventData at the current mouse position and ask each canvas's
 * GraphicRaycaster for hits. For world-space canvases they add sort-order checks against 2D
 * colliders under the pointer.
 */
using Dradavio;
using Swift;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public static class UIExt {
    /// <summary>
    /// Transform.Find returns null for a missing path, so a bad path throws here; a found object
    /// without a T gives a null component.
    /// </summary>
    public static void Get<T>(this MonoBehaviour mb, out T m, string path) where T : MonoBehaviour {
        m = mb.transform.Find(path).GetComponent<T>();
    }
    public static void Get<T>(this GameObject obj, out T m, string path) where T : MonoBehaviour {
        m = obj.transform.Find(path).GetComponent<T>();
    }
    public static void Get<T>(this Transform tr, out T m, string path) where T : MonoBehaviour {
        m = tr.Find(path).GetComponent<T>();
    }
    public static void Get(this MonoBehaviour mb, out GameObject m, string path) {
        m = mb.transform.Find(path).gameObject;
    }
    public static void Get(this GameObject obj, out GameObject m, string path) {
        m = obj.transform.Find(path).gameObject;
    }
    public static void Get(this Transform tr, out GameObject m, string path) {
        m = tr.Find(path).gameObject;
    }
    /// <summary>
    /// The Transform overloads pass Find's result straight through, so a missing path gives null
    /// instead of an exception.
    /// </summary>
    public static void Get(this MonoBehaviour mb, out Transform m, string path) {
        m = mb.transform.Find(path);
    }
    public static void Get(this GameObject obj, out Transform m, string path) {
        m = obj.transform.Find(path);
    }
    public static void Get(this Transform tr, out Transform m, string path) {
        m = tr.Find(path);
    }
    public static void DestroyAllChildren(this Transform tr, bool immediately = false, Func<Transform, bool> skipFilter = null) {
        // Walks from the last child down so the remaining indices stay valid when DestroyImmediate
        // removes children during the loop.
        for (int i = tr.childCount - 1; i >= 0; i--) {
            // Children for which skipFilter returns true are left in place.
            if (skipFilter != null && skipFilter(tr.GetChild(i))) {
                continue;
            }
            if (immediately) {
                GameObject.DestroyImmediate(tr.GetChild(i).gameObject);
            } else {
                // Destroy defers removal to the end of the frame, so childCount is unchanged right
                // after this call.
                GameObject.Destroy(tr.GetChild(i).gameObject);
            }

        }

    }
    public static void ForeachChild(this MonoBehaviour mb, Action<GameObject> act) {
        // The child count is read once, so children the callback adds are not visited, and
        // removing one shifts indices and can make GetChild go out of range.
        int n = mb.transform.childCount;
        for (int i = 0; i < n; i++) {
            Transform tr = mb.transform.GetChild(i);
            act(tr.gameObject);
        }
    }
    public static void ForeachChild(this Transform tr, Action<GameObject> act) {
        int n = tr.childCount;
        for (int i = 0; i < n; i++) {
            Transform tr_ = tr.GetChild(i);
            act(tr_.gameObject);
        }
    }
    public static string ToHexString(this Color c) {
        // Packs each channel, scaled to 0–255, into one RGBA value. Example: opaque red (1,0,0,1)
        // gives 0xFF0000FF and prints as #FF0000FF. The cast truncates, so 0.5 becomes 127.
        uint v = ((uint)(c.r * 255) << 24) + ((uint)(c.g * 255) << 16) + ((uint)(c.b * 255) << 8) + (uint)(c.a * 255);
        return $"#{v:X8}";
    }
    public static bool CheckGuiRaycastObjects(this MonoBehaviour mb) {
        // The EventSystem must be on this object or a parent; otherwise the check reports no UI
        // hit.
        EventSystem eventSystem = mb.GetComponentInParent<EventSystem>();
        if (eventSystem == null) {
            return false;
        }
        Scene scene = SceneManager.GetActiveScene();
        GameObject[] par_rootgos = scene.GetRootGameObjects();
        // Only active root objects that carry a Canvas are tested; nested canvases are not
        // visited.
        foreach (var go in par_rootgos) {
            Canvas c = go.GetComponent<Canvas>();
            if (!go.activeSelf) {
                continue;
            }
            if (c == null) {
                continue;
            }
            bool ret = false;
            switch (c.renderMode) {
                case RenderMode.ScreenSpaceOverlay:
                case RenderMode.ScreenSpaceCamera:
                    ret = CheckScreenCanvasRaycast(eventSystem, c);
                    break;
                case RenderMode.WorldSpace:
                    // A world-space canvas needs both a graphic hit and to be drawn in front of
                    // the 2D colliders under the pointer.
                    ret = CheckScreenCanvasRaycast(eventSystem, c) && CheckWorldSpaceCanvasRaycast(mb.gameObject, eventSystem, c);
                    break;
                default:
                    break;

            }
            // Returns on the first canvas that reports a hit.
            if (ret) {
                return true;
            }

        }
        return false;
    }
    private static bool CheckScreenCanvasRaycast(EventSystem eventSystem, Canvas c) {
        var gr = c.GetComponent<GraphicRaycaster>();
        // Uses the legacy Input mouse position for both the press and the current position.
        var points = new PointerEventData(eventSystem) {
            pressPosition = Input.mousePosition,
            position = Input.mousePosition
        };
        List<RaycastResult> results = new();
        gr.Raycast(points, results);
        return results.Count > 0;
    }
    private static bool CheckWorldSpaceCanvasRaycast(GameObject go, EventSystem eventSystem, Canvas c) {
        var gr = c.GetComponent<GraphicRaycaster>();
        var points = new PointerEventData(eventSystem) {
            pressPosition = Input.mousePosition,
            position = Input.mousePosition
        };
        List<RaycastResult> results = new();
        gr.Raycast(points, results);

        if (results.Count == 0) {
            return false;
        }
        // Casts a ray through the canvas camera from the mouse, or from the first touch when any
        // touch is present, and collects every 2D collider it crosses.
        var hitobjs = Physics2D.GetRayIntersectionAll(c.GetComponent<GraphicRaycaster>().eventCamera.ScreenPointToRay(Input.touchCount == 0 ? Input.mousePosition : Input.touches[0].position));
        // With no collider under the pointer, the UI hit stands.
        if (hitobjs.Length == 0) {
            return true;
        }

        int lid = c.sortingLayerID;
        int order = c.sortingOrder;
        foreach (var hit in hitobjs) {
            GameObject scenego = hit.collider.gameObject;
            Renderer renderer = scenego.GetComponent<Renderer>();
            if (renderer != null) {
                int sortlayer = renderer.sortingLayerID;
                int sortorder = renderer.sortingOrder;
                // A renderer with a higher sorting layer ID, or the same layer and a higher order,
                // counts as drawn above the canvas and cancels the UI hit. Example: canvas on
                // layer 0 order 5 and sprite on layer 0 order 6 gives false.
                if (sortlayer > lid || (sortlayer == lid && sortorder > order)) {
                    return false;
                }
            } else {
                // Colliders without a Renderer are compared by z: the check fails unless results
                // holds an entry matching the smaller-z predicate.
                if (!results.Contains(rc => rc.gameObject.transform.position.z < scenego.transform.position.z)) {
                    return false;
                }
            }
        }
        return true;
    }
    public static int GetListenerNumber(this UnityEventBase unityEvent) {
        // Reads UnityEventBase's private m_Calls field by reflection and then its Count property;
        // if the field is not found, GetValue is called on null and throws.
        object count = typeof(UnityEventBase).GetField("m_Calls", System.Reflection.BindingFlags.Instance |
            System.Reflection.BindingFlags.DeclaredOnly |
            System.Reflection.BindingFlags.NonPublic).GetValue(unityEvent);
        return (int)count.GetType().GetProperty("Count").GetValue(count);
    }
    public static void RegUpdate<T>(this T mb, bool b = true) where T : MonoBehaviour, IUpdate {
        // Forwards to GameDriver; AnimationBaseMachine passes true in Awake and false in
        // OnDestroy.
        GameDriver.I.RegUpdate(mb, b);
    }
    public static void RegFixedUpdate<T>(this T mb, bool b = true) where T : MonoBehaviour, IFixedUpdate {
        GameDriver.I.RegFixedUpdate(mb, b);
    }
    public static GameObject GetCurrentPointerObj() {
        // Returns null when no mouse device exists. This uses the Input System mouse, while the
        // raycast checks above read legacy Input.
        if (Mouse.current is null) { return null; }
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Mouse.current.position.ReadValue();
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        if (results.Count == 0) {
            return null;
        }
        // RaycastAll sorts its results, so the first entry is the topmost object under the
        // pointer.
        return results[0].gameObject;
    }
    /// <summary>
    /// Local units the content moves per unit of v in ManualScrollVertical.
    /// </summary>
    const float vscroll = 5;
    public static void ManualScrollVertical(this ScrollRect scroll, float v) {
        // Content that fits the viewport is not moved. Example: v = 2 shifts the content up by 10
        // units, with no clamping.
        if (!VerticalOverflow(scroll)) { return; }
        scroll.content.localPosition += new Vector3(0, vscroll * v, 0);
    }
    public static void MakeSureScrollShowContentVertical(this ScrollRect scroll, Transform trans, float spacing = 5f) {
        if (trans is not RectTransform rect) { return; }
        // Content y that puts the item's top edge spacing units below the viewport top, floored at
        // 0; the item's localPosition is taken as relative to the content.
        float topscrollv = -(rect.localPosition.y + rect.rect.yMax) - spacing;
        topscrollv = topscrollv.SetMin(0);
        // Content y that puts the item's bottom edge spacing units above the viewport bottom,
        // capped at the furthest scroll the content height allows.
        float bottomscrollv = -(rect.localPosition.y + rect.rect.yMin) - scroll.viewport.rect.height + spacing;
        bottomscrollv = bottomscrollv.SetMax(scroll.content.rect.height - scroll.viewport.rect.height);
        Vector3 localPosition = scroll.content.localPosition;
        // Example: an item at y -200 spanning yMin -50 to yMax 0, a viewport of 100 and spacing 5
        // give top 195 and bottom 155; content at y 0 is moved to 155.
        if (localPosition.y < bottomscrollv) {
            scroll.content.localPosition = new Vector3(localPosition.x, bottomscrollv, localPosition.z);
        } else if (localPosition.y > topscrollv) {
            scroll.content.localPosition = new Vector3(localPosition.x, topscrollv, localPosition.z);
        }
    }
    public static void MakeSureScrollShowContentVertical2(this ScrollRect scroll, Transform trans, float spacing) {
        // Variant for items nested one level deeper: bounds are computed against the item's
        // parent, and the change the parent's position needs is added to the content position.
        RectTransform parent = trans.parent as RectTransform;
        if (trans is not RectTransform rect) { return; }
        float topscrollv = -(rect.localPosition.y + rect.rect.yMax) - spacing;
        topscrollv = topscrollv.SetMin(0);
        float bottomscrollv = -(rect.localPosition.y + rect.rect.yMin) - scroll.viewport.rect.height + spacing;
        bottomscrollv = bottomscrollv.SetMax(parent.rect.height - scroll.viewport.rect.height);
        Vector3 localPosition = parent.localPosition;
        if (localPosition.y < bottomscrollv) {
            scroll.content.localPosition += new Vector3(localPosition.x, bottomscrollv, localPosition.z) - parent.localPosition;
        } else if (localPosition.y > topscrollv) {
            scroll.content.localPosition += new Vector3(localPosition.x, topscrollv, localPosition.z) - parent.localPosition;
        }
    }
    #region UI通用操作

    public static void ShowGeneralTip(this MonoBehaviour mono, string tip) {
        // Asks UIManager for the UIGeneralTip window on the Tip layer and shows the text; the mono
        // receiver is not used and only makes this callable as an extension.
        UIManager.Instance.ShowUIContent<UIGeneralTip>("UIGeneralTip", UILayerType.Tip).ShowUI(tip);
    }

    public static void ShowGeneralTip(this MonoBehaviour mono, string tip, System.Action action) {
        UIManager.Instance.ShowUIContent<UIGeneralTip>("UIGeneralTip", UILayerType.Tip).ShowUI(tip, action);
    }

    /// <summary>
    /// 通用的确认窗口
    /// </summary>
    /// <param name="mono"></param>
    /// <param name="content">显示文案</param>
    /// <param name="onConfirm"></param>
    /// <param name="onReturn"></param>
    public static void ShowGeneralConfirmReturn(this MonoBehaviour mono, string content, System.Action onConfirm, System.Action onReturn = null) {
        // The three confirm helpers share UIGeneralConfirmWindow on the General layer and differ
        // only in which show method they call.
        UIManager.Instance.ShowUIContent<UIGeneralConfirmWindow>("UIGeneralConfirmWindow", UILayerType.General).ShowUI(content, onConfirm, onReturn);
    }

    /// <summary>
    /// 只需显示确认的弹窗
    /// </summary>
    /// <param name="mono"></param>
    /// <param name="content"></param>
    /// <param name="onConfirm"></param>
    public static void ShowGeneralConfirm(this MonoBehaviour mono, string content, System.Action onConfirm = null) {
        UIManager.Instance.ShowUIContent<UIGeneralConfirmWindow>("UIGeneralConfirmWindow", UILayerType.General).ShowUIConfirm(content, onConfirm);
    }
    /// <summary>
    /// 只需显示返回
    /// </summary>
    /// <param name="mono"></param>
    /// <param name="content"></param>
    /// <param name="onReturn"></param>
    public static void ShowGeneralReturn(this MonoBehaviour mono, string content, System.Action onReturn) {
        UIManager.Instance.ShowUIContent<UIGeneralConfirmWindow>("UIGeneralConfirmWindow", UILayerType.General).ShowUIReturn(content, onReturn);
    }

    #endregion
    public static bool VerticalOverflow(this ScrollRect scroll) {
        // Equal heights count as not overflowing, so ManualScrollVertical leaves such content
        // alone.
        return scroll.content.rect.height > scroll.viewport.rect.height;
    }
}
