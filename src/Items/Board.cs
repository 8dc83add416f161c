/*
 * Resizable board whose JSON data holds a size and a custom string. Start, editor Reset and editor
 * validation each apply the size to both the sprite and the box collider.
 */
using UnityEngine;
using Five;

namespace Water.Items
{
	public class Board : Item, ICustomData
	{
		[System.Serializable]
		public struct Data
		{
			public Vector2 size;
			public string customData;
		}

		public SpriteRenderer spriteRenderer;
		public BoxCollider2D boxCollider;

		public Data data;

		private void Reset()
		{
			this.spriteRenderer = this.GetComponent<SpriteRenderer>();
			this.boxCollider = this.GetComponent<BoxCollider2D>();
			this.Start();
		}

		// Use this for initialization
		private void Start()
		{
			// Nothing is resized while either component reference is unset, for example after
			// Reset on an object lacking one.
			if (this.spriteRenderer == null)
			{
				return;
			}

			if (this.boxCollider == null)
			{
				return;
			}

			this.spriteRenderer.size = this.data.size;
			this.boxCollider.size = this.data.size;
		}

		public override void OnDataUpdatedInEditor()
		{
			this.Start();
		}

		public override void Deserialize(string data)
		{
			// The size is applied only in Start, Reset or editor validation, so data loaded after
			// Start does not resize the board.
			this.data = JsonUtility.FromJson<Data>(data);
		}

		public override string Serialize()
		{
			return JsonUtility.ToJson(this.data);
		}

		public string GetCustomData()
		{
			return this.data.customData;
		}
	}
}
