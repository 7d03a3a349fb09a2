/*
 * Floating text that moves from its start position along direction over time while its colour
 * follows the gradient, then destroys its own object. Init must be called after instantiation to
 * set the text and start the animation.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TextEffect : MonoBehaviour
{
    [SerializeField]
    private TMP_Text label = null;
    [SerializeField]
    private Gradient color = new Gradient();

    public void Init(string text, float time, Vector3 position, Vector3 direction)
    {
        transform.position = position;
        label.text = text;

        StartCoroutine(AnimateText(time, position, direction));
    }

    private IEnumerator AnimateText(float time, Vector3 position, Vector3 direction)
    {
        float timer = 0;

        while (timer < time)
        {
            timer += Time.deltaTime;

            // e.g. time 1 and timer 0.5 put the text halfway along direction. A time of 0 skips
            // the loop and destroys the object at once.
            float factor = timer / time;

            label.color = color.Evaluate(factor);
            transform.position = position + direction * factor;

            yield return null;
        }

        Destroy(gameObject);
    }
}
