using System;
using UnityEngine;
using Five;

namespace Water
{
/// <summary>
/// The cosmetic catalogue and what the player owns and uses of it. The first item of each type is
/// free; everything else is kept in SecurePrefs.
/// </summary>
public static class Cosmetics
{
    public enum Type
    {
        Water, Glass, Pencil
    }

    public static CosmeticWater[] allWaters = new CosmeticWater[]
    {
        new CosmeticWater { id = "water-1", price = 0, color = new Color(0.2f, 0.6f, 1f, 1f) },
        new CosmeticWater { id = "water-2", price = 500, color = new Color(0.3f, 0.85f, 0.4f, 1f) },
        new CosmeticWater { id = "water-3", price = 1000, color = new Color(1f, 0.45f, 0.7f, 1f) },
        new CosmeticWater { id = "water-4", price = 2000, color = new Color(1f, 0.75f, 0.1f, 1f) }
    };

    public static CosmeticGlass[] allGlasses = new CosmeticGlass[]
    {
        NewGlass("glass-1", 0, new Color(1f, 1f, 1f, 1f)),
        NewGlass("glass-2", 2000, new Color(0.7f, 0.9f, 1f, 1f)),
        NewGlass("glass-3", 3000, new Color(1f, 0.85f, 0.6f, 1f)),
        NewGlass("glass-4", 5000, new Color(0.85f, 0.7f, 1f, 1f))
    };

    public static CosmeticPencil[] allPencils = new CosmeticPencil[]
    {
        new CosmeticPencil { id = "pencil-1", price = 0, resourcesName = "pencil-1", inkColor = new Color(0.2f, 0.2f, 0.2f, 1f) },
        new CosmeticPencil { id = "pencil-2", price = 1000, resourcesName = "pencil-2", inkColor = new Color(0.9f, 0.2f, 0.2f, 1f) },
        new CosmeticPencil { id = "pencil-3", price = 1500, resourcesName = "pencil-3", inkColor = new Color(0.2f, 0.4f, 0.9f, 1f) },
        new CosmeticPencil { id = "pencil-4", price = 3000, resourcesName = "pencil-4", inkColor = new Color(0.95f, 0.7f, 0.1f, 1f) }
    };

    /// <summary>
    /// A glass and its faces share the number of its id: "glass-2" uses the sprites "glass-2",
    /// "sad-2", "happy-2" and "excited-2".
    /// </summary>
    private static CosmeticGlass NewGlass(string id, int price, Color color)
    {
        string number = id.Substring(id.IndexOf('-') + 1);

        return new CosmeticGlass
        {
            id = id, price = price, resourcesName = id, color = color,
            faceSad = "sad-" + number, faceHappy = "happy-" + number, faceExcited = "excited-" + number
        };
    }

    /// <summary>
    /// Adds the remote price keys; it must run before any GetPrice.
    /// </summary>
    public static void Init()
    {
        foreach (CosmeticItem[] items in new CosmeticItem[][] { allWaters, allGlasses, allPencils })
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i].SetupRemoteVars();
            }
        }
    }

    public static CosmeticWater GetWater(string id)
    {
        return Array.Find(allWaters, item => item.id == id);
    }

    public static CosmeticGlass GetGlass(string id)
    {
        return Array.Find(allGlasses, item => item.id == id);
    }

    public static CosmeticPencil GetPencil(string id)
    {
        return Array.Find(allPencils, item => item.id == id);
    }

    /// <summary>
    /// Owned when free, bought, or unlocked for a time that has not run out yet.
    /// </summary>
    public static bool HasItem(Type type, string id)
    {
        CosmeticItem item = Get(type, id);

        if (item != null && item.price == 0)
            return true;

        return SecurePrefs.GetBool(Key(type, id)) || GetUnlockLimitedDuration(type, id) > 0f;
    }

    public static void UnlockItem(Type type, string id)
    {
        SecurePrefs.SetBool(Key(type, id), true);
    }

    /// <summary>
    /// Lends an item for durationSeconds from now; the expiry is stored as UTC unix seconds.
    /// </summary>
    public static void UnlockItemLimited(Type type, string id, long durationSeconds)
    {
        SecurePrefs.SetLong(Key(type, id) + "_until", Now() + durationSeconds);
    }

    public static float GetUnlockLimitedDuration(Type type, string id)
    {
        long left = SecurePrefs.GetLong(Key(type, id) + "_until") - Now();

        return left > 0 ? left : 0f;
    }

    public static void UseItem(Type type, string id)
    {
        SecurePrefs.SetString(UsedKey(type), id);
    }

    public static CosmeticWater GetUsedWater()
    {
        return (CosmeticWater)GetUsed(Type.Water);
    }

    public static CosmeticGlass GetUsedGlass()
    {
        return (CosmeticGlass)GetUsed(Type.Glass);
    }

    public static CosmeticPencil GetUsedPencil()
    {
        return (CosmeticPencil)GetUsed(Type.Pencil);
    }

    /// <summary>
    /// Falls back to the free item when nothing is equipped yet or the equipped one is owned no
    /// longer, for example after a timed unlock ran out.
    /// </summary>
    private static CosmeticItem GetUsed(Type type)
    {
        string id = SecurePrefs.GetString(UsedKey(type));
        CosmeticItem item = Get(type, id);

        if (item == null || !HasItem(type, id))
            return GetAll(type)[0];

        return item;
    }

    private static CosmeticItem[] GetAll(Type type)
    {
        switch (type)
        {
            case Type.Water: return allWaters;
            case Type.Glass: return allGlasses;
            default: return allPencils;
        }
    }

    private static CosmeticItem Get(Type type, string id)
    {
        return Array.Find(GetAll(type), item => item.id == id);
    }

    private static string Key(Type type, string id)
    {
        return "cosmetic_" + type.ToString().ToLowerInvariant() + "_" + id;
    }

    private static string UsedKey(Type type)
    {
        return "cosmetic_used_" + type.ToString().ToLowerInvariant();
    }

    private static long Now()
    {
        return new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
    }
}
}
