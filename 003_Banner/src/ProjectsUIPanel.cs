/*
 * Fills the project buttons in order from a name array and keeps the callback for OnProjectStart.
 * With three buttons and two names, the third button is hidden; names beyond the button count are
 * not shown. The panel is shown only when the array is non-empty, and calling with no arguments
 * clears everything.
 */
using System;

using UnityEngine;

public sealed class ProjectsUIPanel : MonoBehaviour
{
	[SerializeField] private ProjectButton[] buttons;
	[SerializeField] private GameObject projectPanel;

	private Action<int> onSelectProject;

	public void OnProjectStart(int id)
	{
		onSelectProject?.Invoke(id);
	}

	public void SetProjects(string[] projects = null, Action<int> onStartProject = null)
	{
		onSelectProject = onStartProject;

		projectPanel.SetActive(projects != null && projects.Length > 0);
		if (buttons == null) return;

		for (int i = 0; i < buttons.Length; i++)
		{
			string projectName = null;

			if (projects != null && i < projects.Length)
			{
				projectName = projects[i];
			}

			buttons[i].SetProject(projectName);
		}
	}
}
