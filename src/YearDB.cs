using ObjectPersistence;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Handles accessing saved year information, including data from XML
/// </summary>
public class YearDB : MonoBehaviour {  
  [SerializeField]
  private TextAsset m_yearDataTextAsset;

  private YearStore m_yearStore = new YearStore();

  // Called when new year information has been loaded from the servers
  public event Action YearsChanged;

  /// <summary>
  /// Must run first; until then GetYearOptions returns null.
  /// </summary>
  public void Init() {
    m_yearStore.LoadFromTextAsset(m_yearDataTextAsset);
  }

  public List<YearOptionData> GetYearOptions() {
    return m_yearStore.GetYearOptions();
  }

  public int GetHighestYear() {
    // Sorts a copy, leaving the store's order; 2019, 2021, 2020 gives 2021. An empty list throws.
    List<YearOptionData> yearOptions = m_yearStore.GetYearOptions().OrderByDescending(yearOpt => yearOpt.Year).ToList();
    return yearOptions[0].Year;
  }

  /// <summary>
  /// Primarily used when loading up new XML data from the servers.
  /// </summary>
  /// <param name="text">Text in XML form of the new YearData.</param>
  /// <param name="version">Version from the servers.</param>
  /// <param name="saveToDisk">Currently has no effect.</param>
  public void UpdateFromXml(string text, int version, bool saveToDisk) {
    m_yearStore.UpdateFromXml(text, version);

    // Raised after the store updates, so handlers see the new years.
    if (YearsChanged != null) {
      YearsChanged.Invoke();
    }
  }
}

public class YearOptionData {
  public int Year { get; set; }
  public bool IsLocked { get; set; }
}
