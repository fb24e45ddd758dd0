/*
 * Base class for UI components that subscribes to language changes in Awake and unsubscribes in
 * OnDestroy, so overrides of either must call the base. On a language change, only components
 * active in the hierarchy run TranslatableTextContentDisplay, which subclasses override to refresh
 * their text.
 */
using UnityEngine;

namespace Dradavio
{
    public class UIContent : MonoBehaviour
    {
        protected virtual void Awake()
        {
            SingletonObj<EventHub>.I.OnSetLanguage += OnSetLanguage;
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void FixedUpdate()
        {
        }

        protected virtual void LateUpdate()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnSetLanguage -= OnSetLanguage;
        }

        protected void OnSetLanguage(GameLanguage language)
        {
            if (!gameObject.activeInHierarchy)
                return;
            TranslatableTextContentDisplay();
        }

        protected virtual void TranslatableTextContentDisplay()
        {
        }
    }
}
