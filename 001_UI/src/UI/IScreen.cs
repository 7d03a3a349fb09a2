/*
 * Contract UIController uses to match a screen to a presenter type and switch it.
 */
namespace UI
{
    using System;
    
    public interface IScreen
    {
        public Type PresenterType { get; }
        public void Show(object screenPresenter);
        public void Hide();
    }
}
