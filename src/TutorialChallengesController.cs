/*
 * Two exits from the tutorial: PlayChallenges unloads the Game scene, opens challenges and skips
 * the tutorial; Skip skips it and raises onSkip for listeners.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using Five;

namespace Water
{
    public class TutorialChallengesController : SceneSingleton<TutorialChallengesController>
    {
        public TutorialController tutorialController;
        public UnityEvent onSkip = new UnityEvent();

        public void PlayChallenges()
        {
            SceneManager.UnloadSceneAsync("Game");
            MainController.Instance.ChooseChallenges();
            tutorialController.Skip();
        }

        public void Skip()
        {
            tutorialController.Skip();
            onSkip.Invoke();
        }
    }
}
