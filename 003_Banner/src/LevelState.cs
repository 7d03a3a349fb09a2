/*
 * Sets up a level scene on Start. It records the active scene name as the player's map and saves
 * the profile. It then centres the camera on the hero and shows the game UI with itself as the
 * hero controller. SendHero passes move requests on to the hero.
 */
using Profile;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class LevelState : MonoBehaviour, IHeroController
{
    [SerializeField]
    private Hero hero = null;
    [SerializeField]
    private UIController uiController = null;
    [SerializeField]
    private ProfileController playerProfile = null;
    [SerializeField]
    private CameraController cameraController = null;

    public void SendHero(Vector3 position)
    {
        hero.SendToPoint(position);
    }

    private void Start()
    {
        playerProfile.Player.Map = SceneManager.GetActiveScene().name;
        playerProfile.Save();
        cameraController.SetPosition(hero.Position);
        uiController.Show<GamePresenter>(new GamePresenter(this, cameraController));
    }
}
