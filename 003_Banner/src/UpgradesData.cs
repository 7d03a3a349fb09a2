/// <summary>
/// Pairs base and per-level delta stats for a unit and its weapon. Unit stats for a level come from
/// UnitData.GetLevelData, and weapon stats come from WeaponData's own GetLevelData.
/// </summary>
[System.Serializable]
public sealed class UpgradesData
{
	[UnityEngine.SerializeField] private UnitData unitBase = new UnitData();
	[UnityEngine.SerializeField] private UnitData unitDelta = new UnitData();
	[UnityEngine.SerializeField] private WeaponData weaponBase = new WeaponData();
	[UnityEngine.SerializeField] private WeaponData weaponDelta = new WeaponData();

	public UnitData GetUnitData(int level) => unitBase.GetLevelData(unitDelta, level);
	public WeaponData GetWeaponData(int level) => weaponBase.GetLevelData(weaponDelta, level);
}
