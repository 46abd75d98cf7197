/*
 * Models one grid cell that people walk on. It holds zone, terminal and area numbers, a security
 * and a cleanliness level, occupancy records, optional transition data and a neighbour array built
 * lazily from the grid. Neighbours and GetMovementPenalty expose adjacency and cost. Interact
 * wears security down and, inside a zone, dirties the floor until a pooled filth tile appears and
 * a cleaning job is requested. The zone and terminal wrapper nodes are created on first access,
 * and every occupancy method calls InstantiateList before it touches the collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Nodes
{
    [Serializable]
    public class PersonNode : Node, IHeapItem<PersonNode>, IComparable<PersonNode>, IIndexable
    {
        public bool isWalkable = true;
        public bool hasTerminalAbove;
        public bool isPartOfTerminal;
        public bool isInside;
        public int terminalNbr;
        public int zoneAreaNbr;
        public int areaNbr;
        public int internationalZoneAreaNbr;
        public float cleanliness = 1f;
        /// <summary>
        /// Starts at 255. Each non-securing Interact lowers it by 2, and Secure sets it back to
        /// 255.
        /// </summary>
        private byte security = 255;
        private byte nodeUsage;
        public byte openedBy;
        public bool closed;
        
        /// <summary>
        /// Starts empty, so the first read of Neighbours or NeighbourCount fills it through
        /// SetNeighbours. It is excluded from serialization.
        /// </summary>
        [NonSerialized] public PersonNode[] neighbours = new PersonNode[0];
        public TransitionData transitionData;
        public bool IsTransitionNode => transitionData != null;
        public bool TransitionNodeActive => IsTransitionNode && transitionData.isActivated;

        public byte Security
        {
            get => security;
            set => security = Utils.Clamp(value, (byte)0, (byte)255);
        }
        /// <summary>
        /// Write-only. Making a node unwalkable cleans it first, which returns any filth tile to
        /// the pool. Readers use the isWalkable field directly.
        /// </summary>
        public bool IsWalkable
        {
            set
            {
                if(!value) Clean();
                isWalkable = value;
            }
        }

        /// <summary>
        /// Backing fields for the wrapper nodes below, which stay null until their property is
        /// first read.
        /// </summary>
        private GenericZoneNode genericZoneNode;
        private SpecificZoneNode specificZoneNode;
        private TerminalNode terminalNode;
        
        [NonSerialized] public INodeInteractable iNodeInteractable;
        /// <summary>
        /// Both collections use ByteEqualityComparer instead of the default array reference
        /// equality. Both stay null until InstantiateList creates them.
        /// </summary>
        private HashSet<byte[]> occupyingObjectReferenceIDs;
        // Keyed by occupant, holding the queue each occupant stands here for.
        private Dictionary<byte[], byte[]> queueObjectReferenceIDs;

        /// <summary>
        /// This node's slot in four external arrays, each tagged with that array's Guid. SwapIndex
        /// updates whichever wrapper matches.
        /// </summary>
        [NonSerialized] public IndexWrapper terminalIndex;
        [NonSerialized] public IndexWrapper genericIndex;
        [NonSerialized] public IndexWrapper secureIndex;
        [NonSerialized] public IndexWrapper internationalIndex;

        /// <summary>
        /// Set only by GenerateTrashTile and cleared by Clean or Reset; IsClean tests it for null.
        /// </summary>
        private FilthTile filthTile;

        /// <summary>
        /// Created on first read with the global zone type and the worldPosition of that moment.
        /// Position is not updated again afterwards.
        /// </summary>
        public GenericZoneNode GenericZoneNode
        {
            get
            {
                if (genericZoneNode == null)
                    genericZoneNode = new GenericZoneNode
                    {
                        genericZoneType = Enums.GenericZoneType.GlobalZone,
                        Position = worldPosition
                    };
                return genericZoneNode;
            }
        }
        public SpecificZoneNode SpecificZoneNode
        {
            get
            {
                if (specificZoneNode == null)
                    specificZoneNode = new SpecificZoneNode
                    {
                        specificZoneType = Enums.SpecificZoneType.None,
                        Position = worldPosition
                    };
                return specificZoneNode;
            }
        }
        /// <summary>
        /// Its getTerminalNbr delegate reads the raw terminalNbr field, not the floor-aware
        /// TerminalNbr property.
        /// </summary>
        public TerminalNode TerminalNode
        {
            get
            {
                if (terminalNode == null)
                    terminalNode = new TerminalNode
                    {
                        getTerminalNbr = GetTerminalNbr,
                        Position = worldPosition
                    };
                return terminalNode;
            }
        }

        /// <summary>
        /// On any floor other than 0, the value comes from the node looked up at
        /// worldPosition.SetZ(0f), so upper floors take that node's number. On floor 0, or when the
        /// lookup fails, the node's own field is used. The setter always writes the own field.
        /// </summary>
        public int TerminalNbr
        {
            get
            {
                if (Floor != 0 && GridManager.TryGetPersonNodeFromPosition(worldPosition.SetZ(0f), out PersonNode referencePersonNode)) return referencePersonNode.terminalNbr;
                
                return terminalNbr;
            }
            set => terminalNbr = value;
        }
        
        /// <summary>
        /// Built from the raw fields. For example, terminal 2, zone area 1, floor 0 and area 5 give
        /// "#2 1 0 5".
        /// </summary>
        public string ID => "#"+terminalNbr + " " + zoneAreaNbr + " " + Floor + " " + areaNbr;

        private bool IsClean => filthTile == null;

        /// <summary>
        /// Counts array slots, including null slots for empty cells. After the first fill it is
        /// therefore 8, plus any neighbours added later.
        /// </summary>
        public int NeighbourCount
        {
            get
            {
                ValidateNeighbours();
                return neighbours.Length;
            }
        }
        public PersonNode[] Neighbours
        {
            get
            {
                ValidateNeighbours();
                return neighbours;
            }
        }
        
        public Enums.GenericZoneType GenericZoneType
        {
            get => GenericZoneNode.genericZoneType;
            set => GenericZoneNode.genericZoneType = value;
        }
        public Enums.SpecificZoneType SpecificZoneType
        {
            get => SpecificZoneNode.specificZoneType;
            set => SpecificZoneNode.specificZoneType = value;
        }
        public float MovementPenalty { get; set; }
        public float MovementPenaltyBi { get; set; }
        public byte NodeUsage
        {
            get => nodeUsage;
            set => nodeUsage = Utils.Clamp(value, (byte)0, (byte)4);
        }

        /// <summary>
        /// Restores the default state for reuse. Writing the zone types creates the zone nodes if
        /// they are absent. transitionData, neighbours, the index wrappers, isInside, closed,
        /// openedBy and internationalZoneAreaNbr are left untouched.
        /// </summary>
        public void Reset()
        {
            parent = null;
            MovementPenalty = 0f;
            MovementPenaltyBi = 0f;
            NodeUsage = 0;
            cleanliness = 1f;
            Security = 255;
            
            isWalkable = true;
            GenericZoneType = Enums.GenericZoneType.GlobalZone;
            SpecificZoneType = Enums.SpecificZoneType.None;
            hasTerminalAbove = false;
            isPartOfTerminal = false;

            iNodeInteractable = null;

            TerminalNbr = 0;
            zoneAreaNbr = 0;
            areaNbr = 0;
            
            InstantiateList();
            occupyingObjectReferenceIDs.Clear();
            queueObjectReferenceIDs.Clear();

            filthTile = null;
        }

        private int GetTerminalNbr() => terminalNbr;

        /// <summary>
        /// Checks the wrappers in the order terminal, secure, international, generic. Only the
        /// first one whose ArrayID equals the Guid is updated, and an unknown Guid changes nothing.
        /// </summary>
        public void SwapIndex(Guid arrayHashCode, int newIndex)
        {
            if (terminalIndex.ArrayID == arrayHashCode) terminalIndex.Index = newIndex;
            else if (secureIndex.ArrayID == arrayHashCode) secureIndex.Index = newIndex;
            else if (internationalIndex.ArrayID == arrayHashCode) internationalIndex.Index = newIndex;
            else if (genericIndex.ArrayID == arrayHashCode) genericIndex.Index = newIndex;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ValidateNeighbours()
        {
            // SetNeighbours always returns eight slots, so this rebuild runs only while the array
            // is still empty.
            if (neighbours.Length == 0) neighbours = SetNeighbours();
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool ContainsNeighbour(PersonNode neighbour)
        {
            for (int i = 0; i < neighbours.Length; i++)
            {
                if (neighbours[i] == neighbour) return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AddNeighbour(PersonNode neighbour)
        {
            ValidateNeighbours();
            // A node already present is ignored. Otherwise the array is copied into one that is
            // one slot longer, with the new node last, so 8 slots become 9.
            if(ContainsNeighbour(neighbour)) return;
            
            int length = neighbours.Length+1;
            PersonNode[] newAllowedNodes = new PersonNode[length];
            for (int i = 0; i < length-1; i++)
            {
                newAllowedNodes[i] = neighbours[i];
            }
            newAllowedNodes[length-1] = neighbour;
            lock (neighbours) neighbours = newAllowedNodes;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RemoveNeighbour(PersonNode neighbour)
        {
            if(!ContainsNeighbour(neighbour)) return;
            
            // Rebuilds from the grid instead of deleting a single entry. The node disappears only
            // if the grid no longer returns it, and any added neighbour that is not one of the
            // surrounding grid cells is dropped as well.
            lock (neighbours) neighbours = SetNeighbours();
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private PersonNode[] SetNeighbours()
        {
            // The loops fix the slot order relative to the truncated x and y at the same z: 0
            // (-1,-1), 1 (-1,0), 2 (-1,1), 3 (0,-1), 4 (0,1), 5 (1,-1), 6 (1,0), 7 (1,1). A cell
            // with no node leaves its slot null.
            PersonNode[] bufferedNeighbours = new PersonNode[8];

            //Get base position as integer
            int worldPos_x = (int)worldPosition.x;
            int worldPos_y = (int)worldPosition.y;
            int worldPos_z = (int)worldPosition.z;

            int i = 0;
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (x == 0 && y == 0) continue; //Skip self!
            
                    //Calculate new position
                    Vector3 position = new Vector3(worldPos_x + x, worldPos_y + y, worldPos_z);
                    
                    //Try get neighbour at new position
                    if(GridManager.TryGetPersonNodeFromPosition(position, out PersonNode cachedNode, true)) bufferedNeighbours[i] = cachedNode;
                    
                    // Advances even when no node was found, so each offset always keeps the same
                    // slot.
                    i++;
                }
            }
            return bufferedNeighbours;
        }
        /// <summary>
        /// Creates a collection only if it is null. Calling it before every occupancy operation
        /// therefore keeps the existing entries.
        /// </summary>
        public void InstantiateList()
        {
            occupyingObjectReferenceIDs ??= new HashSet<byte[]>(new ByteEqualityComparer());
            queueObjectReferenceIDs ??= new Dictionary<byte[], byte[]>(new ByteEqualityComparer());
        }
        public int CompareTo(PersonNode other) => CompareItemTo(other);
        /// <summary>
        /// Hides the base method with new and only forwards to it, so CompareTo uses the base
        /// comparison.
        /// </summary>
        public new int CompareItemTo(PersonNode other) => base.CompareItemTo(other);

        /// <summary>
        /// terminalNbr is not compared, only floor, zone area and area.
        /// </summary>
        public bool CompareArea(PersonNode other) => Floor == other.Floor && zoneAreaNbr == other.zoneAreaNbr && areaNbr == other.areaNbr;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Occupy(byte[] occupyingObjectReferenceID, byte[] queueObjectReferenceID)
        {
            InstantiateList();
            occupyingObjectReferenceIDs.Add(occupyingObjectReferenceID);
            // An occupant that is already present has its queue overwritten, so each occupant is
            // tied to one queue on this node.
            queueObjectReferenceIDs[occupyingObjectReferenceID] = queueObjectReferenceID;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsOccupied(byte[] occupyingObjectReferenceID, byte[] queueObjectReferenceID)
        {
            InstantiateList();
            // True only when a current occupant stands here for the given queue and the caller is
            // not itself an occupant. Finding the queue scans every stored value.
            if (queueObjectReferenceIDs.Values.Contains(queueObjectReferenceID, queueObjectReferenceIDs.Comparer)) return occupyingObjectReferenceIDs.Contains(occupyingObjectReferenceID)? false : true;
            return false;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Unoccupy(byte[] occupyingObjectReferenceID, byte[] queueObjectReferenceID)
        {
            InstantiateList();
            occupyingObjectReferenceIDs.Remove(occupyingObjectReferenceID);
            // Only this occupant's entry goes, so its queue stays listed while another occupant
            // of that queue remains.
            queueObjectReferenceIDs.Remove(occupyingObjectReferenceID);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsOccupiedBySelf(byte[] occupyingObjectReferenceID)
        {
            InstantiateList();
            return occupyingObjectReferenceIDs.Contains(occupyingObjectReferenceID);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsOccupied()
        {
            InstantiateList();
            return occupyingObjectReferenceIDs.Count > 0;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public byte[][] GetOccupantReferenceIDs()
        {
            InstantiateList();
            // Returns a new array, so callers can iterate it while occupancy changes. The byte
            // arrays inside are the stored ones.
            return occupyingObjectReferenceIDs.ToArray();
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SetAsUnoccupied()
        {
            InstantiateList();
            occupyingObjectReferenceIDs.Clear();
            queueObjectReferenceIDs.Clear();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Interact(bool isInside, bool isCarryingTrash, bool isSecuring = false)
        { 
            // The interactable, if any, is triggered before security and cleanliness change.
            iNodeInteractable?.Interact();
            
            if (isSecuring)
            {
                Secure();
            }
            else
            {
                // Computed as an int before the cast, so the byte cannot wrap: Security 1 gives
                // Max(-1, 0) = 0.
                Security = (byte)Math.Max(Security - 2, 0);
            }
            
            // Dirt builds only when the walker is inside and carrying trash, on a node outside the
            // global zone.
            if (isInside && isCarryingTrash && GenericZoneType != Enums.GenericZoneType.GlobalZone)
            {
                cleanliness -= 0.001f;
                cleanliness = Utils.ClampMin(cleanliness, 0.1f);
                // Stops here above 0.6, unless proactive cleaning is on and the value has dropped
                // below 0.75. Starting from 1.0, proactive requests begin after roughly 250
                // qualifying passes, and a tile is due after roughly 400.
                if (cleanliness > 0.6f && (cleanliness >= 0.75f || !Singleton<AirportController>.Instance.AirportData.proactiveCleaningEnabled)) return;
                
                //Create filthy tiles
                if (IsClean)
                {
                    // While no tile exists, every qualifying pass sends a cleaning request. The
                    // tile itself is only created at 0.6 or below.
                    if (cleanliness is <= 0.6f) GenerateTrashTile();
                    JobTaskRequestManager.RequestFloorCleaning(worldPosition, GenericZoneType);
                }
                else
                {
                    // With a tile present no new request is sent; only the tile's sprite is
                    // refreshed.
                    filthTile.UpdateSprite(cleanliness);
                }
            }
        }

        public int GetMovementPenalty(float nodeUsageModifier = 1f, bool useMovePenalty = true, bool useBi = false)
        {
            // Truncates after adding. For example, MovementPenalty 10, NodeUsage 3 and modifier
            // 1.5 give (int)14.5 = 14. Without useMovePenalty, only the usage term counts.
            if (useMovePenalty) return useBi ? (int)(MovementPenaltyBi+(NodeUsage*nodeUsageModifier)) : (int)(MovementPenalty+(NodeUsage*nodeUsageModifier));
            else return (int)(NodeUsage * nodeUsageModifier);
        }
    
        public void GenerateTrashTile(bool fromSerialization = false)
        {
            // Does nothing if a tile already exists or the pool hands none out.
            if (filthTile != null || !Singleton<ObjectPoolController>.Instance.filthTilesPool.TryGetPoolObject(true, out filthTile)) return;
            filthTile.SetFilthTileValues(Enums.FilthTileType.Trash, worldPosition, Floor, cleanliness, fromSerialization, false);
        }

        public void Clean()
        {
            cleanliness = 1f;

            if (filthTile != null)
            {
                // The sprite is refreshed with the restored value before the tile goes back to the
                // pool.
                filthTile.UpdateSprite(cleanliness);
                Singleton<ObjectPoolController>.Instance.filthTilesPool.ReturnPoolObject(filthTile);
            }
            filthTile = null;
        }

        public void Secure()
        {
            // Reports only when security is 25 or below, using 1 - Security/256. A value of 0
            // gives 1.0, and 25 gives about 0.90.
            if (Security <= 25) Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.OperationalSafetyRating, 1-(Security/256f));
            Singleton<EnvironmentController>.Instance.IsAnimalDisruptingPath(Position, false, 25, out _, out _);
            Security = 255;
        }

        /// <summary>
        /// Replaces any earlier transition data as a whole.
        /// </summary>
        public void SetTransitionNode(PersonNode transitionNode, Enums.TransitionType transitionType, Enums.TransitionItemType transitionItemType, Enums.AllowedDirection allowedDirection = Enums.AllowedDirection.Both)
        {
            transitionData = new TransitionData
            {
                transitionNode = transitionNode,
                transitionType = transitionType,
                transitionItemType = transitionItemType,
                allowedDirection = allowedDirection
            };
        }
        public void ToggleTransitionNode(bool value)
        {
            // Has no effect on a node without transition data.
            if (transitionData != null) transitionData.isActivated = value;
        }
        public void ResetTransitionNode()
        {
            transitionData = null;
        }
    }
}
