using System;
using System.Collections;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The full-screen transition played when entering and leaving a level. The battle waits for
    /// the callbacks: ShowCloseAni before a level starts, ShowOpenAni before the map is closed.
    /// </summary>
    public class LevelTransAni : MonoBehaviour
    {
        private static LevelTransAni _i;

        /// <summary>
        /// Created on first use from the transition prefab under MapSceneManager's LevelTransCanvas;
        /// if the prefab lacks this component it is added, and without a prefab a bare object does
        /// the timing alone.
        /// </summary>
        public static LevelTransAni I
        {
            get
            {
                if (_i == null)
                {
                    Transform parent = MapSceneManager.Instance != null ? MapSceneManager.Instance.LevelTransCanvas : null;
                    GameObject go = null;
                    try
                    {
                        go = AssetManager.LoadPrefab(AssetManager.GetLevelTransAniObjPath(), true, parent);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("level transition prefab not loaded: " + e.Message);
                    }
                    if (go == null)
                    {
                        go = new GameObject("LevelTransAni");
                        if (parent != null)
                        {
                            go.transform.SetParent(parent, false);
                        }
                    }
                    _i = go.GetComponent<LevelTransAni>();
                    if (_i == null)
                    {
                        _i = go.AddComponent<LevelTransAni>();
                    }
                }
                return _i;
            }
        }

        /// <summary>
        /// Seconds each transition takes, in real time, so a paused game still finishes it.
        /// </summary>
        [SerializeField] private float Duration = 0.5f;
        [SerializeField] private Animator Ani;

        private int running;

        private void Awake()
        {
            if (_i == null)
            {
                _i = this;
            }
            if (Ani == null)
            {
                Ani = GetComponentInChildren<Animator>();
            }
        }

        private void OnDestroy()
        {
            if (_i == this)
            {
                _i = null;
            }
        }

        public void ShowCloseAni(Action onEnd)
        {
            Play("close", onEnd);
        }

        public void ShowOpenAni(Action onEnd)
        {
            Play("open", onEnd);
        }

        private void Play(string state, Action onEnd)
        {
            gameObject.SetActive(true);
            if (Ani != null)
            {
                Ani.Play(state, 0, 0f);
            }
            StartCoroutine(WaitEnd(onEnd));
        }

        /// <summary>
        /// Overlapping transitions each call back after their own duration; the object hides once
        /// the last one is done.
        /// </summary>
        private IEnumerator WaitEnd(Action onEnd)
        {
            running++;
            yield return new WaitForSecondsRealtime(Duration);
            running--;
            onEnd?.Invoke();
            if (running == 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
