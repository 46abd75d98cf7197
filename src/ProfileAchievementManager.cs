/*
 * Tracks whether achievements can still be earned in the current session and reads and writes
 * per-achievement progress in the active player's save. Each CheckProgress overload narrows the
 * achievement definitions to the locations open at the player's rank, then returns a copy of the
 * first one that matches the event, is being monitored and does not yet have that goal unlocked,
 * or null otherwise. UpdateAchievement sets one goal flag on a copy of the active location's entry
 * and hands it to UpdateAchievementData. That method compares the copy with the saved entry,
 * raises a popup or log entry, writes it back, saves and restamps the start time. Once
 * SetAchievementsInvalid has cleared IsValid, UpdateAchievementData records nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Security.Cryptography;
using System;
using UnityEngine.Rendering;

public class AchievementManager : SingletonNonDestroy<AchievementManager>
{

    //Sandbox
    public bool IsValid { get; set; }
    void Start()
    {
        IsValid = true;
    }

    public void SetAchievementsInvalid()
    {
        AchievementManager.Instance.IsValid = false;
        // Besides clearing the flag, this also tells the game log that achievements are disabled.
        GameLogManager.Instance.DisableAchievementsInGame();
    }

    //achievements
    public AchievementData CheckProgress(FlightTrackingTriggerNodeRunwayEnd runway, Enums.CompassDirection endOfRunway)
    {
        //get active achievements
        int playerLevel = PlayerProfileManager.Instance.activeProfile.rank;
        // An achievement definition is active when its Location appears in the list of locations
        // available at the player's rank. That list is fetched again for each definition tested.
        List<AchievementDataScriptable> activeAchievements = GameDataManager.Instance.Achievements.FindAll(item =>
            LocationManager.GetAvailableLocationsForLevel(playerLevel).IndexOf(item.Location) != -1);

        foreach (AchievementDataScriptable achievement in activeAchievements)
        {
            // The touchdown-A target is tested before B. A match whose goal is already unlocked
            // does not end the loop, so a later definition can still be returned.
            if (achievement.RunwayTouchdownTarget == Enums.GetTouchdownLengthValue(Enums.TouchdownLength.A) && endOfRunway == achievement.EndOfRunwayTarget &&
                MonitorProgress(achievement.AchievementId))
            {
                AchievementData updatedAchievement = GetAchievementDataFromSave(achievement.AchievementId);
                if (!updatedAchievement.UnlockedTouchdownA)
                {
                    return updatedAchievement;
                }
            }
            else if (achievement.RunwayTouchdownTarget == Enums.GetTouchdownLengthValue(Enums.TouchdownLength.B) && endOfRunway == achievement.EndOfRunwayTarget &&
                MonitorProgress(achievement.AchievementId))
            {
                AchievementData updatedAchievement = GetAchievementDataFromSave(achievement.AchievementId);
                if (!updatedAchievement.UnlockedTouchdownB)
                {
                    return updatedAchievement;
                }
            }
        }

        // null means the event completes no outstanding goal.
        return null;
    }

    /// <summary>
    /// A roundabout target of -1 means the definition has no target of that kind. smallRoundabout
    /// is always dereferenced, so it must not be null.
    /// </summary>
    public AchievementData CheckProgress(ConnectionEntry smallRoundabout, ConnectionEntry largeRoundabout = null)
    {
        AchievementData updatedAchievement = null;

        //get active achievements
        int playerLevel = PlayerProfileManager.Instance.activeProfile.rank;
        List<AchievementDataScriptable> activeAchievements = GameDataManager.Instance.Achievements.FindAll(item =>
            LocationManager.GetAvailableLocationsForLevel(playerLevel).IndexOf(item.Location) != -1);

        foreach (AchievementDataScriptable achievement in activeAchievements)
        {
            if (achievement.SmallRoundaboutTarget > -1 && achievement.SmallRoundaboutTarget == smallRoundabout.entryIndex &&
                MonitorProgress(achievement.AchievementId))
            {
                updatedAchievement = GetAchievementDataFromSave(achievement.AchievementId);

                // When a large roundabout is passed and the perfect goal is still open, the
                // definition's large target decides. A matching entry index returns the copy; a
                // target of -1 returns it as well; any other target returns null. Without a large
                // roundabout, or when the perfect goal is done, the copy is returned only if the
                // small goal is still open.
                if (largeRoundabout != null && !updatedAchievement.UnlockedPerfectRoundabout)
                {
                    if (achievement.LargeRoundaboutTarget > -1 && achievement.LargeRoundaboutTarget == largeRoundabout.entryIndex)
                    {
                        return updatedAchievement;
                    }
                    else if (achievement.LargeRoundaboutTarget == -1)
                    {
                        return updatedAchievement;
                    }
                    else
                    {
                        // Ends the whole search, even if later definitions would match.
                        return null;
                    }
                }
                else if (!updatedAchievement.UnlockedSmallRoundabout)
                {
                    return updatedAchievement;
                }
            }
            else if (largeRoundabout != null && achievement.LargeRoundaboutTarget > -1 && achievement.LargeRoundaboutTarget == largeRoundabout.entryIndex &&
                MonitorProgress(achievement.AchievementId))
            {
                updatedAchievement = GetAchievementDataFromSave(achievement.AchievementId);
                if (achievement.SmallRoundaboutTarget == -1 && !updatedAchievement.UnlockedLargeRoundabout)
                {
                    return updatedAchievement;
                }
            }
        }
        return null;
    }

    public AchievementData CheckProgress(WeatherController.WeatherConditionLevel weatherConditionLevel)
    {
        //get active achievements
        int playerLevel = PlayerProfileManager.Instance.activeProfile.rank;
        List<AchievementDataScriptable> activeAchievements = GameDataManager.Instance.Achievements.FindAll(item =>
            LocationManager.GetAvailableLocationsForLevel(playerLevel).IndexOf(item.Location) != -1);

        foreach (AchievementDataScriptable achievement in activeAchievements)
        {
            // The definition's required weather is mapped through GetWeatherValue and compared
            // with the reported condition cast to WeatherState.
            if (Enums.GetWeatherValue(achievement.RequiredWeather) == (Enums.WeatherState)weatherConditionLevel.weatherCondition &&
                MonitorProgress(achievement.AchievementId))
            {
                AchievementData updatedAchievement = GetAchievementDataFromSave(achievement.AchievementId);
                if (!updatedAchievement.UnlockedWeatherConditions)
                {
                    return updatedAchievement;
                }
            }
        }

        return null;
    }
    
    //update achievements
    public void UpdateAchievement(Enums.Achievements achievementType)
    {
        AchievementData updatedAchievement = null;
        // A copy of the saved entry, or a fresh one when no entry exists, so setting a flag on it
        // leaves the saved entry for the old-versus-new comparison below.
        AchievementData saveData = GetAchievementDataFromSave(GameManager.Instance.activeLocation.LocationAchievements.AchievementId);
        // Each case sets one goal flag on the copy and picks it as the data to record.
        switch (achievementType)
        {

            case Enums.Achievements.Airplane_Touchdown_A:
                saveData.UnlockedTouchdownA = true;
                updatedAchievement = saveData;
                break;


            case Enums.Achievements.Airplane_Touchdown_B:
                saveData.UnlockedTouchdownB = true;
                updatedAchievement = saveData;
                break;

            case Enums.Achievements.Big_Roundabout:

                saveData.UnlockedLargeRoundabout = true;
                updatedAchievement = saveData;
                break;


            case Enums.Achievements.Small_Roundabout:

                saveData.UnlockedSmallRoundabout = true;
                updatedAchievement = saveData;
                break;


            case Enums.Achievements.Perfect_Roundabout:

                saveData.UnlockedPerfectRoundabout = true;
                updatedAchievement = saveData;
                break;


            case Enums.Achievements.Weather_Conditions:

                saveData.UnlockedWeatherConditions = true;
                updatedAchievement = saveData;
                break;


        }

        UpdateAchievementData(updatedAchievement);
    }

    public void UpdateAchievementData(AchievementData updatedData)
    {
        // While invalid, nothing is logged, saved or restamped.
        if (IsValid)
        {
            AchievementData oldSaveData = GetAchievementDataFromSave(updatedData.AchievementId);

            //update achievement
            int oldTotalCount = oldSaveData.GetCompletedCount();
            int newTotalCount = updatedData.GetCompletedCount();
            // More completed goals than in the save raises the popup and the "added" log. The
            // perfect-roundabout derivation below is not applied on this path.
            if (newTotalCount > oldTotalCount)
            {
                UIPopupMessageController.Instance.ShowUIPopupMessage("Achievement unlocked!", PopupMessageTypeAndDurationScriptable.PopupMessageType.Achievement);
                GameLogManager.Instance.AchievementAdded(updatedData);
            }
            else
            {
                // With both small and large unlocked, perfect becomes true; with both locked, it
                // becomes false. When only one is unlocked, perfect keeps its current value.
                if (updatedData.UnlockedSmallRoundabout == updatedData.UnlockedLargeRoundabout)
                {
                    updatedData.UnlockedPerfectRoundabout = updatedData.UnlockedSmallRoundabout && updatedData.UnlockedLargeRoundabout;
                }

                // Any field differing from the saved entry is logged as an update, together with
                // the stored start time and both counts.
                if (!oldSaveData.IsEqual(updatedData))
                {
                    GameLogManager.Instance.AchievementUpdated(updatedData,
                        GetStartTimeFromSave(updatedData.AchievementId), newTotalCount, oldTotalCount);
                }
            }

            // Order matters: the entry is stored first, and ResetStartTimeFromSave then stamps the
            // new time on the entry just stored.
            SetAchievementDataToSave(updatedData);
            ResetStartTimeFromSave(updatedData.AchievementId);

            PlayerProfileManager.Instance.achievementsUpdated = true;
        }
    }
    /// <summary>
    /// Reads the entry's AchievementMonitor flag. With no saved entry, this is the default of a new
    /// AchievementData.
    /// </summary>
    public bool MonitorProgress(int achievement)
    {
        AchievementData progress = GetAchievementDataFromSave(achievement);
        return progress.AchievementMonitor;
    }

    //Save and JSON functions

    //DATA
    private AchievementData GetAchievementDataFromSave(int achievement)
    {
        // A copy of the saved entry is returned, so changes made to it are stored only through
        // SetAchievementDataToSave. When there is no active profile or no achievement list, a new,
        // unsaved AchievementData is returned.
        if (PlayerProfileManager.Instance.hasActiveProfile && PlayerSaveData.Instance.activePlayerSaveData.Achievements != null)
        {
            List<AchievementData>  savedChanges = PlayerSaveData.Instance.activePlayerSaveData.Achievements;
            var index = savedChanges.FindIndex(item => item.AchievementId == achievement);
            if (index != -1) {
                // Only the fields that JsonUtility serializes are carried into the copy.
                return JsonUtility.FromJson<AchievementData>(JsonUtility.ToJson(savedChanges[index]));
            } 
            return new AchievementData();
        }
        else
        {
            return new AchievementData();
        }
    }

    private void SetAchievementDataToSave(AchievementData updatedData)
    {
        // Expects an entry with this id to exist already: it replaces that entry and never adds
        // one. Unlike the readers, it does not check for an active profile.
        List<AchievementData> savedChanges = PlayerSaveData.Instance.activePlayerSaveData.Achievements;
        var index = savedChanges.FindIndex(item => item.AchievementId == updatedData.AchievementId);
        savedChanges[index] = updatedData;

        PlayerSaveData.Instance.activePlayerSaveData.Achievements = savedChanges;
        StorageController.Instance.SaveChanges();
    }

    //TIME
    private string GetStartTimeFromSave(int achievementId)
    {
        // Falls back to the current local time when there is no profile, list or entry.
        if (PlayerProfileManager.Instance.hasActiveProfile && PlayerSaveData.Instance.activePlayerSaveData.Achievements != null)
        {
            List<AchievementData> updateChanges = PlayerSaveData.Instance.activePlayerSaveData.Achievements;
            var index = updateChanges.FindIndex(item => item.AchievementId == achievementId);
            if (index != -1)
                return updateChanges[index].AchievementStartTime;
            return DateTime.Now.ToString(); ;

        }
        else
        {
            //get level start time in PlayMode
            return DateTime.Now.ToString();
        }
    }

    private void ResetStartTimeFromSave(int achievementId)
    {
        //check for profile
        if (PlayerProfileManager.Instance.hasActiveProfile && PlayerSaveData.Instance.activePlayerSaveData.Achievements != null)
        {
            List<AchievementData> updateChanges = PlayerSaveData.Instance.activePlayerSaveData.Achievements;
            var index = updateChanges.FindIndex(item => item.AchievementId == achievementId);
            if (index != -1)
                updateChanges[index].AchievementStartTime = DateTime.Now.ToString();

            PlayerSaveData.Instance.activePlayerSaveData.Achievements = updateChanges;

            // Together with SetAchievementDataToSave, this makes a second save call for each
            // recorded update.
            StorageController.Instance.SaveChanges();
        }
    }   


}
