/*
 * Adds power equal to how far the body turned since the last frame, measured as the shortest
 * angle; for example, going from 350 to 10 degrees adds 20.
 */
using UnityEngine;
using Five;

namespace Water.Items
{
	public class PinwheelPower1 : PowerGenerator
	{
		public Rigidbody2D rb;

		private float lastRotation;

		private void Start()
		{
			this.lastRotation = this.rb.rotation;
		}

		private void Update()
		{
			if (this.rb.rotation != this.lastRotation)
			{
				this.AddPower(Mathf.Abs(Mathf.DeltaAngle(this.lastRotation, this.rb.rotation)));
				this.lastRotation = this.rb.rotation;
			}
		}
	}
}
