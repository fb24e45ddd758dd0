using System;
using UnityEngine;

/// <summary>
/// Selection highlight of a UI element: shows a sign object and tells listeners whenever the
/// highlight is switched. One per GameObject, added on first use through Get.
/// </summary>
public class Highlightable : MonoBehaviour
{
    private GameObject signObj;
    private Action<bool> listeners;

    public bool IsHighlight { get; private set; }

    /// <summary>
    /// The Highlightable on the component's GameObject, added when there is none yet.
    /// </summary>
    public static Highlightable Get(Component c)
    {
        var h = c.GetComponent<Highlightable>();
        if (h == null)
        {
            h = c.gameObject.AddComponent<Highlightable>();
        }
        return h;
    }

    /// <summary>
    /// The sign object is shown only while highlighted, starting from the current state.
    /// </summary>
    public Highlightable SetSignObj(GameObject obj)
    {
        signObj = obj;
        if (signObj != null)
        {
            signObj.SetActive(IsHighlight);
        }
        return this;
    }

    public Highlightable AddListener(Action<bool> listener)
    {
        listeners += listener;
        return this;
    }

    /// <summary>
    /// Applies the state every call, even when it did not change, so sign objects switched by
    /// other code are put right again.
    /// </summary>
    public void UpdateHighlight(bool on)
    {
        IsHighlight = on;
        if (signObj != null)
        {
            signObj.SetActive(on);
        }
        listeners?.Invoke(on);
    }
}
