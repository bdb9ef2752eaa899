using System;

using Microsoft.Xna.Framework;


using WELLEVIO.Core;
using Newtonsoft.Json.Linq;
using static WELLEVIO.Utils;

namespace WELLEVIO
{
	public class Application
	{
		public const string
			THEME_BOULDER = "theme_boulder",
			THEME_CRATER = "theme_crater",
			THEME_CRYSTAL = "theme_crystal",
			THEME_LUNAR = "theme_lunar",
			THEME_CANYON = "theme_lunar_canyon",
			THEME_ROCKET = "theme_rocket",
			THEME_ROCKET_EARTH = "theme_rocket_earth",
			
			MODE_RACE = "race",
			MODE_NAVIGATE = "navigate",
			MODE_CHASE = "chase",
			MODE_FIGHT = "fight",
			MODE_ROCKET = "rocket",
			MODE_ROCKET_EARTH = "rocket_earth";

		public GameScene gameScene = null;

		public Application()
		{ }

		public void Init()
		{
			ShowSplashScene();
		}

#if false // Nothing calls ShowTestScene, and the code base holds no TestScene.
		public BaseScene ShowTestScene()
		{
			TestScene scene = new TestScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				SceneEventArgs args = (SceneEventArgs) e;
			});
			FadeTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				},
				delegate ()
				{
					scene.Appear();
				}
			);
			return scene;
		}
#endif

		public BaseScene ShowSplashScene()
		{
			DelayManager.ClearAll();
			SplashScene scene = new SplashScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				SceneEventArgs args = (SceneEventArgs) e;
				ShowCharacterSelectScene();
				Tracking.Track("start");
			});
			scene.Signals.previous.Add((sender, e) =>
			{
				SettingsScene settingsScene = (SettingsScene) ShowSettingsScene(false);
				// The title scene subscribes to this settings instance so it can redraw its text
				// when the language changes.
				settingsScene.settingsSignals.Language.Add((_sender, _e) =>
				{
					scene.OnLanguageChanged();
				});
			});
			FadeTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				},
				delegate ()
				{
					scene.Appear();
				}
			);
			Audio.PlayMusic("music_title_theme_00");
			Game.Instance.BackAction = null;
			return scene;
		}

		public BaseScene ShowSettingsScene(bool swap = false)
		{
			SettingsScene scene = new SettingsScene();
			// Back as the scene below has it, given back when the overlay closes.
			Action back = Game.Instance.BackAction;
			scene.Signals.next.Add((sender, e) =>
			{
				AgeGateScene ageGate = (AgeGateScene) ShowAgeGateScene(true);
				ageGate.Signals.previous.Add((_sender, _e) =>
				{
					Game.Instance.BackAction = back;
					ShowSettingsScene(true);
				});
			});
			scene.Signals.previous.Add((sender, e) =>
			{
				// Overlays such as settings, pause, help and age gate sit at layer 1 above the
				// current scene. The Swap paths replace that layer instead of stacking another
				// one.
				Game.Instance.Scene.RemoveScene(1);
				Game.Instance.BackAction = back;
			});
			if (swap)
			{
				Game.Instance.Scene.SwapScene(scene, 1);
			}
			else
			{
				Game.Instance.Scene.AddScene(scene);
			}
			Tracking.Track("screen_settings");
			// Back closes the overlay the same way as the scene's own previous button.
			Game.Instance.BackAction = delegate ()
			{
				scene.Signals.previous.Dispatch();
			};
			return scene;
		}

		public BaseScene ShowPauseScene(bool swap = false)
		{
			PauseScene scene = new PauseScene();
			scene.Signals.home.Add((sender, e) =>
			{
				ShowSplashScene();
				Tracking.Track("level_quit", "level", Game.Instance.Common.level.ID + 1, "character", Game.Instance.Common.selectedCharacter);
			});
			scene.Signals.next.Add((sender, e) =>
			{
				SceneEventArgs args = (SceneEventArgs) e;
				// Help replaces the pause overlay in place, and coming back from help rebuilds a
				// fresh pause overlay in the same slot.
				HelpScene helpScene = (HelpScene) ShowHelpScene(true);
				helpScene.Signals.previous.Add((_sender, _e) =>
				{
					ShowPauseScene(true);
				});
			});
			scene.Signals.previous.Add((sender, e) =>
			{
				if (gameScene != null)
				{
					gameScene.Resume();
				}
				Game.Instance.Scene.RemoveScene(1);
				// Back pauses again (else it would still resume and remove the game scene itself).
				Game.Instance.BackAction = delegate ()
				{
					if (gameScene != null)
					{
						gameScene.Pause();
					}
					ShowPauseScene(false);
				};
			});
			if (swap)
			{
				Game.Instance.Scene.SwapScene(scene, 1);
			}
			else
			{
				Game.Instance.Scene.AddScene(scene);
			}
			Audio.PlayMusic("music_settings_menu_loop_00");
			// Back on the pause screen resumes and closes it the same way as the scene's own previous
			// button.
			Game.Instance.BackAction = delegate ()
			{
				scene.Signals.previous.Dispatch();
			};
			return scene;
		}

		public BaseScene ShowHelpScene(bool swap = false)
		{
			HelpScene scene = new HelpScene();
			if (swap)
			{
				Game.Instance.Scene.SwapScene(scene, 1);
			}
			else
			{
				Game.Instance.Scene.AddScene(scene);
			}
			Audio.PlayMusic("music_settings_menu_loop_00");
			return scene;
		}

		public BaseScene ShowAgeGateScene(bool swap = false)
		{
			AgeGateScene scene = new AgeGateScene();
			if (swap)
			{
				Game.Instance.Scene.SwapScene(scene, 1);
			}
			else
			{
				Game.Instance.Scene.AddScene(scene);
			}
			return scene;
		}

		public BaseScene ShowCharacterSelectScene()
		{
			DelayManager.ClearAll();
			CharacterSelectScene scene = new CharacterSelectScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				CharacterSelectEventArgs args = (CharacterSelectEventArgs) e;
				Game.Instance.Common.selectedCharacter = args.selectedCharacter;
				// On first play the level select is skipped and level 1 (one-based) loads straight
				// away.
				if (Game.Instance.Common.firstPlay)
				{
					LoadLevel(1);
				}
				else
				{
					ShowLevelSelectScene();
				}
				Tracking.Track("character_selected", "character", args.selectedCharacter);
			});
			scene.Signals.previous.Add((sender, e) =>
			{
				ShowSettingsScene(false);
			});
			scene.Signals.home.Add((sender, e) =>
			{
				ShowSplashScene();
			});
			AmuletTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				},
				delegate ()
				{
					scene.Appear();
				}
			);
			Audio.PlayMusic("music_levels_loop_00");
			Tracking.Track("screen_parental_gate");
			Game.Instance.BackAction = delegate ()
			{
				ShowSplashScene();
			};
			return scene;
		}

		public BaseScene ShowLevelSelectScene()
		{
			DelayManager.ClearAll();
			BaseScene scene = new LevelSelectScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				LevelSelectSceneEventArgs args = (LevelSelectSceneEventArgs) e;
				// save.level stores the zero-based index. LoadLevel gets the one-based number.
				Game.Instance.Common.save.level = (int) args.LevelIndex;
				Game.Instance.Common.save.SaveGame();
				LoadLevel((int) args.LevelIndex + 1);
				Tracking.Track("level_selected", "level", (int) args.LevelIndex + 1);
			});
			scene.Signals.home.Add((sender, e) =>
			{
				ShowCharacterSelectScene();
			});
			scene.Signals.pause.Add((sender, e) =>
			{
				ShowSettingsScene(false);
			});
			AmuletTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				},
				delegate ()
				{
					scene.Appear();
				}
			);
			Audio.PlayMusic("music_levels_loop_00");
			Game.Instance.BackAction = delegate ()
			{
				ShowCharacterSelectScene();
			};
			return scene;
		}

		public BaseScene ShowGameScene()
		{
			DelayManager.ClearAll();
			GameScene scene = new GameScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				GameSceneEventArgs args = (GameSceneEventArgs) e;
				OnGameComplete((GameScene) args.Scene, args.Score, args.Crystals);
			});
			FadeTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				},
				delegate ()
				{
					scene.Appear();
				}
			);
			// gameScene is what the pause and back handlers resume or pause. It points at the most
			// recently shown game scene.
			gameScene = scene;
			return scene;
		}

		public BaseScene ShowRaceModeScene()
		{
			DelayManager.ClearAll();
			GameScene scene = new RaceModeScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				GameSceneEventArgs args = (GameSceneEventArgs) e;
				OnGameComplete((GameScene) args.Scene, args.Score, args.Crystals);
			});
			scene.Signals.pause.Add((sender, e) =>
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			});
			AmuletTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				},
				delegate ()
				{
					scene.Appear();
				}
			);
			gameScene = scene;
			Game.Instance.BackAction = delegate ()
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			};
			return scene;
		}

		public BaseScene ShowNavigateModeScene()
		{
			DelayManager.ClearAll();
			GameScene scene = new NavigateModeScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				GameSceneEventArgs args = (GameSceneEventArgs) e;
				OnGameComplete((GameScene) args.Scene, args.Score, args.Crystals);
			});
			scene.Signals.pause.Add((sender, e) =>
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			});
			AmuletTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				},
				delegate ()
				{
					scene.Appear();
				}
			);
			gameScene = scene;
			Game.Instance.BackAction = delegate ()
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			};
			return scene;
		}

		public BaseScene ShowChaseModeScene()
		{
			DelayManager.ClearAll();
			GameScene scene = new ChaseModeScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				GameSceneEventArgs args = (GameSceneEventArgs) e;
				OnGameComplete((GameScene) args.Scene, args.Score, args.Crystals);
			});
			scene.Signals.pause.Add((sender, e) =>
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			});
			AmuletTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				},
				delegate ()
				{
					scene.Appear();
				}
			);
			gameScene = scene;
			Game.Instance.BackAction = delegate ()
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			};
			return scene;
		}

		public BaseScene ShowFightModeScene()
		{
			DelayManager.ClearAll();
			GameScene scene = new FightModeScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				GameSceneEventArgs args = (GameSceneEventArgs) e;
				OnGameComplete((GameScene) args.Scene, args.Score, args.Crystals);
			});
			scene.Signals.pause.Add((sender, e) =>
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			});
			AmuletTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				}, 
				delegate ()
				{
					scene.Appear();
				}
			);
			gameScene = scene;
			Game.Instance.BackAction = delegate ()
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			};
			return scene;
		}

		public BaseScene ShowRocketModeScene()
		{
			DelayManager.ClearAll();
			GameScene scene = new RocketModeScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				GameSceneEventArgs args = (GameSceneEventArgs) e;
				OnGameComplete((GameScene) args.Scene, args.Score, args.Crystals);
			});
			scene.Signals.pause.Add((sender, e) =>
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			});
			AmuletTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				}, 
				delegate ()
				{
					scene.Appear();
				}
			);
			gameScene = scene;
			Game.Instance.BackAction = delegate ()
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			};
			return scene;
		}

		public BaseScene ShowRocketModeSpecialScene()
		{
			DelayManager.ClearAll();
			GameScene scene = new RocketModeSpecialScene();
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				GameSceneEventArgs args = (GameSceneEventArgs) e;
				OnGameComplete((GameScene) args.Scene, args.Score, args.Crystals);
			});
			scene.Signals.pause.Add((sender, e) =>
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			});
			AmuletTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				},
				delegate ()
				{
					scene.Appear();
				}
			);
			gameScene = scene;
			Game.Instance.BackAction = delegate ()
			{
				if (gameScene != null)
				{
					gameScene.Pause();
				}
				ShowPauseScene(false);
			};
			return scene;
		}

		public BaseScene ShowResultsScene(int rank, int score, int crystals, float[] xp, bool unlock, int highscore)
		{
			DelayManager.ClearAll();
			BaseScene scene = new ResultsScene(rank, score, crystals, xp, unlock, highscore);
			scene.autoAppear = false;
			// A pending crate takes priority over moving on. After the crate and upgrade screens,
			// the flow returns to level select or the next level using the same Menu check.
			scene.Signals.next.Add((sender, e) =>
			{
				if (Game.Instance.Common.save.loot)
				{
					UnlockLoot();
				}
				else
				{
					if (Game.Instance.Common.level.Menu)
					{
						ShowLevelSelectScene();
					}
					else
					{
						NextLevel();
					}
				}
			});
			scene.Signals.previous.Add((sender, e) =>
			{
				ReplayLevel();
				Tracking.Track("level_restarted", "level", Game.Instance.Common.level.ID + 1, "character", Game.Instance.Common.selectedCharacter);
			});
			scene.Signals.home.Add((sender, e) =>
			{
				ShowSplashScene();
			});
			AmuletTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				}, 
				delegate ()
				{
					scene.Appear();
				}
			);
			Audio.PlayMusic(Utils.SelectRandom("music_results_loop_01", "music_results_loop_02"));
			Tracking.Track("screen_level_complete_" + Game.Instance.Common.selectedCharacter);
			Tracking.Track("endlevel_" + Game.Instance.Common.selectedCharacter);
			Game.Instance.BackAction = null;
			return scene;
		}

		public BaseScene ShowLootCrateScene()
		{
			DelayManager.ClearAll();
			// Picks one of the four stats (0..3) per character, as Mathf.RandomInt includes its
			// upper bound. Each character gets its own draw, and the same array is passed on to
			// the crate and upgrade scenes so they show the same picks.
			int[] upgrades =
			{
				Mathf.RandomInt(0, 3),
				Mathf.RandomInt(0, 3),
				Mathf.RandomInt(0, 3)
			};
			Common common = Game.Instance.Common;
			// Each progress index is capped at 6, so a slot already at the cap stays there even
			// though a crate still counts it as drawn.
			common.save.characterProgress[0].progressIndices[upgrades[0]] = Math.Min(6, common.save.characterProgress[0].progressIndices[upgrades[0]] + 1);
			common.save.characterProgress[1].progressIndices[upgrades[1]] = Math.Min(6, common.save.characterProgress[1].progressIndices[upgrades[1]] + 1);
			common.save.characterProgress[2].progressIndices[upgrades[2]] = Math.Min(6, common.save.characterProgress[2].progressIndices[upgrades[2]] + 1);
			// Saved before the scene is built, so the upgrades are kept even if the player leaves
			// the crate screen early.
			common.save.SaveGame();
			BaseScene scene = new LootCrateScene(upgrades);
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				ShowUpgradeScene(upgrades);
			});
			scene.Signals.previous.Add((sender, e) =>
			{ });
			scene.Signals.home.Add((sender, e) =>
			{
				ShowSplashScene();
			});
			FadeTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				}, 
				delegate ()
				{
					scene.Appear();
				}
			);
			// By this point loots has already been incremented in CalculateXP, so the tracked
			// crate number counts this crate.
			Tracking.Track("loot_crate_opened", "crate", Game.Instance.Common.save.loots);
			Game.Instance.BackAction = null;
			return scene;
		}

		public BaseScene ShowUpgradeScene(int[] upgrades)
		{
			DelayManager.ClearAll();
			BaseScene scene = new UpgradeScene(upgrades);
			scene.autoAppear = false;
			scene.Signals.next.Add((sender, e) =>
			{
				CharacterSelectEventArgs args = (CharacterSelectEventArgs) e;
				Game.Instance.Common.selectedCharacter = args.selectedCharacter;
				if (Game.Instance.Common.level.Menu)
				{
					ShowLevelSelectScene();
				}
				else
				{
					NextLevel();
				}
			});
			scene.Signals.previous.Add((sender, e) =>
			{
				ShowSettingsScene(false);
			});
			scene.Signals.home.Add((sender, e) =>
			{
				ShowSplashScene();
			});
			AmuletTransition(
				delegate ()
				{
					Game.Instance.Scene.ShowScene(scene);
				}, 
				delegate ()
				{
					scene.Appear();
				}
			);
			Audio.PlayMusic("music_levels_loop_00");
			Game.Instance.BackAction = null;
			return scene;
		}

		public BaseScene ShowRacePreloaderScene()
		{
			RacePreloaderScene scene = new RacePreloaderScene();
			scene.autoAppear = true;
			scene.Signals.next.Add((sender, e) =>
			{
				SceneEventArgs args = (SceneEventArgs) e;
				// Dispatches on the level's mode string. A mode that matches no constant leaves
				// the preloader on screen. ReplayLevel uses the same table.
				string ID = Game.Instance.Common.level.Mode;
				if (ID == MODE_RACE)
				{
					ShowRaceModeScene();
					return;
				}
				else if (ID == MODE_NAVIGATE)
				{
					ShowNavigateModeScene();
					return;
				}
				else if (ID == MODE_CHASE)
				{
					ShowChaseModeScene();
					return;
				}
				else if (ID == MODE_FIGHT)
				{
					ShowFightModeScene();
					return;
				}
				else if (ID == MODE_ROCKET)
				{
					ShowRocketModeScene();
					return;
				}
				else if (ID == MODE_ROCKET_EARTH)
				{
					ShowRocketModeSpecialScene();
					return;
				}
			});
			Game.Instance.Scene.ShowScene(scene);
			return scene;
		}

		/// <summary>
		/// levelNumber is one-based. Callers pass index + 1.
		/// </summary>
		public void LoadLevel(int levelNumber)
		{
			TextureAtlas atlas;

			Game.Instance.SetLevel(levelNumber);

			string theme = (string) Game.Instance.Common.track["theme"];
			// A theme outside the cases leaves atlasUri empty, and it is still passed to
			// Assets.Load.
			string atlasUri = "";

			switch (theme)
			{
				case THEME_BOULDER:
					atlasUri = "images/pj_env_boulder_land_1x";
					break;
				case THEME_CRATER:
					atlasUri = "images/pj_env_crater_plain_1x";
					break;
				case THEME_CRYSTAL:
					atlasUri = "images/pj_env_crystal_canyon_1x";
					break;
				case THEME_LUNAR:
					atlasUri = "images/pj_env_lunar_cave_1x";
					break;
				case THEME_CANYON:
					atlasUri = "images/pj_env_lunar_canyon_1x";
					break;
				case THEME_ROCKET:
					atlasUri = "images/pj_env_rocket_1x";
					break;
				case THEME_ROCKET_EARTH:
					atlasUri = "images/pj_env_rocket_earth_1x";
					break;
			}
			// The preloader is shown first. The atlas swap waits a second so the swap happens
			// while the preloader is on screen instead of the previous scene still using the old
			// atlas.
			ShowRacePreloaderScene();
			Utils.Delay(1f, delegate ()
			{
				if (Game.Instance.Common.gameAtlas != null)
				{
					// The old atlas is taken out of the shared cache before Dispose so nothing
					// looks it up after it is freed. levelContent is unloaded only when an old
					// atlas existed.
					TextureAtlas.TextureCache.Remove(Game.Instance.Common.gameAtlas);
					Game.Instance.Common.gameAtlas.Dispose();
					Game.Instance.Common.gameAtlas = null;

					if (Game.Instance.Common.levelContent != null)
					{
						Game.Instance.Common.levelContent.Unload();
					}
				}
				Game.Instance.Common.gameAtlas = Game.Instance.Assets.Load(atlasUri, out atlas, Game.Instance.Common.levelContent);

			});
		}

		public void OnGameComplete(GameScene scene, int score = 0, int crystals = 0, int amulets = 0)
		{
			Common common = Game.Instance.Common;

			// Scale first, then clamp to [min_score, max_score] from config, so the stored and
			// tracked score always lies in that range. Example: raw 500 with ScoreScale 1.5 gives
			// (int)(500*1.5*1.2) = 900, which then gets clamped.
			score = (int) (score * common.level.ScoreScale * 1.2f);
			score = Mathf.RoundToInt(Math.Max((int) common.config["game"]["min_score"], Math.Min((int) common.config["game"]["max_score"], score)));

			// Rank 0..2 splits max_score into thirds. With max_score 900, a score under 300 gives
			// rank 0, a score under 600 gives rank 1, and anything else gives rank 2. Tracking
			// reports it as stars = rank + 1.
			int rank = 2;
			float rank_threshold = 1f/3f;
			float maxScoreF = (float) common.config["game"]["max_score"];

			if (score < (float) common.config["game"]["max_score"] * rank_threshold)
			{
				rank = 0;
			}
			else if (score < (float) common.config["game"]["max_score"] * rank_threshold * 2f)
			{
				rank = 1;
			}

			// levelProgress is indexed by level.ID, which is zero-based. LoadLevel and the
			// tracking calls use ID + 1 as the level number.
			SaveData.LevelProgression levelProgression = common.save.levelProgress[common.level.ID];

			int highscore = Math.Max(score, levelProgression.score);

			// Rank and score are stored together only on a strictly higher score. A replay with an
			// equal or lower score keeps the earlier best rank, even if that rank was lower.
			if (score > levelProgression.score)
			{
				levelProgression.rank = rank;
				levelProgression.score = score;
			}

			// Only a level that has a successor can unlock one. The last level goes to the else
			// branch and always passes unlock = false.
			if (common.level.ID + 1 < common.save.levelProgress.Length)
			{
				SaveData.LevelProgression nextLevelProgression = common.save.levelProgress[common.level.ID + 1];

				bool unlock = nextLevelProgression.locked && common.level.ID < common.save.levelProgress.Length;

				if (unlock)
				{
					nextLevelProgression.locked = false;
				}

				// CalculateXP changes save.xp, save.loots and save.loot in place, so it has to run
				// before SaveGame for those changes to be saved.
				float[] xp = CalculateXP(crystals);

				common.save.SaveGame();

				ShowResultsScene(rank, score, crystals, xp, unlock, highscore);
			}
			else
			{
				float[] xp = CalculateXP(crystals);

				common.save.SaveGame();

				ShowResultsScene(rank, score, crystals, xp, false, highscore);
			}

			Tracking.Track("level_completed",
				"level", common.level.ID + 1,
				"character", common.selectedCharacter,
				"stars", rank + 1,
				"amulets", amulets,
				"crystals", crystals,
				"score", score);
		}

		public void NextLevel()
		{
			Common common = Game.Instance.Common;

			// level.ID is zero-based, so levelIndex is the next level's index, which gets saved,
			// and levelIndex + 1 is its one-based number for LoadLevel.
			int levelIndex = common.level.ID + 1;
			common.save.level = levelIndex;
			common.save.SaveGame();
			LoadLevel(levelIndex + 1);
		}

		public void UnlockLoot()
		{
			Common common = Game.Instance.Common;

			// The flag is cleared and saved before the crate scene opens, so leaving mid-crate
			// does not grant it twice. The upgrades are rolled and saved in ShowLootCrateScene.
			common.save.loot = false;
			common.save.SaveGame();

			ShowLootCrateScene();
		}

		/// <summary>
		/// Returns the bar's fill fraction before and after adding XP from this run, clamped to
		/// [0,1]. As a side effect it may grant a loot crate and carry leftover XP over. The
		/// threshold is loot_progression[loots], and past the end of the array the last entry
		/// repeats. Example: thresholds [100,200], xp 80, 50 crystals at xp_ratio 1 gives xpToAdd
		/// 50, from 0.8, to 1.0, excess 30. loots becomes 1 and xp becomes 30.
		/// </summary>
		public float[] CalculateXP(int crystals)
		{
			Common common = Game.Instance.Common;
			JArray xpArray = (JArray) common.config["game"]["loot_progression"];

			// A zero entry in loot_progression would make the divisions below produce infinity or
			// NaN. The clamps do not catch NaN.
			float xpMax = (int) xpArray[Math.Min(xpArray.Count - 1, common.save.loots)];
			float xpToAdd = (int) (crystals * (float) common.config["game"]["xp_ratio"]);

			float xpFrom = Math.Max(0f, Math.Min(1f, common.save.xp / xpMax));
			float xpTo = Math.Max(0f, Math.Min(1f, (common.save.xp + xpToAdd) / xpMax));
			// The excess is taken against the current threshold before loots is incremented, so it
			// is the overflow past the bar that was just filled.
			float xpExcess = Math.Max(0f, common.save.xp + xpToAdd - xpMax);

			int xpIndex = Mathf.Clamp(common.save.loots, 0, xpArray.Count - 1);

			// This indexes the same entry as xpMax above. loots is clamped here and never
			// negative, so both pick the same threshold.
			if (common.save.xp + xpToAdd >= (int) common.config["game"]["loot_progression"][xpIndex])
			{
				// save.loot is the flag the results screen checks to send the player to the crate.
				// UnlockLoot clears it again.
				common.save.loot = true;
				common.save.loots++;
				xpMax = (float) xpArray[Math.Min(xpArray.Count - 1, common.save.loots)];

				// The carry-over is capped so one big run can't fill the next bar as well. An
				// excess larger than the next threshold becomes 60% of it, so at most one crate is
				// granted per call.
				if (xpExcess > xpMax)
				{
					xpExcess = (int) (xpMax * 0.6f); // 60% progress on new loot
				}

				common.save.xp = (int) xpExcess;
			}
			else
			{
				common.save.xp += (int) xpToAdd;
			}

			return new float[] { xpFrom, xpTo };
		}

		/// <summary>
		/// Uses a fixed 100 crystals. This still changes the saved XP and loot state through
		/// CalculateXP and saves it.
		/// </summary>
		public void SimulateResults()
		{
			int crystals = 100;

			float[] xp = CalculateXP(crystals);

			ShowResultsScene(1000, 1000, crystals, xp, false, 0);

			Game.Instance.Common.save.SaveGame();
		}

		public void ReplayLevel()
		{
			string ID = Game.Instance.Common.level.Mode;
			if (ID == MODE_RACE)
			{
				ShowRaceModeScene();
				return;
			}
			else if (ID == MODE_NAVIGATE)
			{
				ShowNavigateModeScene();
				return;
			}
			else if (ID == MODE_CHASE)
			{
				ShowChaseModeScene();
				return;
			}
			else if (ID == MODE_FIGHT)
			{
				ShowFightModeScene();
				return;
			}
			else if (ID == MODE_ROCKET)
			{
				ShowRocketModeScene();
				return;
			}
			else if (ID == MODE_ROCKET_EARTH)
			{
				ShowRocketModeSpecialScene();
				return;
			}
		}

		/// <summary>
		/// a runs once the screen is fully covered, which is when the scene swap happens. b runs
		/// after the uncover finishes, so Appear starts on a visible scene. The transition destroys
		/// itself before calling b.
		/// </summary>
		public void FadeTransition(Action a, Action b)
		{
			FadeTransition transition = new FadeTransition(Color.Black, 800f);
			Game.Instance.TransitionsContainer.AddChild(transition);
			transition.Signals.transitionIn.Add((sender, e) =>
			{
				TransitionEventArgs args = (TransitionEventArgs) e;
				transition.Out(0.5f);
				a();
			});
			transition.Signals.transitionOut.Add((sender, e) =>
			{
				TransitionEventArgs args = (TransitionEventArgs) e;
				transition.Destroy();
				b();
			});
			transition.In();
		}

		/// <summary>
		/// Same order as FadeTransition but with a much shorter uncover. It uses the selected
		/// character, so that must be set before calling.
		/// </summary>
		public void AmuletTransition(Action a, Action b)
		{
			AmuletTransition transition = new AmuletTransition(Game.Instance.Common.selectedCharacter, 0.8f);
			Game.Instance.TransitionsContainer.AddChild(transition);
			transition.Signals.transitionIn.Add((sender, e) =>
			{
				TransitionEventArgs args = (TransitionEventArgs) e;
				transition.Out(0.1f);
				a();
			});
			transition.Signals.transitionOut.Add((sender, e) =>
			{
				TransitionEventArgs args = (TransitionEventArgs) e;
				transition.Destroy();
				b();
			});
			transition.In();
		}
	}
}
