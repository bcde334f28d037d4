/*
 * Loads the consumable definitions, preferring a saved copy in the data folder and falling back to
 * the copy bundled with the build; updates can be written back to the saved copy.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ObjectPersistence
{
	public class ConsumableDb : MonoBehaviour
	{
		[SerializeField]
		private TextAsset m_consumablesXml;

		private ConsumableStore m_consumableStore = new ConsumableStore();
		private string m_saveFileLocation;

		private void Awake()
		{
			// Set in Awake, so Init and saving must come after it.
			m_saveFileLocation = ContentManagementSystem.CMS.GetDataPath("Consumables.xml");
		}

		public void Init()
		{
			if (File.Exists(m_saveFileLocation))
			{
				try
				{
					m_consumableStore.LoadFromFile(m_saveFileLocation);
					return;
				}
				catch
				{
					// A failed load starts again from a fresh store and then falls through to the
					// bundled data.
					m_consumableStore = new ConsumableStore();
				}
			}
			m_consumableStore.LoadFromTextAsset(m_consumablesXml);
		}

		public void UpdateFromXml(string text, int version, bool saveToDisk)
		{
			m_consumableStore.UpdateFromXml(text, version);
			if (saveToDisk)
			{
				// Saved to the same path, so the next Init loads this update.
				m_consumableStore.SaveToFile(m_saveFileLocation);
			}
		}

		public IConsumable GetConsumable(int id)
		{
			return m_consumableStore.GetConsumableById(id);
		}

		public bool IsActive(int id)
		{
			IConsumable consumable = GetConsumable(id);
			// Unknown ids count as not active.
			return consumable != null && consumable.Type == ConsumableStore.eType.Active;
		}

		public List<IConsumable> GetPassives() { return m_consumableStore.GetPassives(); }
		public List<IConsumable> GetActives() { return m_consumableStore.GetActives(); }
	}
}
