/*
 * Lists the tile entries, each with an id, a lazily loaded prefab and a terrain type. TryGetPrefab
 * searches by id. The editor menu merges prefabs from tilesToAdd that are not yet referenced,
 * naming each entry after its prefab and taking its terrain from the prefab's ICellView, then
 * empties tilesToAdd. A second menu refreshes every entry's terrain from its prefab.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using UnityEngine;
using Model.Battle;

[CreateAssetMenu(fileName = "tiles settings", menuName = "Settings/tiles")]
public sealed class TilesSettings : ScriptableObject
{
	[SerializeField] private GameObject[] tilesToAdd;
	[SerializeField] private TileSettings[] tiles;

	public TileSettings[] Tiles => tiles;

	/// <summary>
	/// Linear search that returns the first entry with a matching id, or null; it returns the
	/// settings entry, not the prefab.
	/// </summary>
	public TileSettings TryGetPrefab(string id)
	{
		foreach (var tile in tiles)
		{
			if (tile.Id == id) return tile;
		}

		return null;
	}

	[ContextMenu("Update settings")]
	private void UpdateSettings()
	{
		if (tilesToAdd == null || tilesToAdd.Length == 0) return;

		var existingTiles = new List<TileSettings>();
		existingTiles.AddRange(tiles);

		foreach (var tileToAdd in tilesToAdd)
		{
			// Null slots are skipped. A prefab already referenced is skipped, including a second
			// copy within tilesToAdd, because each new entry joins existingTiles immediately.
			if (tileToAdd != null && existingTiles.Any(tile => tile.CellPrefab.asset == tileToAdd) == false)
			{
				var settings = new TilesSettings.TileSettings();
				settings.SetPrefab(tileToAdd);
				existingTiles.Add(settings);
			}
		}

		tiles = existingTiles.ToArray();
		tilesToAdd = new GameObject[0];
	}
	[ContextMenu("Update terrain types")]
	private void UpdateTypes()
	{
		foreach (var tile in tiles)
		{
			// Reading the asset loads the prefab. A missing prefab makes SetPrefab return early,
			// so that entry keeps its old type.
			tile.SetPrefab(tile.CellPrefab.asset);
		}
	}

	#region Structs

	[Serializable]
	public sealed class TileSettings
	{
		[SerializeField] private string id;
		[SerializeField] private LazyLoadReference<GameObject> prefab;
		[SerializeField] private TerrainType type;

		public string Id => id;
		public TerrainType TerrainType => type;

		public LazyLoadReference<GameObject> CellPrefab => prefab;

		internal void SetPrefab(GameObject newPrefab)
		{
			if (newPrefab == null) return;

			// The id is set only while empty, so renaming the prefab later does not change an
			// existing id.
			if (string.IsNullOrEmpty(id)) id = newPrefab.name;
			prefab.asset = newPrefab;
			// A prefab without an ICellView component gets TerrainType.Empty.
			type = newPrefab.GetComponent<ICellView>()?.TerrainType ?? TerrainType.Empty;
		}
	}

	#endregion
}
