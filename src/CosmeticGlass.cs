/*
 * Data for a glass cosmetic: a glass sprite, a tint colour and three face sprites. The sprites are
 * loaded by name from the Resources folders given by AppController. The price is sent to and read
 * back from RemoteVars under the "cosmetic_glass" group, keyed by the id with hyphens removed. A
 * price of 0 marks the glass as free and skips RemoteVars entirely.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Five;

namespace Water
{
[Serializable]
public class CosmeticGlass : CosmeticItem
{
    public string resourcesName;
    public Color color;
    public string faceSad, faceHappy, faceExcited;

    public Sprite LoadGlassSprite()
    {
        return Resources.Load<Sprite>(AppController.ResourcesCosmeticsGlassPath + this.resourcesName);
    }

    public Sprite LoadFaceSadSprite()
    {
        return Resources.Load<Sprite>(AppController.ResourcesCosmeticsFacePath + this.faceSad);
    }

    public Sprite LoadFaceHappySprite()
    {
        return Resources.Load<Sprite>(AppController.ResourcesCosmeticsFacePath + this.faceHappy);
    }

    public Sprite LoadFaceExcitedSprite()
    {
        return Resources.Load<Sprite>(AppController.ResourcesCosmeticsFacePath + this.faceExcited);
    }

    public override void SetupRemoteVars()
    {
        // Free items are never registered, which keeps GetPrice's early return consistent with
        // this method.
        if (this.price == 0)
            return;

        // The key is the id with hyphens stripped, for example "glass-02" becomes "glass02". The
        // local price is registered as the default value.
        RemoteVars.Add<int>("cosmetic_glass", this.id.Replace("-", string.Empty), this.price);
    }

    public override int GetPrice()
    {
        if (this.price == 0)
            return 0;  

        return RemoteVars.Get<int>("cosmetic_glass", this.id.Replace("-", string.Empty));
    }
}
}
