using UnityEngine;
using Five;

namespace Water.Items
{
	/// <summary>
	/// Shows one face at a time. Only the happy face turns on the particles.
	/// </summary>
	public class LightBulb : Item
	{
		public GameObject faceSad;
		public GameObject faceExcited;
		public GameObject faceHappy;
		public GameObject particle;

		public void ForceSad()
		{
			this.faceSad.gameObject.SetActive(true);
			this.faceExcited.gameObject.SetActive(false);
			this.faceHappy.gameObject.SetActive(false);
		}

		public void ForceExcited()
		{
			this.faceSad.gameObject.SetActive(false);
			this.faceExcited.gameObject.SetActive(true);
			this.faceHappy.gameObject.SetActive(false);
		}

		public void ForceHappy()
		{
			this.faceSad.gameObject.SetActive(false);
			this.faceExcited.gameObject.SetActive(false);
			this.faceHappy.gameObject.SetActive(true);
			// The particles are never switched off by the other faces.
			this.particle.gameObject.SetActive(true);
		}
	}
}
