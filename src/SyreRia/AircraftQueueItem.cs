/*
 * Carries one queued aircraft request: action, runway request, flight type, scheduled time,
 * emergency flag and two callbacks, keyed by referenceID. The aircraft itself is looked up through
 * the AirTrafficController singleton on every read.
 */
using System;
using Object = UnityEngine.Object;

    [Serializable]
    public struct AircraftQueueItem : IComparable<AircraftQueueItem>
    {
        public Action runwayEntryCallback;
        public Action runwayEntryDenied;

        public Enums.AircraftAction aircraftAction;
        public Enums.RunwayRequest runwayRequest;
        public Enums.FlightType flightType;
        public DateTime scheduled;
        
        public string referenceID;
        public bool isEmergency;
        public AircraftController Aircraft => Singleton<AirTrafficController>.Instance.GetAircraftByReferenceID(referenceID);
        public bool AircraftExists => Aircraft != null;

        public int CompareTo(AircraftQueueItem other)
        {
            // Gives 0 only for a matching referenceID and -1 otherwise, so it separates equal from
            // unequal items but sets no order.
            return !other.referenceID.Equals(referenceID) ? -1 : 0;
        }
    }
