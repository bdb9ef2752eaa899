using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using WELLEVIO;
using WELLEVIO.Core;
using Xunit;
using static GameRunner;
using static Input;
using Game = WELLEVIO.Game;

/// <summary>
/// The race, follow and chase modes, each played from its level to the results screen as a player would: keys, a drag
/// and a gamepad faked under Xvfb (XTest, SDL's virtual joystick) and read by the game's own Controller and Hud. The
/// game runs 0.1 s frames, drawn now and then, so a level takes seconds.
/// </summary>
public class RaceModeJobTests : GameTest
{
    [Fact]
    public void FirstRaceFromLevelSelectTeachesSteeringByDragAndRacesTheRivalsToResults()
    {
        var g = Game.Instance;
        g.App.ShowLevelSelectScene();
        Until(() => Top.GetType().Name == "LevelSelectScene" && g.TransitionsContainer.Children.Count == 0, 60, 0.1f);
        Tap(Keys.Enter); // level 1 has the focus
        Until(() => Top is RaceModeScene, 60, 0.1f);
        var race = (RaceModeScene)Top;

        // The tutorial halts the race until the player steers.
        Until(() => race.isPaused, 60, 0.1f);
        Assert.Equal("STEER", Field(race, "tutorialState"));
        var player = (Player)Field(race, "player");
        float x = player.WorldX;
        Drag(new Vector2(400, 400), new Vector2(600, 400), 4);
        Assert.False(race.isPaused);
        Assert.True(player.WorldX > x + 20, $"steered right from {x} to {player.WorldX}");

        PlayToResults(race, Keyboard);
        Assert.True(SaveData.LoadGame().raceTutorialComplete, "the tutorial is not shown again");
        Assert.All((Racer[])Field(race, "aiRacers"), r => Assert.True(r.Finished));
        Assert.False(g.Common.save.levelProgress[1].locked);
    }

    [Fact]
    public void FollowLevelSteeredWithTheArrowKeysReachesResultsBehindTheCompanion()
    {
        var g = Game.Instance;
        g.App.LoadLevel(2);
        Until(() => Top is NavigateModeScene, 60, 0.1f);
        var follow = (NavigateModeScene)Top;
        var companion = (Passive)Field(follow, "passiveAI");
        float minX = 0, maxX = 0;
        PlayToResults(follow, (player, toward, fire) =>
        {
            Keyboard(player, toward, fire);
            minX = Math.Min(minX, player.WorldX);
            maxX = Math.Max(maxX, player.WorldX);
        });
        Assert.True(minX < -50 && maxX > 50, $"steered between {minX} and {maxX}");
        Assert.Equal(Passive.STATE_END, Field(companion, "state")); // set when it crosses the finish line
    }

    [Fact]
    public void ChaseSteeredWithTheGamepadCatchesTheVillainThreeTimesWithEmpBlastsAndReachesResults()
    {
        var g = Game.Instance;
        g.App.LoadLevel(4);
        Until(() => Top is ChaseModeScene, 60, 0.1f);
        var chase = (ChaseModeScene)Top;
        var bar = ((Hud)Field(chase, "hud")).PowerBar;

        // The full power bar is set off in turn with the pad's A, Enter and a click on the bar.
        var worked = new bool[3];
        int tries = 0, trying = -1;
        PlayToResults(chase, (player, toward, fire) =>
        {
            if (trying >= 0 && bar.Charging) worked[trying] = true;
            if (fire) trying = tries++ % 3;
            Pad(Buttons.DPadLeft, toward < 0);
            Pad(Buttons.DPadRight, toward > 0);
            Pad(Buttons.A, fire && trying == 0);
            Keyboard(player, 0, fire && trying == 1);
            if (fire && trying == 2)
                Click(bar.WorldMatrix.Translation);
        });
        Assert.Equal(new[] { true, true, true }, worked);
        Assert.Equal(3, Field(chase, "chaseCount"));
        Assert.Equal(0, Field(chase, "villainLife")); // each of the three blasts hit
        Assert.Equal(Villain.STATE_END, Field(chase.villain, "state"));
    }

    [Fact]
    public void AnObstacleHitFlashesTheImpactWhichThenGoes()
    {
        Game.Instance.Common.save.raceTutorialComplete = true;
        Game.Instance.App.LoadLevel(7); // it opens with obstacles
        Until(() => Top is RaceModeScene && (bool)Field(Top, "raceStarted"), 60, 0.1f);
        var player = (Player)Field(Top, "player");
        var impact = (AnimatedSprite)Field(player, "bumpVFX");
        Assert.False(impact.Visible);

        // Into the obstacles until one is hit; the impact plays once and hides.
        Until(() =>
        {
            var target = player.FindNearestObstacle(2500);
            Keyboard(player, target == null ? 0 : Math.Sign(target.WorldX - player.WorldX), false);
            return impact.Visible;
        }, 120, 0.05f);
        Keyboard(player, 0, false);
        Run(0.5f);
        Assert.False(impact.Visible);
    }

    [Fact]
    public void BarrierGridsAndBridgeCrystalsLieInsideTheirOwnSectionEachOnItsOwnSpot()
    {
        var world = PlainWorld();
        var track = (Track)world.Track;
        var seed = new Seed("level8");
        foreach (var section in new Section[] {
            new OrbBarrier(100, 20, world, track, seed),
            new CrystalBarrier(130, 20, world, track, seed),
            new BridgeCrystalSection(160, 20, world, track, seed) })
        {
            int start = (int)Field(section, "startIndex"), before = world.Entities.Count;
            section.Create();
            var placed = world.Entities.Skip(before).ToList();
            Assert.All(placed, e => Assert.InRange(e.WorldZ, start * track.SegmentLength, (start + 20) * track.SegmentLength));
            Assert.Equal(placed.Count, placed.Select(e => e.WorldPosition).Distinct().Count());
        }
    }

    [Fact]
    public void ACrystalBridgeIsNotBuiltOverASteepRiseNorRightAfterAnOrbBridge()
    {
        var world = PlainWorld();
        var track = (Track)world.Track;
        var seed = new Seed("level9");
        track.Segments[45].Point1.World.Y = track.Segments[45].Point0.World.Y + 400;
        Assert.True(new BridgeCrystalSection(60, 20, world, track, seed).IsValid(5, "orbs"));
        Assert.False(new BridgeCrystalSection(40, 20, world, track, seed).IsValid(5, "orbs"));
        Assert.False(new BridgeCrystalSection(60, 20, world, track, seed).IsValid(5, "bridge_orbs"));
    }

    [Fact]
    public void AnEntityFlaggedForDestructionInViewLeavesTheWorld()
    {
        var world = PlainWorld();
        var rock = world.AddEntity(new Rock { Collides = true }, new Vector3(0, 0, 1000), true);
        rock.DestroyNextFrame = true;
        world.Update(0.05f);
        Assert.DoesNotContain(rock, world.Entities);
        Assert.DoesNotContain(rock, world.DynamicEntities);
        Assert.DoesNotContain(rock, rock.CurrentSegment.Collidables);
    }

    // A generated road of 200 plain segments, with nothing on it.
    static RaceWorld PlainWorld()
    {
        var track = new Track(null);
        var world = new RaceWorld(1664, 768, track);
        track.GenerateTrack(new[] { TextureRegion2D.White }, new[] { TextureRegion2D.White });
        return world;
    }

    /// <summary>
    /// Drives toward the nearest pickup or pad ahead and fires the amulet whenever the power bar is full, until the
    /// results scene shows. The input callback gets the player, the side to steer to (-1, 0, 1) and whether to fire.
    /// </summary>
    static void PlayToResults(GameScene scene, Action<Player, int, bool> input)
    {
        var player = (Player)Field(scene, "player");
        var hud = (Hud)Field(scene, "hud");
        bool fired = false;
        for (int i = 0; i < 4000 && !(Top is ResultsScene); i++)
        {
            var target = player.World == null ? null : player.FindNearestPickup(2500);
            int toward = target == null ? 0 : target.WorldX > player.WorldX + 30 ? 1 : target.WorldX < player.WorldX - 30 ? -1 : 0;
            bool fire = !fired && player.IsPowerFull && !hud.PowerBar.Charging && hud.PowerBar.Visible;
            fired = fire; // a press, then a release on the next frame
            input(player, toward, fire);
            Step(0.1f, i % 20 == 0);
        }
        Assert.IsType<ResultsScene>(Top);
    }

    // The arrow keys steer; Enter fires the power on its release.
    static void Keyboard(Player player, int toward, bool fire)
    {
        Key(Keys.Left, toward < 0);
        Key(Keys.Right, toward > 0);
        Key(Keys.Enter, fire);
    }
}
