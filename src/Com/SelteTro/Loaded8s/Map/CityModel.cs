/*
 * Serializable description of a city: its id, names, unlock level, flight and train destinations,
 * casinos, bars, default casino and build flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.SelteTro.Loaded8s.Map {
[Serializable]
public class CityModel {

    public City Id;
    public string Name;
    public string ShortName;
    public int UnlockedLevel;
    public Dictionary<City, DestinationData> Flights;
    public Dictionary<City, DestinationData> TrainRides;
    public List<CasinoData> Casinos;
    public List<BarData> Bars;
    public string DefaultCasino;
    public bool OnBuild;

    /// <summary>
    /// Copy constructor. The dictionaries and lists are new containers filled with the prototype's
    /// entries, so adding or removing entries on the copy leaves proto unchanged. A null proto,
    /// Flights or TrainRides throws NullReferenceException; a null Casinos or Bars throws
    /// ArgumentNullException from the List constructor.
    /// </summary>
    public CityModel(CityModel proto) {
        Id = proto.Id;
        Name = proto.Name;
        ShortName = proto.ShortName;
        UnlockedLevel = proto.UnlockedLevel;
        Flights = new Dictionary<City, DestinationData>();
        foreach (City id in proto.Flights.Keys)
            Flights.Add(id, proto.Flights[id]);
        TrainRides = new Dictionary<City, DestinationData>();
        foreach (City id in proto.TrainRides.Keys)
            TrainRides.Add(id, proto.TrainRides[id]);
        Casinos = new List<CasinoData>(proto.Casinos);
        Bars = new List<BarData>(proto.Bars);
        DefaultCasino = proto.DefaultCasino;
        OnBuild = proto.OnBuild;
    }

    /// <summary>
    /// Leaves every field at its default, so the collections stay null.
    /// </summary>
    public CityModel() {}
}

}
