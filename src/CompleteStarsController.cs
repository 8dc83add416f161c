/*
 * Runs the star-reward popup scene and reports back whether the player watched a rewarded video.
 * The caller registers a callback with SetCallback. Start is a coroutine that fades the canvas in
 * and then pops in the stars, the title and the buttons one after another. Skipping calls Back
 * with watched still false. WatchVideo sets watched to true only from the ad's reward callback and
 * then calls Back, which invokes the callback and unloads the scene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;
using Five;

namespace Water
{

public class CompleteStarsController : SceneSingleton<CompleteStarsController>
{
    /// <summary>
    /// Receives the watched flag when the popup closes. It can be null, in which case Back only
    /// unloads the scene.
    /// </summary>
    private Action<bool> callback;
    /// <summary>
    /// Becomes true only in the rewarded-ad callback, so any other way of closing reports false.
    /// </summary>
    private bool watched = false;
    
    public CanvasGroup canvasGroup;
    public RectTransform star1, star2, star3;
    public TextMeshProUGUI titleText;
    public Button buttonWatchVideo, buttonSkip;

	public void SetCallback(Action<bool> callback)
    {
        this.callback = callback;
    }

    IEnumerator Start()
    {
		// Every animated element starts at zero scale so that it stays hidden until its own tween
		// runs.
		star1.localScale = 
        star2.localScale = 
        star3.localScale = 
        titleText.transform.localScale =
        buttonWatchVideo.transform.localScale =
        buttonSkip.transform.localScale = Vector3.zero;

        // Counts each time this popup is shown, alongside the push and watch counters in
        // WatchVideo.
        SecurePrefs.AddLong(AppController.TkCollectStarIcon, 1);

        canvasGroup.alpha = 0;

        canvasGroup.DOFade(1, 0.2f);

        // Polls every frame until the 0.2 s fade is almost complete, so the pop-ins begin only
        // once the panel is visible.
        while (canvasGroup.alpha < 0.9f)
        {
            yield return null;
        }

		// The pops are spaced 0.05 s, 0.05 s, 0.1 s, 0.1 s and 0.1 s apart, so each 0.33 s tween
		// overlaps the one before it.
		star1.DOScale(Vector3.one, 0.33f).SetEase(Ease.OutBack);

		yield return Wait.For(0.05f);

		star2.DOScale(Vector3.one, 0.33f).SetEase(Ease.OutBack);

		yield return Wait.For(0.05f);

		star3.DOScale(Vector3.one, 0.33f).SetEase(Ease.OutBack);

		yield return Wait.For(0.1f);

		titleText.transform.DOScale(Vector3.one, 0.33f).SetEase(Ease.OutBack);

        yield return Wait.For(0.1f);

		buttonWatchVideo.transform.DOScale(Vector3.one, 0.33f).SetEase(Ease.OutBack);

        yield return Wait.For(0.1f);

		buttonSkip.transform.DOScale(Vector3.one, 0.33f).SetEase(Ease.OutBack);
	}

    public void Back()
    {
        if (callback != null)
            callback(watched);
        
        SceneManager.UnloadSceneAsync("CompleteStars");
    }

    public void WatchVideo()
    {
        // Counts the button press even when the ad is never completed.
        SecurePrefs.AddLong(AppController.TkCollectStarPush, 1);

        AppController.Instance.ShowRewardedAd(() => {
            SecurePrefs.AddLong(AppController.TkCollectStarWatch, 1);
            watched = true;
            Back();
        }, "complete_star");
    }
}

}
