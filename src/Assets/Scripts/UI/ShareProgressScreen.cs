/*
 * Rebuilds the skin collection view each time it is enabled. It writes collected/total counts and
 * gives each listed skin either its icon or a locked icon with a "?" label. It then tells
 * ShareCollection whether more of the listed skins are unlocked than on the previous enable.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class ShareProgressScreen : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text bestScoreText;
		[SerializeField]
		private TMP_Text collectionTextTop;
		[SerializeField]
		private Image[] progressImages;
		[SerializeField]
		private Sprite locked;
		[SerializeField]
		private ProgressDataContainer progressDataContainer;
		[SerializeField] private ShareCollection shareCollection;
		
		private PlayerData playerData => GameDataManager.playerData;

		/// <summary>
		/// Starts at -1 so that the first enable counts as new, even with zero skins unlocked (0
		/// &gt; -1).
		/// </summary>
		private int previouslyUnlocked = -1;

		private void OnEnable()
		{
			this.PrepareWindow();
		}

		private void PrepareWindow()
		{
			// The text uses the player's total unlocked count, while the loop below counts only
			// skins listed in the container.
			this.bestScoreText.text = string.Format("My collection {0}/{1}", this.playerData.unlockedSkins.Count, this.progressDataContainer.progressIcons.Length);
			this.collectionTextTop.text = string.Format("{0}/{1}", this.playerData.unlockedSkins.Count, this.progressDataContainer.progressIcons.Length);
			int unlocked = 0;
			for (int i = 0; i < this.progressDataContainer.progressIcons.Length; i++)
			{
				ProgressIconsData progressIconsData = this.progressDataContainer.progressIcons[i];
				bool skinUnlocked = this.playerData.unlockedSkins.Contains(progressIconsData.skinType);
				// progressImages is indexed in step with progressIcons, so it needs at least as
				// many entries.
				this.progressImages[i].sprite = skinUnlocked ? progressIconsData.icon : progressIconsData.iconLocked;
				this.progressImages[i].GetComponentInChildren<TMP_Text>().text = skinUnlocked ? string.Empty : "?";

				if (skinUnlocked)
					unlocked++;
            }

			// For example, with 3 unlocked last time and 4 now, the result is true; with 4 again
			// it is false.
			bool unlockedNewItem = unlocked > previouslyUnlocked;
			previouslyUnlocked = unlocked;
			shareCollection.CollectionChanged(unlockedNewItem);
        }
	}
}
