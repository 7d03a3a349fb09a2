/*
 * Base for screens that leave their GameObject's active state unchanged, casting the presenter to
 * T and leaving show and hide work to the subclass.
 */
namespace UI
{
    using System;
    using UnityEngine;
    
    public abstract class BaseScreen<T> : MonoBehaviour, IScreen where T : class
    {
        protected T Presenter;
        public abstract void OnShow(T model);
        public abstract void OnHide();
    
        public Type PresenterType
        {
            get
            {
               return typeof(T);
            }
        }
        
        public void Show(object screenModel)
        {
            Presenter = screenModel as T;
            
            OnShow(Presenter);
        }
        
        public void Hide()
        {
            // Presenter is cleared only after OnHide, so the subclass can still use it there.
            OnHide();
            
            Presenter = null;
        }
    }
}
