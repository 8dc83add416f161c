/*
 * Shows one water row in the cosmetics shop, following the same flow as the glass and pencil rows
 * but with only a colour swatch and no separate equipped marker. Init sets the colour and price
 * and chooses the displayed state. It also arms a countdown when Cosmetics reports a limited
 * unlock duration. OnClick equips, buys and equips, or opens the shop, then raises onClick. Update
 * ticks the countdown and re-initialises the row at zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Five;

namespace Water
{

public class CosmeticWaterItem : MonoBehaviour
{
    /// <summary>
    /// Start of the countdown in whole seconds, set each time Init finds a positive duration.
    /// </summary>
    private long lastUpdatedDuration = 0;
    /// <summary>
    /// Length of the limited unlock in seconds as read at Init.
    /// </summary>
    private float duration = 0;
    
    public string id;
    public TextMeshProUGUI textPrice;
    public Image waterColor;
    public GameObject panelUnlocked, panelLocked, panelEquipped;
    public GameObject panelTimer;
    public TextMeshProUGUI panelTimerText;
    public AudioClip soundUnlock;
 
    public UnityEngine.Events.UnityEvent onClick;
    public UnityEngine.Events.UnityEvent onDurationEnded;

    public void Init(string id)
    {
        this.id = id;
        
        CosmeticWater cosmetic = Cosmetics.GetWater(id);

        this.textPrice.text = cosmetic.price.ToString();
        // The row shows the water as a tint on the swatch image; no sprite is loaded.
        this.waterColor.color = cosmetic.color;

        CosmeticController.State state = CosmeticController.State.Locked;

        if (Cosmetics.HasItem(Cosmetics.Type.Water, cosmetic.id))
        {
            // Only the equipped water shows as Equipped. Other owned waters show as Unlocked.
            if (Cosmetics.GetUsedWater() == cosmetic)
            {
                state = CosmeticController.State.Equipped;
            }
            else
            {
                state = CosmeticController.State.Unlocked;
            }
        }

        ChangeState(state);

        this.duration = Cosmetics.GetUnlockLimitedDuration(Cosmetics.Type.Water, id);
        
        if (this.duration > 0f)
        {
            // Restarting the count here means every Init, including those from ResetStates,
            // measures the remaining duration from this moment.
            this.lastUpdatedDuration = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond;
            this.panelTimer.SetActive(true);
        }
    }

    public void ChangeState(CosmeticController.State state)
    {
        this.panelUnlocked.SetActive(state == CosmeticController.State.Unlocked);
        this.panelLocked.SetActive(state == CosmeticController.State.Locked);
        this.panelEquipped.SetActive(state == CosmeticController.State.Equipped);
    }

    public void OnClick()
    {
        CosmeticWater water = Cosmetics.GetWater(this.id);

        if (Cosmetics.HasItem(Cosmetics.Type.Water, water.id))
        {
            Cosmetics.UseItem(Cosmetics.Type.Water, water.id);
        }
        else if (AppController.Instance.Coins >= water.GetPrice())
        {
            // Affordability and the charge both use GetPrice, so a remote price change applies to
            // the purchase even though the label shows the local price.
            AppController.Instance.AddCoins(-water.GetPrice(), "cosmetic_water");

            Cosmetics.UnlockItem(Cosmetics.Type.Water, water.id);
            Cosmetics.UseItem(Cosmetics.Type.Water, water.id);

            AudioManager.Instance.Play(this.soundUnlock);
        
            Albeza.Tracker.Instance.Log("player.unlockCosmetic", new Dictionary<string, object>[] {
                Albeza.Tracker.PayloadBasic(),
                AppController.PayloadCosmetic(
                    this.id.Replace("-", string.Empty),
                    "water",
                    water.price
                )
            });
        }
        else
        {
            // Too few coins leads to the shop, and onClick still fires afterwards.
            AppController.Instance.OpenShop();
        }

        this.onClick.Invoke();
    }
    
    void Update()
    {
        if (this.panelTimer.activeSelf)
        {
            // Remaining seconds equal the duration minus the seconds elapsed since Init, rounded
            // to the nearest whole number.
            long timerLeft = System.Convert.ToInt64(this.duration - ((System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond) - this.lastUpdatedDuration));

            if (timerLeft > 0)
            {
                this.panelTimerText.text = AppController.SecondsToTimer(timerLeft);
            }
            else
            {
                this.panelTimer.SetActive(false);
                // CosmeticController handles this event by re-initialising every row; the Init
                // call below then refreshes this row again.
                this.onDurationEnded.Invoke();
                this.Init(this.id);
            }
        }
    }
}

}
