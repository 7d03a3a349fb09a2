/*
 * Builds the border decorations of one map cell from the heights of its neighbours. SetMapView
 * stores the map and coordinate, destroys the previously spawned borders and rebuilds them. For
 * each offset in Map.Neighbors, a neighbour whose id is null or empty gets rocks, one exactly one
 * level lower gets a downhill piece, and one two or more levels lower gets rocks. A neighbour at
 * the same height or higher gets nothing.
 */
using System.Collections.Generic;

using UnityEngine;

using Model.Battle;
using Model.Battle.Map;

public sealed class CellView : MonoBehaviour, ICellView
{
	[SerializeField] private TerrainType type;
	[SerializeField] private Vector2Int coord;
	[SerializeField] private MapView map;

	[SerializeField] private GameObject downhillPrefab;
	[SerializeField] private GameObject borderRocksPrefab;

	/// <summary>
	/// Holds every spawned border instance so ClearBorders can destroy them before a rebuild.
	/// </summary>
	[SerializeField] private List<GameObject> borders;

	public TerrainType TerrainType => type;

	public void SetMapView(MapView map, Vector2Int coord)
	{
		this.map = map;
		this.coord = coord;

		ClearBorders();
		RebuildBorders();
	}
	private void RebuildBorders()
	{
		if (map == null) return;

		if (borders == null) borders = new List<GameObject>();

		int currentHeight = map.GetHeight(coord);
		for (int i = 0; i < Map.Neighbors.Length; i++)
		{
			var offset = Map.Neighbors[i];
			var neighbour = coord + offset;

			var nh = map.GetHeight(neighbour);
			var dh = currentHeight - nh;

			// The empty-id test comes first, so a missing neighbour gets rocks whatever its
			// height.
			if (string.IsNullOrEmpty(map[neighbour].id))
			{
				AddBorder(borderRocksPrefab, i);
			}
			else if (dh == 1) AddBorder(downhillPrefab, i);
			else if (dh > 1) AddBorder(borderRocksPrefab, i);
		}
	}

	/// <summary>
	/// The world rotation is index × 60 + 90 degrees: side 0 faces 90°, and side 2 faces 210°.
	/// </summary>
	private void AddBorder(GameObject borderPrefab, float rotationId)
	{
		if (borderPrefab == null) return;

		var rocks = Instantiate(borderPrefab, transform);
		rocks.transform.localPosition = Vector3.zero;
		rocks.transform.rotation = Quaternion.Euler(0f, rotationId * 60f + 30f + 60f, 0f);

		borders.Add(rocks);
	}
	private void ClearBorders()
	{
		if (borders == null) return;

		foreach (var border in borders)
		{
			DestroySafe(border);
		}
		borders.Clear();
	}
	/// <summary>
	/// Destroy is deferred and only allowed in play mode, so DestroyImmediate is used when
	/// rebuilding in the editor.
	/// </summary>
	private void DestroySafe(GameObject tile) { if (Application.isPlaying) Destroy(tile); else DestroyImmediate(tile); }
}
