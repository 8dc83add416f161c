/*
 * Shows one glass row in the cosmetics shop and handles the tap on it. Init loads the sprites,
 * works out whether the glass is Locked, Unlocked or Equipped, and starts a countdown if the glass
 * has a limited-time unlock. OnClick equips an owned glass, buys and equips one the player can
 * afford, or opens the shop otherwise. It then raises onClick so CosmeticController can refresh
 * all rows. Update counts the timer down and re-initialises the row when it expires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Five;

namespace Water
{

public class CosmeticGlassItem : MonoBehaviour
{
    /// <summary>
    /// Wall-clock time in whole seconds when Init last saw a limited duration, used as the
    /// countdown's start.
    /// </summary>
    private long lastUpdatedDuration = 0;
    /// <summary>
    /// Seconds of limited unlock left at Init time. Zero means no timer.
    /// </summary>
    private float duration = 0;

    public string id;
    public TextMeshProUGUI textPrice;
    public Image glass, faceIcon;
    public GameObject panelUnlocked, panelLocked, panelEquipped, imageEquipped;
    public GameObject panelTimer;
    public TextMeshProUGUI panelTimerText;
    public AudioClip soundUnlock;
 
    public UnityEngine.Events.UnityEvent onClick;
    public UnityEngine.Events.UnityEvent onDurationEnded;

    public void Init(string id)
    {
        this.id = id;
        
        CosmeticGlass cosmetic = Cosmetics.GetGlass(id);

        // The label shows the local price, while OnClick charges GetPrice, which may return a
        // remote value.
        this.textPrice.text = cosmetic.price.ToString();
        this.glass.sprite = cosmetic.LoadGlassSprite();
        this.glass.color = cosmetic.color;
        this.faceIcon.sprite = cosmetic.LoadFaceHappySprite();
        // The face sprites vary in size, so the image is resized to the sprite's native
        // dimensions.
        this.faceIcon.SetNativeSize();


        CosmeticController.State state = CosmeticController.State.Locked;

        if (Cosmetics.HasItem(Cosmetics.Type.Glass, cosmetic.id))
        {
            // Equipped only when the equipped glass is this same cosmetic object; otherwise an
            // owned glass shows as Unlocked.
            if (Cosmetics.GetUsedGlass() == cosmetic)
            {
                state = CosmeticController.State.Equipped;
            }
            else
            {
                state = CosmeticController.State.Unlocked;
            }
        }

        ChangeState(state);

        this.duration = Cosmetics.GetUnlockLimitedDuration(Cosmetics.Type.Glass, id);
        
        if (this.duration > 0f)
        {
            // Ticks divided by TicksPerSecond gives whole seconds since year 1, which matches
            // Update's arithmetic.
            this.lastUpdatedDuration = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond;
            this.panelTimer.SetActive(true);
        }
    }

    public void ChangeState(CosmeticController.State state)
    {
        this.panelUnlocked.SetActive(state == CosmeticController.State.Unlocked);
        this.panelLocked.SetActive(state == CosmeticController.State.Locked);
        this.panelEquipped.SetActive(state == CosmeticController.State.Equipped);
        // The extra equipped marker always mirrors the equipped panel's visibility.
        this.imageEquipped.SetActive(this.panelEquipped.activeSelf);
    }

    public void OnClick()
    {
        CosmeticGlass glass = Cosmetics.GetGlass(this.id);

        if (Cosmetics.HasItem(Cosmetics.Type.Glass, glass.id))
        {
            // An owned glass is simply equipped and no coins are taken.
            Cosmetics.UseItem(Cosmetics.Type.Glass, glass.id);
        }
        else if (AppController.Instance.Coins >= glass.GetPrice())
        {
            // The balance check and the charge both use GetPrice. A balance equal to the price is
            // enough and leaves 0 coins.
            AppController.Instance.AddCoins(-glass.GetPrice(), "cosmetic_glass");

            Cosmetics.UnlockItem(Cosmetics.Type.Glass, glass.id);
            Cosmetics.UseItem(Cosmetics.Type.Glass, glass.id);

            AudioManager.Instance.Play(this.soundUnlock);
        
            Albeza.Tracker.Instance.Log("player.unlockCosmetic", new Dictionary<string, object>[] {
                Albeza.Tracker.PayloadBasic(),
                AppController.PayloadCosmetic(
                    this.id.Replace("-", string.Empty),
                    "glass",
                    glass.price
                )
            });
        }
        else
        {
            AppController.Instance.OpenShop();
        }

        this.onClick.Invoke();
    }
    
    void Update()
    {
        if (this.panelTimer.activeSelf)
        {
            // The time left is the duration minus the seconds since Init, so a duration of 120
            // with 30 s elapsed gives 90. Convert.ToInt64 rounds to the nearest whole number
            // rather than cutting off the fraction.
            long timerLeft = System.Convert.ToInt64(this.duration - ((System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond) - this.lastUpdatedDuration));

            if (timerLeft > 0)
            {
                this.panelTimerText.text = AppController.SecondsToTimer(timerLeft);
            }
            else
            {
                // The panel is hidden before the event fires, so this branch runs only once per
                // expiry.
                this.panelTimer.SetActive(false);
                this.onDurationEnded.Invoke();
                this.Init(this.id);
            }
        }
    }
}

}
