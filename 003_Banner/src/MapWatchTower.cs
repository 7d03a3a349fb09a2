/*
 * Places a watch tower on a map cell. On start it finds a MapView if none is assigned, moves
 * itself to the cell's position at that cell's height, and registers with the map. Enabling
 * registers the tower again and disabling clears the cell. Touch reveals clouds within
 * exploreRange cells of its coordinate.
 */
using System;


using Model.Battle.Map;

using UnityEngine;

public sealed class MapWatchTower : MonoBehaviour, ICellObject
{
	[SerializeField] private MapView map;
	[SerializeField] private Vector2Int coord;

	[SerializeField] private int exploreRange = 5;

	[SerializeField] private int factionId;
	public int FactionId => factionId;

	public void Touch()
	{
		FindObjectOfType<MapClouds>()?.Explore(coord, exploreRange);
	}
	private void Start()
	{
		FindDeps();
		UpdateCoord(coord);
		map?.SetObject(coord, this);
	}

	/// <summary>
	/// OnEnable runs before Start, so on the first enable the map may still be unset; Start
	/// registers the tower again once the map has been found.
	/// </summary>
	private void OnEnable()
	{
		map?.SetObject(coord, this);
	}

	private void OnDisable()
	{
		map?.ClearObject(coord);
	}

	private void UpdateCoord(Vector2Int coord)
	{
		if (map == null) return;

		transform.position = map.CellCoordToPosition(coord, map.GetHeight(coord));
	}

	private void Reset()
	{
		FindDeps();
	}

	private void FindDeps()
	{
		if (map == null) map = FindAnyObjectByType<MapView>();
	}
}
