/*
 * Holds the data for drawing people, all assigned in the inspector: colour palettes for skin,
 * clothing and hair, photo clothing, face-part sprites split by sex where they differ, and
 * speech-bubble icons. GetSpeechIcon maps a person's activity to its bubble icon, and the other
 * public fields are read directly by other classes. Any field left unassigned comes back as null.
 */
using UnityEngine;

public class DataPlaceholderPerson : SingletonNonDestroy<DataPlaceholderPerson>
{

    [Header("Person colors")]

    public Color[] personSkinColor;
    public Color[] personShirtColors;
    public Color[] personPantsColors;
    public Color[] personShoeColors;
    public Color[] personHairColors;

    [Header("Person photo sprites")]
    public Sprite[] personPhotoClothesNonColorableFemale;
    public Sprite[] personPhotoClothesNonColorableMale;
    public Sprite[] personPhotoClothesColorable;

    [Header("Speech bubble sprites")]
    public Sprite checkInIcon;
    public Sprite selfCheckInIcon;
    public Sprite bagDropIcon;
    public Sprite securityCheckpointIcon;
    public Sprite passportCheckpointIcon;
    public Sprite bathroomIcon;
    public Sprite informationIcon;
    public Sprite snackIcon;
    public Sprite trashIcon;
    public Sprite foodRoomIcon;
    public Sprite shopRoomIcon;
    public Sprite businessLoungeIcon;
    public Sprite staffRoomIcon;
    public Sprite workingIcon;
    public Sprite restIcon;
    public Sprite remoteTransferIcon;
    public Sprite boardingIcon;

    public Sprite securityExitIcon;
    public Sprite baggageClaimIcon;

    public Sprite busIcon;
    public Sprite personCarIcon;
    public Sprite taxiIcon;
    public Sprite parkingLotIcon;
    public Sprite subwayIcon;

    public Sprite pathIssueIcon;

    public Sprite happyIcon;
    public Sprite neutralIcon;
    public Sprite angryIcon;
    public Sprite stressedIcon;
    public Sprite repairIcon;
    public Sprite healIcon;
    public Sprite secureIcon;

    [Header("New Person Photo Sprites")]
    public Sprite[] faces;

    [Space]
    public Sprite[] hairsFemale;
    public Sprite[] hairsMale;

    [Space]
    public Sprite[] noses;

    [Space]
    public Sprite[] mouthsFemale;
    public Sprite[] mouthsMale;

    [Space]
    public Sprite[] eyesFemale;
    public Sprite[] eyesMale;

    /// <summary>
    /// Each listed activity returns its own icon field, except ReliefSelf and InformSelf, which
    /// share bathroomIcon. Callers must handle null, because unlisted activities and unassigned
    /// icon fields both yield no sprite.
    /// </summary>
    public Sprite GetSpeechIcon(Enums.PersonActivity activityType)
    {
        switch (activityType)
        {
            case Enums.PersonActivity.CheckIn:
                return checkInIcon;
            case Enums.PersonActivity.SelfCheckIn:
                return selfCheckInIcon;
            case Enums.PersonActivity.BagDrop:
                return bagDropIcon;
            case Enums.PersonActivity.SecurityCheckpoint:
                return securityCheckpointIcon;
            case Enums.PersonActivity.PassportCheckpoint:
                return passportCheckpointIcon;

            // Both activities fall through to the same return, so they show the bathroom icon.
            case Enums.PersonActivity.ReliefSelf:
            case Enums.PersonActivity.InformSelf:
                return bathroomIcon;

            case Enums.PersonActivity.Snack:
                return snackIcon;
            case Enums.PersonActivity.Trash:
                return trashIcon;

            case Enums.PersonActivity.Eat:
                return foodRoomIcon;
            case Enums.PersonActivity.Shop:
                return shopRoomIcon;
            case Enums.PersonActivity.AirlineLounge:
                return businessLoungeIcon;
            case Enums.PersonActivity.StaffRoom:
                return staffRoomIcon;
            case Enums.PersonActivity.Work:
                return workingIcon;
            case Enums.PersonActivity.Rest:
                return restIcon;

            case Enums.PersonActivity.RemoteTransfer:
                return remoteTransferIcon;
            case Enums.PersonActivity.BoardAircraft:
                return boardingIcon;

            case Enums.PersonActivity.Subway:
                return subwayIcon;
            case Enums.PersonActivity.SecurityExit:
                return securityExitIcon;
            case Enums.PersonActivity.BaggageClaim:
                return baggageClaimIcon;
            case Enums.PersonActivity.Bus:
                return busIcon;
            case Enums.PersonActivity.PersonCar:
                return personCarIcon;
            case Enums.PersonActivity.Taxi:
                return taxiIcon;
            case Enums.PersonActivity.ParkingLot:
                return parkingLotIcon;

            case Enums.PersonActivity.PathIssue:
                return pathIssueIcon;
            case Enums.PersonActivity.Happy:
                return happyIcon;
            case Enums.PersonActivity.Neutral:
                return neutralIcon;
            case Enums.PersonActivity.Angry:
                return angryIcon;
            case Enums.PersonActivity.Stressed:
                return stressedIcon;
            case Enums.PersonActivity.Repair:
                return repairIcon;
            case Enums.PersonActivity.Heal:
                return healIcon;
            case Enums.PersonActivity.Secure:
                return secureIcon;
            // Activities with no icon get null rather than a fallback sprite.
            default:
                return null;
        }
    }

}
