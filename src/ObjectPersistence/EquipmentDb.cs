/*
 * Unity component that loads the equipment store at startup and applies later XML updates. Awake
 * resolves the save path, so Init must run after it. Init prefers the saved file; if loading it
 * throws, Init discards the partly filled store and falls back to the bundled XML asset. The other
 * methods pass lookups straight to the store.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ObjectPersistence
{
	public class EquipmentDb : MonoBehaviour
	{
		[SerializeField]
		private TextAsset m_equipmentXml;

		private EquipmentStore m_equipmentStore = new EquipmentStore();
		private string m_saveFileLocation;

		private void Awake()
		{
			m_saveFileLocation = ContentManagementSystem.CMS.GetDataPath("Equipment.xml");
		}

		public void Init()
		{
			if (File.Exists(m_saveFileLocation))
			{
				try
				{
					m_equipmentStore.LoadFromFile(m_saveFileLocation);
					return;
				}
				catch
				{
					// Replacing the store drops anything the failed load had already added before
					// the bundled XML is read.
					m_equipmentStore = new EquipmentStore();
				}
			}
			m_equipmentStore.LoadFromTextAsset(m_equipmentXml);
		}

		public void UpdateFromXml(string text, int version, bool saveToDisk)
		{
			m_equipmentStore.UpdateFromXml(text, version);
			if (saveToDisk)
			{
				// Writes to the same path Init reads, so a saved update is what the next start
				// loads.
				m_equipmentStore.SaveToFile(m_saveFileLocation);
			}
		}

		public IEquipment GetEquipmentByType(int id, EquipmentStore.eEquipmentType type)
		{
			return m_equipmentStore.GetEquipmentById(id, type);
		}

		public List<IEquipment> GetAllEquipmentByType(EquipmentStore.eEquipmentType type)
		{
			return m_equipmentStore.GetEquipment(type);
		}

		public IEquipment GetBat(int id) { return m_equipmentStore.GetBat(id); }
		public IEquipment GetCleat(int id) { return m_equipmentStore.GetCleat(id); }
		public IEquipment GetGlove(int id) { return m_equipmentStore.GetGlove(id); }
		public List<IEquipment> GetBats() { return m_equipmentStore.GetBats(); }
		public List<IEquipment> GetCleats() { return m_equipmentStore.GetCleats(); }
		public List<IEquipment> GetGloves() { return m_equipmentStore.GetGloves(); }
	}
}
