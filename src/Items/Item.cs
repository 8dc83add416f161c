using UnityEngine;
using Five;

namespace Water.Items
{
	/// <summary>
	/// Base for every level piece: the saved data string plus the transform.
	/// </summary>
	public class Item : MonoBehaviour
	{
		/// <summary>
		/// Lets editor changes reapply the data straight away.
		/// </summary>
		protected virtual void OnValidate()
		{
			this.OnDataUpdatedInEditor();
		}

		public virtual void OnDataUpdatedInEditor()
		{

		}

		public virtual void Deserialize(string data)
		{

		}

		/// <summary>
		/// Expects five space-separated floats, "x y angle scaleX scaleY", exactly as
		/// SerializeTransform writes them. Z position is dropped.
		/// </summary>
		public void DeserializeTransform(string data)
		{
			var parts = data.Split(' ');
			// float.Parse uses the current culture, so it must match the culture that was used
			// when saving.
			this.transform.position = new Vector2(float.Parse(parts[0]), float.Parse(parts[1]));
			this.transform.rotation = Quaternion.AngleAxis(float.Parse(parts[2]), Vector3.forward);
			this.transform.localScale = new Vector3(float.Parse(parts[3]), float.Parse(parts[4]), 1f);
		}

		public virtual string Serialize()
		{
			return string.Empty;
		}

		public string SerializeTransform()
		{
			// For example, "1.5 -2 90 1 1". The angle comes from eulerAngles, so it falls between
			// 0 and 360.
			return string.Concat(
				this.transform.position.x, " ",
				this.transform.position.y, " ",
				this.transform.rotation.eulerAngles.z, " ",
				this.transform.localScale.x, " ",
				this.transform.localScale.y
			);
		}
	}
}
