/*
 * Defines the travel data records. A Ticket ties a Route to a flight number, a seat and a random
 * four-digit sequence. A Route stores origin and destination airport ids and resolves them lazily
 * into cached Airport objects through TravelController. Airport, City, Country and Continent form
 * the place hierarchy that Airport.Country and CountryName walk upward.
 */
using System;
using UnityEngine;

    [Serializable]
    public struct Ticket
    {
        public Route route;
        public string flightNbr;
        public string seat;
        public string sequence;

        public Ticket(Route route, string flightNbr, string seat)
        {
            this.route = route;
            this.flightNbr = flightNbr;
            this.seat = seat;
            // Utils.RandomRangeI(1000, 9999) gives the sequence, stored as its decimal text.
            sequence = Utils.RandomRangeI(1000, 9999).ToString();
        }
    }

    [Serializable]
    public class Route
    {
        public int fromAirport;
        /// <summary>
        /// The cached airports are private, so Unity serialization keeps only the ids and the cache
        /// is refilled on the first read after loading.
        /// </summary>
        private Airport cachedFromAirport;
        public int toAirport;
        private Airport cachedToAirport;
        public float routeDistance;
        public int routeNbr;

        public Airport FromAirport
        {
            get
            {
                // Id 1 resolves to the player's own airport from the session profile. Any other
                // id, or a null profile airport, falls through to the id lookup, and if that
                // returns null a new default N/A airport is cached.
                if (cachedFromAirport == null && fromAirport == 1)
                {
                    cachedFromAirport = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport;
                }
                if (cachedFromAirport == null)
                {
                    cachedFromAirport = TravelController.GetAirportById(fromAirport);
                }
                // if airport is missing, use default
                if (cachedFromAirport == null)
                {
                    cachedFromAirport = TravelController.DefaultAirport;
                }

                return cachedFromAirport;
            }
            set
            {
                // Sets the id and the cached airport, so later reads return the new airport.
                fromAirport = value.id;
                cachedFromAirport = value;
            }
        }

        public Airport ToAirport
        {
            get
            {
                if (cachedToAirport == null && toAirport == 1)
                {
                    cachedToAirport = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport;
                }
                if (cachedToAirport == null)
                {
                    cachedToAirport = TravelController.GetAirportById(toAirport);
                }
                // if airport is missing, use default
                if (cachedToAirport == null)
                {
                    cachedToAirport = TravelController.DefaultAirport;
                }

                return cachedToAirport;
            }
            set
            {
                toAirport = value.id;
                cachedToAirport = value;
            }
        }

        public Route(int fromAirport, int toAirport, float routeDistance)
        {
            this.fromAirport = fromAirport;
            this.toAirport = toAirport;
            this.routeDistance = routeDistance;
            // The route number is drawn through Utils.RandomRangeI(10, 999).
            routeNbr = Utils.RandomRangeI(10, 999);
        }

        // Copyconstructor
        public Route(Route route)
        {
            // Goes through the properties, so the source's airports are resolved first and the
            // copy caches those same Airport objects along with their ids.
            this.routeDistance = route.routeDistance;
            this.FromAirport = route.FromAirport;
            this.ToAirport = route.ToAirport;
            this.routeNbr = route.routeNbr;
        }

        /// <summary>
        /// Swaps the ids and the cached airports, so FromAirport and ToAirport return the reversed
        /// objects.
        /// </summary>
        public void ReverseRoute()
        {
            // routeDistance and routeNbr are left as they are.
            var fromIndx = fromAirport;
            fromAirport = toAirport;
            toAirport = fromIndx;
            var fromCached = cachedFromAirport;
            cachedFromAirport = cachedToAirport;
            cachedToAirport = fromCached;
        }
    }

    [Serializable]
    public class Airport
    {
        public int id;
        public City city;
        public string airportIATACode = "";
        public string icao = "";
        public string airportName = "";
        public double latitude;
        public double longitude;
        public Enums.GenericSize paxSize;
        public Enums.GenericSize cargoSize;
        public int paxCount;
        public int cargoCount;

        /// <summary>
        /// Both shortcuts need city and city.country to be set; the default airport from
        /// TravelController supplies N/A ones.
        /// </summary>
        public Country Country => city.country;
        public string CountryName => city.country.countryName;
    }

    [Serializable]
    public class City
    {
        public Country country;
        public string cityName;
        public double latitude;
        public double longitude;
    }

    [Serializable]
    public class Country
    {
        public Continent continent;
        /// <summary>
        /// Filled by TravelController with one City per airport entry of this country.
        /// </summary>
        public DynamicNoRemoveArray<City> cities;
        public string countryCode;
        public string countryName;
    }

    [Serializable]
    public class Continent
    {
        public string continentCode;
        public string continentName;
    }
