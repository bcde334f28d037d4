/*
 * Parses XML shaped as Years/YearOption, with year and locked attributes, into a list of
 * YearOptionData, either from a Unity TextAsset or from a string paired with a server version.
 * Each load replaces the whole list, and the version stays -1 until UpdateFromXml succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence {
  /// <summary>
  /// A container for holding all the year options
  /// </summary>
  public class YearStore {
    // Stores the latest version we've seen
    private int m_version = -1;

    // The year options themselves
    private List<YearOptionData> m_yearOptions;

    public int Version {
      get { return m_version; }
    }

    public List<YearOptionData> GetYearOptions() {
      return m_yearOptions;
    }

    public void LoadFromTextAsset(TextAsset asset) {
      XDocument xDocument = XDocument.Parse(asset.text);
      LoadFromDocument(xDocument);
    }

    private void LoadFromDocument(XDocument document) {
      m_yearOptions = document.Element("Years").Elements("YearOption").Select(yearElement => CreateYearOption(yearElement)).ToList();
    }

    private YearOptionData CreateYearOption(XElement yearElement) {
      YearOptionData yearOption = new YearOptionData {
        Year = int.Parse(yearElement.Attribute("year").Value),
        IsLocked = bool.Parse(yearElement.Attribute("locked").Value)      
      };

      return yearOption;
    }

    public void UpdateFromXml(string text, int version) {
      var doc = XDocument.Parse(text);
      LoadFromDocument(doc);
      // Assigned only after parsing succeeds, so a throwing parse keeps both the previous list and
      // the previous version.
      m_version = version;
    }
  }
}
