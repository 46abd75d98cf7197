/*
 * On Start, replaces the required SpriteRenderer's sprite with one picked at random from
 * spritesToRandomizeFrom.
 */
using UnityEngine;
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRandomizer : MonoBehaviour
{
    public Sprite[] spritesToRandomizeFrom;

    private void Start()
    {
        GetComponent<SpriteRenderer>().sprite = spritesToRandomizeFrom[Utils.RandomRangeI(0, spritesToRandomizeFrom.Length - 1)];
    }
}
