using UnityEngine;

namespace Assets.Scripts.Obstacles
{
	/// <summary>
	/// Something on a cell that reacts when the player reaches it. PlayerMapLinker finds it on the
	/// cell's object (on a child for cubes and ghost bubbles) and may call OnPlayerEnter more than
	/// once while the player stays near, so implementations act only the first time.
	/// </summary>
	public interface ITriggeredByPlayer
	{
		void OnPlayerEnter();
		Transform GetTransform();
	}
}
