/*
 * Base class for level objects. Subclasses override Deserialize and Serialize for their own JSON
 * data, while the transform travels as five space-separated numbers: x, y, rotation about Z in
 * degrees, x scale and y scale. Editor validation forwards to OnDataUpdatedInEditor.
 */
using System.Globalization;
using UnityEngine;
using Five;

namespace Water.Items
{
	public class Item : MonoBehaviour
	{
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

		public void DeserializeTransform(string data)
		{
			// Example: "1.5 -2 90 1 1" places the item at (1.5, -2), turned 90 degrees about Z, at
			// unit scale. Fewer than five parts throws an index error.
			var parts = data.Split(' ');
			// Read and written in the invariant culture, so a level loads alike on every locale.
			this.transform.position = new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
			this.transform.rotation = Quaternion.AngleAxis(float.Parse(parts[2], CultureInfo.InvariantCulture), Vector3.forward);
			this.transform.localScale = new Vector3(float.Parse(parts[3], CultureInfo.InvariantCulture), float.Parse(parts[4], CultureInfo.InvariantCulture), 1f);
		}

		public virtual string Serialize()
		{
			return string.Empty;
		}

		public string SerializeTransform()
		{
			return string.Concat(
				this.transform.position.x.ToString(CultureInfo.InvariantCulture), " ",
				this.transform.position.y.ToString(CultureInfo.InvariantCulture), " ",
				this.transform.rotation.eulerAngles.z.ToString(CultureInfo.InvariantCulture), " ",
				this.transform.localScale.x.ToString(CultureInfo.InvariantCulture), " ",
				this.transform.localScale.y.ToString(CultureInfo.InvariantCulture)
			);
		}
	}
}
