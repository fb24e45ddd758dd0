/*
 * Extension methods that fetch a component's Highlightable through Highlightable.Get, set its sign
 * object or add a listener, and return it.
 */
using System;
using UnityEngine;

public static class HighlightableExt
{
    public static Highlightable SetHighlightSignObj(this Component c, GameObject signObj)
    {
        return Highlightable.Get(c).SetSignObj(signObj);
    }

    public static Highlightable AddHighlightListener(this Component c, Action<bool> listener)
    {
        return Highlightable.Get(c).AddListener(listener);
    }
}
