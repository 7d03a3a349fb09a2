/*
 * Loading overlay that fades a canvas group in and out over set times and shows load progress as
 * an image fill. Either reference may be left unset, and the matching call then does nothing.
 */
namespace UI.Screen
{
    using System.Collections;
    using UnityEngine;
    using UI = UnityEngine.UI;
    
    public sealed class LoadingScreen : MonoBehaviour
    {
        [SerializeField] private UI.Image progressImage;
        [SerializeField] private CanvasGroup imageCanvasGroup;
        [SerializeField] private float showTime = 0.5f;
        [SerializeField] private float hideTime = 0.5f;
    
        public IEnumerator ShowFaded()
        {
            Progress(0f);
            
            var timer = showTime;
            
            while (timer > 0f)
            {
                timer -= Time.deltaTime;
                // Alpha rises from 0 toward 1. For example, with showTime 0.5, after 0.1 seconds
                // the timer is 0.4 and alpha is 0.2.
                var alpha = 1 - timer / showTime;
                SetAlpha(alpha);
                yield return null;
            }
            
            // The last frame can overshoot, so this sets exact full opacity. A showTime of zero or
            // less skips the loop and lands here at once.
            SetAlpha(1f);
        }
        
        public IEnumerator HideFaded()
        {
            var timer = hideTime;
            // The bar is shown full for the whole fade-out.
            Progress(1f);
            
            while (timer > 0f)
            {
                timer -= Time.deltaTime;
                SetAlpha(timer / hideTime);
                yield return null;
            }
            
            SetAlpha(0f);
        }
    
        public void Progress(float progress)
        {
            if (progressImage)
            {
                progressImage.fillAmount = progress;
            }
        }
    
        private void SetAlpha(float alpha)
        {
            if (imageCanvasGroup)
            {
                imageCanvasGroup.alpha = alpha;
            }
        }
    }
}
