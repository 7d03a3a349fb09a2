/*
 * A game action that carries a resource name and overrides the base Run.
 */
using UnityEngine;

public sealed class GiveResourcesAction : BaseGameAction
{
    [SerializeField] private string res;

    public override void Run()
    {
    }
}
