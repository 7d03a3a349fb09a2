/*
 * Shows one project button only while it has a project name, and forwards clicks to the inspector
 * event while enabled. SetProject(null) deactivates the object, which through OnDisable also
 * removes the click listener.
 */
using UnityEngine;

using UnityEngine.UI;
public sealed class ProjectButton : MonoBehaviour
{
	[SerializeField] private Button controlButton;
	[SerializeField] private Text projectLabel;
	[SerializeField] private UnityEngine.Events.UnityEvent onClick;

	public void SetProject(string project = null)
	{
		gameObject.SetActive(project != null);

		projectLabel.text = project ?? string.Empty;
	}

	private void OnEnable()
	{
		controlButton.onClick.AddListener(onClick.Invoke);
	}

	private void OnDisable()
	{
		controlButton.onClick.RemoveListener(onClick.Invoke);
	}
}
