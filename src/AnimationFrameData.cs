/*
 * Serializable entry tying a person animation type to its frame range, playback flags and
 * follow-up animation.
 */
using UnityEngine;

[System.Serializable]
public class AnimationFrameData
{
	public Enums.PersonAminations animationType;
	public int startFrame;
	public int endFrame;
	public bool reverse;
	public bool playOnce;
	public Enums.PersonAminations transitionAnimation;
}
