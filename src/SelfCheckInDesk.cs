/*
 * Makes a self check-in desk follow the activation of its nearest check-in desk, rechecked every
 * in-game quarter. It subscribes to TimeController on placement and unsubscribes on removal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelfCheckInDesk : DeskController, IObserverQuartersTime
{

    private PlaceableItem nearestAutomatedCompanionDesk;

    #region INITIALIZATION
        public override void ChangeToPlaced(bool setFolder)
        {
            base.ChangeToPlaced(setFolder);

            Singleton<TimeController>.Instance.Subscribe(this as IObserverQuartersTime);
        }
    #endregion INITIALIZATION

    #region REMOVAL
        public override void Remove()
        {
            Singleton<TimeController>.Instance.Unsubscribe(this as IObserverQuartersTime);
            base.Remove();
        }
    #endregion REMOVAL

    #region TIMED EVENT HANDLING
        public void NotifyQuarterHasPassed()
        {
            // Unity's null check skips notifications that reach a destroyed desk.
            if (this == null) return;

            // The search reruns only when no desk is cached or the cached desk is inactive: the
            // nearest CheckInDesk within 50 of FloorPosition.
            if (nearestAutomatedCompanionDesk == null || !nearestAutomatedCompanionDesk.isActivated) nearestAutomatedCompanionDesk = Singleton<BuildingController>.Instance.GetNearestItem(Enums.ItemType.CheckInDesk, FloorPosition, 50f, true, false, false);

            // When both desks are in the same state nothing changes; an active desk with an
            // inactive companion turns off, and an inactive desk with an active companion turns
            // on.
            bool toggleActivation = false;
            bool useStatus = false;
            if (nearestAutomatedCompanionDesk != null)
            {
                if (this.isActivated && !nearestAutomatedCompanionDesk.isActivated)
                {
                    toggleActivation = true;
                    useStatus = false;
                }
                else if (!this.isActivated && nearestAutomatedCompanionDesk.isActivated)
                {
                    toggleActivation = true;
                    useStatus = true;
                }
            }
            else
            {
                toggleActivation = true;
                useStatus = false;
            }

            // Follow the companion desk's status, or deactivate when no companion desk is found
            if (toggleActivation)
            {
                // Operation is switched before activation, both to the same status.
                ToggleOperation(useStatus);
                ToggleActivation(useStatus);
            }
        }
    #endregion TIMED EVENT HANDLING
}
