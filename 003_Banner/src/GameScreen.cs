/*
 * Drives the world map screen: releasing the left button on the floor sends the hero to that
 * point, the right button pans, the scroll wheel zooms, and a text field shows three profile
 * values. OnShow subscribes to the player's item updates and OnHide unsubscribes. Every item
 * change redraws the whole status text. The exit button reloads the first scene. Floor points come
 * from intersecting camera rays with the horizontal plane through the origin.
 */
using System;

using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using UI;
using Profile;

#region Presenter

public sealed class GamePresenter
{
	public readonly CameraController cameraController;
	public readonly IHeroController heroController;

	public GamePresenter(IHeroController heroController, CameraController cameraController)
	{
		this.cameraController = cameraController;
		this.heroController = heroController;
	}
}
#endregion

#region View

public sealed class GameScreen : AnimatedBaseScreen<GamePresenter>
{
	[SerializeField] private CameraController cameraController;
	[SerializeField] public TMP_Text gameStatus;
	[SerializeField] public ProfileController profile;
	[SerializeField] private Button exitToMenuButton;

	[SerializeField] private float mouseScrollZoomFactor = 1f;
	[SerializeField] private float touchZoomFactor = 1f;
	
	[SerializeField] private float touchDelay = 0.25f;

	[SerializeField] private Range cameraDistanceRange = new Range(1f, 10f);
	[SerializeField] private float cameraDistance = 10f;

	private Vector2 prevPosition = Vector2.zero;
	private Vector2 startPosition = Vector2.zero;

	private int prevTouchCount;
	private float prevTouchDistance;

	private static readonly Plane floor = new Plane(Vector3.up, Vector3.zero);

	/// <summary>
	/// Horizontal plane at height zero with an upward normal, used by both GetFloorPoint overloads.
	/// </summary>
	private static readonly Plane floorPlane = new Plane(Vector3.up, Vector3.zero);

	/// <summary>
	/// The exit listener is added once here and never removed by OnHide, unlike the item
	/// subscription. The status is drawn here so it shows before OnShow.
	/// </summary>
	public void Start()
	{
		exitToMenuButton.onClick.AddListener(ExitToMenu);
		UpdateGameStatus();
	}

	/// <summary>
	/// Ignores the changed id and amount and redraws all three values.
	/// </summary>
	private void UpdateResources(string id, int amount)
	{
		UpdateGameStatus();
	}
	/// <summary>
	/// Each OnShow must be matched by an OnHide; subscribing twice would redraw twice per item
	/// update.
	/// </summary>
	public override void OnShow(GamePresenter presenter)
	{
		cameraController = presenter.cameraController;
		profile.Player.Items.OnUpdate += UpdateResources;
		UpdateGameStatus();
	}

	public override void OnHide()
	{
		profile.Player.Items.OnUpdate -= UpdateResources;
	}
	/// <summary>
	/// Loads the scene at build index 0.
	/// </summary>
	public void ExitToMenu()
	{
		SceneManager.LoadScene(0);
	}

	private Vector3 Raycast(Vector3 pointerPosition)
	{
		Ray prevRay = cameraController.GetRay(pointerPosition);

		var distanceFromCameraToFloorPlane = 0f;

		// If ray intersects with floor
		if (floor.Raycast(prevRay, out distanceFromCameraToFloorPlane))
		{
			// Get floor position
			return prevRay.GetPoint(distanceFromCameraToFloorPlane);
		}

		return Vector3.zero;
	}
	/// <summary>
	/// Camera and hero handling dereference the presenter, so nothing runs until it is set.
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

		#region HeroControl

		// The hero is sent on release rather than on press, and never when the pointer is over UI.
		// If the ray misses the floor, Vector3.zero is sent.
		if (Input.GetMouseButtonUp(0))
		{
			if (EventSystem.current?.IsPointerOverGameObject() != true)
			{
				var ray = cameraController.GetRay(mousePosition);
				var point = GetFloorPoint(ray);
				Presenter?.heroController.SendHero(point);
			}
		}
		#endregion

		#region CameraControl

		// The press point becomes the pan anchor, so the first drag frame does not jump.
		if (Input.GetMouseButtonDown(1))
		{
			prevPosition = mousePosition;
			startPosition = mousePosition;
		}

		// The pan keeps the floor point under the cursor fixed. The anchor is not updated while
		// the pointer is over UI.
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

		if (Input.mouseScrollDelta != Vector2.zero)
		{
			// A scroll of +1 with factor 1 at 0.02 s per frame passes 0.02 to ZoomCamera.
			ZoomCamera(Input.mouseScrollDelta.y * mouseScrollZoomFactor * Time.deltaTime);
		}
		#endregion
	}

	private float GetMinimalTouchOffset() => Mathf.Max(Screen.width * 0.02f, Screen.height * 0.02f);

	/// <summary>
	/// Distance 10 with factor -0.1 becomes 9, then is clamped into cameraDistanceRange and applied
	/// as an offset along negative z.
	/// </summary>
	void ZoomCamera(float factor)
	{
		cameraDistance *= (1f + factor);
		cameraDistance = cameraDistanceRange.Clamp(cameraDistance);
		cameraController.SetOffset(new Vector3(0f, 0f, -cameraDistance));
	}

	/// <summary>
	/// Returns false and a zero position when the ray is parallel to the plane or points away from
	/// it.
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
	/// Gives no hit flag: a miss returns Vector3.zero.
	/// </summary>
	private Vector3 GetFloorPoint(Ray prevRay)
	{
		var distanceFromCameraToFloorPlane = 0f;

		// If ray intersects with floor
		if (floorPlane.Raycast(prevRay, out distanceFromCameraToFloorPlane))
		{
			// Get floor position
			return prevRay.GetPoint(distanceFromCameraToFloorPlane);
		}

		return Vector3.zero;
	}

	/// <summary>
	/// Skipped when no text is assigned. The three profile values appear in a fixed order, one per
	/// line.
	/// </summary>
	private void UpdateGameStatus()
	{
		if (gameStatus == null) return;

		gameStatus.text = $"{profile.Player["gold"]}\n" +
		                  $"{profile.Player["ru"]}\n" +
		                  $"{profile.Player["re"]}";
	}
}
#endregion
