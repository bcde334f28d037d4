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
		List<ObjectPersistence.PackOdds> list = packData.FullPackOdds();
		for (int i = 0; i < list.Count; i++)
		{
			GameObject gameObject = NGUITools.AddChild(oddsTable.gameObject, rowItemPrefab);
			PackOddsRowItem component = gameObject.GetComponent<PackOddsRowItem>();
			component.SetOddsData(list[i]);
			component.SetIndex(i);
		}
		oddsTable.repositionNow = true;
	}
}
