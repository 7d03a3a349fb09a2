/*
 * Handles the main menu buttons. StartLevel forwards a scene name to the presenter's callback and
 * needs a presenter to be set. ClearSave resets both the profile save and the map-object save.
 * Exit quits the application, which has no effect in the editor.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Profile;
using UI;

#region Presenter

public sealed class MainMenuPresenter
{
	public readonly Action<string> callback;
	public MainMenuPresenter(Action<string> callback)
	{
		this.callback = callback;
	}
}

#endregion

#region View

public sealed class MainMenuScreen : AnimatedBaseScreen<MainMenuPresenter>
{
	public override void OnShow(MainMenuPresenter presenter)
	{
	}

	public void StartLevel(string scene)
	{
		Presenter.callback.Invoke(scene);
	}
	public void ClearSave()
	{
		ProfileController.ResetSave();
		MapObjectsState.ResetSave();
	}
	public void Exit()
	{
		Application.Quit();
	}
}
#endregion
