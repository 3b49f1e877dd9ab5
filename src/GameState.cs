/*
 * Static, process-wide store of integer values keyed by string and a list of held item keys. It
 * outlives scene loads until Reset clears it.
 */
using System.Collections.Generic;

public class GameState
{
    private static Dictionary<string, int> values = new Dictionary<string, int>();

    private static List<string> inventory = new List<string>();

    public static void Reset()
    {
        values.Clear();
        inventory.Clear();
    }

    public static List<string> GetInventory()
    {
        // Returns the live list rather than a copy, so callers see later changes.
        return inventory;
    }
    
    /// <summary>
    /// A missing key returns defaultValue without storing it.
    /// </summary>
    public static int GetValue(string key, int defaultValue)
    {
        if (values.ContainsKey(key))
            return values[key];

        return defaultValue;
    }

    public static void SetValue(string key, int value)
    {
        if (values.ContainsKey(key))
            values[key] = value;
        else
            values.Add(key, value);
    }

    /// <summary>
    /// An absent key starts from defaultValue; for example, an absent key with default 0 and value
    /// 3 stores 3.
    /// </summary>
    public static void IncrementValue(string key, int value, int defaultValue)
    {
        SetValue(key, GetValue(key, defaultValue)+value);
    }
    
    public static void DecrementValue(string key, int value, int defaultValue)
    {
        SetValue(key, GetValue(key, defaultValue)-value);
    }

    public static void AddInventoryItem(string itemKey)
    {
        // Each key is kept at most once, in the order it was added.
        if(!inventory.Contains(itemKey))
            inventory.Add(itemKey);
    }
    
    public static void RemoveInventoryItem(string itemKey)
    {
        if(inventory.Contains(itemKey))
            inventory.Remove(itemKey);
    }
}
