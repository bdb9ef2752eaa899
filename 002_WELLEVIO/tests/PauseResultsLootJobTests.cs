using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using WELLEVIO;
using WELLEVIO.Core;
using Xunit;
using static GameRunner;
using static Input;
using Game = WELLEVIO.Game;

/// <summary>
/// Pause, help, resume and home; results with replay, next and home; the loot crate and the upgrades; progress saved
/// for the next start. Played on the tests' one game from level 1, with mouse clicks and keys through XTest and pad B
/// on an SDL virtual game controller.
/// </summary>
public class PauseResultsLootJobTests : GameTest
{
    /// <summary>Steps until T is on top and no transition covers it.</summary>
    static T WaitFor<T>() where T : BaseScene
    {
        Until(() => Top is T && Game.Instance.TransitionsContainer.Children.Count == 0, 10);
        return (T)Top;
    }

    static string Stack => string.Join(",", ((IList)Field(Game.Instance.Scene, "sceneStack")).Cast<object>().Select(s => s.GetType().Name));

    /// <summary>Starts level 1, its tutorial seen.</summary>
    static void StartLevel1()
    {
        Game.Instance.Common.save.raceTutorialComplete = true;
        Game.Instance.App.LoadLevel(1);
    }

    static void HoldEscape(float seconds)
    {
        Key(Keys.Escape, true);
        Run(seconds);
        Key(Keys.Escape, false);
        Run(0.1f);
    }

    [Fact]
    public void PauseHelpResumeAndHomeFromARace()
    {
        StartLevel1();
        var race = WaitFor<RaceModeScene>();

        // Escape held pauses once, held again resumes once (in the intro: at once), and its release doesn't pause again.
        HoldEscape(0.6f);
        Assert.Equal("RaceModeScene,PauseScene", Stack);
        Assert.True(race.isPaused);
        HoldEscape(0.6f);
        Assert.Equal("RaceModeScene", Stack);
        Assert.False(race.isPaused);

        // The HUD's pause button; help pages on and closes back to pause; close resumes after the countdown.
        Click(Field(race, "hud"), "pauseButton");
        var pause = WaitFor<PauseScene>();
        Run(1.2f);
        Click(pause, "helpButton");
        var help = WaitFor<HelpScene>();
        Run(1.2f);
        Click(help, "nextButton");
        Assert.Equal(1, ((Carousel)Field(help, "carousel")).Index);
        Tap(Keys.Back); // Backspace: help's close button sits off a 5:4 screen such as Xvfb's default
        pause = WaitFor<PauseScene>();
        Run(1.2f);
        Click(pause, "closeButton");
        Run(4);
        Assert.Equal("RaceModeScene", Stack);
        Assert.False(race.isPaused);

        // Escape after that pauses again; pad B closes the pause, and pauses the race.
        HoldEscape(0.1f);
        Assert.Equal("RaceModeScene,PauseScene", Stack);
        Run(0.6f);
        TapPad(Buttons.B);
        Run(4);
        Assert.Equal("RaceModeScene", Stack);
        Assert.False(race.isPaused);
        TapPad(Buttons.B);
        pause = WaitFor<PauseScene>();
        Assert.True(race.isPaused);

        Run(1.2f);
        Click(pause, "homeButton");
        WaitFor<SplashScene>();
    }

    [Fact]
    public void ResultsReplayNextAndHome()
    {
        var g = Game.Instance;
        StartLevel1();
        WaitFor<RaceModeScene>().End();
        var results = WaitFor<ResultsScene>();
        Run(3);
        // Each star stamps its particles while it pops in.
        Assert.Equal(Math.Min((int)Field(results, "rank") + 1, 3), ((IList)Field(results, "emitters")).Count);

        Click(results, "replayButton");
        WaitFor<RaceModeScene>().End();
        WaitFor<ResultsScene>();
        Run(2);
        // Enter confirms the focused button, next: level 1 goes on to level 2.
        Tap(Keys.Enter);
        WaitFor<NavigateModeScene>();
        Assert.Equal(1, g.Common.level.ID);
        Assert.Equal(1, g.Common.save.level);

        g.App.gameScene.End();
        results = WaitFor<ResultsScene>();
        Run(2);
        Click(results, "homeButton");
        WaitFor<SplashScene>();
    }

    [Fact]
    public void LootCrateAndUpgradesThenTheNextLevel()
    {
        var g = Game.Instance;
        StartLevel1();
        var race = WaitFor<RaceModeScene>();
        // The race ends with enough crystals to fill the first crate's bar (config loot_progression[0]).
        race.Signals.next.Dispatch(new GameSceneEventArgs(race, 500, (int)g.Common.config["game"]["loot_progression"][0]));
        var results = WaitFor<ResultsScene>();
        Assert.True(g.Common.save.loot);
        var before = g.Common.save.characterProgress.Select(c => (int[])c.progressIndices.Clone()).ToArray();
        Run(2);

        Click(results, "nextButton");
        var crate = WaitFor<LootCrateScene>();
        Assert.False(g.Common.save.loot);
        // Each hero has gained one step in one of its four stats.
        var upgrades = (int[])Field(crate, "upgrades");
        for (int i = 0; i < 3; i++)
        {
            var after = g.Common.save.characterProgress[i].progressIndices;
            Assert.InRange(upgrades[i], 0, 3);
            Assert.Equal(before[i][upgrades[i]] + 1, after[upgrades[i]]);
            Assert.Equal(before[i].Sum() + 1, after.Sum());
        }
        Run(1.2f);

        Click(crate, "nextButton");
        var upgrade = WaitFor<UpgradeScene>();
        // The wheel turns to each hero in turn, ending on the one just played (catboy), and shows it its own upgrade.
        string[] stats = { "amulet", "speed", "steering", "boost" }, heroes = { "catboy", "owlette", "gekko" };
        var shown = new List<string>();
        for (int i = 0; i < 300 && !(bool)Field(upgrade, "upgradesComplete"); i++)
        {
            Step();
            foreach (var reward in upgrade.Children.OfType<LootReward>().ToList())
            {
                string hero = ((CharacterCarousel)Field(upgrade, "carousel")).SelectedCharacter;
                if (shown.LastOrDefault() == hero) continue;
                shown.Add(hero);
                var icon = g.Assets.GetTextureRegion("icon_powerup_" + stats[upgrades[Array.IndexOf(heroes, hero)]] + "_" + hero);
                Assert.Same(icon, reward.icon.TextureRegion);
            }
        }
        Assert.Equal(new[] { "owlette", "gekko", "catboy" }, shown);
        Run(0.5f);
        // Up to the home and settings row, one press of Right moves to settings, and Enter opens them.
        Tap(Keys.Up);
        Tap(Keys.Right);
        Tap(Keys.Enter);
        WaitFor<SettingsScene>();
        Run(1);
        Tap(Keys.Back);
        Assert.Same(upgrade, WaitFor<UpgradeScene>());
        Run(0.5f);
        string chosen = ((CharacterCarousel)Field(upgrade, "carousel")).SelectedCharacter;
        Click(upgrade, "playButton");
        // Level 1 isn't a menu level: play goes straight on to level 2 with the chosen hero.
        WaitFor<NavigateModeScene>();
        Assert.Equal(chosen, g.Common.selectedCharacter);
        Assert.Equal(1, g.Common.level.ID);
    }

    [Fact]
    public void ProgressIsSavedForTheNextStart()
    {
        var g = Game.Instance;
        StartLevel1();
        WaitFor<RaceModeScene>().End();
        WaitFor<ResultsScene>();

        // What the game's constructor loads at the next start (the save in $HOME/Documents).
        var loaded = SaveData.LoadGame();
        var played = g.Common.save.levelProgress[0];
        Assert.True(played.score > 0);
        Assert.Equal(played.score, loaded.levelProgress[0].score);
        Assert.Equal(played.rank, loaded.levelProgress[0].rank);
        Assert.False(loaded.levelProgress[1].locked);
        Assert.True(loaded.levelProgress[2].locked);
    }
}
