using UnityEngine;
using DG.Tweening;
using TMPro;

namespace Water {
	/// <summary>
	/// An on/off switch of the settings panels: a label, and a knob, when there is one, that sits
	/// at knobOn or knobOff.
	/// </summary>
	public class ToggleSetting : MonoBehaviour {
		public TextMeshProUGUI stateText;
		public RectTransform knob;
		public Vector2 knobOn = new Vector2(40f, 0f);
		public Vector2 knobOff = new Vector2(-40f, 0f);

		public bool IsOn { get; private set; }

		public void SetState(bool on, bool animated) {
			IsOn = on;
			stateText.text = on ? "ON" : "OFF";

			if (knob == null) {
				return;
			}

			// A running slide is stopped first, so quick clicks always end on the last state.
			knob.DOKill();
			if (animated) {
				knob.DOAnchorPos(on ? knobOn : knobOff, 0.15f);
			} else {
				knob.anchoredPosition = on ? knobOn : knobOff;
			}
		}

		public void OnClick() {
			SetState(!IsOn, true);
		}
	}
}
