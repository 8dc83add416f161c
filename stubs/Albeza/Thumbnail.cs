// Stand-in for Albeza's cross-promotion overlay (Albeza.UI.CrossPromo.Thumbnail): nothing is drawn; showing and hiding are printed.
using System.Globalization;
using UnityEngine;

namespace Albeza.UI.CrossPromo
{
    public static class Thumbnail
    {
        /// <summary>Fetches the next promotion; the stand-in has nothing to fetch.</summary>
        public static void Preload(bool show)
        {
        }

        /// <summary>Shows the overlay at a rect given as fractions of the screen, rotated by rotation degrees.</summary>
        public static void Show(float x, float y, float width, float height, float rotation)
        {
            Debug.Log(string.Format(CultureInfo.InvariantCulture, "CrossPromo: shown at ({0:0.##}, {1:0.##}) size ({2:0.##}, {3:0.##}) rotation {4:0.#}", x, y, width, height, rotation));
        }

        public static void Hide()
        {
            Debug.Log("CrossPromo: hidden");
        }

        /// <summary>Swaps in another promotion; the stand-in has only the one.</summary>
        public static void Refresh()
        {
        }
    }
}
