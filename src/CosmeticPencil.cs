/*
 * Data for a pencil cosmetic: a sprite loaded by name from the pencil Resources path, plus an ink
 * colour. The price is kept in RemoteVars under "cosmetic_pencil", keyed by the id without
 * hyphens. A price of 0 means the pencil is free and is never registered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Five;

namespace Water
{
[Serializable]
public class CosmeticPencil : CosmeticItem
{
    public string resourcesName;
    public Color inkColor;

    public Sprite LoadSprite()
    {
        return Resources.Load<Sprite>(AppController.ResourcesCosmeticsPencilPath + this.resourcesName);
    }

    public override void SetupRemoteVars()
    {
        if (this.price == 0)
            return;

        RemoteVars.Add<int>("cosmetic_pencil", this.id.Replace("-", string.Empty), this.price);
    }

    public override int GetPrice()
    {
        // A free pencil returns 0 without a RemoteVars lookup, because SetupRemoteVars never
        // registered a key for it.
        if (this.price == 0)
            return 0;  

        return RemoteVars.Get<int>("cosmetic_pencil", this.id.Replace("-", string.Empty));
    }
}
}
