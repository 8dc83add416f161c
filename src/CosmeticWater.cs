/*
 * Data for a water cosmetic, which is just a colour. Its price is registered in and read from
 * RemoteVars under "cosmetic_water" by hyphen-free id. Free items skip RemoteVars entirely.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Five;

namespace Water
{
[Serializable]
public class CosmeticWater : CosmeticItem
{
    public Color color;

    public override void SetupRemoteVars()
    {
        if (this.price == 0)
            return;

        RemoteVars.Add<int>("cosmetic_water", this.id.Replace("-", string.Empty), this.price);
    }

    public override int GetPrice()
    {
        // A local price of 0 keeps the water free no matter what RemoteVars holds.
        if (this.price == 0)
            return 0;  

        return RemoteVars.Get<int>("cosmetic_water", this.id.Replace("-", string.Empty));
    }
}

}
