/*
 * A serializable base for game actions, with an inspector note and a Run that subclasses override;
 * GameActionsList holds such actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BaseGameAction
{
    [SerializeField] private string comment;

    public virtual void Run()
    {
    }
}

[Serializable]
public sealed class GameActionsList
{
    [SerializeField] private List<BaseGameAction> gameActions = new();
}
