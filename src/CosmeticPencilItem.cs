/*
 * Shows one pencil row in the cosmetics shop, in the same way as the glass and water rows. Init
 * sets the sprite and ink swatch, picks Locked, Unlocked or Equipped from ownership and the
 * equipped pencil, and starts a countdown for limited-time unlocks. OnClick equips, buys and
 * equips, or opens the shop, then raises onClick so every row is refreshed. Update counts the
 * timer down and, once it reaches zero, raises onDurationEnded and re-runs Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Five;

namespace Water
{

public class CosmeticPencilItem : MonoBehaviour
{
    /// <summary>
    /// The second count taken at Init. The countdown measures elapsed time from this point.
    /// </summary>
    private long lastUpdatedDuration = 0;
    private float duration = 0;
    
    public string id;
    public TextMeshProUGUI textPrice;
    public Image pencilIcon;
    public Image inkColor;
    public GameObject panelUnlocked, panelLocked, panelEquipped, imageEquipped;
    public GameObject panelTimer;
    public TextMeshProUGUI panelTimerText;
    public AudioClip soundUnlock;
 
    public UnityEngine.Events.UnityEvent onClick;
    public UnityEngine.Events.UnityEvent onDurationEnded;

    public void Init(string id)
    {
        this.id = id;
       
        CosmeticPencil cosmetic = Cosmetics.GetPencil(id);

        // Shows the local price, while the purchase check in OnClick uses GetPrice.
        this.textPrice.text = cosmetic.price.ToString();
        this.pencilIcon.sprite = cosmetic.LoadSprite();
        this.inkColor.color = cosmetic.inkColor;

        CosmeticController.State state = CosmeticController.State.Locked;

        if (Cosmetics.HasItem(Cosmetics.Type.Pencil, cosmetic.id))
        {
            // Compares cosmetic objects, so Equipped needs the exact object returned for the
            // equipped pencil.
            if (Cosmetics.GetUsedPencil() == cosmetic)
            {
                state = CosmeticController.State.Equipped;
            }
            else
            {
                state = CosmeticController.State.Unlocked;
            }
        }

        ChangeState(state);

        this.duration = Cosmetics.GetUnlockLimitedDuration(Cosmetics.Type.Pencil, id);
        
        // Only a positive duration turns the timer on. Init never turns it off; Update does that
        // when the time runs out.
        if (this.duration > 0f)
        {
            this.lastUpdatedDuration = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond;
            this.panelTimer.SetActive(true);
        }
    }

    public void ChangeState(CosmeticController.State state)
    {
        this.panelUnlocked.SetActive(state == CosmeticController.State.Unlocked);
        this.panelLocked.SetActive(state == CosmeticController.State.Locked);
        this.panelEquipped.SetActive(state == CosmeticController.State.Equipped);
        // Keeps the equipped marker in step with the equipped panel.
        this.imageEquipped.SetActive(this.panelEquipped.activeSelf);
    }

    public void OnClick()
    {
        CosmeticPencil pencil = Cosmetics.GetPencil(this.id);

        if (Cosmetics.HasItem(Cosmetics.Type.Pencil, pencil.id))
        {
            Cosmetics.UseItem(Cosmetics.Type.Pencil, pencil.id);
        }
        else if (AppController.Instance.Coins >= pencil.GetPrice())
        {
            // Coins are deducted before unlocking, and the amount is negative because AddCoins
            // takes a signed change.
            AppController.Instance.AddCoins(-pencil.GetPrice(), "cosmetic_pencil");

            Cosmetics.UnlockItem(Cosmetics.Type.Pencil, pencil.id);
            Cosmetics.UseItem(Cosmetics.Type.Pencil, pencil.id);

            AudioManager.Instance.Play(this.soundUnlock);
        
            // The analytics payload carries the local price field, not the GetPrice value that was
            // charged.
            Albeza.Tracker.Instance.Log("player.unlockCosmetic", new Dictionary<string, object>[] {
                Albeza.Tracker.PayloadBasic(),
                AppController.PayloadCosmetic(
                    this.id.Replace("-", string.Empty),
                    "pencil",
                    pencil.price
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
            // For example, a duration of 60 with 61 s elapsed gives -1, which sends control to the
            // expiry branch.
            long timerLeft = System.Convert.ToInt64(this.duration - ((System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond) - this.lastUpdatedDuration));

            if (timerLeft > 0)
            {
                this.panelTimerText.text = AppController.SecondsToTimer(timerLeft);
            }
            else
            {
                this.panelTimer.SetActive(false);
                this.onDurationEnded.Invoke();
                // Re-running Init picks up the new ownership state once the limited unlock has
                // ended.
                this.Init(this.id);
            }
        }
    }
}

}
