/*
 * Puts a faction's banner prefab under this object, passes that faction's banner data to the
 * BannerGenerator inside it, and each frame bobs the view while selected and turns the object to
 * face the camera horizontally. SetFactionId swaps the child view through SetView, which also
 * picks up the new view's generator before Init is called on it.
 */
using UnityEngine;
namespace Banner
{
    public sealed class BannerController : MonoBehaviour
    {
        [SerializeField]
        private BannerSettings settings;
        [SerializeField]
        private GameObject viewObject;
        [SerializeField]
        private BannerGenerator generator;
        [SerializeField]
        private bool selected = false;
        [SerializeField]
        private Vector3 animationVector = Vector3.up;
        /// <summary>
        /// Update divides the timer by this to get the phase, so one full sine wave of the bob
        /// spans this many seconds.
        /// </summary>
        [SerializeField]
        private float selectionAniumationTime = 0.7f;
        /// <summary>
        /// Counts down what is left of the current bob cycle; zero means the view is at rest.
        /// </summary>
        private float selectionTimer = 0;
        private Transform objectTransform;
        private Transform targetCameraTransform;
        public void SetFactionId(int factionId)
        {
            if(settings == null)
            {
                return;
            }
            // A negative id removes the current view, and SetView leaves the generator unset.
            if(factionId < 0)
            {
                SetView(null);
                return;
            }
            GameObject prefab = settings.Prefabs[factionId];
            SetView(prefab);
            generator?.Init(settings.GetFactionData(factionId));
        }
        private void SetView(GameObject prefab)
        {
            // A matching prefab name keeps the existing instance, so repeated calls for one
            // faction do not rebuild the view; null on both sides also counts as a match.
            if(viewObject?.name == prefab?.name)
            {
                return;
            }
            Destroy(viewObject);
            viewObject = null;
            // The generator belonged to the old view, so it is cleared here and looked up again in
            // the new instance below.
            generator = null;
            if(prefab == null)
            {
                return;
            }
            viewObject = Instantiate(prefab, transform);
            viewObject.transform.localScale = Vector3.one;
            viewObject.transform.localPosition = Vector3.zero;
            viewObject.name = prefab.name;
            generator = viewObject.GetComponentInChildren<BannerGenerator>();
        }
        public void Select(bool isSelected)
        {
            selected = isSelected;
        }
        private void OnEnable()
        {
            if(targetCameraTransform == null)
            {
                targetCameraTransform = FindActiveCamera();
            }
            objectTransform = transform;
            // objectTransform must be assigned before this call because Update rotates it; calling
            // Update here applies the pose right away instead of waiting a frame.
            Update();
        }
        private void Update()
        {
            if (selectionTimer > 0)
            {
                selectionTimer -= Time.deltaTime;
            }
            // When the countdown runs out, a selected banner starts a new cycle and an unselected
            // one stops at zero, so deselecting lets the current cycle finish first.
            if (selectionTimer <= 0)
            {
                if (selected)
                {
                    selectionTimer += selectionAniumationTime;
                } else
                {
                    selectionTimer = 0;
                }
            }
            const float fullCircle = Mathf.PI * 2;
            if(viewObject != null)
            {
                // With a 0.7 s cycle and 0.525 s left, the phase is 0.75 of a turn, sin is -1 and
                // the view sits at half of animationVector below its origin; at zero it is back at
                // the origin.
                viewObject.transform.localPosition = animationVector * (Mathf.Sin(selectionTimer / selectionAniumationTime * fullCircle) * 0.5f);
            }
            if(targetCameraTransform == null)
            {
                return;
            }
            // The camera's forward with its height removed, so the banner only turns around the
            // vertical axis and stays upright.
            Vector3 flatCameraVector = targetCameraTransform.rotation * Vector3.forward;
            flatCameraVector.y = 0;
            flatCameraVector.Normalize();
            objectTransform.rotation = Quaternion.LookRotation(flatCameraVector, Vector3.up);
        }
        private Transform FindActiveCamera()
        {
            if(Camera.main != null)
            {
                return Camera.main.transform;
            }
            // Without a main camera, the first active, enabled perspective camera is used; a null
            // result makes Update skip the turning.
            var allCameras = Camera.allCameras;
            foreach(Camera camera in  allCameras)
            {
                if(camera.isActiveAndEnabled && !camera.orthographic)
                {
                    return camera.transform;
                }
            }
            return null;
        }
    }
}
