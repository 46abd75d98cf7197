/*
 * At Start, registers this object's sprite renderer for shared sprite cycling, with a random start
 * frame and speed.
 */
using UnityEngine;

public class PersonAnimationTest : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    void Start()
    {
        PersonAnimationManagerTest.Subscribe(new AnimationData()
        {
            renderer = spriteRenderer,
            speed = Utils.RandomRangeF(0.1f, 1f),
            counter = Utils.RandomRangeI(0,10)
        });
    }
}
