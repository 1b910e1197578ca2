/*
 * Holds one row per fixture, keyed by the fixture's orderID. Init creates empty rows in the order
 * given. LoadData fetches each fixture from the cup by id and fills its row, and UpdateData
 * refills one row from the fixture it is passed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Displays previous/current/next cup fixtures
/// </summary>
public class FixturesTable : MonoBehaviour
{
    [SerializeField] public FixtureTableItem	 itemPrefab; 
    private          Dictionary<int, FixtureTableItem>        m_fixtures = new Dictionary<int, FixtureTableItem>();

    public void Init(Fixture[] fixtures)
	{
		foreach(Fixture f in fixtures)
		{           
			GameObject        itemObj = GameObject.Instantiate(itemPrefab.gameObject);
			FixtureTableItem  item    = itemObj.GetComponent<FixtureTableItem>();
			item.transform.SetParent(this.transform, false); 

			// A fixture with a repeated orderID makes Add throw, and so does calling Init twice on
			// the same table.
			m_fixtures.Add(f.orderID, item);
		}
	}

    public void LoadData()
    {
        foreach(KeyValuePair<int, FixtureTableItem> pair in m_fixtures)
        {
            // Rows are filled from the cup's current fixture data, and each row keeps the position
            // Init gave it.
            pair.Value.LoadData(CupManager.instance.cup.FindFixtureByID(pair.Key));
        }
    }

    public void UpdateData(Fixture f)
    {
        FixtureTableItem item;
        // A fixture that is not in this table is ignored.
        if(!m_fixtures.TryGetValue(f.orderID, out item)) { return; }

        item.LoadData(f);
    }
}
