/*
 * Edits the pickup distance setting and keeps it in PlayerPrefs. Refresh shows the stored value in
 * the input field. UpdatePickupMinimumDistance saves parsed input and pushes it to the scene's
 * PlayerMapLinker. The static getter writes a 0.97 default on first read.
 */
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Editing
{
	public class GameEditingManager : MonoBehaviour
	{
		public const    string   PickupMinimumDistanceKey  = "PickupMinimumDistance";
				
		public InputField  PickupMinimumDistanceField;
		
		public void Refresh()
		{
			PickupMinimumDistanceField.text = GetPickupMinimumDistance().ToString();
		}
		
		public void UpdatePickupMinimumDistance(string value_string)
		{
			float value;
			bool	res = float.TryParse(value_string, out value);
			// Text that does not parse as a float changes nothing.
			if (!res)
				return;

			PlayerPrefs.SetFloat(PickupMinimumDistanceKey, value);
			FindObjectOfType<PlayerMapLinker>().MinimumPickupDistance = value;
		}
		
		public static float GetPickupMinimumDistance()
		{
			if (!PlayerPrefs.HasKey(PickupMinimumDistanceKey))
			{
				PlayerPrefs.SetFloat(PickupMinimumDistanceKey, 0.97f);
			}
			return PlayerPrefs.GetFloat(PickupMinimumDistanceKey);
		}
	}
}
