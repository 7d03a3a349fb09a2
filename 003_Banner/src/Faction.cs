/*
 * Holds one faction's gold and food figures and raises OnResourceUpdate whenever any of them is
 * set through its properties. ApplyGold adds the current gold income to the faction's gold.
 * FactionColors maps ids 0 to 3 to fixed colours and any other id to gray.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public sealed class Faction
{
    public event Action OnResourceUpdate;

    public readonly int Id;
    private int foodIncome = 2;
    private int foodConsumption = 0;
    private int goldIncome = 2;
    private int gold = 100;

    public int FoodIncome { get => foodIncome; set {
            foodIncome = value;

            UpdateResources();
        } }
    public int FoodConsumption { get => foodConsumption; set {
            foodConsumption = value;

            UpdateResources();
        } }
    public int GoldIncome { get => goldIncome; set {
            goldIncome = value;

            UpdateResources();
        } }
    public int Gold { get => gold; set {
            gold = value;
            
            UpdateResources();
        } }

    private void UpdateResources() {
        OnResourceUpdate?.Invoke();
    }

    public Faction(int id, int goldCount = 100) {
        Id = id;
        // Sets the field directly, so no event is raised during construction.
        gold = goldCount;
    }

    public void ApplyGold()
    {
        // Goes through the Gold property, so listeners are notified once; e.g. 100 + 2 gives 102.
        Gold += goldIncome;
    }
}

public static class FactionColors
{
    public static Color GetColor(int factionId) => factionId switch
    {
        0 => Color.blue,
        1 => Color.red,
        2 => Color.green,
        3 => Color.yellow,
        _ => Color.gray,
    };
}
