using AlbetorTools;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
	/// <summary>
	/// Holds a serialized integer id that is set on the object and can be replaced at runtime
	/// through ChangeWorldObjectIdLive.
	/// </summary>
	public class WorldUniqueId : MonoBehaviour
	{
		[SerializeField]
		private int worldUniqueId;

		public int GetWorldUniqueId()
		{
			return this.worldUniqueId;
		}

		public void ChangeWorldObjectIdLive(int _worldUniqueId)
		{
			this.worldUniqueId = _worldUniqueId;
		}

	}
}
