using UnityEngine;
using Five;

namespace Water {
    /// <summary>
    /// Shows what the water camera renders; the equipped water cosmetic tints it.
    /// </summary>
    public class WaterCamera : SceneSingleton<WaterCamera> {
        public SpriteRenderer output;

        public void SetColor(Color color) {
            this.output.color = color;
        }
    }
}
