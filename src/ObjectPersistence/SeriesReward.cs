/*
 * Tracks progress toward a reward series. The configuration (goal, level range and reward names)
 * comes from XML. Only id and progress are saved, to XML or to a server object, so a reloaded
 * entry needs UpdateValues to get its configuration back.
 */
using System;
using System.Xml.Linq;
using Sfs2X.Entities.Data;

namespace ObjectPersistence
{
    public class SeriesReward
    {
        public string id;
        public int goal;
        public int progress;
        public int minimumLevel;
        public int maximumLevel = int.MaxValue;
        public string[] rewards = new string[0];

        public void AddProgress(int amount)
        {
            progress += amount;
        }

        public float PercentComplete()
        {
            // A goal of zero or less counts as complete; otherwise the result is progress over
            // goal capped at 1. For example, 3 of 4 gives 0.75 and 6 of 4 gives 1.
            return goal <= 0 ? 1f : Math.Min(1f, (float)progress / goal);
        }

        public bool ReadyForCollection()
        {
            // There is no special case here, so with a zero goal the reward is ready as soon as
            // progress is zero or more.
            return progress >= goal;
        }

        //takes the configured values, keeps the id and progress
        public void UpdateValues(SeriesReward configured)
        {
            goal = configured.goal;
            minimumLevel = configured.minimumLevel;
            maximumLevel = configured.maximumLevel;
            // Arrays are reference types, so both objects now share the same rewards array.
            rewards = configured.rewards;
        }

        public XElement ToXml()
        {
            XElement elem = new XElement(ObjectivesManager.ACTIVE_SERIES_ELEMENT);
            elem.SetAttributeValue("id", id);
            elem.SetAttributeValue("progress", progress);
            return elem;
        }

        public static SeriesReward ParseFromXml(XElement elem)
        {
            if (elem == null)
            {
                return null;
            }

            // Missing attributes take defaults: goal becomes 0 and maxLevel int.MaxValue. Rewards
            // are split on commas without trimming, so "a,b" gives two names and "a, b" keeps a
            // leading space.
            return new SeriesReward()
            {
                id = elem.Attribute("id") == null ? string.Empty : elem.Attribute("id").Value,
                progress = elem.Attribute("progress") == null ? 0 : int.Parse(elem.Attribute("progress").Value),
                goal = elem.Attribute("goal") == null ? 0 : int.Parse(elem.Attribute("goal").Value),
                minimumLevel = elem.Attribute("minLevel") == null ? 0 : int.Parse(elem.Attribute("minLevel").Value),
                maximumLevel = elem.Attribute("maxLevel") == null ? int.MaxValue : int.Parse(elem.Attribute("maxLevel").Value),
                rewards = elem.Attribute("rewards") == null ? new string[0] : elem.Attribute("rewards").Value.Split(',')
            };
        }

        public ISFSObject ToSFS()
        {
            ISFSObject sfs = SFSObject.NewInstance();
            sfs.PutUtfString("id", id);
            sfs.PutInt("progress", progress);
            return sfs;
        }

        public static SeriesReward FromSFS(ISFSObject sfs)
        {
            // Restores only id and progress, leaving goal at 0 until UpdateValues runs.
            return new SeriesReward() { id = sfs.GetUtfString("id"), progress = sfs.GetInt("progress") };
        }
    }
}
