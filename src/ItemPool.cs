/*
 * Asset holding the item definitions; FindItem searches them in order and returns the first item
 * with the given key, or null if none matches.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Item Pool", menuName = "Item Pool")]
public class ItemPool : ScriptableObject
{
    [System.Serializable]
    public class InventoryItem
    {
        public string key;
        public string displayName;
        public Dialog descriptionDialog;
        /// <summary>
        /// Run together with the description dialog, each executor after the speech at its
        /// speechIndex.
        /// </summary>
        public Interactable.Executor[] executors;
        public Sprite iconSprite;
        public Sprite detailedSprite;
    }

    public InventoryItem[] items;

    public InventoryItem FindItem(string key)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].key == key)
            {
                return items[i];
            }
        }

        return null;
    }
}
