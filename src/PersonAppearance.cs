/*
 * Serializable record of a person's look: gender, photo part and clothes indices, a colorable
 * clothing flag, and color vectors for clothes, pants, skin, hair and shoes.
 */
using System;
using UnityEngine;

[Serializable]
public class PersonAppearance
{
    public Enums.Gender genderType;
    public int photoFaceIndex;
    public int photoHairIndex;
    public int photoEyeIndex;
    public int photoNoseIndex;
    public int photoMouthIndex;

    public int photoClothesIndex;

    public bool hasColorableClothing;

    public Vector4 personClothingColorVector;
    public Vector4 personPantsColorVector;
    public Vector4 personSkinColorVector;
    public Vector4 personHairColorVector;
    public Vector4 personShoeColorVector;
}
