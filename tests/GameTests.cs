/*
 * Plays the example's levels "A" and "B" through scripted text commands and checks the resulting
 * scene: rigidbody holds, marker snapping, arm animations, barrel parenting, control hand-offs,
 * drawn GUI and the static game-over, crash and pause flags. Each test calls Level.Build, then
 * sends commands such as "drive", "click", "key" and "wait" through Play, one at a time and in
 * order. It then looks up objects by hierarchy path. Timed outcomes are pinned between two waits,
 * one just short of the expected moment and one just past it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds a level with the example's own code and plays it through the stand-in's step,
/// as `dotnet run --project example` does.
/// </summary>
public class GameTests
{
    /// <summary>
    /// The screen point used as the action tap in every test; clicks elsewhere, such as "click 100
    /// 100", must start nothing.
    /// </summary>
    const string Tap = "click 688 408";
    /// <summary>
    /// xUnit builds a new GameTests for each test, so every test collects only its own console
    /// lines here.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // Redirecting Console lets tests count lines such as "Interstitial…" or "diggerArm plays
        // …".
        Console.SetOut(log);
    }

    static void Play(params string[] commands)
    {
        // Commands run strictly in the given order, so a "wait" only covers time after the
        // commands before it.
        foreach (string command in commands)
        {
            Level.Do(command);
        }
    }

    static GameObject Find(string path)
    {
        return GameObject.Find(path);
    }

    /// <summary>
    /// Only x and z of the position and the y and w parts of the rotation are compared, to 4
    /// decimals. The vehicle's height and the rest of its rotation are not checked. A snapped
    /// vehicle must also be kinematic.
    /// </summary>
    static void SnappedTo(Transform marker, Quaternion heading, Transform truck)
    {
        Assert.Equal(marker.position.x, truck.position.x, 4);
        Assert.Equal(marker.position.z, truck.position.z, 4);
        Assert.Equal(heading.y, truck.rotation.y, 4);
        Assert.Equal(heading.w, truck.rotation.w, 4);
        Assert.True(truck.rigidbody.isKinematic);
    }

    [Fact]
    public void LevelStartPreloadsTheAdHoldsTheCarrierAndIdlesTruckB()
    {
        // Clearing first makes the Contains check prove that this Build preloaded the ad, rather
        // than an earlier test.
        MoPubAds.loaded.Clear();
        Level.Build("A", false);
        Assert.Contains(MoPubAds._interstitialOnGpEndId, MoPubAds.loaded);
        Assert.True(Find("Cars/truck").rigidbody.isKinematic);

        Level.Build("B", false);
        GameObject truckb = Find("Cars/truckb");
        Assert.False(truckb.GetComponent<CarController>().enabled);
        Assert.False(truckb.GetComponent<Rotation>().enabled);
        Assert.False(truckb.GetComponent<Detection>().enabled);
    }

    [Fact]
    public void LiftAtParking2SnapsHoldsPlaysTheArmAndReleasesAfterSixSeconds()
    {
        Level.Build("A", false);
        Play("drive Parking2");
        Transform truck = Find("Cars/truck1").transform, marker = Find("Parking2").transform;
        SnappedTo(marker, marker.rotation, truck);
        Play(Tap);
        Animation arm = Find("Cars/truck1/pviotArm").GetComponent<Animation>();
        Assert.Equal("armanimationtruck2", arm.playing);
        // The release window is bracketed: still held at 5.9 s after the tap and free by 6.1 s.
        Play("wait 5.9");
        Assert.True(truck.rigidbody.isKinematic);
        Play("wait 0.2");
        // A speed of -1 means the arm clip is set to run backwards when the truck is released.
        Assert.Equal(-1, arm["armanimationtruck2"].speed);
        Assert.False(truck.rigidbody.isKinematic);
    }

    [Fact]
    public void UnloadAtParking3GivesTheBarrelAndControlToTheCarrier()
    {
        Level.Build("A", false);
        Play("drive Parking2", Tap, "wait 6.5", "drive Parking3");
        Transform truck = Find("Cars/truck1").transform, marker = Find("Parking3").transform;
        GameObject carrier = Find("Cars/truck");
        // At Parking3 the expected heading is the inverse of the marker's rotation, not the
        // marker's own.
        SnappedTo(marker, Quaternion.Inverse(marker.rotation), truck);
        Assert.False(carrier.rigidbody.isKinematic);
        // The barrel is reparented to the carrier between 3.9 and 4.1 s after the tap.
        Play(Tap, "wait 3.9");
        Assert.Null(Find("Barrel").transform.parent);
        Play("wait 0.2");
        Assert.Same(carrier.transform, Find("Barrel").transform.parent);
        Assert.True(carrier.GetComponent<CarController>().enabled);
        Assert.False(truck.GetComponent<CarController>().enabled);
        Assert.True(carrier.GetComponent<Detection>().pking);
    }

    [Fact]
    public void TwoLoadsPutTheBarrelBackThenCarryTheLoadedOneAndHandOff()
    {
        Level.Build("A", true);
        Transform barrel = Find("Barrel").transform;
        // With the second Build argument true, the same route is tapped twice at Parking3, 0.5 s
        // apart.
        Play("drive Parking2", Tap, "wait 6.5", "drive Parking3", Tap, "wait 0.5", Tap);
        // The barrel is moved onto the carrier before the wait. The assertions below expect it at
        // x = 3 afterwards, with one pick counted and the carrier still without control.
        barrel.position = Find("Cars/truck").transform.position;
        Play("wait 4.1");
        Assert.Equal(3, barrel.position.x, 4);
        Assert.Equal(1, Find("Cars/truck1").GetComponent<Detection>().pickCounter);
        Assert.False(Find("Cars/truck").GetComponent<CarController>().enabled);

        // On the second lift the "Barrel" object no longer exists and the arm clip runs forward
        // again (speed 1).
        Play("drive Parking2", Tap);
        Assert.Null(Find("Barrel"));
        Assert.Equal(1, Find("Cars/truck1/pviotArm").GetComponent<Animation>()["armanimationtruck2"].speed);
        Play("wait 6.5", "drive Parking3");
        Assert.Contains(GUI.drawn, d => d.EndsWith("Press Arrow Key to Stop"));
        Play(Tap, "wait 4.1");
        Assert.Same(Find("Cars/truck").transform, Find("BarrelLoaded").transform.parent);
        Assert.True(Find("Cars/truck").GetComponent<CarController>().enabled);
    }

    [Fact]
    public void FinalParkingEmptiesTheBarAndEndsTheLevelDone()
    {
        Level.Build("A", false);
        // The final spot only counts once pking is set. The last test shows that without it
        // nothing is drawn.
        Find("Cars/truck1").GetComponent<Detection>().pking = true;
        Play("drive Parking");
        Assert.Contains(GUI.drawn, d => d.Contains("GamePlay/loading2"));
        // The level must end between 5.7 and 5.9 s of standing on the spot.
        Play("wait 5.7");
        Assert.False(GamePlayScript.isGameOver);
        Play("wait 0.2");
        Assert.True(GamePlayScript.isGameOver);
        Assert.False(GamePlayScript.isCrashed);
    }

    [Fact]
    public void DigAtParking2bSnapsDropsTheCollidersAndShowsTheBucketDirt()
    {
        Level.Build("B", false);
        Play("drive Parking2b");
        Transform marker = Find("Parking2b").transform;
        SnappedTo(marker, marker.rotation, Find("Cars/digger").transform);
        Assert.False(Find("dirtPile").GetComponent<BoxCollider>().enabled);
        Assert.False(Find("Cars/truckb/body").GetComponent<BoxCollider>().enabled);
        Play(Tap);
        Assert.Equal("AniDiggerDig", Find("Cars/digger/diggerArm").GetComponent<Animation>().playing);
        Assert.Null(Find("bucketDirt"));
        Play("wait 0.5");
        Assert.NotNull(Find("bucketDirt"));
    }

    [Fact]
    public void DumpAtParking3bLoadsTruckBHandsItControlAndEndsTheLevelWithOneAd()
    {
        Level.Build("B", false);
        // The dig must be followed by about a second's wait before driving to Parking3b, so that
        // the dump animation plays there.
        Play("drive Parking2b", Tap, "wait 1", "drive Parking3b");
        Assert.Equal("AniDiggertcrain2B", Find("Cars/digger/diggerArm").GetComponent<Animation>().playing);
        Play("wait 3.9");
        Assert.False(GamePlayScript.isGameOver);
        Play("wait 0.2");
        Assert.True(GamePlayScript.isGameOver);
        Assert.False(GamePlayScript.isCrashed);
        Play("wait 1");
        GameObject truckb = Find("Cars/truckb");
        // The load scale is read one second after game over.
        Assert.Equal(0.01411914f, Find("Cars/truckb/load").transform.localScale.x, 6);
        Assert.True(truckb.GetComponent<CarController>().enabled);
        Assert.True(truckb.GetComponent<Rotation>().enabled);
        Assert.True(truckb.GetComponent<Detection>().enabled);
        // Exactly one interstitial line is logged for the whole level.
        Assert.Single(log.ToString().Split('\n'), line => line.StartsWith("Interstitial"));

        // In two-load mode, one dig-and-dump cycle plus 5 s is not enough. The second cycle ends
        // the level within 4.1 s.
        Level.Build("B", true);
        Play("drive Parking2b", Tap, "wait 1", "drive Parking3b", "wait 5");
        Assert.False(GamePlayScript.isGameOver);
        Play("drive Parking2b", Tap, "wait 1", "drive Parking3b", "wait 4.1");
        Assert.True(GamePlayScript.isGameOver);
    }

    [Fact]
    public void CrashesIntoACivilianTheBodyOrTheBarrelFailTheLevel()
    {
        Level.Build("A", false);
        Play("drive Civilian");
        Assert.Equal("Death", Find("Civilian").GetComponent<Animation>().playing);
        // The civilian hit fails the level between 1.9 and 2.1 s, after the Death clip starts.
        Play("wait 1.9");
        Assert.False(GamePlayScript.isGameOver);
        Play("wait 0.2");
        Assert.True(GamePlayScript.isCrashed);

        // Hitting the body or the barrel sets the crash flag with no wait at all.
        foreach (string obstacle in new[] { "body", "Barrel" })
        {
            Level.Build("A", false);
            Play("drive " + obstacle);
            Assert.True(GamePlayScript.isCrashed);
        }
    }

    [Fact]
    public void EscapeShowsTheExitDialogNoResumesAndYesQuits()
    {
        bool quit = false;
        // The flag records whether the "Yes" click raised Application.quitting.
        Application.quitting += () => quit = true;
        Level.Build("A", false);
        Play("key escape");
        Assert.True(GamePlayScript.isGamePaused);
        Assert.Contains(GUI.drawn, d => d.EndsWith("Dialogs/Dialog_Exit"));
        // This point resumes play and leaves nothing drawn; 300 330 quits.
        Play("click 490 330");
        Assert.False(GamePlayScript.isGamePaused);
        Assert.Empty(GUI.drawn);
        Play("key escape", "click 300 330");
        Assert.True(quit);
    }

    [Fact]
    public void ATapDoesNothingWhenNothingIsArmedOrOffTheButton()
    {
        Level.Build("A", false);
        Animation arm = Find("Cars/truck1/pviotArm").GetComponent<Animation>();
        // A tap before reaching Parking2 arms nothing. After arriving, a click off the button
        // leaves the arm idle.
        Play(Tap, "drive Parking2", "click 100 100");
        Assert.Null(arm.playing);

        Level.Build("B", false);
        // Forcing the digger's screen to Truck2 arms the dump at Parking3b. Each of the two taps
        // then logs one play of the clip.
        Find("Cars/digger").GetComponent<Detection>().emscreen = Detection.enMenuScreen.Truck2;
        Play("drive Parking3b", Tap, "wait 0.5", Tap, "wait 0.5");
        Assert.Equal(2, log.ToString().Split('\n').Count(line => line == "diggerArm plays AniDiggertcrain2B"));
    }

    [Fact]
    public void TheBarNeedsPkingAndRefillsWhenTheCarLeavesTheSpot()
    {
        Level.Build("A", false);
        Play("drive Parking");
        Assert.Empty(GUI.drawn);
        Find("Cars/truck1").GetComponent<Detection>().pking = true;
        // Leaving the spot discards progress. After 3 s, a trip to Gearlevel and a return, the
        // level is still running at 4 s but has ended by 6 s. This matches the roughly 5.8 s
        // needed in the final-parking test.
        Play("wait 3", "drive Gearlevel", "drive Parking", "wait 4");
        Assert.False(GamePlayScript.isGameOver);
        Play("wait 2");
        Assert.True(GamePlayScript.isGameOver);
    }

    [Fact]
    public void ABarrelHitAfterParking2DoesNotFail()
    {
        Level.Build("A", false);
        // Unlike the crash test, where driving straight into the Barrel fails the level, hitting
        // it after Parking2 leaves the game running.
        Play("drive Parking2", "drive Barrel");
        Assert.False(GamePlayScript.isGameOver);
    }
}
