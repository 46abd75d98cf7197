/*
 * Persistent singleton that builds the person mesh animation frames at startup and looks up frame
 * data for each animation.
 */
using UnityEngine;

public class DataPlaceholderAnimations : SingletonNonDestroy<DataPlaceholderAnimations>
{
    public FSG.MeshAnimator.MeshAnimation personAnimation;

    public Mesh baseMesh;

    public RuntimeAnimatorController concordeNoseAnimation;
    public RuntimeAnimatorController tu144NoseAnimation;

    private void Awake()
    {
        // The base singleton setup and Initialize run before frames are generated from baseMesh.
        base.Awake();

        personAnimation.Initialize();
        personAnimation.GenerateFrames(baseMesh);
    }

    public AnimationFrameData[] animations;

    /// <summary>
    /// Linear search that returns the first entry with a matching type, so a duplicate entry is
    /// never reached. When nothing matches, it logs and returns null.
    /// </summary>
    public AnimationFrameData GetPersonAnimation(Enums.PersonAminations animation)
    {
        for (int i = 0; i < animations.Length; i++)
        {
            var anim = animations[i];
            if (anim.animationType == animation)
            {
                return anim;
            }
        }
        Debug.Log("No animation found");
        return null;
    }
}
