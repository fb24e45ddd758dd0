/*
 * Shows a sliding window of organ ids on the child OrganMark components. The mark at position i
 * shows ids[index + i], and marks past the end of the data are hidden.
 */
using System.Collections.Generic;

namespace Dradavio
{
    public class BackOrganMarkSet : UIContent
    {
        OrganMark[] OrganMarks;

        public const int MarkCount = 3;

        protected override void Awake()
        {
            base.Awake();
            // GetComponentsInChildren without arguments skips inactive objects, so only marks
            // active at Awake are used, in hierarchy order.
            OrganMarks = GetComponentsInChildren<OrganMark>();
        }

        public void ShowData(List<int> ids, int index)
        {
            for (int i = 0; i < OrganMarks.Length; i++)
            {
                var dataIndex = index + i;
                // Example: with three marks, five ids and index 3, ids[3] and ids[4] are shown and
                // the third mark is hidden.
                var hasData = dataIndex < ids.Count;
                var mark = OrganMarks[i];
                mark.gameObject.SetActive(hasData);
                if (hasData)
                    mark.Show(ids[dataIndex]);
            }
        }

        public void ShowData(int[] ids, int index)
        {
            for (int i = 0; i < OrganMarks.Length; i++)
            {
                var dataIndex = index + i;
                var hasData = dataIndex < ids.Length;
                var mark = OrganMarks[i];
                mark.gameObject.SetActive(hasData);
                if (hasData)
                    mark.Show(ids[dataIndex]);
            }
        }
    }
}
