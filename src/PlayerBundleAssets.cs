using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Process-wide cache of jumbotron head textures, keyed by player id and then team id.
/// AddJumbotronImage keeps the first texture stored for a pair and ignores later ones.
/// GetJumbotronImage returns null for any pair never added.
/// </summary>
public static class PlayerBundleAssets {

    private static Dictionary<int, Dictionary<int, Texture>> JumbotronImages = new Dictionary<int, Dictionary<int, Texture>>();

    public static void AddJumbotronImage(int playerId, int teamId, Texture image) {
        if (!JumbotronImages.ContainsKey(playerId)) {
            JumbotronImages.Add(playerId, new Dictionary<int, Texture>());
        }

        if(!JumbotronImages[playerId].ContainsKey(teamId))
            JumbotronImages[playerId].Add(teamId, image);
    }

    public static Texture GetJumbotronImage(int playerId, int teamId) {
        if (!JumbotronImages.ContainsKey(playerId) || !JumbotronImages[playerId].ContainsKey(teamId)) {
            return null;
        }
        return JumbotronImages[playerId][teamId];
    }
}
