/*
 * Puts a rendered preview of a uniform into a texture and builds display strings for it: team
 * uniforms draw on team data, all-star uniforms on their year, and any other uniform uses its
 * plain name.
 */
using ObjectPersistence;
using ContentManagementSystem;

using System;
using UnityEngine;

public class JerseyPreview : MonoBehaviour
{
    //Local Variables
    [SerializeField]
    private UITexture previewTexture;

    //Methods
    public void ShowUniform(UniformData uniform)
    {
        try
        {
            // Any exception from the render lookup is only logged, and the texture already shown
            // stays in place.
            var jersey = TextureLibrary.GetUniformPreviewRender(uniform);
            previewTexture.mainTexture = jersey;
        }
        catch(Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public string DisplayName(UniformData uniform)
    {
        // The team check comes first, so a uniform flagged as both team and all-star gets the team
        // format, such as team short name plus uniform name.
        if(uniform.IsTeamUniform)
        {
            var team = DatabaseManager.PlayerDb.GetTeam(uniform.teamId);
            return string.Format("{0} {1}", team.ShortName, uniform.name);
        }
        else if(uniform.IsASGUniform)
        {
            return string.Format("{0} ASG", uniform.year);
        }

        return uniform.name;
    }

    public string FullDescription(UniformData uniform)
    {
        if(uniform.IsTeamUniform)
        {
            var team = DatabaseManager.PlayerDb.GetTeam(uniform.teamId);
            return string.Format("{0} {1} {2} uniform", team.Location, team.Name, uniform.name);
        }
        else if(uniform.IsASGUniform)
        {
            return string.Format("{0} All Star Uniform", uniform.year);
        }

        return uniform.name;
    }

}
