/*
 * Level item whose only data is a custom string that round-trips through JSON; loading a null or
 * empty payload keeps the current data.
 */
using UnityEngine;
using Five;

namespace Water.Items
{
	public class Ball1 : Item, ICustomData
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
