/*
 * Keeps a camera rig inside a rectangle on the ground plane. This object's transform is the pivot:
 * Move and SetPosition change it, and it is clamped to borders on x and z. The child camera sits
 * at cameraOffset from the pivot. Every change goes through UpdatePosition, which clamps the
 * pivot, reapplies the fixed rotation and places both transforms.
 */
using UnityEngine;

public sealed class CameraController : MonoBehaviour {
    [SerializeField]
    private Camera controlCamera = null;
    [SerializeField]
    private Rect borders = new Rect(-5, -5, 10, 10);
    [SerializeField]
    private Vector3 cameraEulerAngles = new Vector3(45, 0, 0);

    private Vector3 cameraOffset = Vector3.back;
    private Vector3 position = Vector3.zero;

    public Vector3 CameraOffset { get => cameraOffset; set => SetOffset(value); }

    public Ray GetRay(Vector2 screenPosition)
    {
        return controlCamera.ScreenPointToRay(screenPosition);
    }

    public void Move(Vector3 direction) {
        position += direction;

        UpdatePosition();
    }

    public void SetPosition(Vector3 position) {
        this.position = position;

        UpdatePosition();
    }

    public void SetOffset(Vector3 offset) {
        cameraOffset = offset;
        controlCamera.transform.localPosition = cameraOffset;
    }

    public void SetBorders(Rect newBorders) {
        borders = newBorders;

        UpdatePosition();
    }

    private void Awake() {
        // The offset is read from the camera as placed in the scene, replacing the serialized
        // default.
        cameraOffset = controlCamera.transform.localPosition;

        // A non-zero position already set through SetPosition is kept; otherwise the rig starts
        // where it was placed.
        if (position == Vector3.zero) {
            position = transform.localPosition;
        }
    }

    private void Start() {
        UpdatePosition();
    }

    private void UpdatePosition() {
        ClampEdges();

        transform.localRotation = Quaternion.Euler(cameraEulerAngles);
        transform.localPosition = position;
        controlCamera.transform.localPosition = CameraOffset;
    }

    private void ClampEdges() {
        position.x = Mathf.Clamp(position.x, borders.xMin, borders.xMax);
        // Rect y limits world z; e.g. (7, 0, -8) with default borders becomes (5, 0, -5). Height
        // is never clamped.
        position.z = Mathf.Clamp(position.z, borders.yMin, borders.yMax);
    }

    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.red;
        // Draws the borders as a flat box at height 0.
        Gizmos.DrawWireCube(new Vector3(borders.center.x, 0, borders.center.y), new Vector3(borders.size.x, 0, borders.size.y));
    }
}
