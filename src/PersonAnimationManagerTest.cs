/*
 * Cycles sprites on every subscribed renderer from one coroutine started in Start. Each subscriber
 * moves one sprite every 0.08 seconds. Subscribers live in a static list, so they can register
 * before this singleton starts. Each AnimationData keeps its own counter, which wraps after the
 * last sprite.
 */
using System;
using System.Collections;
using UnityEngine;

public class PersonAnimationManagerTest : Singleton<PersonAnimationManagerTest>
{
    public Sprite[] sprites;
    readonly WaitForSeconds wait = new WaitForSeconds(0.08f);

    void Start()
    {
        StartCoroutine(UpdateAnimation());
    }

    IEnumerator UpdateAnimation()
    {
        while (true)
        {
            var list = animators;
            var size = animators.Length;
            var array = list.array;

            for (int i = 0; i < size; i++)
            {
                AnimationData ad = array[i];
                // Entries without a renderer are skipped and keep their counter.
                if (ad.renderer == null)
                    continue;
                ad.renderer.sprite = sprites[ad.counter];
                ad.counter++;

                // Example: with 10 sprites, counter 9 shows the last sprite and then wraps to 0.
                if (ad.counter == sprites.Length)
                    ad.counter = 0;
            }
            yield return wait;
        }
    }

    static DynamicArray<AnimationData> animators = new DynamicArray<AnimationData>(2, true);

    public static void Subscribe(AnimationData ad)
    {
        animators.Add(ad);
    }
}

public class AnimationData : IComparable<AnimationData>
{
    public int counter;
    public float speed;
    public SpriteRenderer renderer;

    public int CompareTo(AnimationData other)
    {
        return 0;
    }
}
