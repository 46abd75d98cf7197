/*
 * Moves every subscribed taxiing aircraft from one central Update. Callers register an
 * AircraftPathMovementData value with SubscribeToSystem. Each frame the entry is checked for node
 * occupancy and turn-boundary crossings, then sped up or slowed down and steered toward its
 * current look point. Because the data is a struct, each frame works on a copy that is written
 * back at the end of the loop. Entries that finish, lose their path or find the way blocked fire a
 * callback and are queued in listToDestroy, which is unsubscribed only after the loop so the array
 * is not changed while it is being walked.
 */
using System;
using UnityEngine;
using Nodes;

public class AircraftPathMovementSystem : MonoBehaviour {
	/// <summary>
	/// Static, so every instance of this component shares the same subscribers.
	/// </summary>
	private static DynamicArray<AircraftPathMovementData> movementData = new DynamicArray<AircraftPathMovementData>(2, true);
	private static DynamicArray<AircraftPathMovementData> listToDestroy = new DynamicArray<AircraftPathMovementData>(2, true);

	public int count;

	public const float ACCELERATOR = 0.01f;

	public struct AircraftPathMovementData : IComparable<AircraftPathMovementData> {
		public Transform transform;
		public Transform turnTransform;
		public Action breakPathFollowing;
		public Action onPathCompleted;
		public Action<TaxiwayNode, TaxiwayNode, TaxiwayNode, TaxiwayNode[], int, int, int> onPathOccupied;
		public Action<RunwayModel, int, int, int> onRunwayOccupied;
		public Action<RunwayModel> onReportRunwayExit;
		public string referenceID;
		public bool followingNodeBasedPath;
		public bool slowDownForPathEnd;
		public bool speedUpForPathStart;
		public float taxiSpeed;
		public float turnSpeed;
		public float breakDistance;
		public int lookAheadCount;
		public int lookBackCount;
		public int targetIndex;
		public int currentLookAheadIndex;
		public float currentTaxiSpeed;
		public float tVal;
		public bool shouldBreakPathEnd;
		public bool shouldOverrideRunwayWait;
		public bool holdingShortOfRunway;
		public Enums.AircraftAction aircraftAction;
		public Action<float> setEnginePower;
		public SmoothPath<TaxiwayNode> path;
		public TaxiwayNode farLookAheadNode;
		public TaxiwayNode lookAheadNode;
		public TaxiwayNode lookBackNode;
		public TaxiwayNode currentNode;
		public RunwayModel activeRunway;

		/// <summary>
		/// Only tells whether two entries share a referenceID; it returns 1 for any other pair and
		/// gives no ordering.
		/// </summary>
		public int CompareTo(AircraftPathMovementData other) {
			if(other.referenceID.Equals(referenceID)) {
				return 0;
			} else {
				return 1;
			}
		}
	}

	public static TaxiwayController taxiwayController;

	void Update() {
		int count = movementData.Length;
		this.count = count;

		if(count == 0) {
			return;
		}

		for(int i = 0; i < count; i++) {
			AircraftPathMovementData md = movementData.array[i];
			Transform t = md.transform;

			if(t == null || md.path == null) {
				// A destroyed transform or a missing path ends following through
				// breakPathFollowing.
				md.breakPathFollowing.Invoke();
				listToDestroy.Add(md);
				continue;
			}
			
			float distance = Utils.GetDistance(md.path.lookPoints[md.path.finishLineIndex], t.position);

			if(md.followingNodeBasedPath) {
				// When the node ahead is blocked, the node window and indices go to onPathOccupied
				// and the entry is dropped. shouldOverrideRunwayWait skips this check.
				if(!md.lookAheadNode.IsTravelable(md.referenceID) && !md.shouldOverrideRunwayWait) {
					md.onPathOccupied(md.lookAheadNode, md.lookBackNode, md.currentNode, md.path.nodes, md.targetIndex, md.currentLookAheadIndex, md.lookAheadCount);
					listToDestroy.Add(md);
					continue;
				}
			}

			// The crossing is tested against turnTransform, not the moving transform t.
			if(md.path.turnBoundaries[md.targetIndex].HasCrossedLine(md.turnTransform.position)) {
				if(md.targetIndex == md.path.finishLineIndex) {
					md.onPathCompleted.Invoke();
					listToDestroy.Add(md);
					continue;
				} else {
					md.path.turnBoundaries[md.targetIndex].Passed();
					md.targetIndex++;
					md.targetIndex = Utils.Clamp(md.targetIndex, 0, md.path.turnBoundaries.Length - 1);

					if(md.followingNodeBasedPath) {
						md.lookBackNode.RemoveFromOccupeeList(md.referenceID);

						int lookBackNodeIndex = Utils.Clamp(md.targetIndex - md.lookBackCount, 0, md.path.nodes.Length);
						md.lookBackNode = md.path.nodes[lookBackNodeIndex];

						// The look-ahead index is capped at the last node. With 10 nodes and
						// lookAheadCount 5, targetIndex 8 gives x = 2 and index 9, while
						// targetIndex 3 gives index 7.
						int x = Utils.Clamp(md.lookAheadCount, 0, md.path.nodes.Length - (md.targetIndex));
						md.currentLookAheadIndex = md.targetIndex + x - 1;
						md.lookAheadNode = md.path.nodes[md.currentLookAheadIndex];

						// The far node uses one more than lookAheadCount and is capped the same
						// way; with targetIndex 3 of 10 nodes it is node 8.
						int y = Utils.Clamp(md.lookAheadCount + 1, 0, md.path.nodes.Length - (md.targetIndex + 1));
						md.farLookAheadNode = md.path.nodes[md.targetIndex + y - 1];

						md.currentNode = md.path.nodes[md.targetIndex];

						// Path following ends if the taxiway controller no longer knows any of the
						// three window nodes.
						if(!taxiwayController.TaxiwayNodeExist(md.lookAheadNode) || !taxiwayController.TaxiwayNodeExist(md.currentNode) || !taxiwayController.TaxiwayNodeExist(md.lookBackNode)) {
							md.breakPathFollowing.Invoke();
							listToDestroy.Add(md);
							continue;
						}
					}
				}
			}

			if(md.slowDownForPathEnd) {
				// Inside breakDistance, speed falls linearly with the remaining distance. For
				// example, taxiSpeed 10, breakDistance 50 and 20 units left give 4.
				if(distance < md.breakDistance) {
					md.shouldBreakPathEnd = true;

					if(md.shouldBreakPathEnd) {

						// tVal moves by ACCELERATOR once per frame, not per second, so a full ramp
						// from 0 to 1 takes 100 frames.
						md.tVal = Mathf.Clamp(md.tVal -= ACCELERATOR, 0f, 1f);

						md.currentTaxiSpeed = Mathf.Lerp(0f, md.taxiSpeed, distance / md.breakDistance);
					}
				} else {
					md.shouldBreakPathEnd = false;
				}
			} else {
				if(!md.shouldBreakPathEnd) {
					md.tVal = Mathf.Clamp(md.tVal += ACCELERATOR, 0f, 1f);
					md.currentTaxiSpeed = Mathf.Lerp(0f, md.taxiSpeed, md.tVal / 1f);
				}
			}

			if(md.speedUpForPathStart && !md.shouldBreakPathEnd) {
				md.tVal = Mathf.Clamp(md.tVal += ACCELERATOR, 0f, 1f);
				md.currentTaxiSpeed = Mathf.Lerp(0f, md.taxiSpeed, md.tVal / 1f);
			}

			// Engine power follows tVal and reaches 0.25 at the top of the ramp.
			md.setEnginePower(Mathf.Lerp(0f, 0.25f, md.tVal / 1f));
			MovementManager.TranslateDirection(t, Vector2.right, md.currentTaxiSpeed);
			MovementManager.RotateTowards(t, md.path.lookPoints[md.targetIndex], md.turnSpeed);
			// Writes the changed copy back. Entries that hit a continue skip this step, but they
			// are being removed anyway.
			movementData.array[i] = md;
		}

		int listToDestroyCount = listToDestroy.Length;
		if(listToDestroyCount > 0) {
			for(int i = 0; i < listToDestroyCount; i++) {
				UnSubscribeFromSystem(listToDestroy.array[i]);
			}

			listToDestroy.Clear();
		}
	}

	/// <summary>
	/// Caches the TaxiwayController singleton on the first subscription; Update uses it to check
	/// the nodes of node-based paths.
	/// </summary>
	public static void SubscribeToSystem(AircraftPathMovementData md) {
		if(taxiwayController == null) {
			taxiwayController = Singleton<TaxiwayController>.Instance;
		}
		movementData.Add(md);
	}

	public static void UnSubscribeFromSystem(AircraftPathMovementData md) {
		movementData.Remove(md);
	}

	public static void ClearSystem() {
		movementData.Clear();
	}
}
