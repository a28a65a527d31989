/*
 * Picks an int key at random, with odds proportional to its weight. Keys and int weights live in
 * one Hashtable. Add overwrites the weight of a key that is already present, while ChangeWeight
 * and Remove only log when the key is missing. Get sums the weights, draws a number from 1 to that
 * total, and walks the entries until the draw fits.
 */
using System.Collections;
using UnityEngine;

public class WeightedRandomPool
{
    public Hashtable htItems = new Hashtable();

    public void Add(int item, int weight)
    {
        if (!htItems.ContainsKey(item))
            htItems.Add(item, weight);
        else
        {
            Debug.Log("WeightedRandomPool::Add() --- WARNING: Object is already added. Changing weight of object instead.");
            htItems[item] = weight;
        }
    }

    public void ChangeWeight(int item, int nWeight)
    {
        if (htItems.ContainsKey(item))
            htItems[item] = nWeight;
        else
            Debug.Log(("WeightedRandomPool::ChangeWeight() --- WARNING: Object '" + item + "' is not a member of this pool."));
    }

    public void Remove(int item)
    {
        if (htItems.ContainsKey(item))
            htItems.Remove(item);
        else
            Debug.Log(("WeightedRandomPool::ChangeWeight() --- WARNING: Object '" + item + "' is not a member of this pool."));
    }

    /// <summary>
    /// With an empty pool the total is 0, the draw is 1, neither loop runs, and 0 is returned.
    /// </summary>
    public int Get()
    {
        // get total weight
        int nTotalWeight = 0;
        foreach (DictionaryEntry entry in htItems)
        {
            nTotalWeight += (int)entry.Value;
        }

        // get random of total weight
        int rndTotalWeight = Random.Range(1, nTotalWeight + 1);

        // compare weight with total weight
        foreach (DictionaryEntry entry in htItems)
        {
            // With weights 2 and 3 the total is 5. A draw of 4 exceeds 2 and drops to 2, which
            // fits within 3, so the second key is picked. Draws 1–2 pick the first key and 3–5 the
            // second, whatever order the Hashtable yields.
            if (rndTotalWeight > (int)entry.Value)
            {
                rndTotalWeight -= (int)entry.Value;
            }
            else
            {
                return (int)entry.Key;
            }
        }

        // return default
        return 0;
    }

    public void Clear()
    {
        htItems.Clear();
    }
}
