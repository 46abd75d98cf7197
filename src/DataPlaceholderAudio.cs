/*
 * Holds sound assets assigned in the Unity inspector on one long-lived singleton and turns enum
 * requests into those assets. A caller passes an Enums.AudioClip to GetAudioClip to get a clip,
 * where some values pick a random element from an array, and can pass the same value to
 * GetPersistentVolumeModifierValue for a per-sound volume factor. Aircraft sound packs are looked
 * up through a dictionary built on first use from the aircraftAudios array. Engine type and
 * aircraft size choose a mixer group from two arrays. AircraftAudio is the serialized per-aircraft
 * record that those packs are made of.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

/// <summary>
/// Derives from SingletonNonDestroy with itself as the type argument; every public field is filled
/// in the inspector, and nothing in this class assigns them at runtime.
/// </summary>
public class DataPlaceholderAudio : SingletonNonDestroy<DataPlaceholderAudio>
{
    /// <summary>
    /// Header and Space attributes here and below only group and separate fields in the Unity
    /// inspector and do not change runtime behaviour.
    /// </summary>
    [Header("--- UI ---")]

    [Space]
    [Header("Main menu")]
    public AudioClip[] splitFlapDisplayClick;
    /// <summary>
    /// The main-menu arrays are read through Utils.RandomItemInCollection in GetAudioClip, so
    /// repeated requests for the same enum value can return different elements.
    /// </summary>
    public AudioClip[] mainMenuAircraftFlyby;
    public AudioClip[] mainMenuTerminalAnnouncement;
    public AudioClip mainMenuSoundtrack;

    [Header("Generic UI")]
    // Game time
    public AudioClip pauseTime;
    /// <summary>
    /// These speed clips, together with pauseTime, get a factor of 1.5 from
    /// GetPersistentVolumeModifierValue, while timeNextDay falls through to the default of 1.
    /// </summary>
    public AudioClip normalTime;
    public AudioClip doubleTime;
    public AudioClip tripleTime;
    public AudioClip timeNextDay;

    // Generic audio events
    public AudioClip typeText;
    public AudioClip recieveNotification;
    public AudioClip newEmail;
    public AudioClip deleteEmail;

    [Space]
    [Header("UI objects")]
    public AudioClip click;
    /// <summary>
    /// Returned for the PointerEnter enum value, and click for PointerClick; their volume factors
    /// are 0.1 and 0.35.
    /// </summary>
    public AudioClip hover;

    public AudioClip confirmOption;
    public AudioClip openDropdown;
    public AudioClip openMenu;
    public AudioClip closeMenu;
    public AudioClip switchTab;

    [Space]
    [Header("Objects and construction")]
    public AudioClip placeObject;
    public AudioClip removeObject;
    public AudioClip enableBulldozer;
    public AudioClip summonContractors;
    public AudioClip dismissContractors;
    public AudioClip zoneArea;
    public AudioClip powerOnObject;
    public AudioClip powerOffObject;
    public AudioClip paintObject;

    [Space]
    [Header("Economy")]
    public AudioClip recieveMoney;
    public AudioClip payMoney;
    /// <summary>
    /// Serves as a random pool for two enum values: OpenContract and SwitchTab both draw one
    /// element from this array.
    /// </summary>
    public AudioClip[] openContract;
    public AudioClip signContract;
    public AudioClip cancelContract;
    public AudioClip stampDocument;

    [Space]
    [Header("--- World ---")]

    [Header("Items and structures")]
    public AudioClip itemBuilt;
    public AudioClip smallStructureBuilt;
    public AudioClip structureBuilt;
    public AudioClip largeStructureBuilt;

    [Space]
    [Header("Terminal")]
    public AudioClip confirmCheckin;

    public AudioClip flushToilet;
    public AudioClip rinseSink;

    public AudioClip baggageBayIdle;
    public AudioClip baggageBayActive;

    public AudioClip doorAutoOpen;
    public AudioClip doorAutoClose;

    public AudioClip doorWoodenOpen;
    public AudioClip doorWoodenClose;

    [Space]
    [Header("Persons")]
    public AudioClip[] performConstruction;
    public AudioClip contractorIdleAmbience;
    public AudioClip[] terminalAmbiance;

    [Space]
    [Header("Weather audio")]
    public AudioClip[] rainAudioClips;
    public AudioClip[] hailAudioClips;
    public AudioClip[] sleetAudioClips;
    public AudioClip[] thunderAudioClips;
    public AudioClip[] windAudioClips;

    [Space]
    [Header("Generic aircraft")]
    public GameObject engineSoundPrefab;
    public GameObject flapsSoundPrefab;

    public AudioClip genericStandAmbiance;
    public AudioClip hangarRepair;

    [Space]
    [Header("Aircraft touchdowns")]
    public AudioClip smallTouchDownSoft;
    public AudioClip smallTouchDownHard;
    public AudioClip mediumTouchDownHard;
    public AudioClip largeTouchDownHard;

    // Prop plane sounds
    [Header("Aircraft props")]
    public AudioClip[] propLoops;
    public AudioClip propShutDown1;
    public AudioClip propStartUp1;
    public GameObject takeoffSFXObject;
    public GameObject apuPrefab;
    public AudioClip[] propTakeoffSounds;

    // Jet plane sounds
    [Space]
    [Header("Aircraft jets")]
    public AudioClip[] jetLoops;
    public AudioClip jetShutDown1;
    public AudioClip jetStartUp1;
    public AudioClip[] jetTakeoffSounds;

    // Broken engines
    [Space]
    [Header("Broken engines")]
    public AudioClip brokenProp;
    public AudioClip brokenJet;

    // Vehicle lifts
    [Space]
    [Header("Vehicle lifts")]
    public AudioClip cateringLiftDeploy;
    public AudioClip cateringLiftRetract;

    [Space]
    [Header("Incidents")]
    public AudioClip SOS;
    /// <summary>
    /// GetAudioClip reads this array by fixed position, from 0 for IncidentEmergencyLanding to 11
    /// for IncidentVolcano. The inspector order must match that mapping, and the array needs at
    /// least 12 elements, or the later incident cases throw IndexOutOfRangeException.
    /// </summary>
    public AudioClip[] incidentAudioClips;

    [Header("--- Specific aircraft objects ---")]
    public GameObject terminalAudioPrefab;
    /// <summary>
    /// Source for the sound-pack dictionary. Each element's soundPack must be unique, because the
    /// dictionary is filled with Add.
    /// </summary>
    public AircraftAudio[] aircraftAudios;

    [Space]
    [Header("--- Audio Mixers ---")]
    public AudioMixerGroup[] jetMixerGroups;
    public AudioMixerGroup[] propMixerGroups;

    // Reference dictionaries
    private Dictionary<Enums.AircraftSoundPack, AircraftAudio> aircraftSoundPack;
    /// <summary>
    /// Built lazily on the first get and then kept. Edits to aircraftAudios made after that first
    /// access are not reflected, because the map is rebuilt only while the field is null.
    /// </summary>
    private Dictionary<Enums.AircraftSoundPack, AircraftAudio> AircraftSoundPack
    {
        get
        {
            if (aircraftSoundPack == null)
            {
                aircraftSoundPack = new Dictionary<Enums.AircraftSoundPack, AircraftAudio>();

                for (int i = 0; i < aircraftAudios.Length; i++)
                {
                    // Dictionary.Add throws ArgumentException on a repeated soundPack. The partly
                    // filled dictionary is already stored in the field at that point, so later
                    // gets return it as is instead of retrying.
                    aircraftSoundPack.Add(aircraftAudios[i].soundPack, aircraftAudios[i]);
                }
            }

            return aircraftSoundPack;
        }
    }

    // Get audio clips
    public AudioClip GetAudioClip(Enums.AudioClip audioClip)
    {
        // Listing the default case first has no effect on matching in C#. Any enum value without a
        // case below logs the message and returns null.
        switch (audioClip)
        {
            default:
                // Uses Debug.Log rather than Debug.LogWarning, so the message appears as an
                // ordinary log entry, with the enum name supplied by ToString.
                Debug.Log("[WARNING]: Returned a null audio clip (" + audioClip.ToString() + "). This is not allowed! Shame on you.");
                return null;

            // Time control sounds
            case Enums.AudioClip.PauseTime:
                return pauseTime;

            case Enums.AudioClip.NormalTime:
                return normalTime;

            case Enums.AudioClip.DoubleTime:
                return doubleTime;

            case Enums.AudioClip.TripleTime:
                return tripleTime;

            case Enums.AudioClip.TimeNextDay:
                return timeNextDay;

            // Generic UI sounds
            case Enums.AudioClip.TypeText:
                return typeText;

            case Enums.AudioClip.RecieveNotification:
                return recieveNotification;

            case Enums.AudioClip.NewEmail:
                return newEmail;

            case Enums.AudioClip.DeleteEmail:
                return deleteEmail;

            // Main menu sounds
            case Enums.AudioClip.SplitFlapDisplayClick:
                // Utils.RandomItemInCollection picks one clip from the array, so two consecutive
                // SplitFlapDisplayClick requests may differ.
                return Utils.RandomItemInCollection(splitFlapDisplayClick);

            case Enums.AudioClip.MainMenuAircraftFlyby:
                return Utils.RandomItemInCollection(mainMenuAircraftFlyby);

            case Enums.AudioClip.MainMenuTerminalAnnouncement:
                return Utils.RandomItemInCollection(mainMenuTerminalAnnouncement);

            // UI input
            case Enums.AudioClip.PointerEnter:
                return hover;

            case Enums.AudioClip.PointerClick:
                return click;

            case Enums.AudioClip.ConfirmOption:
                return confirmOption;

            case Enums.AudioClip.OpenDropdown:
                return openDropdown;

            case Enums.AudioClip.OpenMenu:
                return openMenu;

            case Enums.AudioClip.CloseMenu:
                return closeMenu;

            case Enums.AudioClip.SwitchTab:
                // Draws from the same openContract pool as the OpenContract case further down.
                return Utils.RandomItemInCollection(openContract);

            // Objects and structures
            case Enums.AudioClip.PlaceObject:
                return placeObject;

            case Enums.AudioClip.RemoveObject:
                return removeObject;

            case Enums.AudioClip.EnableBulldozer:
                return enableBulldozer;

            case Enums.AudioClip.SummonContractos:
                return summonContractors;

            case Enums.AudioClip.DismissContractors:
                return dismissContractors;

            case Enums.AudioClip.ZoneArea:
                return zoneArea;

            case Enums.AudioClip.PowerOnObject:
                return powerOnObject;

            case Enums.AudioClip.PowerOffObject:
                return powerOffObject;

            // Economy
            case Enums.AudioClip.RecieveMoney:
                return recieveMoney;

            case Enums.AudioClip.PayMoney:
                return payMoney;

            case Enums.AudioClip.OpenContract:
                return Utils.RandomItemInCollection(openContract);

            case Enums.AudioClip.SignContract:
                return signContract;

            case Enums.AudioClip.CancelContract:
                return cancelContract;

            // Objects and structures
            case Enums.AudioClip.ItemBuilt:
                return itemBuilt;

            case Enums.AudioClip.SmallStructureBuilt:
                return smallStructureBuilt;

            case Enums.AudioClip.LargeStructureBuilt:
                return largeStructureBuilt;

            // Terminal and persons
            case Enums.AudioClip.ConfirmCheckin:
                return confirmCheckin;

            case Enums.AudioClip.FlushToilet:
                return flushToilet;

            case Enums.AudioClip.RinseSink:
                return rinseSink;

            case Enums.AudioClip.TerminalAmbience:
                // One random ambience clip per request from terminalAmbiance, and likewise
                // performConstruction below.
                return Utils.RandomItemInCollection(terminalAmbiance);

            case Enums.AudioClip.ContractorIdleAmbience:
                return contractorIdleAmbience;

            case Enums.AudioClip.PerformConstruction:
                return Utils.RandomItemInCollection(performConstruction);

            case Enums.AudioClip.PaintObject:
                return paintObject;

            case Enums.AudioClip.CateringLiftDeploy:
                return cateringLiftDeploy;

            case Enums.AudioClip.CateringLiftRetract:
                return cateringLiftRetract;

            case Enums.AudioClip.BaggageBayIdle:
                return baggageBayIdle;

            case Enums.AudioClip.BaggageBayActive:
                return baggageBayActive;

            // Doors
            case Enums.AudioClip.DoorAutoOpen:
                return doorAutoOpen;
            case Enums.AudioClip.DoorAutoClose:
                return doorAutoClose;

            case Enums.AudioClip.DoorWoodenOpen:
                return doorWoodenOpen;
            case Enums.AudioClip.DoorWoodenClose:
                return doorWoodenClose;

            // Documents
            case Enums.AudioClip.StampDocument:
                return stampDocument;

            // Incidents
            case Enums.AudioClip.SOS:
                return SOS;

            case Enums.AudioClip.IncidentEmergencyLanding:
                // Incident cases map one-to-one onto array positions 0 through 11. For example,
                // IncidentSevereWeather returns element 8, so reordering the inspector array
                // changes which clip each incident gets.
                return incidentAudioClips[0];

            case Enums.AudioClip.IncidentAircraftNotAirworthy:
                return incidentAudioClips[1];

            case Enums.AudioClip.IncidentGlobalEconomyCrash:
                return incidentAudioClips[2];

            case Enums.AudioClip.IncidentOilCrisis:
                return incidentAudioClips[3];

            case Enums.AudioClip.IncidentPandemic:
                return incidentAudioClips[4];

            case Enums.AudioClip.IncidentPlumbingFailure:
                return incidentAudioClips[5];

            case Enums.AudioClip.IncidentPowerSurge:
                return incidentAudioClips[6];

            case Enums.AudioClip.IncidentRailwaySignalFailure:
                return incidentAudioClips[7];

            case Enums.AudioClip.IncidentSevereWeather:
                return incidentAudioClips[8];

            case Enums.AudioClip.IncidentStaffStrike:
                return incidentAudioClips[9];

            case Enums.AudioClip.IncidentStaffStrikeAvoided:
                return incidentAudioClips[10];

            case Enums.AudioClip.IncidentVolcano:
                return incidentAudioClips[11];

            // Engine breakdowns
            case Enums.AudioClip.BrokenJetEngine:
                return brokenJet;

            case Enums.AudioClip.BrokenPropEngine:
                return brokenProp;
        }
    }

    // Some sounds should be consistent in volume, despite the master volume level. These sounds are returned here
    public float GetPersistentVolumeModifierValue(Enums.AudioClip audioClip)
    {
        // Returns a per-sound factor. Listed values range from 0.1 (PointerEnter, NewEmail) up to
        // 10 (RecieveMoney), and every other value gets 1. For example, a base volume of 0.5 times
        // the 0.35 for PointerClick gives 0.175.
        switch (audioClip)
        {
            // Pointer events
            case Enums.AudioClip.PointerEnter:
                return 0.1f;

            case Enums.AudioClip.PointerClick:
                return 0.35f;

            case Enums.AudioClip.NewEmail:
                return 0.1f;

            // Game time sounds
            case Enums.AudioClip.PauseTime:
            // Stacked case labels share one return, so all four time-speed values get 1.5.
            case Enums.AudioClip.NormalTime:
            case Enums.AudioClip.DoubleTime:
            case Enums.AudioClip.TripleTime:
                return 1.5f;

            // Open or cancel
            case Enums.AudioClip.OpenContract:
            case Enums.AudioClip.CancelContract:
                return 1.5f;

            case Enums.AudioClip.EnableBulldozer:
            case Enums.AudioClip.SignContract:
                return 0.25f;

            case Enums.AudioClip.ItemBuilt:
                return 5f;

            case Enums.AudioClip.RecieveMoney:
                return 10f;


            // Covers every value not listed above, including TimeNextDay and all incident values,
            // leaving their volume unchanged.
            default:
                return 1f;
        }
    }

    // Get aircraft audio package
    public bool TryGetAircraftAudioPackage(Enums.AircraftSoundPack aircraftSoundPack, out AircraftAudio aircraftAudio)
    {
        // The first call triggers the lazy dictionary build. When no pack matches, TryGetValue
        // returns false and sets aircraftAudio to null, so callers should check the bool before
        // using it.
        return AircraftSoundPack.TryGetValue(aircraftSoundPack, out aircraftAudio);
    }

    // Get aircraft mixer group
    public AudioMixerGroup GetAircraftMixerGroup(Enums.AircraftEngineType engineType, Enums.ThreeStepScale aircraftSize)
    {
        // Selects the mixer by engine type first, then by size. For example, Prop with Large goes
        // to the inner prop switch and returns propMixerGroups[1], while Jet with Medium returns
        // jetMixerGroups[1].
        switch (engineType)
        {
            // Jet engine
            case Enums.AircraftEngineType.Jet:
                switch (aircraftSize)
                {
                    case Enums.ThreeStepScale.Small:
                        return jetMixerGroups[0];
                    case Enums.ThreeStepScale.Medium:
                        return jetMixerGroups[1];
                    case Enums.ThreeStepScale.Large:
                        return jetMixerGroups[2];
                }
                // A size value not matched by the inner switch leaves it, and control reaches the
                // final fallback below.
                break;

            // Prop engine
            case Enums.AircraftEngineType.Prop:
                switch (aircraftSize)
                {
                    case Enums.ThreeStepScale.Small:
                        return propMixerGroups[0];
                    case Enums.ThreeStepScale.Medium:
                    case Enums.ThreeStepScale.Large:
                        return propMixerGroups[1];
                }
                // After either break, and for any engine type other than Jet or Prop, the method
                // returns jetMixerGroups[0], the small jet group.
                break;
        }

        // Default to jet engine
        return jetMixerGroups[0];
    }
}

// Class to store audio clips for aircraft in the scene
[System.Serializable]
public class AircraftAudio
{
    /// <summary>
    /// Key under which DataPlaceholderAudio stores this record in its sound-pack dictionary. Two
    /// records sharing a value make the dictionary build throw.
    /// </summary>
    public Enums.AircraftSoundPack soundPack;
    public string aircraftID;

    [Space]
    [Header("Audio clips")]
    public AudioClip ambience;
    public AudioClip apu;

    [Space]
    public AudioClip fullPower;
    public AudioClip highRev;
    public AudioClip lowRev;
    public AudioClip idle;

    [Space]
    public AudioClip reverser;

    [Space]
    public AudioClip startUp;
    public AudioClip shutDown;

    [Space]
    public AudioClip takeOffNear;
    public AudioClip takeOffDistance;

    [Header("Audio curves")]
    public AnimationCurve idleCurve;
    public AnimationCurve lowWhineCurve;
    public AnimationCurve highWhineCurve;
    public AnimationCurve fullPowerCurve;

    [Space]
    public AnimationCurve pitchCurve;

    [Range(0f, 1f)]
    public float idleVolume = 1;
    [Range(0f, 1f)]
    public float lowVolume = 1;
    [Range(0f, 1f)]
    public float highVolume = 1;
    [Range(0f, 1f)]
    public float fullPowerVolume = 1;

    [Range(0f, 2f)]
    public float pitchModifier = 1;
}
