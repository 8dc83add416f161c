/*
 * Drives the challenges menu scene. On start it clears the fade overlay and fills the progress
 * labels for the "dont_drop", "flip" and "turn_on" modes from AppController. Each play button
 * first makes sure its mode points at a valid level and hands that level to GameController. It
 * then swaps this scene for the Game scene behind a fade. Home goes back the same way but restarts
 * MainController instead of loading a game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Five;

namespace Water
{
public class ChallengesController : MonoBehaviour
{
    public TextMeshProUGUI dontDropText;
    public Image dontDropCompleted;
    public TextMeshProUGUI flipText;
    public TextMeshProUGUI turnOnText;

    void Start()
    {
        PanelFade.Hide();

        // Shows current minus one over the level count, so a current level of 4 out of 10 reads
        // "3/10".
        dontDropText.text = 
            (AppController.Instance.GetLevelCurrent("dont_drop") - 1).ToString() +
            "/" +
            AppController.Instance.GetLevelCount("dont_drop");

        dontDropCompleted.gameObject.SetActive(
            AppController.Instance.IsChallengeCompleted("dont_drop")
        );
        
        // Unlike the other two modes, flip shows the stars earned on its level 1, not a progress
        // fraction.
        flipText.text =
            AppController.Instance.GetLevelStars("flip", 1).ToString();


        turnOnText.text = 
            (AppController.Instance.GetLevelCurrent("turn_on") - 1).ToString() +
            "/" +
            AppController.Instance.GetLevelCount("turn_on");
    }

    public void PlayDontDropMe()
    {
        InitLevel("dont_drop");
        LoadGame();
    }

    public void PlayFlippyGlass()
    {
        InitLevel("flip");
        LoadGame();
    }

    public void PlayTurnMeOn()
    {
        InitLevel("turn_on");
        LoadGame();
    }

    private void InitLevel(string levelClass)
    {
        // Once the current level runs past the count, for example 11 of 10, the mode wraps back to
        // level 1 so GameController never receives a level that does not exist.
        if (AppController.Instance.GetLevelCurrent(levelClass) > AppController.Instance.GetLevelCount(levelClass))
            AppController.Instance.ChooseLevel(levelClass, 1);
        
        GameController.SetGameInfo(levelClass, AppController.Instance.GetLevelCurrent(levelClass));
    }

    public void LoadGame()
    {
        // The scene swap runs only inside the fade callback, so the unload and the additive load
        // of Game happen after the screen is covered.
        PanelFade.Show(() => {
            SceneManager.UnloadSceneAsync("Challenges");
            SceneManager.LoadScene("Game", LoadSceneMode.Additive);
        });
    }

    public void Home()
    {
        // Input stays off for the whole fade and is turned back on in the callback, just before
        // this scene is unloaded.
        Albeza.AlbezaController.Instance.DisableInput();
        
        PanelFade.Show(() => {
            Albeza.AlbezaController.Instance.EnableInput();
            SceneManager.UnloadSceneAsync("Challenges");
            MainController.Instance.Start();
        });
    }
}

}
