/*
 * Drives the battle screen: the left mouse button drags squads, the right button pans the camera,
 * the scroll wheel zooms, and two buttons report start or retreat. BattlePresenter carries the
 * camera controller, the squads controller that rules on every drag, and the start callback. Each
 * frame, pointer positions are projected onto the horizontal plane through the origin, and the
 * change between the previous and current floor points becomes either a squad move or a camera
 * move. OnShow must run before input does anything useful, since it installs the presenter's
 * camera controller and the button listeners that OnHide removes.
 */
using System;

using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Profile;
using UI;

#region Presenter

public sealed class BattlePresenter
{
	public readonly CameraController cameraController;

	public readonly ISquadsController squadsController;
	/// <summary>
	/// Receives true from the start button and false from the retreat button.
	/// </summary>
	public readonly Action<bool> startCallback;

	public BattlePresenter(CameraController cameraController, ISquadsController squadsController, Action<bool> startCallback)
	{
		this.cameraController = cameraController;
		this.squadsController = squadsController;
		this.startCallback = startCallback;
	}
}
#endregion

#region View

public sealed class BattleScreen : AnimatedBaseScreen<BattlePresenter>
{
	[SerializeField] private CameraController cameraController;
	[SerializeField] public TMP_Text gameStatus;
	[SerializeField] private Button retreat;
	[SerializeField] private Button start;

	/// <summary>
	/// Multiplies the scroll delta before ZoomCamera; the result is also scaled by frame time.
	/// </summary>
	[SerializeField] private float mouseScrollZoomFactor = 1f;
	[SerializeField] private float touchZoomFactor = 1f;

	[SerializeField] private float touchDelay = 0.25f;

	/// <summary>
	/// cameraDistance is only passed through this range's Clamp inside ZoomCamera, so the
	/// serialized starting value is not checked until the first zoom.
	/// </summary>
	[SerializeField] private Range cameraDistanceRange = new Range(1f, 10f);
	[SerializeField] private float cameraDistance = 10f;

	/// <summary>
	/// Screen position of the right button on the previous frame; the pan delta is measured from
	/// it.
	/// </summary>
	private Vector2 prevPosition = Vector2.zero;
	private Vector2 startPosition = Vector2.zero;

	private int prevTouchCount;
	private float prevTouchDistance;

	/// <summary>
	/// Horizontal plane at height zero with an upward normal; every pointer-to-world projection in
	/// this screen intersects it.
	/// </summary>
	private static readonly Plane floorPlane = new Plane(Vector3.up, Vector3.zero);

	/// <summary>
	/// Squad grabbed on the current left-button press, or null when no drag is in progress.
	/// </summary>
	private SquadController armyDragController;
	/// <summary>
	/// Left-button screen position from the previous frame; each drag step moves the squad by the
	/// floor distance between it and the current position.
	/// </summary>
	private Vector2 prevPointerPosition = Vector2.zero;

	/// <summary>
	/// Replaces the serialized camera controller with the presenter's. Listeners are removed in
	/// OnHide, so repeated show and hide cycles do not stack handlers.
	/// </summary>
	public override void OnShow(BattlePresenter presenter)
	{
		cameraController = presenter.cameraController;
		retreat.onClick.AddListener(OnRetreatClick);
		start.onClick.AddListener(OnStartClick);
	}

	public override void OnHide()
	{
		retreat.onClick.RemoveListener(OnRetreatClick);
		start.onClick.RemoveListener(OnStartClick);
	}
	private void OnStartClick()
	{
		Presenter?.startCallback?.Invoke(true);
	}

	private void OnRetreatClick()
	{
		Presenter?.startCallback?.Invoke(false);
	}

	/// <summary>
	/// The mouse code dereferences Presenter.squadsController, so nothing runs until a presenter is
	/// set.
	/// </summary>
	void Update()
	{
		if (Presenter == null) return;

		ProcessMouseControl();
	}

	private void ProcessTouchControl()
	{
		var touchCount = Input.touchCount;

		if (touchCount == 1)
		{
			var currentPosition = Input.touches[0].position;
			var phase = Input.touches[0].phase;

			if (prevTouchCount != 1 || phase == TouchPhase.Began)
			{
				startPosition = currentPosition;
				prevPosition = currentPosition;
			}

			var prevRay = cameraController.GetRay(prevPosition);
			var currentRay = cameraController.GetRay(currentPosition);

			if (GetFloorPoint(prevRay, out var prevPoint) && GetFloorPoint(currentRay, out var currentPoint))
			{

				if (EventSystem.current?.IsPointerOverGameObject(0) != true)
				{
					cameraController.Move(prevPoint - currentPoint);
				}
			}

			if (phase == TouchPhase.Ended)
			{
				if (EventSystem.current?.IsPointerOverGameObject(0) != true)
				{
					var dist = Vector2.Distance(currentPosition, startPosition);
					var offset = GetMinimalTouchOffset();
				}
			}

			prevPosition = currentPosition;
		}

		if (touchCount == 2)
		{
			var position1 = Input.touches[0].position;
			var position2 = Input.touches[1].position;

			var distance = Vector2.Distance(position1, position2);

			if (prevTouchCount != 2) prevTouchDistance = distance;

			ZoomCamera(touchZoomFactor * (prevTouchDistance / distance - 1f) * Time.deltaTime);

			prevTouchDistance = distance;
		}

		prevTouchCount = touchCount;
	}

	private void ProcessMouseControl()
	{
		var mousePosition = (Vector2)Input.mousePosition;

		#region ArmyControl

		// A press over UI is ignored, so clicking a button never grabs a squad; the previous
		// release has already cleared armyDragController.
		if (Input.GetMouseButtonDown(0))
		{
			if (EventSystem.current?.IsPointerOverGameObject() != true)
			{
				prevPointerPosition = mousePosition;

				// Rays longer than 100 units hit nothing. A hit on a collider without a
				// SquadController yields null, which is still passed to CanDrag.
				if (Physics.Raycast(cameraController.GetRay(mousePosition), out var hit, 100.0f))
				{
					armyDragController = hit.collider.GetComponent<SquadController>();

					if (Presenter.squadsController.CanDrag(armyDragController) == false) armyDragController = null;
				}
				else
				{
					armyDragController = null;
				}
			}
		}

		// Despite its name, prevFloorPoint is the current pointer's floor point. Subtracting
		// (previous minus current) moves the squad by the pointer's floor motion: if the floor
		// point goes from (2,0,3) to (3,0,5), the target is the squad position plus (1,0,2), with
		// y forced to 0.
		if (Input.GetMouseButton(0))
		{
			if (armyDragController != null)
			{
				var prevFloorPoint = RaycastFloor(mousePosition);
				var prevClickPoint = RaycastFloor(prevPointerPosition);

				var position = armyDragController.transform.position;
				position = position - (prevClickPoint - prevFloorPoint);
				position.y = 0f;

				Presenter.squadsController.Drag(armyDragController, position);
			}

			// Updated while the button is held even with no squad grabbed, so a later drag starts
			// from a fresh position.
			prevPointerPosition = mousePosition;
		}

		// On the release frame the same delta is applied once more, covering the motion since the
		// last held frame. The final position goes to EndDrag instead of Drag.
		if (Input.GetMouseButtonUp(0))
		{
			if (armyDragController != null)
			{
				var prevFloorPoint = RaycastFloor(mousePosition);
				var prevClickPoint = RaycastFloor(prevPointerPosition);

				var position = armyDragController.transform.position;
				position = position - (prevClickPoint - prevFloorPoint);
				position.y = 0f;

				Presenter.squadsController.EndDrag(armyDragController, position);
			}

			armyDragController = null;
			prevPointerPosition = mousePosition;
		}

		#endregion

		#region CameraControl

		// Resetting the anchor on press keeps the first pan frame from jumping by the distance
		// moved since the last right-button drag.
		if (Input.GetMouseButtonDown(1))
		{
			prevPosition = mousePosition;
			startPosition = mousePosition;
		}

		// Moving the camera by prevPoint minus currentPoint keeps the floor point under the cursor
		// fixed. If the cursor's floor point moves from (0,0,0) to (1,0,0), the camera moves by
		// (-1,0,0). No move happens unless both rays reach the plane.
		if (Input.GetMouseButton(1))
		{
			if (EventSystem.current?.IsPointerOverGameObject() != true)
			{
				var prevRay = cameraController.GetRay(prevPosition);
				var currentRay = cameraController.GetRay(mousePosition);

				if (GetFloorPoint(prevRay, out var prevPoint) && GetFloorPoint(currentRay, out var currentPoint))
				{
					cameraController.Move(prevPoint - currentPoint);
				}

				prevPosition = mousePosition;
			}
		}

		// A scroll of +1 with factor 1 at 0.02 s per frame gives ZoomCamera a factor of 0.02.
		if (Input.mouseScrollDelta != Vector2.zero)
		{
			ZoomCamera(Input.mouseScrollDelta.y * mouseScrollZoomFactor * Time.deltaTime);
		}

		#endregion
	}

	private float GetMinimalTouchOffset() => Mathf.Max(Screen.width * 0.02f, Screen.height * 0.02f);

	/// <summary>
	/// The zoom is multiplicative: a distance of 5 with factor 0.1 becomes 5.5, and with -0.1
	/// becomes 4.5. The result is then clamped and applied as an offset along negative z.
	/// </summary>
	void ZoomCamera(float factor)
	{
		cameraDistance *= (1f + factor);
		cameraDistance = cameraDistanceRange.Clamp(cameraDistance);
		cameraController.SetOffset(new Vector3(0f, 0f, -cameraDistance));
	}

	/// <summary>
	/// Plane.Raycast returns false when the ray is parallel to the plane or points away from it;
	/// the position is then zero and the caller skips the move.
	/// </summary>
	private bool GetFloorPoint(Ray prevRay, out Vector3 position)
	{
		var distanceFromCameraToFloorPlane = 0f;
		if (floorPlane.Raycast(prevRay, out distanceFromCameraToFloorPlane))
		{
			position = prevRay.GetPoint(distanceFromCameraToFloorPlane);
			return true;
		}

		position = Vector3.zero;
		return false;
	}

	/// <summary>
	/// When the ray misses the plane it returns Vector3.zero, the same value as a hit exactly at
	/// the origin.
	/// </summary>
	private Vector3 RaycastFloor(Vector3 pointerPosition)
	{
		Ray prevRay = cameraController.GetRay(pointerPosition);

		var distanceFromCameraToFloorPlane = 0f;
		if (floorPlane.Raycast(prevRay, out distanceFromCameraToFloorPlane))
		{
			return prevRay.GetPoint(distanceFromCameraToFloorPlane);
		}

		return Vector3.zero;
	}
}
#endregion
