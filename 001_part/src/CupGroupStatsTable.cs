/*
 * Builds one stats row for each slot in a group and keeps the rows in standings order. Init
 * creates the rows and keys them by slot. LoadData and UpdateData receive the slots already
 * sorted, refresh each row and move it to that position. LoadData also reloads the flag and name,
 * while UpdateData only refreshes the numbers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// displays a stats table for the teams in this group
/// </summary>
public class CupGroupStatsTable : MonoBehaviour
{
	[SerializeField] public CupGroupStatsTableItem itemPrefab;

    private Dictionary<CupSlotID, CupGroupStatsTableItem> m_items;

	public void Init(CupSlotID[] slots)
	{
		// Each Init call starts a new dictionary; a slot listed twice in the input makes Add
		// throw.
		m_items = new Dictionary<CupSlotID, CupGroupStatsTableItem>(); 
		foreach(CupSlotID slot in slots)
		{
			GameObject        itemObj  = GameObject.Instantiate(itemPrefab.gameObject);
			CupGroupStatsTableItem item = itemObj.GetComponent<CupGroupStatsTableItem>();
			item.RegisterForSlot(slot);	
			item.transform.SetParent(transform, false);

            m_items.Add(slot, item);
		}
	}

	public void LoadData(CupSlotID[] slotsInOrder)
	{
		for(int i = 0; i < slotsInOrder.Length; ++i)
		{
            CupGroupStatsTableItem item;
            // Slots that were not registered in Init are skipped, not created.
            if(!m_items.TryGetValue(slotsInOrder[i], out item))
            {
                continue;
            }          
            
			item.LoadData();
            // The sibling index follows the sorted order. For example, input [B, A] makes B's row
            // the first child and A's row the second.
            item.transform.SetSiblingIndex(i);
		}
	}

    public void UpdateData(CupSlotID[] slotsInOrder)
    {
        for(int i = 0; i < slotsInOrder.Length; ++i)
        {
            CupGroupStatsTableItem item;
            if(!m_items.TryGetValue(slotsInOrder[i], out item))
            {
                continue;
            }          
            
            item.UpdateData();
            item.transform.SetSiblingIndex(i);
        }
    }
}
