/*
 * Base for screens that switch their GameObject on when shown and off when hidden, passing the
 * presenter to the subclass in between.
 */
namespace UI
{
    using UnityEngine;
    public abstract class AnimatedBaseScreen<T> : MonoBehaviour, IScreen where T : class
    {
        protected T Presenter;
    
        public abstract void OnShow(T presenter);
                
        public System.Type PresenterType
        {
            get
            {
                return typeof(T);
            }
        }
        
        public virtual void OnHide()
        {
        }
        
        public void Show(object screenPresenter)
        {
            gameObject.SetActive(true);
            
            // A presenter of any other type becomes null here, and OnShow still runs.
            Presenter = screenPresenter as T;
            
            OnShow(Presenter);
        }
        
        public void Hide()
        {
            OnHide();
            
            Presenter = null;
            
            gameObject.SetActive(false);
        }
    }
}
