/*
 * Rebuilds the odds list on each ShowOdds call. It destroys the rows already under the table, sets
 * the title, then creates and fills one prefab row per entry from FullPackOdds.
 */
using System.Collections.Generic;
using UnityEngine;

public class PackOddsTable : MonoBehaviour
{
	[SerializeField]
	private UILabel tableTitleLabel;

	[SerializeField]
	private UITable oddsTable;

	[SerializeField]
	private GameObject rowItemPrefab;

	public void ShowOdds(ObjectPersistence.PackData packData)
	{
		foreach (Transform item in oddsTable.transform)
		{
			Object.Destroy(item.gameObject);
		}
		oddsTable.Reposition();
		tableTitleLabel.text = string.Format("Probabilities: {0}", packData.PackName);
		List<ObjectPersistence.PackOdds> odds = packData.FullPackOdds();
		for (int i = 0; i < odds.Count; i++)
		{
			GameObject row = NGUITools.AddChild(oddsTable.gameObject, rowItemPrefab);
			PackOddsRowItem rowItem = row.GetComponent<PackOddsRowItem>();
			rowItem.SetOddsData(odds[i]);
			// Passing the index gives alternating row shading.
			rowItem.SetIndex(i);
		}
		// Asks the table to lay out the new rows.
		oddsTable.repositionNow = true;
	}
}
