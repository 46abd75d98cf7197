/*
 * Builds a player avatar from layered UI images and records the chosen parts in a
 * PersonAppearance. Awake caches the child Images and their RectTransforms, Start rolls a random
 * look, and button handlers step single parts forward or back through gender-specific sprite
 * arrays held by the DataPlaceholderPerson singleton. Each part is stored as an index into the
 * array that SetListsByGender selected, so the indices only make sense together with the stored
 * gender. SetButtonDirection must run before CycleAvatarObject, because each step applies the op
 * delegate it sets. SetPlayerAppearance hands the result to the main menu controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CEOAvatarBuilderUI : MonoBehaviour {

    /// <summary>
    /// Layers of the avatar photo. The neck only ever receives the skin color, so it has no cached
    /// RectTransform below.
    /// </summary>
    private Image hair, face, rightEye, leftEye, nose, mouth, clothes, neck;

    private RectTransform hairRect, faceRect, rightEyeRect, leftEyeRect, noseRect, mouthRect, clothesRect;

    /// <summary>
    /// Current position of each part in its array, kept in step with playerAppearance. The hair
    /// color and skin color indices point into the shared color arrays; the rest point into the
    /// gender-specific sprite arrays.
    /// </summary>
    private int hairArrayIndex, hairColorArrayIndex, faceArrayIndex, skinColorArrayIndex, eyesArrayIndex, noseArrayIndex, mouthArrayIndex, clothesArrayIndex;

    private PersonAppearance playerAppearance;

    /// <summary>
    /// Point at the singleton's arrays for the current gender. Faces and noses are the same arrays
    /// for both genders.
    /// </summary>
    private Sprite[] currentPersonPhotoFaces, currentPersonPhotoHairs, currentPersonPhotoNoses, currentPersonPhotoMouths, currentPersonPhotoEyes, currentPersonPhotoClothesNonColorable;

    /// <summary>
    /// Step applied by CycleAvatarObject, either +1 or -1, chosen by SetButtonDirection. It is null
    /// until that method runs with a recognized direction.
    /// </summary>
    private Func<int, int> op;

    /// <summary>
    /// Scale from sprite pixel size to UI size for face parts. A 400 by 300 sprite becomes 90 by
    /// 67.5.
    /// </summary>
    private const float FACE_SIZE = 0.225f;

    /// <summary>
    /// Same scaling for clothes. A 400 by 300 sprite becomes 60 by 45.
    /// </summary>
    public const float CLOTHES_SIZE = 0.15f;

    void Awake(){
        // Each lookup expects these exact child names under AvatarPhoto.
        Transform avatarContainer = this.transform.Find("AvatarPhoto");
        this.hair = avatarContainer.Find("Hair").GetComponent<Image>();
        this.face = avatarContainer.Find("Face").GetComponent<Image>();
        this.rightEye = avatarContainer.Find("RightEye").GetComponent<Image>();
        this.leftEye = avatarContainer.Find("LeftEye").GetComponent<Image>();
        this.nose = avatarContainer.Find("Nose").GetComponent<Image>();
        this.mouth = avatarContainer.Find("Mouth").GetComponent<Image>();
        this.clothes = avatarContainer.Find("Clothes").GetComponent<Image>();
        this.neck = avatarContainer.Find("Neck").GetComponent<Image>();

        this.hairRect = this.hair.GetComponent<RectTransform>();
        this.faceRect = this.face.GetComponent<RectTransform>();
        this.rightEyeRect = this.rightEye.GetComponent<RectTransform>();
        this.leftEyeRect = this.leftEye.GetComponent<RectTransform>();
        this.noseRect = this.nose.GetComponent<RectTransform>();
        this.mouthRect = this.mouth.GetComponent<RectTransform>();
        this.clothesRect = this.clothes.GetComponent<RectTransform>();

        // Created here so it exists before Start rolls the first appearance.
        playerAppearance = new PersonAppearance();
    }

    void Start(){
        // Runs after Awake, so the images and playerAppearance are ready. The first look also
        // picks a random gender.
        RandomizeAppearance(true);
    }

    private void RandomizeAppearance(bool randomizeGender){
        // Random values under 0.5 pick Female, and the rest pick Male.
        if(randomizeGender) playerAppearance.genderType = Utils.RandomRangeF(0.0f, 1.0f) < 0.5f ? Enums.Gender.Female : Enums.Gender.Male; 

        // Must come before the index rolls below, since each index is drawn against the array for
        // this gender.
        this.SetListsByGender(playerAppearance.genderType);

        this.hairArrayIndex = Utils.RandomIndexInCollection(this.currentPersonPhotoHairs);
        this.hairColorArrayIndex = Utils.RandomIndexInCollection(SingletonNonDestroy<DataPlaceholderPerson>.Instance.personHairColors);

        this.faceArrayIndex = Utils.RandomIndexInCollection(this.currentPersonPhotoFaces);
        this.skinColorArrayIndex = Utils.RandomIndexInCollection(SingletonNonDestroy<DataPlaceholderPerson>.Instance.personSkinColor);

        this.eyesArrayIndex = Utils.RandomIndexInCollection(this.currentPersonPhotoEyes);
        this.noseArrayIndex = Utils.RandomIndexInCollection(this.currentPersonPhotoNoses);

        this.mouthArrayIndex = Utils.RandomIndexInCollection(this.currentPersonPhotoMouths);
        this.clothesArrayIndex = Utils.RandomIndexInCollection(this.currentPersonPhotoClothesNonColorable);

        this.hair.sprite = this.currentPersonPhotoHairs[this.hairArrayIndex];
        // A null hair sprite hides the layer and leaves its old size in place. The hair color is
        // still applied below.
        this.hair.enabled = this.hair.sprite != null;
        if(this.hair.enabled) this.hairRect.sizeDelta = new Vector2(this.hair.sprite.rect.width, this.hair.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;
        this.hair.color = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personHairColors[this.hairColorArrayIndex];

        this.face.sprite = this.currentPersonPhotoFaces[this.faceArrayIndex];
        // Size follows the sprite's own pixel rectangle, so parts of different sizes keep their
        // proportions.
        this.faceRect.sizeDelta = new Vector2(this.face.sprite.rect.width, this.face.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;
        this.face.color = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personSkinColor[this.skinColorArrayIndex];
        // The neck shares the skin color so it matches the face.
        this.neck.color = this.face.color;

        // Both eyes use the same sprite from one index.
        this.rightEye.sprite = this.currentPersonPhotoEyes[this.eyesArrayIndex];
        this.rightEyeRect.sizeDelta = new Vector2(this.rightEye.sprite.rect.width, this.rightEye.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;
        this.leftEye.sprite = this.currentPersonPhotoEyes[this.eyesArrayIndex];
        this.leftEyeRect.sizeDelta = new Vector2(this.leftEye.sprite.rect.width, this.leftEye.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;

        this.nose.sprite = this.currentPersonPhotoNoses[this.noseArrayIndex];
        this.noseRect.sizeDelta = new Vector2(this.nose.sprite.rect.width, this.nose.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;

        this.mouth.sprite = this.currentPersonPhotoMouths[this.mouthArrayIndex];
        this.mouthRect.sizeDelta = new Vector2(this.mouth.sprite.rect.width, this.mouth.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;
        // Unity scales all four channels, alpha included, so the mouth becomes a darker, slightly
        // more transparent tint of the skin.
        this.mouth.color = this.face.color*0.8f;

        this.clothes.sprite = this.currentPersonPhotoClothesNonColorable[this.clothesArrayIndex];
        this.clothesRect.sizeDelta = new Vector2(this.clothes.sprite.rect.width, this.clothes.sprite.rect.height)*CEOAvatarBuilderUI.CLOTHES_SIZE;

        // Copies the final choices into playerAppearance. Colors are stored as values and parts as
        // indices.
        this.playerAppearance.photoHairIndex = this.hairArrayIndex;
        this.playerAppearance.personHairColorVector = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personHairColors[this.hairColorArrayIndex];
        this.playerAppearance.photoFaceIndex = this.faceArrayIndex;
        this.playerAppearance.personSkinColorVector = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personSkinColor[this.skinColorArrayIndex];
        this.playerAppearance.photoEyeIndex = this.eyesArrayIndex;
        this.playerAppearance.photoNoseIndex = this.noseArrayIndex;
        this.playerAppearance.photoMouthIndex = this.mouthArrayIndex;
        this.playerAppearance.photoClothesIndex = this.clothesArrayIndex;

        // Hair height depends on both gender and hair index, so it is set only after both are
        // final.
        this.SetCustomHairPosition();
    }

    /// <summary>
    /// Steps the part named by objectType and updates both the image and playerAppearance; unknown
    /// names do nothing. The gender case flips the gender and rerolls every part and both colors,
    /// because the old indices pointed into the other gender's arrays.
    /// </summary>
    public void CycleAvatarObject(string objectType){
        switch(objectType){
            case "gender":
                this.playerAppearance.genderType = this.playerAppearance.genderType == Enums.Gender.Female ? Enums.Gender.Male : Enums.Gender.Female;
                this.RandomizeAppearance(false);
                break;
            case "hair":
                // Wraps around. With 5 hairs, stepping forward from 4 gives 5, which becomes 0;
                // stepping back from 0 gives -1, which becomes 4.
                this.hairArrayIndex = this.CheckArrayBounds(this.op(this.hairArrayIndex), this.currentPersonPhotoHairs.Length);

                this.playerAppearance.photoHairIndex = this.hairArrayIndex;
                this.hair.sprite = this.currentPersonPhotoHairs[this.hairArrayIndex];
                this.hair.enabled = this.hair.sprite != null;
                if(this.hair.enabled) this.hairRect.sizeDelta = new Vector2(this.hair.sprite.rect.width, this.hair.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;
                // Female hair offsets depend on the index, so the position is refreshed on each
                // hair change.
                this.SetCustomHairPosition();
                break;
            case "hairColor":
                this.hairColorArrayIndex = this.CheckArrayBounds(this.op(this.hairColorArrayIndex), SingletonNonDestroy<DataPlaceholderPerson>.Instance.personHairColors.Length);
               this.hair.color = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personHairColors[this.hairColorArrayIndex];

                this.playerAppearance.personHairColorVector = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personHairColors[this.hairColorArrayIndex];
                break; 
            case "face":
                this.faceArrayIndex = this.CheckArrayBounds(this.op(this.faceArrayIndex), this.currentPersonPhotoFaces.Length);

                this.face.sprite = this.currentPersonPhotoFaces[this.faceArrayIndex];
                this.faceRect.sizeDelta = new Vector2(this.face.sprite.rect.width, this.face.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;

                this.playerAppearance.photoFaceIndex = this.faceArrayIndex;
                break;
            case "skinColor": 
                this.skinColorArrayIndex = this.CheckArrayBounds(this.op(this.skinColorArrayIndex), SingletonNonDestroy<DataPlaceholderPerson>.Instance.personSkinColor.Length);

                this.face.color = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personSkinColor[this.skinColorArrayIndex];
                // The mouth and neck follow the skin, kept in the same relation as in
                // RandomizeAppearance.
                this.mouth.color = this.face.color*0.8f;
                this.neck.color = this.face.color;

                this.playerAppearance.personSkinColorVector = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personSkinColor[this.skinColorArrayIndex];
                break;
            case "eyes":
                this.eyesArrayIndex = this.CheckArrayBounds(this.op(this.eyesArrayIndex), this.currentPersonPhotoEyes.Length);

                this.rightEye.sprite = this.currentPersonPhotoEyes[this.eyesArrayIndex];
                this.rightEyeRect.sizeDelta = new Vector2(this.rightEye.sprite.rect.width, this.rightEye.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;
                this.leftEye.sprite = this.currentPersonPhotoEyes[this.eyesArrayIndex];
                this.leftEyeRect.sizeDelta = new Vector2(this.leftEye.sprite.rect.width, this.leftEye.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;

                this.playerAppearance.photoEyeIndex = this.eyesArrayIndex;
                break;
            case "nose":
               this.noseArrayIndex = this.CheckArrayBounds(this.op(this.noseArrayIndex), this.currentPersonPhotoNoses.Length);

                this.nose.sprite = this.currentPersonPhotoNoses[this.noseArrayIndex];
                this.noseRect.sizeDelta = new Vector2(this.nose.sprite.rect.width, this.nose.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;

                this.playerAppearance.photoNoseIndex = this.noseArrayIndex;
                break; 
            case "mouth":
               this.mouthArrayIndex = this.CheckArrayBounds(this.op(this.mouthArrayIndex), this.currentPersonPhotoMouths.Length);

                this.mouth.sprite = this.currentPersonPhotoMouths[this.mouthArrayIndex];
                this.mouthRect.sizeDelta = new Vector2(this.mouth.sprite.rect.width, this.mouth.sprite.rect.height)*CEOAvatarBuilderUI.FACE_SIZE;

                this.playerAppearance.photoMouthIndex = this.mouthArrayIndex;
                break; 
            case "clothes":
               this.clothesArrayIndex = this.CheckArrayBounds(this.op(this.clothesArrayIndex), this.currentPersonPhotoClothesNonColorable.Length);

                this.clothes.sprite = this.currentPersonPhotoClothesNonColorable[this.clothesArrayIndex];
                this.clothesRect.sizeDelta = new Vector2(this.clothes.sprite.rect.width, this.clothes.sprite.rect.height)*CEOAvatarBuilderUI.CLOTHES_SIZE;

                this.playerAppearance.photoClothesIndex = this.clothesArrayIndex;
                break; 
        }
    }

    /// <summary>
    /// Sets only the hair's local Y. Female hair at index 0 or 1 goes to 180, index 2 to 153, index
    /// 3 to 160, and any other index to 149; male hair always goes to 149.
    /// </summary>
    private void SetCustomHairPosition(){
        // This slight modification to position for female hair increase aesthetics appeal of the hair, change at your own risk.
        if(playerAppearance.genderType == Enums.Gender.Female){
            switch (this.hairArrayIndex){
                case 0:
                case 1:
                    this.hairRect.localPosition = Utils.SetY(this.hairRect.localPosition, 180);
                    break; 
                case 2:
                    this.hairRect.localPosition = Utils.SetY(this.hairRect.localPosition, 153);
                    break;
                case 3:
                    this.hairRect.localPosition = Utils.SetY(this.hairRect.localPosition, 160);
                    break;
                default:
                    this.hairRect.localPosition = Utils.SetY(this.hairRect.localPosition, 149);
                    break;
            }
        }else{
            this.hairRect.localPosition = Utils.SetY(this.hairRect.localPosition, 149);
        }
    }

    /// <summary>
    /// Sets the step that the next CycleAvatarObject calls apply. Any other string keeps the
    /// previous step.
    /// </summary>
    public void SetButtonDirection(String direction){
        switch(direction){
            case "forward":
                this.op = (x => x + 1);
                break;
            case "backward":
                this.op = (x => x - 1);
                break;
        }
    }

    /// <summary>
    /// A gender value other than Female or Male leaves the arrays as they were.
    /// </summary>
    private void SetListsByGender(Enums.Gender gender){
        switch(gender){
            case Enums.Gender.Female:
                this.currentPersonPhotoFaces = SingletonNonDestroy<DataPlaceholderPerson>.Instance.faces;
                this.currentPersonPhotoHairs = SingletonNonDestroy<DataPlaceholderPerson>.Instance.hairsFemale;
                this.currentPersonPhotoNoses = SingletonNonDestroy<DataPlaceholderPerson>.Instance.noses;
                this.currentPersonPhotoMouths = SingletonNonDestroy<DataPlaceholderPerson>.Instance.mouthsFemale;
                this.currentPersonPhotoEyes = SingletonNonDestroy<DataPlaceholderPerson>.Instance.eyesFemale;
                this.currentPersonPhotoClothesNonColorable = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personPhotoClothesNonColorableFemale;
                break;
            case Enums.Gender.Male:
                this.currentPersonPhotoFaces = SingletonNonDestroy<DataPlaceholderPerson>.Instance.faces;
                this.currentPersonPhotoHairs = SingletonNonDestroy<DataPlaceholderPerson>.Instance.hairsMale;
                this.currentPersonPhotoNoses = SingletonNonDestroy<DataPlaceholderPerson>.Instance.noses;
                this.currentPersonPhotoMouths = SingletonNonDestroy<DataPlaceholderPerson>.Instance.mouthsMale;
                this.currentPersonPhotoEyes = SingletonNonDestroy<DataPlaceholderPerson>.Instance.eyesMale;
                this.currentPersonPhotoClothesNonColorable = SingletonNonDestroy<DataPlaceholderPerson>.Instance.personPhotoClothesNonColorableMale;
                break;
        }
    }

    /// <summary>
    /// Wraps an index that has stepped past either end. Any value at or above lenght gives 0, and
    /// any value at or below -1 gives lenght - 1. With lenght 3, an input of 3 gives 0, -1 gives 2,
    /// and 1 stays 1.
    /// </summary>
    private int CheckArrayBounds(int arrayIndex, int lenght){
        if(arrayIndex >= lenght)
            return 0;
        else if(arrayIndex <= -1)
            return lenght - 1;
        return arrayIndex;
    }

    ///<summary>
    ///Set player appearance in singleton node.
    ///</summary>
    public void SetPlayerAppearance(){
        // Passes the appearance built so far to the main menu controller's new session profile.
        Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.playerAppearance = this.playerAppearance;
    }

}
