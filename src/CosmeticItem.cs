/*
 * Base record for every cosmetic: an id and a locally defined price, with virtual hooks that the
 * water, glass and pencil types override to use RemoteVars.
 */
using System;
using UnityEngine;

namespace Water
{

[Serializable]
public class CosmeticItem
{
    public string id;
    public int price;
    
    public virtual void SetupRemoteVars()
    {}
    
    public virtual int GetPrice()
    {
        // The base type treats every item as free.
        return 0;
    }
}

}
