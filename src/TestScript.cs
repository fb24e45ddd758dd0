/*
 * A debug GUI that scatters a typed number of fire sprites inside a 2D collider's bounds. Awake
 * gathers the SpriteRenderers under ModelTrans as templates. Each press of the fire button clears
 * FireTrans, then clones randomly chosen templates at random positions inset from the bounds.
 */
using UnityEngine;
using Swift;
using System;
using UnityEngine.UIElements;

namespace Dradavio
{
    //测试脚本类
    public class TestScript : MonoBehaviour
    {
        private string cs = "";

        public Transform FireTrans;
        public Transform ModelTrans;
        public Collider2D Collider2D;
        SRandom Srand;
        SpriteRenderer[] Fires;
        void Awake()
        {
            Srand = new SRandom();
            Fires = ModelTrans.GetComponentsInChildren<SpriteRenderer>();
        }


        void OnGUI()
        {
            // The field accepts at most 15 characters, and a non-integer entry makes the button do
            // nothing.
            cs = GUILayout.TextField(cs, 15, "textfield" );
            if (GUILayout.Button("fire", new GUILayoutOption[] { }))
            {
                int c = 0;
                if (!int.TryParse(cs, out c))
                {
                    return;
                }
                FireTrans.DestroyAllChildren();
                Vector3 min = Collider2D.bounds.min;
                Vector3 max = Collider2D.bounds.max;
                for (int i = 0; i < c; i++)
                {
                    // Templates are chosen with the SRandom, while positions come from
                    // UnityEngine.Random.
                    SpriteRenderer sr = Fires.GetRandomOne(Srand);
                    Rect rect = sr.sprite.rect;
                    // Half the sprite rect's width and height, divided by 32, insets the range on
                    // each side, e.g. a 64 by 32 rect insets x by 1 and y by 0.5.
                    Vector3 minOffset = min + new Vector3(rect.width / 2 / 32, rect.height / 2 / 32);
                    Vector3 maxOffset = max - new Vector3(rect.width / 2 / 32, rect.height / 2 / 32);
                    float x = UnityEngine.Random.Range(minOffset.x, maxOffset.x);
                    float y = UnityEngine.Random.Range(minOffset.y, maxOffset.y);
                    GameObject go = GameObject.Instantiate(sr.gameObject, FireTrans);
                    go.transform.position = new Vector3(x, y, 0);
                }

            }
            
        }

    }
}
