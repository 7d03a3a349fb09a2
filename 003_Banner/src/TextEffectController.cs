/*
 * Asset that creates a new text effect from the prefab on each Spawn call and starts it; each
 * effect destroys itself when done.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "text effect provider", menuName = "Text Effect Provider")]
public sealed class TextEffectController : ScriptableObject
{
    [SerializeField]
    private TextEffect effectPrefab = null;

    public void Spawn(string text, float time, Vector3 position, Vector3 direction)
    {
        Instantiate(effectPrefab).Init(text, time, position, direction);
    }
}
