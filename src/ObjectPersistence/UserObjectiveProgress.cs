/*
 * Tracks one user's progress toward a single objective and converts that progress to and from XML
 * and SFSObject form. FromObjective attaches the objective itself. AddProgress adds to the count,
 * capping it at the objective's goal, and PercentComplete reports the resulting fraction. Both
 * parse methods restore only the id, progress and the two flags, so the objective field stays null
 * until a caller sets it. Until then AddProgress returns false, and PercentComplete returns 0
 * unless the entry is already complete.
 */
using System.Xml.Linq;
using Sfs2X.Entities.Data;

namespace ObjectPersistence
{
    public class UserObjectiveProgress
    {
        public string objectiveId;
        public Objective objective;
        public int progress;
        public bool complete;
        public bool collected;

        public static UserObjectiveProgress FromObjective(Objective obj)
        {
            return new UserObjectiveProgress() { objectiveId = obj.id, objective = obj };
        }

        //returns true when this progress completes the objective
        public bool AddProgress(int amount)
        {
            // Once complete, or while no objective is attached (as after either parse method),
            // progress is frozen and false is returned.
            if (complete || objective == null)
            {
                return false;
            }

            progress += amount;
            // Progress is clamped at the goal: with goal 10 and progress 8, adding 5 stores 10 and
            // marks the entry complete.
            if (progress >= objective.goal)
            {
                progress = objective.goal;
                complete = true;
            }
            return complete;
        }

        public float PercentComplete()
        {
            if (complete)
            {
                return 1f;
            }
            // A goal of zero or less gives 0 instead of dividing by zero; progress 3 of goal 4
            // gives 0.75.
            return objective == null || objective.goal <= 0 ? 0f : (float)progress / objective.goal;
        }

        public XElement ToXML()
        {
            XElement elem = new XElement(ObjectivesManager.OBJECTIVE_ELEMENT);
            elem.SetAttributeValue("id", objectiveId);
            elem.SetAttributeValue("progress", progress);
            // Both flags are written as "1" or "0", the only form ParseFromXml reads as true.
            elem.SetAttributeValue("complete", complete ? "1" : "0");
            elem.SetAttributeValue(ObjectivesManager.COLLECTED, collected ? "1" : "0");
            return elem;
        }

        public static UserObjectiveProgress ParseFromXml(XElement elem)
        {
            // Missing attributes default to an empty id, zero progress and false flags; a progress
            // value that is not an integer makes int.Parse throw.
            return new UserObjectiveProgress()
            {
                objectiveId = elem.Attribute("id") == null ? string.Empty : elem.Attribute("id").Value,
                progress = elem.Attribute("progress") == null ? 0 : int.Parse(elem.Attribute("progress").Value),
                complete = elem.Attribute("complete") != null && elem.Attribute("complete").Value == "1",
                collected = elem.Attribute(ObjectivesManager.COLLECTED) != null && elem.Attribute(ObjectivesManager.COLLECTED).Value == "1"
            };
        }

        public ISFSObject ToSFS()
        {
            ISFSObject sfs = SFSObject.NewInstance();
            sfs.PutUtfString("id", objectiveId);
            sfs.PutInt("progress", progress);
            sfs.PutBool("complete", complete);
            sfs.PutBool(ObjectivesManager.COLLECTED, collected);
            return sfs;
        }

        public static UserObjectiveProgress ParseFromSFS(ISFSObject sfs)
        {
            return new UserObjectiveProgress()
            {
                objectiveId = sfs.GetUtfString("id"),
                progress = sfs.GetInt("progress"),
                complete = sfs.GetBool("complete"),
                collected = sfs.GetBool(ObjectivesManager.COLLECTED)
            };
        }
    }
}
