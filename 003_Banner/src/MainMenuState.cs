/*
 * Shows the main menu on start; a level chosen there is loaded by name through the SceneLoader.
 */
using UnityEngine;
using UI;

public class MainMenuState : MonoBehaviour
{
	[SerializeField] private UIController uiController;
	[SerializeField] private SceneLoader sceneLoader;

	void Start()
	{
		uiController.Show(new MainMenuPresenter(
			                  callback: OpenScene
		));
	}

	private void OpenScene(string sceneId)
	{
		sceneLoader.LoadScene(sceneId);
	}
}
