/*
 * Places a passport checkpoint desk between the international zone and one other zone, and staffs
 * and runs it once built. While it is being placed, IsLegalPosition checks the zones under the
 * connector and exit transforms and tints the circle and arrows green or red. ChangeToPlaced sets
 * passthroughDirection from the connector's zone and allocates the per-door flags that
 * RequestAnimation and the Animate coroutine share. On a non-automated desk, activation creates a
 * continuous security officer job task. Employees who report through
 * ActivateDeactivateJobTaskObject update deskSkill, and UpdateOperationStatus starts or stops
 * operation from the occupied employee interaction points.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PassportDeskController : DeskController, IObserverOnPlaced, IObjectConnectable, IJobTaskObject, IMultiSelectable, IAreaObject
{
    [Space(10), Header("--- Passport Desk Controller ---")]
        public Enums.TravelDirection passthroughDirection;
        /// <summary>
        /// Ordered path; GetPassengerExitPoint returns the final element, so the array must not be
        /// empty.
        /// </summary>
        public Transform[] passengerExitPath;
        /// <summary>
        /// Its position, moved to Floor, picks the grid node whose zone decides legality and
        /// passthroughDirection.
        /// </summary>
        public Transform connectorTransform;
        /// <summary>
        /// Its position, moved to Floor, gives the second node compared against the connector's
        /// zone in IsLegalPosition.
        /// </summary>
        public Transform exitTransform;
        
        [HideInInspector]
        public SpriteRenderer circleIndicator;
        [HideInInspector]
        public SpriteRenderer[] directionArrows;
        /// <summary>
        /// Only assigned on non-automated desks, which are also the only ones that call
        /// PlayStopAudio.
        /// </summary>
        private AudioSource keyboardAudio;

        [HideInInspector]
        public Animator[] doorAnimators;
        /// <summary>
        /// Indexed like doorAnimators; true while that door's Animate coroutine holds it open.
        /// </summary>
        private bool[] doorIsOpen;
        /// <summary>
        /// Set by RequestAnimation and cleared by Animate; a new request while the door is open
        /// keeps it open for another cycle. Both arrays exist only after ChangeToPlaced.
        /// </summary>
        private bool[] doorShouldOpen;

        #region INITIALIZATION
            protected void Awake()
            {
                base.Awake();

                // Only get audio source if this is a normal passport desk
                if (!isAutomated)
                {
                    // Non-automated desks need a child named "KeyboardAudio" with an AudioSource,
                    // or this lookup fails during Awake.
                    keyboardAudio = transform.Find("KeyboardAudio").GetComponent<AudioSource>();
                }
            }
        #endregion INITIALIZATION

        #region BUILDING LOGIC
            /// <summary>
            /// Determines whether the passport desk's entry & exit layouts match and whether or not they are legal specific zone types
            /// </summary>
            /// <param name="positionArray"></param>
            /// <returns></returns>
            public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
            {
                // The base result decides whether the zone checks run, but both nodes are looked
                // up either way.
                bool isLegal = base.IsLegalPosition(positionArray, ref helperText);

                // Additional specific checks
                Nodes.PersonNode connectionNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(connectorTransform.position.SetZ(Floor));
                Nodes.PersonNode exitNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(exitTransform.position.SetZ(Floor));

                // Inside this branch the nodes are dereferenced, so a legal base result assumes
                // both transforms sit over person nodes.
                if (isLegal)
                {
                    // The three checks together pass only when the zones differ and each is None
                    // or InternationalZone. For example, connector InternationalZone with exit
                    // None passes; both None fails the first check; a connector on any other zone
                    // fails the second.
                    Enums.SpecificZoneType connectionZoneType = connectionNode.SpecificZoneType;
                    Enums.SpecificZoneType exitZoneType = exitNode.SpecificZoneType;

                    // Both nodes match
                    if (connectionZoneType == exitZoneType)
                    {
                        // All three failures show the same localized helper text.
                        helperText = LocalizationManager.GetLocalizedValue("PassportDeskController.cs.key.0");
                        isLegal = false;
                    }
                    else if (connectionZoneType != Enums.SpecificZoneType.None && connectionZoneType != Enums.SpecificZoneType.InternationalZone)
                    {
                        helperText = LocalizationManager.GetLocalizedValue("PassportDeskController.cs.key.0");
                        isLegal = false;
                    }
                    else if (exitZoneType != Enums.SpecificZoneType.None && exitZoneType != Enums.SpecificZoneType.InternationalZone)
                    {
                        helperText = LocalizationManager.GetLocalizedValue("PassportDeskController.cs.key.0");
                        isLegal = false;
                    }
                }

                // Update the colours of the circle and direction arrows
                circleIndicator.color = isLegal ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;

                // The arrows are tinted even when the base check failed, so they always match the
                // circle.
                for (int currentDirectionArrow = 0; currentDirectionArrow < directionArrows.Length; currentDirectionArrow++)
                {
                    directionArrows[currentDirectionArrow].color = circleIndicator.color;
                }

                // helperText keeps whatever the base check or a failing zone check wrote.
                return isLegal;
            }
        #endregion BUILDING LOGIC

        #region ACTIVATION & OPERATION
            /// <summary>
            /// Deactivation completes every job task that references this desk and clears
            /// HasCreatedJobTasks, so the next activation creates a fresh task.
            /// </summary>
            public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
            {
                // Carry out base activation that the superclasses require
                base.ToggleActivation(status, invokedFromBuild, allowDialog);

                if (status)
                {
                    // Automatically creates job tasks and assigns them to an employee
                    CreateJobTasks(false);
                }
                else
                {
                    Singleton<JobTaskController>.Instance.CompleteJobTaskByJobTaskObject(ReferenceID);
                    HasCreatedJobTasks = false;
                }
            }

            /// <summary>
            /// A connector on InternationalZone makes the desk an Arrival desk; any other zone
            /// makes it Departure. A null node leaves the current value, such as one restored by
            /// the serializer.
            /// </summary>
            public override void ChangeToPlaced(bool setFolder)
            {
                Nodes.PersonNode connectionNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(connectorTransform.position.SetZ(Floor));

                if (connectionNode != null)  passthroughDirection = connectionNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone ? Enums.TravelDirection.Arrival : Enums.TravelDirection.Departure;

                // Door state is reallocated on each placement, so every door starts closed with no
                // pending request.
                doorShouldOpen = new bool[doorAnimators.Length];
                doorIsOpen = new bool[doorAnimators.Length];

                // Direction and door arrays are set before the base placement logic runs.
                base.ChangeToPlaced(setFolder);
            }
        #endregion ACTIVATION & OPERATION

        #region VARIATIONS
            /// <summary>
            /// Offers the two variations that differ only in index and localized name; each is kept
            /// only if ProgressionManager reports it unlocked, so the array can be empty.
            /// </summary>
            public override Variation[] GetVariations()
            {
                List<Variation> availableVariations = new List<Variation>
                {
                    new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.passportDeskIcon, LocalizationManager.GetLocalizedValue("object-name.key.passport-desk")),
                    new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.passportDeskIcon, LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.35"))
                };

                // Remove variations that are currently locked
                for (int i = availableVariations.Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards so RemoveAt does not shift an entry that has not
                    // been checked yet.
                    if (!Singleton<ProgressionManager>.Instance.IsItemUnlocked(itemType, availableVariations[i])) availableVariations.RemoveAt(i);
                }

                return availableVariations.ToArray();
            }
        #endregion VARIATIONS

        #region JOB TASKS
            /// <summary>
            /// Creates new job tasks and adds them to the job task controller
            /// </summary>
            public override void CreateJobTasks(bool forceCreation)
            {
                // Automated desks never get job tasks, so no employee is assigned to them.
                if (isAutomated) return;

                // The non-short-circuit | evaluates both sides; forceCreation creates tasks even
                // on an inactive desk or one that already has them.
                if ((isActivated && !HasCreatedJobTasks) | forceCreation)
                {
                    CreatePassportCheckpointJobTasks();
                    // Marks the desk so later calls without forceCreation do not add a second
                    // task.
                    HasCreatedJobTasks = true;
                }
            }

            /// <summary>
            /// Generates security jobtasks that require the security guards to manage the passport checkpoint
            /// </summary>
            private void CreatePassportCheckpointJobTasks()
            {
                // The employee interaction point at index 0 is where the security officer stands;
                // without it no task is created.
                Transform incomingInteractionPoint = GetInteractionPointByIndexAndPersonType(0, Enums.PersonType.Employee);

                if (incomingInteractionPoint == null)
                {
                    HasCreatedJobTasks = false;
                    return;
                }

                // Creates a continuous SecurityOfficer task for the PassportDesk job type, bound
                // to this desk's ReferenceID and placed at the interaction point's position on
                // Floor in the secure zone.
                Singleton<JobTaskController>.Instance.CreateGenericJobTask(Singleton<TimeController>.Instance.GetCurrentContinuousTimeAsTimeSpan(), Enums.JobTaskOccuranceType.Continuous, "", Enums.EmployeeType.SecurityOfficer, Enums.EmployeeJobTaskType.PassportDesk, new string[] { ReferenceID }, false, incomingInteractionPoint.position.SetZ(Floor), incomingInteractionPoint.eulerAngles, Enums.GenericZoneType.SecureZone);

                // Set the time to regenerate job tasks for this particular job task object
                TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Add(Singleton<JobTaskController>.Instance.GetEmployeeJobTaskShiftLength(Enums.EmployeeJobTaskType.PassportDesk));
            }

            /// <summary>
            /// The employee requesting the status of activation is relaying the fact that it's going to start, or stop a job
            /// </summary>
            /// <param name="agent"></param>
            /// <param name="status"></param>
            /// <returns></returns>
            public override bool ActivateDeactivateJobTaskObject(IJobTaskAgent agent, bool status)
            {
                // It is possible that the employee is requesting to be activated hours or days after the job task was created. Check to see whether the employee requesting to take the tasks is correct
                EmployeeModel employeeModel = (agent as EmployeeController).EmployeeModel;
                // The employee's current job task reference may no longer resolve; a null result
                // leaves stationedEmployees and deskSkill unchanged.
                JobTaskModelEmployee jobTaskModel = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(employeeModel.currentJobTaskReferenceID);

                // Null, means the job task was not found. Otherwise stationedEmployees will start adding the wrong guys
                if (jobTaskModel != null)
                {
                    if (status)
                    {
                        // Starting the job stations the employee here; the productivity
                        // recalculation below then includes them.
                        stationedEmployees.Add(employeeModel);
                    }
                    else
                    {
                        // Stopping the job removes the employee before deskSkill is recalculated
                        // from those who remain.
                        stationedEmployees.Remove(employeeModel);
                    }

                    deskSkill = GetEmplyeeProductivity();
                }

                // Returns true whether or not the job task was found.
                return true;
            }
        #endregion JOB TASKS

        #region OPERATION
            /// <summary>
            /// This will determine whether or not the requesting object should be set to operational or disoperational, it should always be invoked when an interaction point is occupied
            /// </summary>
            protected override void UpdateOperationStatus()
            {
                // Only 'Normal' passport desks are able to be operated, not 'Automated' ones
                if (!isAutomated)
                {
                    // Check if only 1 employee is assigned to the desk
                    int numberOfEmployeeInteractionPointsOccupied = 0;

                    // Counts employee-only interaction points whose OccupyingObjectReferenceID is
                    // non-empty.
                    for (int interactionPointIndex = 0; interactionPointIndex < interactionPoints.Length; interactionPointIndex++)
                    {
                        if (interactionPoints[interactionPointIndex].allowedPersonType == Enums.PersonType.Employee && !string.IsNullOrEmpty(interactionPoints[interactionPointIndex].OccupyingObjectReferenceID)) numberOfEmployeeInteractionPointsOccupied++;
                    }

                    // Operation starts only when the desk is activated, not yet operated,
                    // objectSize is 0 and exactly one employee point is occupied. Any other state
                    // takes the stop branch, which stops it once no employee point is occupied.
                    // For example, an operated desk with one employee stays unchanged.
                    if (isActivated && !isOperated)
                    {
                        // Start operation
                        if ((int)objectSize == 0 && numberOfEmployeeInteractionPointsOccupied == 1) ToggleOperation(true);
                    }
                    else
                    {
                        // End operation
                        if ((int)objectSize == 0 && numberOfEmployeeInteractionPointsOccupied < 1) ToggleOperation(false);
                    }
                }
                else
                {
                    // For automated passport desk
                    if (isActivated != isOperated) ToggleOperation(isActivated);
                }
            }

            /// <summary>
            /// Toggles whether or not the passport desk is operational
            /// </summary>
            /// <param name="status"></param>
            public override void ToggleOperation(bool status)
            {
                // Turning operation on clears queuersShouldWait; turning it off leaves the flag
                // and starts AnalyzeDeskOperationStatus as a coroutine.
                base.ToggleOperation(status);

                // Reset any desk(s) that are still queueing
                queuersShouldWait &= !status;
                if (!status) StartCoroutine(AnalyzeDeskOperationStatus());

                // Keyboard audio plays while operated, only on desks that fetched it in Awake.
                if (!isAutomated) PlayStopAudio(status);
            }

            public Transform[] GetPassengerExitPath()
            {
                // Returns the inspector array itself, so a caller that edits it changes this
                // desk's path.
                return passengerExitPath;
            }

            public Transform GetPassengerExitPoint()
            {
                // Throws if passengerExitPath is empty.
                return passengerExitPath[passengerExitPath.Length - 1];
            }
        #endregion OPERATION

        #region CONNECTION
            /// <summary>
            /// The desk reports no connection for any type, ignores connect and clear requests, and
            /// GetConnectedObjects returns null instead of a list.
            /// </summary>
            public bool IsConnected(Enums.ConnectableObjectType connectableObjectType)
            {
                return false;
            }

            public bool ConnectionExists(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
            {
                return false;
            }

            public bool MultipleConnectionsPossible(Enums.ConnectableObjectType connectableObjectType)
            {
                return true;
            }

            public void ConnectObject(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
            {

            }

            public List<ConnectedObjectDataPackage> GetConnectedObjects()
            {
                return null;
            }

            public void ClearConnectedObjectConnection(string connectedObjectReferenceIDToRemove)
            {

            }
        #endregion CONNECTION

        #region HIGHLIGHT
            /// <summary>
            /// Adds selection highlighters for every person the AirportController reports as
            /// interacting with this desk's ReferenceID.
            /// </summary>
            public override void HighlightInteractors()
            {
                base.HighlightInteractors();

                Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(Singleton<AirportController>.Instance.GetPersonSelectionHighlighterDatas<PersonController>(Singleton<AirportController>.Instance.GetPersonReferenceIDsInteractingWithInteractionItem(ReferenceID)), Enums.InteractableObjectType.Asset, this, false);
            }

            /// <summary>
            /// Removes the highlighters for the people interacting with this desk at the moment it
            /// is called.
            /// </summary>
            public override void UnhighlightInteractors()
            {
                base.UnhighlightInteractors();

                Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(Singleton<AirportController>.Instance.GetPersonReferenceIDsInteractingWithInteractionItem(ReferenceID));
            }
        #endregion HIGHLIGHT

        #region ANIMATION
            /// <summary>
            /// Indexes past the last animator are ignored; the request flag is set before the
            /// attempt so a running Animate sees it.
            /// </summary>
            public override void RequestAnimation(int doorIndex)
            {
                if (doorIndex >= doorAnimators.Length) return;

                doorShouldOpen[doorIndex] = true;
                AttemptAnimate(doorIndex);
            }

            protected override void AttemptAnimate(int doorIndex)
            {
                // If the door is already open, no second coroutine starts; the running one picks
                // up the new request flag.
                if (!gameObject.activeInHierarchy || doorIsOpen[doorIndex]) return;

                StartCoroutine(Animate(doorIndex));
            }

            /// <summary>
            /// Trace: a request at 0s opens the door and waits one second; a request at 0.6s sets
            /// the flag, so at 1s the loop runs again and holds the door until 2s. With no further
            /// request, it closes, waits half a second and ends.
            /// </summary>
            protected override IEnumerator Animate(int doorIndex)
            {
                // wait for permission to animate
                while (doorShouldOpen[doorIndex])
                {
                    doorShouldOpen[doorIndex] = false;

                    // open doors
                    doorIsOpen[doorIndex] = true;
                    doorAnimators[doorIndex].SetBool("OpenDoors", true);

                    // wait for specified duration
                    yield return Utils.oneSecondWait;

                    // no one extended the deadline, close door
                    if (!doorShouldOpen[doorIndex])
                    {
                        doorAnimators[doorIndex].SetBool("OpenDoors", false);
                        doorIsOpen[doorIndex] = false;

                        yield return Utils.halfSecondWait;
                    }
                }
            }
        #endregion ANIMATION

        #region HELPERS
            public void AddObjectToArea()
            {
                // Departure desks also register as checkpoints of the ZoneArea at FloorPosition;
                // every desk registers with the InternationalArea there. A missing area is
                // skipped.
                if (passthroughDirection == Enums.TravelDirection.Departure)
                {
                    ZoneArea zoneArea = AreaManager<ZoneArea>.GetArea(FloorPosition);
                    if (zoneArea != null) zoneArea.AddPassportCheckpoint(this);
                }

                InternationalArea internationalArea = AreaManager<InternationalArea>.GetArea(FloorPosition);
                if (internationalArea != null) internationalArea.AddPassportCheckpoint(this);
            }

            public void RemoveObjectFromArea()
            {
                // Mirrors AddObjectToArea, using the current passthroughDirection to pick which
                // areas to leave.
                if (passthroughDirection == Enums.TravelDirection.Departure)
                {
                    ZoneArea zoneArea = AreaManager<ZoneArea>.GetArea(FloorPosition);
                    if (zoneArea != null) zoneArea.RemovePassportCheckpoint(this);
                }

                InternationalArea internationalArea = AreaManager<InternationalArea>.GetArea(FloorPosition);
                if (internationalArea != null) internationalArea.RemovePassportCheckpoint(this);
            }

            /// <summary>
            /// keyboardAudio must have been assigned in Awake, so only non-automated desks may call
            /// this.
            /// </summary>
            private void PlayStopAudio(bool status)
            {
                if (status)
                {
                    keyboardAudio.Play();
                }
                else
                {
                    keyboardAudio.Stop();
                }
            }
        #endregion HELPERS

        #region SERIALIZATION
            public void SetObjectFromSerializer(PassportDeskSerializable pds)
            {
                // The direction is restored before the base desk data is applied.
                passthroughDirection = pds.passthroughDirection;

                base.SetObjectFromSerializer(pds);

                // Re-applies the current isOperated value so the queue flag, the audio and the
                // stop coroutine match the loaded state.
                ToggleOperation(isOperated);
            }
        #endregion SERIALIZATION

        public bool IsMultiCompatible(IMultiSelectable other)
        {
            // Multi-selection groups only passport desks with each other.
            return other is PassportDeskController;
        }

        public void HighlightSelected(bool status)
        {
            // Shows or hides the placement overlay as the selection highlight.
            overlay.TogglePlacementOverlay(status);
        }
}
