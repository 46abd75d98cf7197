/*
 * Checks that a transportation vehicle started silently ends up operated while its start sound
 * stays silent. The engine loop is reset before and after each test. The vehicle is wired by hand:
 * an audio child holding looping sources, an audio manager, and the controller's private
 * audio-manager field set by reflection.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PeopleVehicleTests : IDisposable
{
    public PeopleVehicleTests()
    {
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    private static AudioSource Source(Transform audio, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(audio);
        AudioSource source = go.AddComponent<AudioSource>();
        // The true argument lets Activator call a non-public constructor, giving the source a clip
        // without loading an asset.
        source.clip = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
        source.loop = true;
        return source;
    }

    [Fact]
    public void TransportVehicleStartedSilentlyPlaysNoStartSound()
    {
        GameObject vehicle = new GameObject("Bus");
        GameObject audio = new GameObject("Audio");
        audio.transform.SetParent(vehicle.transform);
        AudioSource start = Source(audio.transform, "StartAudioSource");
        Source(audio.transform, "PersistentEngineAudioSource");
        VehicleAudioManager audioManager = audio.AddComponent<VehicleAudioManager>();
        TransportationVehicleController controller = vehicle.AddComponent<TransportationVehicleController>();
        controller.vehicleModel = new TransportationVehicleModel();
        // The field is looked up on the VehicleController base type, because a private field of a
        // base class is not found through the derived type.
        typeof(VehicleController).GetField("audioManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, audioManager);

        controller.Startup(false, true);

        Assert.True(controller.IsOperated);
        Assert.False(start.isPlaying);
    }
}
