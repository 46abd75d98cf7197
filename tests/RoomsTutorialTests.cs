using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Branch = TutorialController.TutorialBranch;

// The tutorial as the game controller starts it: branches built from the airport's saved progress,
// checked every game minute, moving on when the current tutorial's condition holds.
public class RoomsTutorialTests : IDisposable
{
    private readonly BuildWorld world = new BuildWorld();
    private readonly List<string> heard = new List<string>();

    private sealed class Observer : IObserverTutorial
    {
        public Action<string> Heard;
        public void NotifyTutorialCompleted() { Heard("tutorial"); }
        public void NotifyBranchCompleted(Branch nextBranch) { Heard("branch " + nextBranch); }
    }

    public void Dispose()
    {
        world.Dispose();
    }

    /// <summary>The tutorial controller on the scene, its step images filled, started from the given saved progress.</summary>
    private TutorialController Start(Branch branch, int index)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        foreach (System.Reflection.FieldInfo field in typeof(DataPlaceholderUI).GetFields().Where(f => f.FieldType == typeof(Sprite[])))
            field.SetValue(DataPlaceholderUI.Instance, Enumerable.Repeat(sprite, 64).ToArray());
        // The game controller is not launched: its Start would start the whole game.
        UnityEngine.Object.FindObjectOfType<GameController>().enabled = false;
        // The conditions read the contracts and the job tasks.
        world.Root.AddComponent<BusinessController>();
        world.Root.AddComponent<JobTaskController>().InitializeJobTaskController();
        AirportController.Instance.AirportData.currentTutorialBranch = branch;
        AirportController.Instance.AirportData.currentTutorialIndex = index;
        GameObject go = new GameObject("TutorialController");
        go.SetActive(false);
        // The scene's controller carries an empty introduction list.
        go.AddComponent<TutorialController>().introductionTutorialSteps = new List<Tutorial>();
        go.SetActive(true);
        TutorialController tutorials = go.GetComponent<TutorialController>();
        tutorials.InitializeTutorials();
        tutorials.Subscribe(new Observer { Heard = heard.Add });
        return tutorials;
    }

    [Fact]
    public void NewGameWaitsForTheIntroductionThenStartsTheSmallAirfieldBranch()
    {
        TutorialController tutorials = Start(Branch.Introduction, 0);
        Assert.True(tutorials.GetCurrentTutorial().isActive);

        tutorials.NotifyMinuteHasPassed();
        Assert.Equal(Branch.Introduction, tutorials.currentBranchType);
        Assert.Empty(heard);

        // The front panel's skip/finish sets the flag; the next minute's check completes the introduction.
        tutorials.IntroductionCompleted = true;
        tutorials.NotifyMinuteHasPassed();

        Assert.Equal(Branch.SmallAirfield, tutorials.currentBranchType);
        Assert.Equal(0, tutorials.currentIndex);
        Assert.True(tutorials.introductionTutorialSteps[0].isCompleted);
        Assert.True(tutorials.GetCurrentTutorial().isActive);
        Assert.Equal(new[] { "branch SmallAirfield", "tutorial" }, heard);
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void FirstStepScannerTicksOffTheDropOffSiteOnceOneIsBuilt()
    {
        TutorialController tutorials = Start(Branch.SmallAirfield, 0);
        EngineLoop.RunFrames(5);
        tutorials.GetCurrentTutorialStep(out int step);
        Assert.Equal(0, step);

        PlaceableStructure site = BuildWorld.Prefab<PlaceableStructure>(2, 2);
        site.structureType = Enums.StructureType.ContractorTransferSite;
        BuildingController.Instance.allObjectsArray.Add(site);
        // The scan repeats every three real seconds.
        Assert.True(EngineLoop.RunUntil(() => tutorials.hasContractorDropOffSite, 400));
        tutorials.GetCurrentTutorialStep(out step);
        Assert.Equal(1, step);

        // The whole tutorial still needs a contract, a delivery site and contractors at work.
        tutorials.NotifyMinuteHasPassed();
        Assert.Equal(0, tutorials.currentIndex);
        Assert.True(world.Errors.Count == 0, string.Join("\n", world.Errors));
    }

    [Fact]
    public void BaggageBayStepFindsTheActivatedBayBehindAnInactiveOne()
    {
        TutorialController tutorials = Start(Branch.InternationalAirport, 3);
        world.Root.AddComponent<FolderController>();
        foreach (bool activated in new[] { false, true })
        {
            PlaceableItem bay = BuildWorld.Prefab<PlaceableItem>();
            bay.itemType = Enums.ItemType.BaggageBay;
            bay.isBuilt = true;
            bay.isActivated = activated;
            BuildingController.Instance.allObjectsArray.Add(bay);
        }

        // The scan repeats every three real seconds.
        Assert.True(EngineLoop.RunUntil(() => tutorials.hasActivatedBaggageBay, 400));
        Assert.True(world.Errors.Count == 0, string.Join("\n", world.Errors));
    }

    [Fact]
    public void SavedProgressIsRestoredAndTheLastTutorialOfABranchLeadsIntoTheNext()
    {
        TutorialController tutorials = Start(Branch.RegionalAirport, 99);
        int last = tutorials.regionalAirportTutorialBranch.Count - 1;

        Assert.Equal(last, tutorials.currentIndex);
        Assert.True(tutorials.smallAirfieldTutorialBranch.All(t => t.isCompleted));
        Assert.True(tutorials.regionalAirportTutorialBranch.Take(last).All(t => t.isCompleted));
        Assert.False(tutorials.regionalAirportTutorialBranch[last].isCompleted);
        Assert.DoesNotContain(tutorials.internationalAirportTutorialBranch, t => t.isActive);

        tutorials.TryMoveToNextTutorial(true);

        Assert.Equal(Branch.InternationalAirport, tutorials.currentBranchType);
        Assert.Equal(0, tutorials.currentIndex);
        Assert.True(tutorials.regionalAirportTutorialBranch[last].isCompleted);
        Assert.Same(tutorials.internationalAirportTutorialBranch[0], tutorials.GetCurrentTutorial());
        Assert.True(tutorials.GetCurrentTutorial().isActive);
        Assert.Equal(new[] { "branch InternationalAirport", "tutorial" }, heard);
    }
}
