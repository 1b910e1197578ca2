using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One group of the cup setup screen: its letter and one CupGroupItem (team and control) per slot,
/// made from itemPrefab under items. The items may be moved between groups (AddToGroup) and the
/// list then rebuilt from the children (RefreshItemsList).
/// </summary>
public class CupGroup : MonoBehaviour
{
	public LocalizedText title;
	public CupGroupItem itemPrefab;
	public Transform items;

	List<CupGroupItem> m_items = new List<CupGroupItem>();

	public CupGroupItem this[int index] { get { return m_items[index]; } }

	public void Init(int slotCount, Action changeTeamCallback)
	{
		for (int i = 0; i < slotCount; i++)
		{
			CupGroupItem item = Instantiate(itemPrefab.gameObject).GetComponent<CupGroupItem>();
			item.transform.SetParent(items, false);
			item.Init(changeTeamCallback);
			m_items.Add(item);
		}
	}

	/// <summary>Shows the group's letter and, in slot order, each slot's team and control.</summary>
	public void LoadData(CupGroupID group, CupSlotID[] slots)
	{
		if (title != null) title.text = group.ToString();
		for (int i = 0; i < slots.Length && i < m_items.Count; i++)
		{
			m_items[i].LoadData(CupManager._.cup.GetTeamBySlot(slots[i]), CupManager._.cup.GetSlotControl(slots[i]));
		}
	}

	/// <summary>Moves the item to the end of this group.</summary>
	public void AddToGroup(CupGroupItem item)
	{
		item.transform.SetParent(items, false);
		item.transform.SetAsLastSibling();
	}

	public void RefreshItemsList()
	{
		m_items = new List<CupGroupItem>(items.GetComponentsInChildren<CupGroupItem>(true));
	}
}
