/*
 * Configures the player's Animator. SetupPlayerOverrides clears every clip override on the runtime
 * AnimatorOverrideController, applies the player's signature clips and records the batting side.
 * PlayUIAnimation and PlayGameplayAnimations then read that side to place and turn the model. Call
 * SetupPlayerOverrides first; until then m_isLeftHanded stays false.
 */
using System.Collections.Generic;
using UnityEngine;
using ObjectPersistence;

[RequireComponent(typeof(Animator))]
public class PlayerAnimationManager : MonoBehaviour {

	private bool m_isLeftHanded;

    private const string IDLE_READY_CLIP = "Base.batter_idleReady01";
    private const string RANDOM = "Random";

	public void SetupPlayerOverrides(Player player, PlayerData playerMetaData) {
        //Change animations to player preferred
        var anim = GetComponent<Animator>();
        // The cast throws if the Animator's controller is not an AnimatorOverrideController.
        var aoc = (AnimatorOverrideController)anim.runtimeAnimatorController;
        AnimationClipOverrides clipOverrides = new AnimationClipOverrides(aoc.overridesCount);
        aoc.GetOverrides(clipOverrides);
        foreach (KeyValuePair<AnimationClip, AnimationClip> entry in clipOverrides) {
            // Setting each entry to null removes any override left over from a previous player, so
            // only this player's signature clips end up applied.
            clipOverrides[entry.Key.name] = null;
        }

        if(playerMetaData.SignatureClips != null && playerMetaData.SignatureClips.Length > 0) {
            foreach(OverrideClip clip in playerMetaData.SignatureClips) {
                if (clip != null && clip.clip != null) {
                    // The clip type's enum name is used as the key, in the same name form the
                    // reset loop uses.
                    clipOverrides[clip.clipType.ToString()] = clip.clip;
                }
            }
        }        
        
        aoc.ApplyOverrides(clipOverrides);
        anim.runtimeAnimatorController = aoc;                       
               

		m_isLeftHanded = player.ShouldBatLeft;
		anim.SetBool("PlayerHand", m_isLeftHanded);
       
    }

	public void PlayUIAnimation(){
		Animator anim = GetComponent<Animator>();
        anim.Play(Animator.StringToHash(IDLE_READY_CLIP));
		transform.position = new Vector3(0f, -0.9121828f, 0f);
		// Left-handed batters are turned 180 degrees about Y; right-handed ones face forward.
		Quaternion rot = Quaternion.Euler(new Vector3(0f, m_isLeftHanded ? 180 : 0, 0f));
		gameObject.transform.localRotation = rot;
	}

    public void PlayGameplayAnimations() {
        Animator anim = GetComponent<Animator>();
        // The sideways offset follows handedness: 0.7 for a left-handed batter, -0.7 for a
        // right-handed one.
        transform.position = new Vector3(m_isLeftHanded ? .7f : -.7f, 0f, 0f);
        Quaternion rot = Quaternion.Euler(0f, 0f, 0f); ;
        gameObject.transform.rotation = rot;

        anim.SetInteger(RANDOM, 1);
    }
}
