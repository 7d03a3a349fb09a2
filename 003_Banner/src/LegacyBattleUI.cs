/*
 * Runs an older battle setup without a presenter. The start button activates the units of every
 * SquadController in the scene, and restart reloads the active scene. Holding the left button
 * drags a squad hit under the pointer, or pans the camera when none was hit; on release the squad
 * snaps to the nearest cell centre. An editor context menu fills armyPivots with a centred grid,
 * drawn as gizmos while selected.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class LegacyBattleUI : MonoBehaviour
{
	[SerializeField] public Text gameStatus;
	[SerializeField] private Button start;
	[SerializeField] private Button restart;

	[SerializeField] private CameraController cameraController;

	/// <summary>
	/// Only written by SetupPoints and read by the gizmo drawing.
	/// </summary>
	[SerializeField] private Vector3[] armyPivots = new Vector3[] { } ;

	[SerializeField] private Vector2Int gridSize = new Vector2Int(4, 4);
	[SerializeField] private Vector3 gridOffset;

	/// <summary>
	/// Horizontal plane at height zero with an upward normal, used for every pointer-to-floor
	/// projection.
	/// </summary>
	private static readonly Plane floor = new Plane(Vector3.up, Vector3.zero);

	private SquadController armyDragController;
	private Vector2 prevPointerPosition = Vector2.zero;

	public void Start()
	{
		start.onClick.AddListener(StartBattle);
		restart.onClick.AddListener(Restart);
	}

	private void StartBattle()
	{
		var armyControllers = FindObjectsOfType<SquadController>();

		foreach (var armyController in armyControllers)
		{
			armyController.ActivateUnits();
		}
	}
	private void Restart()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			prevPointerPosition = Input.mousePosition;
			var ray = cameraController.GetRay(prevPointerPosition);

			// Only colliders within 50 units count. A hit without a SquadController leaves null,
			// so the drag pans the camera instead.
			if (Physics.Raycast(ray, out var hit, 50f))
			{
				armyDragController = hit.collider.GetComponent<SquadController>();
			}
			else
			{
				armyDragController = null;
			}
		}

		// The squad's transform is moved directly by the pointer's floor motion, with y forced to
		// 0.
		if (Input.GetMouseButton(0))
		{
			var pointerPosition = Input.mousePosition;

			var floorPoint = Raycast(pointerPosition);
			var prevFloorPoint = Raycast(prevPointerPosition);

			if (armyDragController != null)
			{
				var position = armyDragController.transform.position;
				position = position - (prevFloorPoint - floorPoint);
				position.y = 0f;
				armyDragController.transform.position = position;
			}
			else
			{
				cameraController.Move(prevFloorPoint - floorPoint);
			}

			prevPointerPosition = pointerPosition;
		}

		if (Input.GetMouseButtonUp(0))
		{
			if (armyDragController != null)
			{
				// Centres lie at n + 0.5: x = 1.2 gives 0.7, rounds to 1 and becomes 1.5.
				// Mathf.Round sends a .5 to the even number, so x = 1.0 gives 0.5, rounds to 0 and
				// becomes 0.5.
				var position = armyDragController.transform.position - new Vector3(0.5f, 0f, 0.5f);
				position.y = 0f;
				position.x = Mathf.Round(position.x);
				position.z = Mathf.Round(position.z);
				armyDragController.transform.position = position + new Vector3(0.5f, 0f, 0.5f);
				armyDragController = null;
			}
		}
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
	/// Centres the grid on gridOffset: for a width of 4, i − 1.5 gives x values of −1.5, −0.5, 0.5
	/// and 1.5. The pivots are replaced, not appended.
	/// </summary>
	[ContextMenu("Setup Points")]
	private void SetupPoints()
	{
		var pointList = new List<Vector3>();

		for (int i = 0; i < gridSize.x; i++)
			for (int j = 0; j < gridSize.y; j++)
				pointList.Add(new Vector3(i, 0f, j)
				              - new Vector3((gridSize.x - 1) * .5f, 0f, (gridSize.y - 1) * .5f)
				              + gridOffset);

		armyPivots = pointList.ToArray();
	}

	/// <summary>
	/// Draws each pivot as a red wire sphere of radius 0.2.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;

		foreach (var armyPivot in armyPivots)
		{
			Gizmos.DrawWireSphere(armyPivot, 0.2f);
		}
	}
}
