/*
 * Assembles a person portrait from layered UI Images: face, neck, eyes, mouth, nose, hair and
 * clothes. InitializePersonPhoto caches the child Images and their RectTransforms and must run
 * before SetPhotoSprites. SetPhotoSprites picks sprites by the indices in a PersonAppearance from
 * lists on the DataPlaceholderPerson singleton, sizes each rect from its sprite's pixel size and
 * tints the layers. It then calls SetCustomHairPosition to place the hair vertically for the
 * chosen style.
 */
using UnityEngine;
using UnityEngine.UI;

public class PersonPhotoUI : MonoBehaviour
{
    Image face;
    Image neck;

    Image rightEye;
    Image leftEye;

    Image mouth;
    Image nose;

    Image hair;

    Image clothes;

    RectTransform hairRect;
    RectTransform faceRect;
    RectTransform rightEyeRect;
    RectTransform leftEyeRect;
    RectTransform noseRect;
    RectTransform mouthRect;

    RectTransform clothesRect;

    /// <summary>
    /// Scale from sprite pixels to rect size for face layers, so a 400 by 500 pixel face sprite
    /// gets a 90 by 112.5 rect; clothes use CLOTHES_SIZE, so a 400 pixel wide sprite becomes 60.
    /// </summary>
    const float FACE_SIZE = 0.225f;
    public const float CLOTHES_SIZE = 0.15f;

    /// <summary>
    /// Children are found by fixed names; a missing child makes transform.Find return null and the
    /// chained GetComponent call throw. The neck gets no cached rect because it is never resized.
    /// </summary>
    public void InitializePersonPhoto()
    {
        face = transform.Find("Face").GetComponent<Image>();
        neck = transform.Find("Neck").GetComponent<Image>();
        rightEye = transform.Find("RightEye").GetComponent<Image>();
        leftEye = transform.Find("LeftEye").GetComponent<Image>();

        mouth = transform.Find("Mouth").GetComponent<Image>();
        nose = transform.Find("Nose").GetComponent<Image>();
        hair = transform.Find("Hair").GetComponent<Image>();
        clothes = transform.Find("Clothes").GetComponent<Image>();

        hairRect = hair.GetComponent<RectTransform>();
        faceRect = face.GetComponent<RectTransform>();
        rightEyeRect = rightEye.GetComponent<RectTransform>();
        leftEyeRect = leftEye.GetComponent<RectTransform>();
        noseRect = nose.GetComponent<RectTransform>();
        mouthRect = mouth.GetComponent<RectTransform>();

        clothesRect = clothes.GetComponent<RectTransform>();
    }

    public void SetPhotoSprites(PersonAppearance personAppearance)
    {
        face.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.faces[personAppearance.photoFaceIndex];
        // Female appearances use the female mouth, hair, eye and non-colourable clothes lists, and
        // any other gender value uses the male lists. Colourable clothes come from one shared
        // list, and both eyes get the same sprite.
        if (personAppearance.genderType == Enums.Gender.Female)
        {
            mouth.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.mouthsFemale[personAppearance.photoMouthIndex];
            hair.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.hairsFemale[personAppearance.photoHairIndex];
            rightEye.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.eyesFemale[personAppearance.photoEyeIndex];
            leftEye.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.eyesFemale[personAppearance.photoEyeIndex];

            if (personAppearance.hasColorableClothing)
            {
                clothes.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personPhotoClothesColorable[personAppearance.photoClothesIndex];
            }
            else
            {
                clothes.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personPhotoClothesNonColorableFemale[personAppearance.photoClothesIndex];
            }
        }
        else
        {
            mouth.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.mouthsMale[personAppearance.photoMouthIndex];
            hair.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.hairsMale[personAppearance.photoHairIndex];
            rightEye.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.eyesMale[personAppearance.photoEyeIndex];
            leftEye.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.eyesMale[personAppearance.photoEyeIndex];

            if (personAppearance.hasColorableClothing)
            {
                clothes.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personPhotoClothesColorable[personAppearance.photoClothesIndex];
            }
            else
            {
                clothes.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personPhotoClothesNonColorableMale[personAppearance.photoClothesIndex];
            }
        }

        // A null hair sprite hides the hair layer and skips its resize, since reading rect from a
        // null sprite would throw; the other layers are resized without such a check.
        hair.enabled = hair.sprite != null;
        if (hair.enabled)
        {
            hairRect.sizeDelta = new Vector2(hair.sprite.rect.width, hair.sprite.rect.height) * FACE_SIZE;
        }
        // The nose sprite comes from one list for both genders and, unlike the face, neck and
        // mouth, is not tinted with the skin colour.
        nose.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.noses[personAppearance.photoNoseIndex];

        faceRect.sizeDelta = new Vector2(face.sprite.rect.width, face.sprite.rect.height) * FACE_SIZE;
        leftEyeRect.sizeDelta = new Vector2(leftEye.sprite.rect.width, leftEye.sprite.rect.height) * FACE_SIZE;
        rightEyeRect.sizeDelta = new Vector2(rightEye.sprite.rect.width, rightEye.sprite.rect.height) * FACE_SIZE;
        clothesRect.sizeDelta = new Vector2(clothes.sprite.rect.width, clothes.sprite.rect.height) * CLOTHES_SIZE;
        noseRect.sizeDelta = new Vector2(nose.sprite.rect.width, nose.sprite.rect.height) * FACE_SIZE; ;
        mouthRect.sizeDelta = new Vector2(mouth.sprite.rect.width, mouth.sprite.rect.height) * FACE_SIZE;

        clothes.color = personAppearance.personClothingColorVector;
        hair.color = personAppearance.personHairColorVector;

        face.color = personAppearance.personSkinColorVector;
        neck.color = personAppearance.personSkinColorVector;
        // Unity scales all four Color channels, so skin (1, 0.8, 0.6, 1) gives a mouth colour of
        // (0.8, 0.64, 0.48, 0.8), with alpha reduced as well.
        mouth.color = personAppearance.personSkinColorVector * 0.8f;

        SetCustomHairPosition(personAppearance);
    }

    /// <summary>
    /// Sets the hair's local Y from the style: female styles 0 and 1 use 342, 2 uses 283, 3 uses
    /// 285 and any later index 281, and every male style uses 281. It runs even when the hair layer
    /// is hidden.
    /// </summary>
    void SetCustomHairPosition(PersonAppearance personAppearance)
    {
        if (personAppearance.genderType == Enums.Gender.Female)
        {
            switch (personAppearance.photoHairIndex)
            {
                case 0:
                    hairRect.localPosition = Utils.SetY(hairRect.localPosition, 342);
                    break;

                case 1:
                    hairRect.localPosition = Utils.SetY(hairRect.localPosition, 342);
                    break;

                case 2:
                    hairRect.localPosition = Utils.SetY(hairRect.localPosition, 283);
                    break;

                case 3:
                    hairRect.localPosition = Utils.SetY(hairRect.localPosition, 285);
                    break;

                default:
                    hairRect.localPosition = Utils.SetY(hairRect.localPosition, 281);
                    break;
            }
        }
        else
        {
            hairRect.localPosition = Utils.SetY(hairRect.localPosition, 281);
        }
    }

}
