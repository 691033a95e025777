using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Offers the share bonus on the collection screen only when something new was unlocked.
    /// </summary>
    public class ShareCollection : MonoBehaviour
    {
        [SerializeField]
        private GameObject shareBonus;

        public void CollectionChanged(bool unlockedNewItem)
        {
            this.shareBonus.SetActive(unlockedNewItem);
        }
    }
}
