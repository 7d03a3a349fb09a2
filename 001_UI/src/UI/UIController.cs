/*
 * Keeps one current screen and switches it by presenter type. Show looks up the screen for the
 * presenter's static type and, on first use, creates it from the first matching prefab entry and
 * caches it. It then hides the current screen and shows the new one. Entries match by full type
 * name, which the editor writes from each prefab's IScreen component. Messages go only to the
 * current screen.
 */
namespace UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    
    [CreateAssetMenu(fileName = "ui settings", menuName = "Settings/UI settings")]
    public sealed class UIController : ScriptableObject
    {
        [field: NonSerialized]
        public IScreen CurrentScreen { get; private set; }
        
        [SerializeField] private ScreenReference[] screens;
    
        private readonly Dictionary<Type, IScreen> loadedScreens = new();
        
        public void Show<T>(T presenter) where T : class
        {
            // The lookup happens before hiding. If no screen matches, the current one is still
            // hidden and CurrentScreen becomes null. Showing the same type again hides and reshows
            // the same instance.
            var nextScreen  = GetScreen<T>();
    
            CurrentScreen?.Hide();
    
            CurrentScreen = nextScreen;
    
            CurrentScreen?.Show(presenter);
        }
    
        public void Hide<T>()
        {
            // The type argument is unused, so whatever screen is current is hidden.
            CurrentScreen?.Hide();
    
            CurrentScreen = null;
        }
    
        public void HideAll() => Hide<object>();
    
        /// <summary>
        /// Returns false when no screen is current or it does not handle T; otherwise returns the
        /// handler's own result.
        /// </summary>
        public bool SendMessage<T>(T message) => CurrentScreen is IMessageHandler<T> handler && handler.SendMessage(message);
    
        private IScreen GetScreen<T>() where T : class
        {
            return loadedScreens.TryGetValue(typeof(T), out var screen) ? 
                    screen : 
                    CreateScreen<T>();
        }
    
        private IScreen CreateScreen<T>() where T : class
        {
            if (screens == null)
            {
                return null;
            }
            
            // The key is T as seen at the call site, so a presenter passed as its base type
            // matches the base type's screen.
            var screenReference = screens.FirstOrDefault(screenReference => screenReference.SupportType(typeof(T)));
            
            if (screenReference == null)
            {
                // A failed match is not cached, so the search runs again on the next call.
                return null;
            }
            
            var screenGameObject = Instantiate(screenReference.GetPrefab());
            // The screen is kept across scene loads, so cached screens stay usable after a scene
            // change.
            DontDestroyOnLoad(screenGameObject);
            
            var screen = screenGameObject.GetComponent<IScreen>();
            
            loadedScreens.Add(typeof(T), screen);
            
            return screen;
        }
    
        private void OnValidate()
        {
            FixTypes();
        }
    
        [ContextMenu("Fix types")]
        private void FixTypes()
        {
            foreach (var screenReference in screens)
            {
                screenReference?.FixType();
            }
        }
        
        [Serializable]
        private sealed class ScreenReference
        {
            [SerializeField] [HideInInspector] private string screenId;
            [SerializeField] private LazyLoadReference<GameObject> screenReference;
            [SerializeField] private bool canBeCached = true;
    
            internal bool CanBeCached => canBeCached;
            
            internal bool SupportType(Type type) => type.FullName == screenId;
            /// <summary>
            /// An entry with no asset, or whose asset carries no IScreen component, gets no id.
            /// </summary>
            internal void FixType() => screenId = screenReference.asset == null ? null : screenReference.asset.GetComponent<IScreen>()?.PresenterType.FullName;
    
            internal GameObject GetPrefab() => screenReference.asset;
        }
    }
}
