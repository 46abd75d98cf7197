/*
 * Holds a person's zone permissions as serializable boolean flags. The generic and specific zone
 * types each map to one flag, which can be set, cleared or queried by enum. HasAccess combines
 * these flags with the blanket global, unrestricted and international access switches to decide
 * whether a zone may be entered. Every switch ignores enum values it does not list. The queries
 * report false for these values.
 */
using System;
using UnityEngine;

[Serializable]
public class PersonPermissions
{
    public bool globalAccess;
    public bool restrictedGlobalAccess;
    public bool unrestrictedAccess;
    public bool terminalAccess;
    public bool internationalAccess;

    public bool openZoneAllowed;
    public bool secureZoneAllowed;
    public bool globalZoneAllowed;
    public bool restrictedGenericZoneAllowed;

    public bool staffZoneAllowed;
    public bool priorityZoneAllowed;
    public bool noSpecificZoneAllowed;
    public bool restrictedSpecificZoneAllowed;
    public bool internationalZoneAllowed;

    /// <summary>
    /// Starts at 1.
    /// </summary>
    public float nodeUsageModifier = 1f;

    /// <summary>
    /// Scratch fields written during each HasAccess call. They keep the last computed answer
    /// between calls rather than any persistent permission.
    /// </summary>
    private bool allowGeneric;
    private bool allowSpecific;

    /// <summary>
    /// True when both the open and the secure generic zones are allowed at once.
    /// </summary>
    public bool ConflictingGenericZoneAllowances { get { return openZoneAllowed && secureZoneAllowed; } }
    /// <summary>
    /// True when both "no specific zone" and the international zone are allowed at once.
    /// </summary>
    public bool ConflictingSpecificZoneAllowances { get { return noSpecificZoneAllowed && internationalZoneAllowed; } }

    /// <summary>
    /// Only sets flags and never clears them. Permissions granted earlier stay set until removed
    /// explicitly.
    /// </summary>
    public void AddToAllowedGenericZoneType(Enums.GenericZoneType genericZone)
    {
        switch (genericZone)
        {
            case Enums.GenericZoneType.OpenZone:
                openZoneAllowed = true;
                break;

            case Enums.GenericZoneType.SecureZone:
                secureZoneAllowed = true;
                break;

            case Enums.GenericZoneType.GlobalZone:
                globalZoneAllowed = true;
                break;

            case Enums.GenericZoneType.RestrictedZone:
                restrictedGenericZoneAllowed = true;
                break;
        }
    }

    public void AddToAllowedSpecificZoneType(Enums.SpecificZoneType specificZone)
    {
        switch (specificZone)
        {
            case Enums.SpecificZoneType.StaffZone:
                staffZoneAllowed = true;
                break;

            case Enums.SpecificZoneType.PriorityZone:
                priorityZoneAllowed = true;
                break;

            case Enums.SpecificZoneType.None:
                noSpecificZoneAllowed = true;
                break;

            case Enums.SpecificZoneType.RestrictedZone:
                restrictedSpecificZoneAllowed = true;
                break;

            case Enums.SpecificZoneType.InternationalZone:
                internationalZoneAllowed = true;
                break;
        }
    }
    
    /// <summary>
    /// Clears only the matching flag. An enum value not listed here leaves every flag unchanged.
    /// </summary>
    public void RemoveAllowedGenericZoneType(Enums.GenericZoneType genericZone)
    {
        switch (genericZone)
        {
            case Enums.GenericZoneType.OpenZone:
                openZoneAllowed = false;
                break;

            case Enums.GenericZoneType.SecureZone:
                secureZoneAllowed = false;
                break;

            case Enums.GenericZoneType.GlobalZone:
                globalZoneAllowed = false;
                break;

            case Enums.GenericZoneType.RestrictedZone:
                restrictedGenericZoneAllowed = false;
                break;
        }
    }

    public void RemoveAllowedSpecificZoneType(Enums.SpecificZoneType specificZone)
    {
        switch (specificZone)
        {
            case Enums.SpecificZoneType.StaffZone:
                staffZoneAllowed = false;
                break;

            case Enums.SpecificZoneType.PriorityZone:
                priorityZoneAllowed = false;
                break;

            case Enums.SpecificZoneType.None:
                noSpecificZoneAllowed = false;
                break;

            case Enums.SpecificZoneType.RestrictedZone:
                restrictedSpecificZoneAllowed = false;
                break;

            case Enums.SpecificZoneType.InternationalZone:
                internationalZoneAllowed = false;
                break;
        }
    }

    /// <summary>
    /// Reads the flag matching the enum. Any unlisted value is treated as not allowed.
    /// </summary>
    public bool GenericZoneTypeAllowed(Enums.GenericZoneType genericZone)
    {
        switch (genericZone)
        {
            case Enums.GenericZoneType.OpenZone:
                return openZoneAllowed;

            case Enums.GenericZoneType.SecureZone:
                return secureZoneAllowed;

            case Enums.GenericZoneType.GlobalZone:
                return globalZoneAllowed;

            case Enums.GenericZoneType.RestrictedZone:
                return restrictedGenericZoneAllowed;

            default:
                return false;
        }
    }

    public bool SpecificZoneTypeAllowed(Enums.SpecificZoneType specificZone)
    {
        switch (specificZone)
        {
            case Enums.SpecificZoneType.StaffZone:
                return staffZoneAllowed;

            case Enums.SpecificZoneType.PriorityZone:
                return priorityZoneAllowed;

            case Enums.SpecificZoneType.None:
                return noSpecificZoneAllowed;

            case Enums.SpecificZoneType.RestrictedZone:
                return restrictedSpecificZoneAllowed;

            case Enums.SpecificZoneType.InternationalZone:
                return internationalZoneAllowed;

            default:
                return false;
        }
    }

    /// <summary>
    /// The checks run in order of precedence: global access allows everything. Unrestricted access
    /// allows every zone except the global zone and the two restricted kinds, and a refusal there
    /// is final. Only after these do the per-zone flags apply.
    /// </summary>
    public bool HasAccess(Enums.GenericZoneType genericZoneType, Enums.SpecificZoneType specificZoneType)
    {
        if (globalAccess) { return true; }

        if (unrestrictedAccess)
        {
            if (genericZoneType != Enums.GenericZoneType.GlobalZone && genericZoneType != Enums.GenericZoneType.RestrictedZone && specificZoneType != Enums.SpecificZoneType.RestrictedZone)
            {
                return true;
            }
            return false;
        }

        allowGeneric = GenericZoneTypeAllowed(genericZoneType);
        allowSpecific = false;

        // Without international access, an area with no specific zone is allowed automatically.
        // With internationalAccess set, the same area needs noSpecificZoneAllowed. For example, an
        // open zone with specific type None and openZoneAllowed set passes for a domestic person
        // but fails for an international one without that flag.
        if (!internationalAccess && specificZoneType == Enums.SpecificZoneType.None)
        {
            allowSpecific = true;
        }
        else
        {
            allowSpecific = SpecificZoneTypeAllowed(specificZoneType);
        }

        // Both halves must pass. Being allowed the specific zone does not make up for a generic
        // zone that is forbidden.
        return allowGeneric && allowSpecific;
    }

    /// <summary>
    /// Checks the specific zone alone. Unlike the two-argument overload, unrestricted access grants
    /// every specific type here, including the restricted zone.
    /// </summary>
    public bool HasAccess(Enums.SpecificZoneType specificZoneType)
    {
        if (globalAccess) { return true; }
        if (unrestrictedAccess) { return true; }

        allowSpecific = false;

        // The same rule as in the two-argument overload applies: without international access, a
        // None zone is allowed automatically.
        if (!internationalAccess && specificZoneType == Enums.SpecificZoneType.None)
        {
            allowSpecific = true;
        }
        else
        {
            allowSpecific = SpecificZoneTypeAllowed(specificZoneType);
        }

        return allowSpecific;
    }
}
