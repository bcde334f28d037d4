// The results screen's panel of objectives completed in the game.
public class ObjectiveResultsPanel : ResultScreenPanel
{
}
