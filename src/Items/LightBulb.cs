using UnityEngine;
using Five;

namespace Water.Items
{
	/// <summary>
	/// Light bulb with three face objects, exactly one of which is active after any Force call.
	/// ForceHappy also enables the particle object, which the other two leave unchanged.
	/// </summary>
	public class LightBulb : Item
	{
		public GameObject faceSad;
		public GameObject faceExcited;
		public GameObject faceHappy;
		public GameObject particle;

		public void ForceSad()
		{
			this.faceSad.SetActive(true);
			this.faceExcited.SetActive(false);
			this.faceHappy.SetActive(false);
		}

		public void ForceExcited()
		{
			this.faceSad.SetActive(false);
			this.faceExcited.SetActive(true);
			this.faceHappy.SetActive(false);
		}

		public void ForceHappy()
		{
			this.faceSad.SetActive(false);
			this.faceExcited.SetActive(false);
			this.faceHappy.SetActive(true);
			this.particle.SetActive(true);
		}
	}
}
