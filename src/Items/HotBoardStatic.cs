/*
 * Hot static board whose JSON data holds a size, which Start, editor Reset and editor validation
 * copy onto the sprite and box collider. As a HotItem, it also turns drops it touches into steam.
 */
using UnityEngine;
using Five;

namespace Water.Items
{
	public class HotBoardStatic : HotItem
	{
		[System.Serializable]
		public struct Data
		{
			public Vector2 size;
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
			// The size is only applied in Start or editor hooks; data loaded afterwards does not
			// resize it.
			this.data = JsonUtility.FromJson<Data>(data);
		}

		public override string Serialize()
		{
			return JsonUtility.ToJson(this.data);
		}
	}
}
