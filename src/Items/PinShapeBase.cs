using UnityEngine;
using Five;

namespace Water.Items
{
	/// <summary>
	/// Pinned shape whose sprite and rigidbody sit on its first child. Start sends the data mass to
	/// that body and the pivot to the joint's connected anchor, and moves the sprite to the negated
	/// pivot. Reset looks up the components and defaults the mass to 1.
	/// </summary>
	public class PinShapeBase : Item
	{
		[System.Serializable]
		public struct Data
		{
			public float mass;
			public Vector2 pivot;
		}

		public SpriteRenderer spriteRenderer;
		public FixedJoint2D fixedJoint;
		public Rigidbody2D rb;

		public Data data;

		private void Reset()
		{
			this.fixedJoint = this.GetComponent<FixedJoint2D>();

			// Without a child, the sprite and body stay unset, so Start applies nothing.
			if (this.transform.childCount > 0)
			{
				this.spriteRenderer = this.transform.GetChild(0).GetComponent<SpriteRenderer>();
				this.rb = this.transform.GetChild(0).GetComponent<Rigidbody2D>();
			}

			this.data = new Data()
			{
				mass = 1f
			};

			this.Start();
		}

		private void Start()
		{
			if (this.spriteRenderer == null)
			{
				return;
			}

			if (this.fixedJoint == null)
			{
				return;
			}

			if (this.rb == null)
			{
				return;
			}

			this.fixedJoint.connectedAnchor = this.data.pivot;
			this.rb.mass = this.data.mass;
			this.spriteRenderer.transform.localPosition = -this.data.pivot;
		}

		public override void OnDataUpdatedInEditor()
		{
			this.Start();
		}

		public override void Deserialize(string data)
		{
			this.data = JsonUtility.FromJson<Data>(data);
		}

		public override string Serialize()
		{
			return JsonUtility.ToJson(this.data);
		}
	}
}
