public class ObjectiveResultsPanel : ResultScreenPanel
{
}
