/*
 * Loads continents, countries and airports from JSON files into static arrays and lookup tables,
 * then answers travel questions from them. These cover picking a route to the player's airport,
 * finding cities and countries, listing large or domestic airports, and measuring distances.
 * InitializeTravelSystem must run before the lookups hold data, optionally on a background task.
 * GenerateDomesticAirports must run again whenever the player's airport or SchengenRules change,
 * because route generation and the closest-domestic query read its cached list. Missing entries
 * mostly fall back to freshly built N/A defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

    public class TravelController
    {
        /// <summary>
        /// Start empty, so lookups made before loading finishes return defaults or null rather than
        /// failing; GetCountryByCode is the exception.
        /// </summary>
        private static Continent[] continents = new Continent[0];
        private static Country[] countries = new Country[0];
        private static Airport[] airports = new Airport[0];
        private static City[] cities = new City[0];

        private static readonly Dictionary<string, Country> countriesByCode = new Dictionary<string, Country>();
        /// <summary>
        /// Only the first airport seen for an id is kept here, while airports keeps every entry.
        /// </summary>
        private static readonly Dictionary<int, Airport> airportsById = new Dictionary<int, Airport>();
        /// <summary>
        /// Groups airports by passenger size. GenerateRoute indexes it for each size in a chosen
        /// table, so every listed size needs at least one airport or the indexer throws.
        /// </summary>
        private static readonly Dictionary<Enums.GenericSize, List<Airport>> airportsBySize = new Dictionary<Enums.GenericSize, List<Airport>>();

        /// <summary>
        /// Size tables returned by GetRelevantAirportSizes; each lists the airport passenger sizes
        /// GenerateRoute draws candidates from for a given size.
        /// </summary>
        private static readonly Enums.GenericSize[] giganticSizes = new Enums.GenericSize[]
        {
        Enums.GenericSize.Gigantic,
        Enums.GenericSize.Huge
        };
        private static readonly Enums.GenericSize[] hugeSizes = new Enums.GenericSize[]
        {
        Enums.GenericSize.Gigantic,
        Enums.GenericSize.Huge,
        Enums.GenericSize.VeryLarge
        };
        private static readonly Enums.GenericSize[] veryLargeSizes = new Enums.GenericSize[]
        {
        Enums.GenericSize.Gigantic,
        Enums.GenericSize.Huge,
        Enums.GenericSize.VeryLarge,
        Enums.GenericSize.Large
        };
        private static readonly Enums.GenericSize[] largeSizes = new Enums.GenericSize[]
        {
        Enums.GenericSize.Huge,
        Enums.GenericSize.VeryLarge,
        Enums.GenericSize.Large,
        Enums.GenericSize.Medium,
        Enums.GenericSize.Small
        };
        private static readonly Enums.GenericSize[] smallSizes = new Enums.GenericSize[]
        {
        Enums.GenericSize.Medium,
        Enums.GenericSize.Small,
        Enums.GenericSize.VerySmall,
        Enums.GenericSize.Tiny
        };
        /// <summary>
        /// Country codes treated as one domestic area when GameSettingManager.SchengenRules is on;
        /// see IsDomesticAirport.
        /// </summary>
        private static readonly HashSet<string> schengenCountries = new HashSet<string>
        {
        "AT",
        "BE",
        "CH",
        "CZ",
        "DE",
        "DK",
        "EE",
        "GR",
        "ES",
        "FI",
        "FR",
        "HU",
        "IS",
        "IT",
        "LI",
        "LT",
        "LU",
        "LV",
        "MT",
        "NL",
        "NO",
        "PL",
        "PT",
        "SE",
        "SI",
        "SK"
        };

        /// <summary>
        /// Ids of airports whose paxSize is at or below VeryLarge in the enum's numeric order.
        /// Filled during loading and shuffled in place by GetListOfRandomLargeAirports.
        /// </summary>
        private static readonly List<int> largeAirports = new List<int>();
        /// <summary>
        /// Ids built by GenerateDomesticAirports; empty until it runs.
        /// </summary>
        private static readonly List<int> domesticAirports = new List<int>();

        /// <summary>
        /// Each default is built anew on every read. Two defaults are therefore never the same
        /// object, and reference comparisons between them, as in IsDomesticAirport, are false.
        /// </summary>
        private static Continent DefaultContinent => new Continent { continentName = "N/A", continentCode = "N/A" };
        private static Country DefaultCountry => new Country { continent = DefaultContinent, cities = new DynamicNoRemoveArray<City>(0), countryCode = "N/A", countryName = "N/A" };
        private static City DefaultCity => new City { cityName = "N/A", country = DefaultCountry, latitude = 0, longitude = 0 };
        public static Airport DefaultAirport => new Airport { id = 0, city = DefaultCity, airportName = "N/A", airportIATACode = "??", icao = "??", latitude = 0d, longitude = 0d };

        private static bool isInitialized;

        public static void InitializeTravelSystem()
        {
            // isInitialized is set as soon as loading starts, so with threading on this can
            // return, and later calls skip, while the arrays are still empty.
            if (isInitialized)
            {
                return;
            }

            // Application.dataPath is read here on the calling thread and handed to the task,
            // since Unity APIs like this may only be called from the main thread.
            string dataPath = Application.dataPath;
            if (GameSettingManager.EnableThreading)
            {
                TaskManager.RunTask(() =>
                {
                    GenerateTravelData(dataPath);
                }, "TravelController");
            }
            else
            {
                GenerateTravelData(dataPath);
            }
            isInitialized = true;
        }

        private static void GenerateTravelData(string dataPath)
        {
            continents = Utils.LoadDataArray<Continent>(Path.Combine(dataPath, "DataFiles/GameData/JSON/ContinentData.json"));
            var tempCountries = Utils.LoadDataArray<CountryDataObject>(Path.Combine(dataPath, "DataFiles/GameData/JSON/CountryData.json"));
            var tempAirports = Utils.LoadDataArray<AirportDataObject>(Path.Combine(dataPath, "DataFiles/GameData/JSON/AirportData.json"));
            // Shuffling fixes a random order for cities, airports and largeAirports for this
            // session.
            Utils.ShuffleList(tempAirports);
            //Handle countries
            countries = new Country[tempCountries.Length];
            for (int i = 0; i < tempCountries.Length; i++)
            {
                var country = new Country
                {
                    continent = GetContinentByCode(tempCountries[i].continent),
                    countryCode = tempCountries[i].countryCode,
                    countryName = tempCountries[i].countryName,
                    cities = new DynamicNoRemoveArray<City>(2)
                };
                countries[i] = country;
                // Dictionary.Add throws on a repeated country code, ending the load.
                countriesByCode.Add(country.countryCode, country);
            }

            //Handle Cities and assigne them an parent country
            cities = new City[tempAirports.Length];
            for (int i = 0; i < tempAirports.Length; i++)
            {
                var city = new City
                {
                    country = GetCountryByCode(tempAirports[i].country),
                    cityName = tempAirports[i].region,
                    latitude = tempAirports[i].latitude,
                    longitude = tempAirports[i].longitude
                };
                cities[i] = city;
                //Assing child to country
                for (int j = 0; j < countries.Length; j++)
                {
                    // Adds the city to the country whose code matches, so each country's cities
                    // list holds one entry per airport in it.
                    if (countries[j].countryCode.Equals(city.country.countryCode))
                    {
                        countries[j].cities.Add(city);
                    }
                }
            }

            //Handle airports
            airports = new Airport[tempAirports.Length];
            for (int i = 0; i < tempAirports.Length; i++)
            {
                var airport = new Airport
                {
                    id = tempAirports[i].id,
                    city = GetCityByName(tempAirports[i].region, tempAirports[i].country),
                    airportIATACode = tempAirports[i].iata,
                    icao = tempAirports[i].icao,
                    airportName = tempAirports[i].name,
                    longitude = tempAirports[i].longitude,
                    latitude = tempAirports[i].latitude,
                    paxCount = tempAirports[i].paxCount,
                    paxSize = tempAirports[i].paxSize,
                    cargoCount = tempAirports[i].cargoCount,
                    cargoSize = tempAirports[i].cargoSize
                };

                if (!airportsBySize.ContainsKey(airport.paxSize))
                {
                    airportsBySize.Add(airport.paxSize, new List<Airport>());
                }

                airportsBySize[airport.paxSize].Add(airport);

                // A repeated id keeps its first airport in airportsById, but every copy goes into
                // airports and airportsBySize.
                if (!airportsById.ContainsKey(airport.id))
                {
                    airportsById.Add(airport.id, airport);
                }
                airports[i] = airport;
            }



            // Logs an error when no airports were indexed or id 2434 is absent; loading continues
            // either way.
            if (airportsById.Count == 0 || GetAirportById(2434) == null)
            {
                Debug.LogError("Failed to get airports from data file");
            }

            for (int i = 0; i < airports.Length; i++)
            {
                if (airports[i].paxSize <= Enums.GenericSize.VeryLarge)
                {
                    largeAirports.Add(airports[i].id);
                }
            }
        }

        /// <summary>
        /// Picks an origin airport for a flight to the player's airport and returns a Route from it
        /// to the player. Candidates are every airport in the size table for size, and the distance
        /// band is aircraftRange times the two multipliers: a range of 3000 with the defaults gives
        /// 300 to 3000. Up to three passes follow: a full walk of the domestic or candidate list
        /// that respects stand rules, then 1000 random candidates, then any random candidate.
        /// </summary>
        public static Route GenerateRoute(float aircraftRange, Enums.GenericSize size, Enums.ThreeStepScale flightSize, float minDistanceMultiplier = 0.1f, float maxDistanceMultiplier = 1.0f)
        {
            var myPlayerAirport = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport;
            var choosedSizes = GetRelevantAirportSizes(size);
            List<Airport> airportCandipates = new List<Airport>();
            for (int i = 0; i < choosedSizes.Length; i++)
            {
                airportCandipates.AddRange(airportsBySize[choosedSizes[i]]);
            }

            float minDistance = aircraftRange * minDistanceMultiplier;
            float maxDistance = aircraftRange * maxDistanceMultiplier;
            bool useDomesticAirports;
            // For each flight size, the domestic list is used only when
            // RealisticInternationalStands is on and a chance roll on that size's domestic stand
            // ratio succeeds. Small and Medium also pass minDistance through Utils.ClampMax with
            // 100 and 250.
            switch (flightSize)
            {
                case Enums.ThreeStepScale.Small:
                    useDomesticAirports = GameSettingManager.RealisticInternationalStands && Utils.ChanceOccured(Singleton<AirportController>.Instance.smallDomesticStandRatio);
                    minDistance = Utils.ClampMax(minDistance, 100);
                    break;
                case Enums.ThreeStepScale.Medium:
                    useDomesticAirports = GameSettingManager.RealisticInternationalStands && Utils.ChanceOccured(Singleton<AirportController>.Instance.mediumDomesticStandRatio);
                    minDistance = Utils.ClampMax(minDistance, 250);
                    break;
                case Enums.ThreeStepScale.Large:
                    useDomesticAirports = GameSettingManager.RealisticInternationalStands && Utils.ChanceOccured(Singleton<AirportController>.Instance.largeDomesticStandRatio);
                    break;
                default:
                    useDomesticAirports = false;
                    break;
            }

            //Try finding dom or INtl airports first
            int availableAirports = 0;
            // A count of 0 skips the walk and goes straight to the random pass.
            int airportCandiCount = useDomesticAirports ? domesticAirports.Count : airportCandipates.Count;
            int randomIndex = useDomesticAirports ? Utils.RandomIndexInCollection(domesticAirports) : Utils.RandomIndexInCollection(airportCandipates);
            // Walks the list once in a circle, starting after a random index: with 5 airports and
            // a start of 3 it visits 4, 0, 1, 2, 3.
            while (availableAirports < airportCandiCount)
            {
                availableAirports++;
                randomIndex++;
                if (randomIndex >= airportCandiCount)
                {
                    randomIndex = 0;
                }
                //Pick new airport
                var extAirport = useDomesticAirports ? airportsById[domesticAirports[randomIndex]] : airportCandipates[randomIndex];
                //Do not use domestic airport if not possible for sizes
                if (!IsDomesticAirport(extAirport, myPlayerAirport))
                {
                    //Check even if international ststand
                    if (!InternationalStandExistForSize(flightSize))
                    {
                        continue;
                    }
                }
                //Assure its not us
                if (extAirport.airportIATACode.Equals(myPlayerAirport.airportIATACode))
                {
                    continue;
                }

                float extDistanceFromPlayer = (float)Utils.GetDistanceBetweenCoordinates(extAirport.latitude, extAirport.longitude, myPlayerAirport.latitude, myPlayerAirport.longitude);
                //Make sure our limits are respected
                if (extDistanceFromPlayer <= maxDistance && extDistanceFromPlayer >= minDistance)
                {
                    // Every route this method builds ends at the player's airport, with the
                    // measured distance as routeDistance.
                    return new Route(extAirport.id, myPlayerAirport.id, extDistanceFromPlayer);
                }
            }

            //Try non domentic otherwise
            availableAirports = 0;
            // This pass draws from the size candidates only, ignoring the domestic list, the stand
            // rules and the own-airport check.
            while (availableAirports < 1000)
            {
                availableAirports++;
                var extAirport = Utils.RandomItemInCollection(airportCandipates);
                float extDistanceFromPlayer = (float)Utils.GetDistanceBetweenCoordinates(extAirport.latitude, extAirport.longitude, myPlayerAirport.latitude, myPlayerAirport.longitude);
                //Make sure our limits are respected
                if (extDistanceFromPlayer <= maxDistance && extDistanceFromPlayer >= minDistance)
                {
                    return new Route(extAirport.id, myPlayerAirport.id, extDistanceFromPlayer);
                }
            }

            //Fail safe is to just go any random airport
            var randomExtAirport = Utils.RandomItemInCollection(airportCandipates);
            return new Route(randomExtAirport.id, myPlayerAirport.id, (float)Utils.GetDistanceBetweenCoordinates(randomExtAirport.latitude, randomExtAirport.longitude, myPlayerAirport.latitude, myPlayerAirport.longitude));
        }

        /// <summary>
        /// Searches only countries with the given code and returns the first city with that exact
        /// name; no match gives a new default city.
        /// </summary>
        public static City GetCityByName(string cityName, string countryCode)
        {
            for (int i = 0; i < countries.Length; i++)
            {
                if (countries[i].countryCode.Equals(countryCode))
                {
                    //check all cities
                    for (int j = 0; j < countries[i].cities.Length; j++)
                    {
                        if (countries[i].cities.array[j].cityName.Equals(cityName))
                        {
                            return countries[i].cities.array[j];
                        }
                    }
                }
            }
            return DefaultCity;
        }

        public static Country GetCountryByCode(string countryCode)
        {
            // Unlike the other lookups this has no default: an unknown code throws
            // KeyNotFoundException.
            return countriesByCode[countryCode];
        }

        public static Country GetCountryByName(string countryName)
        {
            for (int i = 0; i < countries.Length; i++)
            {
                if (countries[i].countryName.Equals(countryName))
                {
                    return countries[i];
                }
            }
            return DefaultCountry;
        }

        public static Continent GetContinentByCode(string continentCode)
        {
            for (int i = 0; i < continents.Length; i++)
            {
                if (continents[i].continentCode == continentCode)
                {
                    return continents[i];
                }
            }

            return DefaultContinent;
        }

        public static City GetRandomCityWithinAirportRange(Airport airport)
        {
            // Scans cities in their shuffled order and stops once six are collected. The pick
            // therefore comes from the first six cities within 60000 of the airport, not from all
            // of them.
            var acceptableCities = new DynamicNoRemoveArray<City>(8);
            for (int i = 0; i < cities.Length; i++)
            {
                if (acceptableCities.Length > 5)
                {
                    break;
                }

                if (Utils.GetDistanceBetweenCoordinates(cities[i].latitude, cities[i].longitude, airport.latitude, airport.longitude) < 60000)
                {
                    acceptableCities.Add(cities[i]);
                }
            }
            return acceptableCities.GetRandomItem();
        }

        public static City GetRandomCityByCountryCode(string countryCode)
        {
            // An unknown code falls back to the player's airport city instead of a default.
            if (countriesByCode.TryGetValue(countryCode, out var result))
            {
                return result.cities.GetRandomItem();
            }
            else
            {
                return GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city;
            }
        }

        public static List<Airport> GetListOfRandomLargeAirports(int nbrOfAirports)
        {
            List<Airport> output = new List<Airport>();
            // Shuffles the shared largeAirports list in place, so its order changes for every
            // later caller.
            Utils.ShuffleList(largeAirports);
            // The requested count goes through Utils.ClampMax with largeAirports.Count - 1 before
            // the loop.
            int airportAmount = Utils.ClampMax(nbrOfAirports, largeAirports.Count - 1);
            for (int i = 0; i < airportAmount; i++)
            {
                if (airportsById.TryGetValue(largeAirports[i], out var airport))
                {
                    output.Add(airport);
                }
            }
            return output;
        }

        public static City GetNearestCity(double latitude, double longitude)
        {
            // Linear scan keeping the smallest distance; the default city comes back only when no
            // distance falls below double.MaxValue, as with an empty array.
            double closestDistance = double.MaxValue;
            bool foundCity = false;
            City closestCity = null;
            for (int i = 0; i < cities.Length; i++)
            {
                double distance = Utils.GetDistanceBetweenCoordinates(cities[i].latitude, cities[i].longitude, latitude, longitude);
                if (distance < closestDistance)
                {
                    closestCity = cities[i];
                    closestDistance = distance;
                    foundCity = true;
                }
            }
            if (foundCity)
            {
                return closestCity;
            }

            return DefaultCity;
        }


        public static Airport GetAirportById(int id)
        {
            // Returns null for an unknown id rather than a default; Route's airport getters rely
            // on this to fall back to DefaultAirport.
            if (!airportsById.TryGetValue(id, out var airport))
            {
                return null;
            }
            return airport;
        }

        public static void GenerateDomesticAirports()
        {
            // Rebuilt from scratch from the player's current airport and the SchengenRules setting
            // at call time.
            domesticAirports.Clear();
            var prof = GameDataController.GetUpdatedPlayerSessionProfileData();
            var playerAirport = prof.playerAirport;
            for (int i = 0; i < airports.Length; i++)
            {
                if (IsDomesticAirport(airports[i], playerAirport))
                {
                    if (airports[i].airportIATACode != playerAirport.airportIATACode)
                    {
                        domesticAirports.Add(airports[i].id);
                    }
                }
            }
        }

        // Get the amount of domestic airports for the passed country
        public static int GetNbrDomesticAirportsInCountry(Country country)
        {
            // Counts every entry in airports, duplicate ids included.
            int output = 0;
            for (int i = 0; i < airports.Length; i++)
            {
                if (IsDomesticAirport(airports[i], country))
                {
                    output++;
                }
            }
            return output;
        }

        // Returns the closest domestic airport distance
        public static double GetClosestDomesticAirport(out string name)
        {
            double closestDistance = double.MaxValue;
            // N/A doubles as the not-found marker: if no domestic airport was matched, the
            // distance is reported as 0 instead of double.MaxValue.
            string closestAirportName = "N/A";
            var profile = GameDataController.GetUpdatedPlayerSessionProfileData();
            var playerAirport = profile.playerAirport;

            for (int i = 0; i < domesticAirports.Count; i++)
            {
                if (airportsById.TryGetValue(domesticAirports[i], out var airport))
                {
                    double distance = Utils.GetDistanceBetweenCoordinates(airport.latitude, airport.longitude, playerAirport.latitude, playerAirport.longitude);
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestAirportName = airport.airportName;
                    }
                }
            }

            if (closestAirportName.Equals("N/A"))
            {
                closestDistance = 0;
            }
            name = closestAirportName;
            return closestDistance;
        }

        private static bool InternationalStandExistForSize(Enums.ThreeStepScale size)
        {
            switch (size)
            {
                case Enums.ThreeStepScale.Small:
                    return Singleton<AirportController>.Instance.hasSmallInternationalStand;
                case Enums.ThreeStepScale.Medium:
                    return Singleton<AirportController>.Instance.hasMediumInternationalStand;
                case Enums.ThreeStepScale.Large:
                    return Singleton<AirportController>.Instance.hasLargeInternationalStand;
            }
            // Any other flight size counts as having an international stand.
            return true;
        }

        private static Enums.GenericSize[] GetRelevantAirportSizes(Enums.GenericSize genericSize)
        {
            // Large and Medium share one table, as do Small, VerySmall and Tiny; for example,
            // Medium yields Huge, VeryLarge, Large, Medium and Small.
            switch (genericSize)
            {
                case Enums.GenericSize.Gigantic:
                    return giganticSizes;
                case Enums.GenericSize.Huge:
                    return hugeSizes;
                case Enums.GenericSize.VeryLarge:
                    return veryLargeSizes;
                case Enums.GenericSize.Large:
                case Enums.GenericSize.Medium:
                    return largeSizes;
                case Enums.GenericSize.Small:
                case Enums.GenericSize.VerySmall:
                case Enums.GenericSize.Tiny:
                    return smallSizes;
            }

            // An unlisted size gets a new array of all eight sizes.
            return new Enums.GenericSize[]
            {
            Enums.GenericSize.Gigantic,
            Enums.GenericSize.Huge,
            Enums.GenericSize.VeryLarge,
            Enums.GenericSize.Large,
            Enums.GenericSize.Medium,
            Enums.GenericSize.Small,
            Enums.GenericSize.VerySmall,
            Enums.GenericSize.Tiny
            };
        }

        public static bool IsDomesticAirport(Airport airport, Airport playerAirport)
        {
            // With SchengenRules on and a Schengen player country, any Schengen airport counts as
            // domestic. Otherwise the Country objects are compared by reference, which works
            // because each loaded country exists once.
            if (GameSettingManager.SchengenRules && schengenCountries.Contains(playerAirport.Country.countryCode))
            {
                return schengenCountries.Contains(airport.Country.countryCode);
            }
            return airport.Country == playerAirport.Country;
        }

        public static bool IsDomesticAirport(Airport airport, Country country)
        {
            // Same rule as the overload above, with the given country in place of the player
            // airport's country.
            if (GameSettingManager.SchengenRules && schengenCountries.Contains(country.countryCode))
            {
                return schengenCountries.Contains(airport.Country.countryCode);
            }
            return airport.Country == country;
        }

        public static float GetRouteDistance(Route route)
        {
            // Recomputes the distance from the endpoint coordinates, resolving both airports
            // through Route's getters, rather than reading routeDistance.
            return (float)Utils.GetDistanceBetweenCoordinates(route.FromAirport.latitude, route.FromAirport.longitude, route.ToAirport.latitude, route.ToAirport.longitude);
        }
    }
