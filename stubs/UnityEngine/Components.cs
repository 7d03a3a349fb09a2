// Stands in for Unity's engine, its UI and TextMesh Pro's text: components that keep their data and draw nothing.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public sealed class MeshRenderer : Component
    {
        public Material sharedMaterial;
        private bool ownMaterial;

        /// <summary>The renderer's own copy, made on first read; it becomes the shared material too.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
        }
    }

    public sealed class TrailRenderer : Component
    {
        /// <summary>
        /// Empty here; Unity's TrailRenderer.Clear removes the trail's points.
        /// </summary>
        public void Clear() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount = 1f;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }
}

namespace UnityEngine.EventSystems
{
    using System.Linq;

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => Engine.Live<EventSystem>().FirstOrDefault(e => e.enabled);

        /// <summary>
        /// Always false, so no pointer ever counts as over the UI; Unity answers true when the
        /// pointer is over a UI element.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
