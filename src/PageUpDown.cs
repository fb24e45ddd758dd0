/*
 * Steps through a fixed array and reports each newly chosen item to a callback. The constructor
 * already fires the callback once for the default item, and Array.IndexOf finds the position, so
 * the first duplicate wins.
 */
using System;

namespace Dradavio
{
    public class PageUpDown<T>
    {
        T[] ContentArr;
        T CurrentContent;
        bool Loop;
        int Index;
        Action<T> SetCurrentContentHandler;

        public PageUpDown(T[] arr, Action<T> onSetCurrent, bool loop, T defaultContent)
        {
            ContentArr = arr;
            Loop = loop;
            SetCurrentContentHandler = onSetCurrent;
            SetCurrentContent(defaultContent);
        }

        void SetCurrentContent(T c)
        {
            CurrentContent = c;
            Index = Array.IndexOf(ContentArr, CurrentContent);
            SetCurrentContentHandler?.Invoke(CurrentContent);
        }

        public void PageUp()
        {
            if (!Loop && Index == ContentArr.Length - 1)
                return;

            SetCurrentContent(ContentArr[(Index + 1) % ContentArr.Length]);
        }

        public void PageDown()
        {
            if (!Loop && Index == 0)
                return;

            // Adding Length - 1 instead of subtracting 1 keeps the modulo non-negative. With four
            // items, PageDown from index 0 goes to 3 when looping and does nothing otherwise.
            SetCurrentContent(ContentArr[(Index + (ContentArr.Length - 1)) % ContentArr.Length]);
        }
    }
}
