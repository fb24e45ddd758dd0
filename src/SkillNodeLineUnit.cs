/*
 * Draws a pooled UI line between two transforms. SetPosition stores the end points and draws the
 * line at once, and Update redraws it every frame, so the line follows ends that move. SetPosition
 * must be called before the first Update, because UpdateOnUI reads both ends.
 */
using UnityEngine;

namespace Dradavio
{
    public class SkillNodeLineUnit : SkillWorkshopUnit, IPoolItem
    {
        public class Pool : PrefabPool<SkillNodeLineUnit>
        {
            public Pool(Transform trans) : base(trans) { }
            protected override SkillNodeLineUnit CreateNewOne() => UIManager.Instance.LoadUIContent<SkillNodeLineUnit>("SkillNodeLineUnit", ParentTrans);
        }

        [SerializeField] private RectTransform Rect;
        private Transform transform0;
        private Transform transform1;

        protected override void Update()
        {
            base.Update();
            UpdateOnUI();
        }

        #region PoolItem

        public void OnGet()
        {
            gameObject.SetActive(true);
            // Scale is reset because a reused line may have been rescaled by its previous parent.
            Rect.transform.localScale = Vector3.one;
        }

        public void OnRelease()
        {
            gameObject.SetActive(false);
        }

        #endregion

        public void SetPosition(Transform trans0, Transform trans1)
        {
            transform0 = trans0;
            transform1 = trans1;
            UpdateOnUI();
        }

        public void UpdateOnUI()
        {
            // Keeps the current height and sets the width to the world-space distance times 32.
            // Example: ends at (0,0) and (0,2) give width 64, centred at (0,1) and rotated 90°,
            // the signed angle from +x to the end-to-end vector.
            float height = Rect.sizeDelta.y;
            Vector3 vec0 = transform0.position;
            Vector3 vec1 = transform1.position;
            Vector2 vec = vec1 - vec0;
            Rect.sizeDelta = new Vector2(vec.magnitude * 32f, height);

            transform.position = (vec1 + vec0) / 2;
            transform.rotation = Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.right, vec));
        }
    }
}
