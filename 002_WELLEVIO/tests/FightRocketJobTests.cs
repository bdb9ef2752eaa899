using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using WELLEVIO;
using Xunit;
using static GameRunner;
using static Input;
using Game = WELLEVIO.Game;

/// <summary>
/// The fight, rocket and rocket-to-Earth modes, each played from its level (LoadLevel, then the race preloader) to the
/// results screen with the arrow keys and Enter, faked under Xvfb and read by the game's own Controller and Hud.
/// </summary>
public class FightRocketJobTests : GameTest
{
    [Fact]
    public void FirstFightTeachesTheMissilesAndDefeatsTheVillainWithThemToResults()
    {
        var g = Game.Instance;
        g.App.LoadLevel(6); // on a first start's save: with its tutorial
        Until(() => Top is FightModeScene, 60, 0.1f);
        var fight = (FightModeScene)Top;
        var villain = (Villain)Field(fight, "villain");
        var meter = (SegmentedLifeMeter)Field(fight, "villainLifeMeter");
        var world = (RaceWorld)Field(fight, "world");
        var thrown = new HashSet<RaceEntity>();
        var missiles = new HashSet<RaceEntity>();
        bool slowed = false;
        int duels = 0, behind = 0;

        Play(fight, 0.05f, player =>
        {
            thrown.UnionWith(world.Entities.OfType<Rock>());
            missiles.UnionWith(world.Entities.OfType<Missile>());
            slowed |= fight.timeScale < 1;
            // Each segment of the meter above the villain is one life.
            if (villain.health < villain.maxHealth)
                Assert.Equal(villain.health, meter.Children[0].Children.Sum(icon => icon.Children.Count(s => s.Visible)));
            bool duel = (string)Field(fight, "state") == FightModeScene.STATE_DUEL;
            if (duel) duels++;
            if (duel && villain.WorldZ < player.WorldZ + 400) behind++;
            return (duel ? villain : player.FindNearestPickup(2500), duel && player.IsPowerFull);
        });

        Assert.Equal(FightModeScene.STATE_END, Field(fight, "state"));
        Assert.True(duels > 0 && behind == 0, $"the villain kept ahead in the duels but for {behind} of {duels} frames");
        Assert.True(g.Common.save.fightTutorialComplete);
        Assert.True(slowed, "the tutorial slowed time when the missiles were ready");
        Assert.True(missiles.Count >= villain.maxHealth, $"{missiles.Count} missiles");
        Assert.NotEmpty(thrown); // the robot's attack animations threw rocks at their Spine events
        Assert.False(g.Common.save.levelProgress[6].locked);
    }

    [Fact]
    public void FightLostToThreeRockHitsInADuelEndsAtResults()
    {
        Game.Instance.App.LoadLevel(6);
        Until(() => Top is FightModeScene, 60, 0.1f);
        var fight = (FightModeScene)Top;
        var world = (RaceWorld)Field(fight, "world");
        var lives = (Sprite[])Field(((Hud)Field(fight, "hud")).LifeMeter, "lifeIcons");
        var on = lives[0].TextureRegion;

        // Into the orbs until the duel, then into the villain's rocks, never firing.
        Play(fight, 0.05f, player => ((string)Field(fight, "state") == FightModeScene.STATE_DUEL
            ? world.Entities.OfType<Rock>().Where(r => r.WorldZ > player.WorldZ).OrderBy(r => r.WorldZ).FirstOrDefault()
            : player.FindNearestPickup(2500), false));

        Assert.Equal(0, ((Player)Field(fight, "player")).health);
        Assert.All(lives, icon => Assert.NotSame(on, icon.TextureRegion)); // each hit turned one life off
        Assert.Equal(FightModeScene.STATE_LOSE, Field(fight, "state"));
        Assert.Equal(Villain.STATE_WIN, Field(Field(fight, "villain"), "state"));
    }

    [Fact]
    public void RocketFliesThroughTheHoopsAndIntoAnAsteroidAndLandsAtResults()
    {
        var g = Game.Instance;
        g.App.LoadLevel(5);
        Until(() => Top is RocketModeScene, 60, 0.1f);
        var rocket = (RocketModeScene)Top;
        var hoops = (List<Hoop>)Field(rocket, "hoops");
        var asteroids = (List<Obstacle>)Field(rocket, "obstacles");
        bool boosted = false;

        // Through the hoops, and into the asteroids on the way.
        Play(rocket, 0.1f, player =>
        {
            boosted |= player.Boost > 1;
            return (hoops.Where(h => h.Active).Concat<RaceEntity>(asteroids.Where(a => !a.Smashed))
                .Where(e => e.WorldZ > player.WorldZ).OrderBy(e => e.WorldZ).FirstOrDefault(), false);
        });

        Assert.True(hoops.Count(h => !h.Active) > hoops.Count / 2, $"{hoops.Count(h => !h.Active)} of {hoops.Count} hoops");
        Assert.True(boosted, "a boost hoop boosted the rocket");
        Assert.Contains(asteroids, a => a.Smashed);
        Assert.False(g.Common.save.levelProgress[5].locked);
    }

    [Fact]
    public void RocketToEarthRacesLunagirlFlyingAheadInViewToResults()
    {
        var g = Game.Instance;
        g.App.LoadLevel(36);
        Until(() => Top is RocketModeSpecialScene, 60, 0.1f);
        var special = (RocketModeSpecialScene)Top;
        var hoops = (List<Hoop>)Field(special, "hoops");
        var lunagirl = (Passive)Field(special, "lunagirl");
        var world = (RaceWorld)Field(special, "world");
        int ahead = 0, flying = 0;

        // She keeps the rocket's speed of the frame before: at a real frame rate that holds her ahead.
        Play(special, 1 / 60f, player =>
        {
            if (player.MaxSpeed > 0 && !(bool)Field(special, "gameover"))
            {
                flying++;
                if (lunagirl.WorldZ > player.WorldZ && world.ActiveEntities.Contains(lunagirl)) ahead++;
            }
            return (hoops.Where(h => h.Active && h.WorldZ > player.WorldZ).OrderBy(h => h.WorldZ).FirstOrDefault(), false);
        });

        Assert.True(flying > 50 && ahead == flying, $"lunagirl ahead and in view {ahead} of {flying} frames");
        Assert.True(hoops.Any(h => !h.Active), "a hoop was flown through");
    }

    /// <summary>
    /// Each frame the callback names what to steer toward and whether to fire; the arrow keys steer there and Enter,
    /// pressed and let go, fires. Ends on the results screen.
    /// </summary>
    static void Play(GameScene scene, float frame, Func<Player, (RaceEntity target, bool fire)> choose)
    {
        var player = (Player)Field(scene, "player");
        bool enter = false;
        // Stepped many times faster than real time, the one-shot sounds would pile up past the device's voices; they
        // are muted as the settings' sound button mutes them (Reset unmutes them).
        Audio.Mute(Audio.MuteType.Sound | Audio.MuteType.VO);
        for (int i = 0; i < 200 / frame && !(Top is ResultsScene); i++)
        {
            var (target, fire) = choose(player);
            float dx = target == null ? 0 : target.WorldX - player.WorldX;
            Key(Keys.Left, dx < -30);
            Key(Keys.Right, dx > 30);
            enter = fire && !enter; // a press, then its release, which is when Hud fires
            Key(Keys.Enter, enter);
            Step(frame);
        }
        Assert.IsType<ResultsScene>(Top);
    }
}
