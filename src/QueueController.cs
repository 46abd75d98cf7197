using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Queue controller class that acts as a hub of information for creating, deleting and managing queues
/// </summary>
public class QueueController : MonoBehaviour
{
    [Space(10), Header("--- Queue Variables ---")]
    public Enums.QueueType queueType = Enums.QueueType.Static;

    [HideInInspector]
    public Transform queueAreaTransform;

    [Header("Queue anchor point")]
    public Transform queueAnchorPoint;
    public int queueAnchorRotation;

    [Space(10)]
    public List<QueuePointModel> queuePointList;
    public int currentQueuers = 0;
    public int maxQueuers = 0;
    
    [HideInInspector]
    public int lineOfSightQueuePointRequesting = -1;

    [Space(10), Header("UI & debug")]
    public bool queueOverlayEnabled;

    #region INITIALIZATION
        private void Awake()
        {
            if (queueType == Enums.QueueType.Static)
            {
                // Only static queues have a queue area child; dynamic queues leave
                // queueAreaTransform null.
                queueAreaTransform = transform.Find("QueueAreaTransform").transform;
            }

            queuePointList = new List<QueuePointModel>();
        }

        private void Start()
        {
            ActivateDeactivateQueueOverlay(false);
        }
    #endregion INITIALIZATION

    #region QUEUE GETTERS
        /// <summary>
        /// Returns the first queuepoint added to the queue
        /// </summary>
        /// <returns></returns>
        public QueuePointModel GetFirstQueuePoint()
        {
            // The first point in the queue is always generated through jobtasks
            if (queuePointList.Count == 0) GenerateFirstQueuePoint();

            // On an empty list a point is generated from the anchor; with no anchor the list stays
            // empty and this indexing throws.
            return queuePointList[0];
        }

        /// <summary>
        /// Returns the last queuepoint added to the queue
        /// </summary>
        /// <returns></returns>
        public QueuePointModel GetLastQueuePoint()
        {
            // The first point in the queue is always generated through jobtasks
            if (queuePointList.Count == 0) GenerateFirstQueuePoint();

            return queuePointList[queuePointList.Count - 1];
        }

        /// <summary>
        /// Returns the position of where to enter the queue
        /// </summary>
        /// <returns></returns>
        public Vector3 GetQueueEntryPoint()
        {
            if (queueType == Enums.QueueType.Static)
                return GetNextPotentialQueuePointPosition();
            else
                return queueAnchorPoint.position;
        }

        /// <summary>
        /// Returns the queue's world angle as calculated from the anchor point's world coordinate minus its specific rotation on the queue prefab (since anchor points are rotated for entry points)
        /// </summary>
        /// <returns></returns>
        private int GetQueueWorldRotation()
        {
            int unconvertedQueueWorldRotation = (int)queueAnchorPoint.transform.eulerAngles.z - queueAnchorRotation;

            // Unity reports eulerAngles in the range 0 to below 360, so the difference is wrapped
            // back into that range.
            return ((unconvertedQueueWorldRotation % 360) + 360) % 360;
        }

        private Vector3 currentQueueEntryPosition;
        private QueuePointModel tempQueuePoint;
        private bool hasSetCurrentQueueEntryPosition = false;
        /// <summary>
        /// Returns the position of the point that people enter a queue from
        /// </summary>
        /// <returns></returns>
        public Vector2 GetNextPotentialQueuePointPosition()
        {
            if (this == null) return Vector2.zero;

            // The entry position is cached; every method that changes the queue points clears
            // hasSetCurrentQueueEntryPosition so it is recomputed.
            if (!hasSetCurrentQueueEntryPosition)
            {
                tempQueuePoint = GetLastQueuePoint();

                if (tempQueuePoint == null || tempQueuePoint.transform == null) return transform != null ? transform.position : currentQueueEntryPosition;

                Vector2 nextPosition = new Vector2();
                // The last point's rotation is snapped down to a multiple of 90, e.g. 135 becomes
                // 90, and the next point sits one unit behind it: at 90 that is y minus 1.
                Vector3 tempEulerAngles = new Vector3(0, 0, (int)(tempQueuePoint.GetRotation().z / 90) * 90);
                const float offsetAmount = 1f;

                if ((int)tempEulerAngles.z == 0)
                    nextPosition = new Vector2(tempQueuePoint.transform.position.x - offsetAmount, tempQueuePoint.transform.position.y);
                else if ((int)tempEulerAngles.z == 90)
                    nextPosition = new Vector2(tempQueuePoint.transform.position.x, tempQueuePoint.transform.position.y - offsetAmount);
                else if ((int)tempEulerAngles.z == 180)
                    nextPosition = new Vector2(tempQueuePoint.transform.position.x + offsetAmount, tempQueuePoint.transform.position.y);
                else if ((int)tempEulerAngles.z == 270)
                    nextPosition = new Vector2(tempQueuePoint.transform.position.x, tempQueuePoint.transform.position.y + offsetAmount);

                // Rounding keeps the queue on the grid; a rotation outside 0 to 270 leaves
                // nextPosition at (0, 0).
                this.currentQueueEntryPosition = nextPosition.RoundVectorToInt();
                hasSetCurrentQueueEntryPosition = true;
            }
            
            return this.currentQueueEntryPosition;
        }

        /// <summary>
        /// Returns the position of the next buildable queuepoint
        /// </summary>
        /// <returns></returns>
        public Vector2 GetNextBuildableQueuePointPosition()
        {
            // If the queue area that is shown is only 2 wide then regenerate the last queue point
            if (queuePointList.Count == 2) RegenerateRemovedQueuePoint();

            // Able to return the next position if the queue length is more than 1
            if (queuePointList.Count > 1)
            {
                QueuePointModel lastQueuePoint = GetLastQueuePoint();
                Vector2 returnPosition = lastQueuePoint.transform.position;
                // The last point is removed and its position handed back so a dragged point can be
                // built there.
                RemoveQueuePoint(lastQueuePoint);

                return returnPosition;
            }

            return GetNextPotentialQueuePointPosition();
        }

        /// <summary>
        /// See whether the queuepoint being requested for is in THIS queuecontroller's queuepointlist
        /// </summary>
        public int DoesQueuePointExistInAttachedQueue(QueuePointModel queuePoint)
        {
            for (int i = 0; i < queuePointList.Count; i++)
            {
                if (queuePointList[i] == queuePoint) return i;
            }

            return -1;
        }
    #endregion QUEUE GETTERS

    #region QUEUE GENERATION
        public void EnableQueue()
        {
            hasSetCurrentQueueEntryPosition = false;

            // Only static queues own queue points; other queues use the anchor directly.
            if (queueType == Enums.QueueType.Static) GenerateFirstQueuePoint();
        }

        private void GenerateFirstQueuePoint()
        {
            hasSetCurrentQueueEntryPosition = false;

            if (queueAnchorPoint != null)
            {
                GameObject qp = Instantiate(Singleton<BuildingController>.Instance.queuePoint, queueAreaTransform);
                QueuePointModel qpm = qp.GetComponent<QueuePointModel>();

                qpm.transform.position = queueAnchorPoint.position;
                qpm.SetRotation(GetQueueWorldRotation());
                qpm.ChangeToPlaced(false);
                // Index 0 is assigned here but then overwritten by AddQueuePointToStaticQueue from
                // the list length.
                qpm.assignedQueuePointIndex = 0;

                AddQueuePointToStaticQueue(qpm);
            }
        }

        /// <summary>
        /// Add a queue point to the queue controller's list variable
        /// </summary>
        /// <param name="queuePoint"></param>
        public void AddQueuePointToStaticQueue(GameObject queuePoint)
        {
            hasSetCurrentQueueEntryPosition = false;

            QueuePointModel qpm = queuePoint.GetComponent<QueuePointModel>();
            AddQueuePointToStaticQueue(qpm);
        }

        /// <summary>
        /// Add a queue point to the queue controller's list variable
        /// </summary>
        /// <param name="queuePoint"></param>
        public void AddQueuePointToStaticQueue(QueuePointModel qpm)
        {
            hasSetCurrentQueueEntryPosition = false;

            qpm.UpdateSprites();
            
            qpm.transform.SetParent(queueAreaTransform);
            queuePointList.Add(qpm);

            // The index follows the list position, e.g. the third point added gets index 2;
            // maxQueuers equals the number of points.
            qpm.assignedQueuePointIndex = queuePointList.Count - 1;
            maxQueuers = queuePointList.Count;

            ActivateDeactivateQueueOverlay(true);
        }

        /// <summary>
        /// Re-attaches a queue point to the queue controller keeping its previous information (used for queue blueprint adding/removing)
        /// </summary>
        /// <param name="queuePoint"></param>
        public void ReattachQueuePointToStaticQueue(QueuePointModel qpm)
        {
            hasSetCurrentQueueEntryPosition = false;

            qpm.transform.SetParent(queueAreaTransform);

            // when a queuepoint is removed, ensure that the files that are not removed are updated with their appropriate sprites
            qpm.UpdateSprites();

            queuePointList.Add(qpm);

            // Order the list by the queuePointIndex, which determines the order that queue points should appear as, no matter what order they are added in
            queuePointList = queuePointList.OrderBy(queuePoint => queuePoint.assignedQueuePointIndex).ToList();
            maxQueuers = queuePointList.Count;

            UpdateQueuePointSprites();
        }

        /// <summary>
        /// When a queue is rebuilt, all other remaining queuepoints will update to the correct count AND sprite, however, re-added/removed queue points are separate, and are simply purged
        /// from the queue
        /// </summary>
        public void CheckReattachedQueuePointIntegrity()
        {
            hasSetCurrentQueueEntryPosition = false;

            queuePointList = queuePointList.OrderBy(queuePoint => queuePoint.assignedQueuePointIndex).ToList();
            List<QueuePointModel> queuePointsToDemolish = new List<QueuePointModel>();

            bool areQueuesOutOfOrder = false;
            for (int i = 0; i < queuePointList.Count; i++)
            {
                // Once a gap in the indices is found, that point and every later one are
                // demolished, e.g. indices 0,1,3,4 keep only 0 and 1.
                if (!areQueuesOutOfOrder && queuePointList[i].assignedQueuePointIndex != i) areQueuesOutOfOrder = true;

                // remove the queuepoints that don't match the index in the list
                if (areQueuesOutOfOrder) queuePointsToDemolish.Add(queuePointList[i]);
            }

            for (int i = 0; i < queuePointsToDemolish.Count; i++)
            {
                queuePointList.Remove(queuePointsToDemolish[i]);
                Singleton<DemolitionController>.Instance.DemolishObject(queuePointsToDemolish[i]);
            }

            ActivateDeactivateQueueOverlay(true);
        }

        /// <summary>
        /// Update the queue's sprites depending on the queue points
        /// </summary>
        public void UpdateQueuePointSprites()
        {
            DataPlaceholder dataPlaceholder = SingletonNonDestroy<DataPlaceholder>.Instance;

            float spriteOffsetValue = 1f;

            if (queuePointList.Count > 1)
            {
                QueuePointModel[] queuePoints = queuePointList.ToArray();
                // Each pair sets the sprite of the later point from the turn between it and the
                // earlier one; the first point keeps its own sprite.
                for (int i = 0; i < queuePoints.Length - 1; i++)
                {
                    // previous value
                    QueuePointModel qpm1 = queuePoints[i + 1];
                    int r1 = (int)qpm1.GetRotation().z;

                    // queue point we're setting its sprite to
                    QueuePointModel qpm2 = queuePoints[i];
                    int r2 = (int)qpm2.GetRotation().z;

                    // forward
                    if (r1 == r2) qpm1.SetQueuePointDetails(dataPlaceholder.queueSprite[0], dataPlaceholder.smallArrowDirectionStraight, spriteOffsetValue, spriteOffsetValue);

                    // from 90 to 0
                    else if (r1 == 0 && r2 == 90) qpm1.SetQueuePointDetails(dataPlaceholder.queueSprite[1], dataPlaceholder.smallArrowDirectionCurved, -spriteOffsetValue, spriteOffsetValue);

                    // from 270 to 0 (forward)
                    else if (r1 == 0 && r2 == 270) qpm1.SetQueuePointDetails(dataPlaceholder.queueSprite[1], dataPlaceholder.smallArrowDirectionCurved, -spriteOffsetValue, -spriteOffsetValue);

                    // from 0 to 90
                    else if (r1 == 90 && r2 == 0) qpm1.SetQueuePointDetails(dataPlaceholder.queueSprite[1], dataPlaceholder.smallArrowDirectionCurved, -spriteOffsetValue, -spriteOffsetValue);

                    // from 180 to 90 (backward)
                    else if (r1 == 90 && r2 == 180) qpm1.SetQueuePointDetails(dataPlaceholder.queueSprite[1], dataPlaceholder.smallArrowDirectionCurved, -spriteOffsetValue, spriteOffsetValue);

                    // from 90 to 180 (forward)
                    else if (r1 == 180 && r2 == 90) qpm1.SetQueuePointDetails(dataPlaceholder.queueSprite[1], dataPlaceholder.smallArrowDirectionCurved, -spriteOffsetValue, -spriteOffsetValue);

                    // from 270 to 180 (forward)
                    else if (r1 == 180 && r2 == 270) qpm1.SetQueuePointDetails(dataPlaceholder.queueSprite[1], dataPlaceholder.smallArrowDirectionCurved, -spriteOffsetValue, spriteOffsetValue);

                    // from 0 to 270
                    else if (r1 == 270 && r2 == 0) qpm1.SetQueuePointDetails(dataPlaceholder.queueSprite[1], dataPlaceholder.smallArrowDirectionCurved, -spriteOffsetValue, spriteOffsetValue);

                    // from 180 to 270 (backward)
                    else if (r1 == 270 && r2 == 180) qpm1.SetQueuePointDetails(dataPlaceholder.queueSprite[1], dataPlaceholder.smallArrowDirectionCurved, -spriteOffsetValue, -spriteOffsetValue);

                    // Sorting order follows queue position; the last point is never assigned one
                    // here.
                    qpm2.spriteRenderer.sortingOrder = i;
                }
            }
            else if (queuePointList.Count == 1)
            {
                // A single point only has its scale reset.
                queuePointList.ElementAt<QueuePointModel>(0).SetLocalScale(spriteOffsetValue, spriteOffsetValue);
            }
        }
    #endregion QUEUE GENERATION

    #region QUEUE REMOVAL & REGENERATION
        /// <summary>
        /// Destroys the last queue point of the queue
        /// </summary>
        public void DestroyLastQueuePoint()
        {
            hasSetCurrentQueueEntryPosition = false;

            // The first point is never removed, so a built queue keeps at least its anchor point.
            if (queuePointList.Count > 1)
            {
                QueuePointModel qpm = GetLastQueuePoint();

                queuePointList.Remove(qpm);
                Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(qpm);
            }
        }

        /// <summary>
        /// Remove a queuepoint that is used for drag drop functionality (without permanently removing it)
        /// </summary>
        /// <param name="qpm"></param>
        private void RemoveQueuePoint(QueuePointModel qpm)
        {
            hasSetCurrentQueueEntryPosition = false;

            if (queuePointList.Count > 1)
            {
                queuePointList.Remove(qpm);
                Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(qpm);
            }
        }

        /// <summary>
        /// Purges all queue positions, this should ONLY be used for determining queuer positionings and moving up the queue
        /// </summary>
        public void PurgeQueueOccupancy()
        {
            // Queue controller is still able to function beyond the removal of an airport so check the list of queuepoints to ensure that there are any
            QueuePointModel[] queuePoints = queuePointList.ToArray();
            for (int i = 0; i < queuePoints.Length; i++)
            {
                queuePoints[i].UnoccupyAllInteractionPoints();
            }
        }

        /// <summary>
        /// Purges a un-dependable source (like removing a person) from a queue safely without needing to worry about having to manually clear the owner
        /// </summary>
        /// <param name="referenceID"></param>
        public void SafePurgeQueueOccupancy(string referenceID)
        {
            // Queue controller is still able to function beyond the removal of an airport so check the list of queuepoints to ensure that there are any
            QueuePointModel[] queuePoints = queuePointList.ToArray();
            for (int i = 0; i < queuePoints.Length; i++)
            {
                queuePoints[i].PurgeOccupantFromInteractionItem(referenceID);
            }
        }

        /// <summary>
        /// Regenerates the removed queue point as set by the GetLineOfSight function
        /// </summary>
        public void RegenerateRemovedQueuePoint()
        {
            hasSetCurrentQueueEntryPosition = false;

            // Let there be at least the main queue point, if there's no removal then this functionality remains redundant
            if (queuePointList.Count > 1)
            {
                // The regenerated point is placed one unit behind the current tail with the same
                // rotation.
                GameObject queuePointObject = Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(Enums.ItemType.QueuePoint, Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0));
                queuePointObject.transform.position = GetNextPotentialQueuePointPosition();

                QueuePointModel queuePoint = queuePointObject.GetComponent<QueuePointModel>();
                queuePoint.SetRotation((int)GetLastQueuePoint().GetRotation().z);
                queuePoint.ChangeToPlaced(false);
                queuePoint.assignedQueuePointIndex = queuePointList.Count - 1;

                AddQueuePointToStaticQueue(queuePoint);
            }
        }
    #endregion QUEUE REMOVAL & REGENERATION

    #region QUEUE INTEGRITY
        public void IncreaseCurrentQueuerCount()
        {
            currentQueuers++;
        }

        public void DecreaseCurrentQueuerCount()
        {
            currentQueuers--;
            // The count never goes below zero, even when decrements outnumber increments.
            if (currentQueuers < 0) currentQueuers = 0;
        }

        public int GetCurrentQueuerCount()
        {
            return currentQueuers;
        }

        public void SetCurrentQueuerCount(int value)
        {
            currentQueuers = value;
            if (currentQueuers < 0) currentQueuers = 0;
        }

        public void ResetCurrentQueuerCount()
        {
            currentQueuers = 0;
        }

        /// <summary>
        /// Scans the line of sight and moves a passenger up one if possible
        /// </summary>
        public void ValidateQueueOccupancy()
        {
            if (queueType == Enums.QueueType.Static)
            {
                for (int i = 0; i < queuePointList.Count; i++)
                {
                    // Each point checks its own occupancy using its list index.
                    queuePointList[i].IsInteractionPointOccupied(i, "", true);
                }
            }
        }
    #endregion QUEUE INTEGRITY

    #region OVERLAY, LISTING & REMOVAL
        /// <summary>
        /// Activates and deactivates the queueing overlay used to help the player manage their airport
        /// </summary>
        /// <param name="status"></param>
        public void ActivateDeactivateQueueOverlay(bool status)
        {
            queueOverlayEnabled = status;

            if (queueType == Enums.QueueType.Static)
            {
                // A copy is iterated and destroyed points are skipped.
                foreach (QueuePointModel qpm in queuePointList.ToArray())
                {
                    if (qpm != null) qpm.ToggleQueueOverlay(status);
                }
            }
        }

        public void RemoveQueue()
        {
            // Remove queue points that are connected to the queue
            QueuePointModel[] qpm = queuePointList.ToArray();

            for (int i = 0; i < qpm.Length; i++)
            {
                Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(qpm[i]);
            }

            // Demolition is requested for each point before the list is cleared, so the queue is
            // left empty but still usable.
            queuePointList.Clear();
        }
    #endregion OVERLAY, LISTING & REMOVAL
}
