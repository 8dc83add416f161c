/*
 * Level item that stores a single custom string as JSON; a null or empty payload on load leaves
 * the existing data in place.
 */
using UnityEngine;
using Five;

namespace Water.Items
{
	public class Ball2 : Item, ICustomData
	{
		[System.Serializable]
		public struct Data
		{
			public string customData;
		}

		public Data data;

		public override void Deserialize(string data)
		{
			if (!string.IsNullOrEmpty(data))
			{
				this.data = JsonUtility.FromJson<Data>(data);
			}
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
