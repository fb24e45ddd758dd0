/*
 * Sets up explicit keyboard or gamepad navigation along a row or column of buttons, and measures
 * text size. The public overloads walk the array and give each element its neighbours; they link
 * the first and last elements only when loop is true. The private overloads build an explicit
 * Navigation for one element.
 */
using UnityEngine;
using UnityEngine.UI;
using Dradavio;
public static class UIUtils {
    public static void SetButtonLinearNavigation(Navigation.Mode mode, bool loop, params Button[] btns) {
        // With fewer than two elements, navigation is left unchanged.
        if (btns == null || btns.Length < 2) { return; }
        int len = btns.Length;
        for (int i = 0; i < len; i++) {
            var cur = btns[i];
            // Indices wrap around. Example: with 3 buttons, index 0 gets pre 2 and after 1, and
            // pre is dropped unless loop is set.
            var pre = btns[(i - 1 + len) % len];
            var after = btns[(i + 1) % len];
            if (i == 0) {
                SetButtonLinearNavigation(cur, mode, loop ? pre : null, after);
            } else if (i == btns.Length - 1) {
                // When loop is false, the last button has no link onward.
                SetButtonLinearNavigation(cur, mode, pre, loop ? after : null);
            } else {
                SetButtonLinearNavigation(cur, mode, pre, after);
            }

        }
    }

    public static void SetButtonLinearNavigation(Navigation.Mode mode, bool loop, params INavigation[] btns) {
        if (btns == null || btns.Length < 2) { return; }
        int len = btns.Length;
        for (int i = 0; i < len; i++) {
            var cur = btns[i];
            var pre = btns[(i - 1 + len) % len];
            var after = btns[(i + 1) % len];
            if (i == 0) {
                SetButtonLinearNavigation(cur, mode, loop ? pre : null, after);
            } else if (i == btns.Length - 1) {
                SetButtonLinearNavigation(cur, mode, pre, loop ? after : null);
            } else {
                SetButtonLinearNavigation(cur, mode, pre, after);
            }

        }

    }

    static void SetButtonLinearNavigation(INavigation btn, Navigation.Mode mode, INavigation pre, INavigation after) {
        // Modes other than Vertical or Horizontal give an Explicit navigation with every direction
        // empty.
        Navigation nav = new Navigation() { mode = Navigation.Mode.Explicit };
        if (mode == Navigation.Mode.Vertical) {
            // Neighbours that are not Selectable become null links.
            nav.selectOnUp = pre as Selectable;
            nav.selectOnDown = after as Selectable;
        } else if (mode == Navigation.Mode.Horizontal) {
            nav.selectOnLeft = pre as Selectable;
            nav.selectOnRight = after as Selectable;
        }

        btn.Navigation = nav;
    }

    static void SetButtonLinearNavigation(Button btn, Navigation.Mode mode, Button pre, Button after) {
        Navigation nav = new Navigation() { mode = Navigation.Mode.Explicit };
        if (mode == Navigation.Mode.Vertical) {
            nav.selectOnUp = pre;
            nav.selectOnDown = after;
        } else if (mode == Navigation.Mode.Horizontal) {
            nav.selectOnLeft = pre;
            nav.selectOnRight = after;
        }

        btn.navigation = nav;
    }


    public static (float x, float y) CalculateSizeOfText(this Text text, string content) {
        // Uses the text's current settings and rect size, so wrapping follows the present width;
        // returns the preferred width and height for content.
        var settings = text.GetGenerationSettings(text.rectTransform.rect.size);
        var generator = new TextGenerator();
        float width = generator.GetPreferredWidth(content, settings);
        float height = generator.GetPreferredHeight(content, settings);
        return (width, height);
    }

}
