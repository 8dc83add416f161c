using UnityEngine;
using Five;

namespace Water.Items
{
	/// <summary>
	/// Level-wide item storing, as JSON, an ink amount and a list of hints, each with a position, a
	/// rotation and a path of points.
	/// </summary>
	public class Metadata : Item
	{
		[System.Serializable]
		public struct Hint
		{
			public Vector3 position;
			public float rotation;
			public Vector2[] points;
		}

		[System.Serializable]
		public struct Data
		{
			public float ink;
			public Hint[] hints;
		}

		public Data data;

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
