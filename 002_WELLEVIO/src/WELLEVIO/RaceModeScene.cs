/*
 * Runs a race against computer-controlled rivals made from the characters the player did not pick,
 * with a tutorial that plays only on the first race. Init creates the rivals with zero
 * acceleration. Begin releases them with the player's acceleration and may start the tutorial.
 * Update advances the tutorial, fades rivals that fall behind the player, and ends the game once
 * the player and at least two rivals have finished. The tutorial is a string state:
 * UpdateTutorialState watches how far ahead the nearest orb, crystal or pad is and calls
 * SetTutorialState, and OnTutorialStateStart runs the entry effects of each state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WELLEVIO.Core;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class RaceModeScene : GameScene
	{
		const string TUTORIAL_NONE = "NONE";
		const string TUTORIAL_BEGIN = "BEGIN";
		const string TUTORIAL_STEER = "STEER";
		const string TUTORIAL_ORBS = "ORBS";
		const string TUTORIAL_PAD = "PADk";
		const string TUTORIAL_AMULET = "AMULET";
		const string TUTORIAL_CRYSTALS = "CRYSTALS";

		/// <summary>
		/// Stays false until Begin, so rivals are not faded during the intro.
		/// </summary>
		bool updateRacerAlpha = false;
		Racer[] aiRacers = new Racer[2];
		bool playerFinished = false;

		/// <summary>
		/// One flag per finishing position, so each periodic narrator line about the player's
		/// position plays at most once; positions 1 and 2 share a line and are flagged together.
		/// </summary>
		bool[] voRanks = new bool[3];
		int playerRank = -1;

		public RaceModeScene() : base()
		{
		}

		public override void Init()
		{
			base.Init();

			hud.LifeMeter.Visible = false;

			// The selected character is skipped, so two rivals remain when it is one of these
			// names; Init indexes aiRacers[0] and [1], so it needs at least two.
			string[] names = new string[] {"catboy", "owlette", "gekko"};
			string selectedCharacter = Game.Instance.Common.selectedCharacter;
			List<Racer> racerList = new List<Racer>();

			for(int i=0; i<names.Length; ++i)
			{
				string name = names[i];

				if(name == selectedCharacter)
					continue;

				Racer racer = new Racer(player, name);
				// Zero acceleration keeps the rivals parked until Begin copies the player's
				// MaxAcceleration onto them.
				racer.MaxAcceleration = 0;

				// The lambda captures the racer declared inside the loop body, which is a fresh
				// variable each iteration, so each handler ends its own racer's race.
				racer.EntitySignals.finish.Add((sender, e) => {
					racer.OnRaceEnd();
				});

				racer.FinishLine = (float)(endFlags[0].WorldPosition.Z);

				racerList.Add(racer);
			}

			aiRacers = racerList.ToArray();

			world.AddEntity(aiRacers[0], new Vector3(-200, 0, 400), true);
			world.AddEntity(aiRacers[1], new Vector3(200, 0, 400), true);

			CreateStartRocks("race");

		}

		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			// Update tutorial state if necessary
			UpdateTutorialState();

			// OnFinish runs the same check once when the player crosses the line; this loop
			// catches rivals that finish later. Setting gameover first makes sure End is scheduled
			// only once.
			if(!gameover && playerFinished)
			{
				int finishedCount = 0;
				for(int i=0; i<aiRacers.Length; ++i)
					if(aiRacers[i].Finished)
						++finishedCount;

				if(finishedCount > 1)
				{
					gameover = true;
					Utils.Delay(2, () => { End(); });
				}
			}

			if(updateRacerAlpha)
			{
				for(int i=0; i<aiRacers.Length; ++i)
				{
					Racer racer = aiRacers[i];

					// A rival behind the player fades in proportion to the gap, with a floor of
					// 0.5. For example, a gap of a quarter of cameraOffset gives 0.75, and a gap
					// of half or more gives 0.5.
					if(racer.CameraZ < player.CameraZ)
						racer.vehicleView.Alpha = Math.Max(1 - Math.Abs(racer.CameraZ - player.CameraZ) / cameraOffset, 0.5f);
					else
						racer.vehicleView.Alpha = 1;
				}
			}

		}

		public override void Begin()
		{
			base.Begin();

			for(int i=0; i<aiRacers.Length; ++i)
			{
				aiRacers[i].StartDelayedSteer(0.6f, 2, 0.84f);
				aiRacers[i].MaxAcceleration = player.MaxAcceleration;
			}

			// Tutorial
			if(!Game.Instance.Common.save.raceTutorialComplete)
			{
				// The flag is saved before the tutorial starts, so leaving mid-tutorial does not
				// replay it.
				Game.Instance.Common.save.raceTutorialComplete = true;
				Game.Instance.Common.save.SaveGame();
				SetTutorialState(TUTORIAL_BEGIN);
			}

			updateRacerAlpha = true;
			// Starts the self-rescheduling narrator loop.
			PlayRacingVO();
		}

		public override void Show()
		{
			base.Show();
			Audio.PlayMusic("music_race_loop_00", true);
		}

		public override void OnFinish()
		{
			// OnFinish hides the power bar further down, so a second call returns here.
			if(!hud.PowerBar.Visible)
				return;

			if(Game.Instance.Common.save.playVo)
			{
				switch(selectedCharacter)
				{
					case "catboy":
						break;
					case "owlette":
						Audio.PlayVO(new string[] { "vo_owlette_yeah_00", "vo_owlette_yess_00" });
						break;
					case "gekko":
						Audio.PlayVO("vo_gekko_yeah_00");
						break;
				}
			}

			// Sends a release so any held steering ends before the controller is deactivated and
			// destroyed.
			hud.Controller.OnUp(new InteractionData());
			hud.Controller.Active = false;
			hud.Controller.Destroy();

			hud.PowerBar.Visible = false;

			if(player.dustEmitter != null)
			{
				player.dustEmitter.Emit = false;
				player.dustEmitter.Destroy();
				player.dustEmitter = null;
			}

			player.StopBoost(true);
			DeactivatePower();

			this.Tweener.TweenTo(this, a => a.cameraMinHeight, 520, 2000).Easing(EasingFunctions.QuadraticInOut);
			this.Tweener.TweenTo(this, a => a.cameraOffset, 800, 2000).Easing(EasingFunctions.QuadraticInOut);

			// Once the player has stopped, any rival more than 1000 away in Z, whether ahead or
			// behind, is placed exactly 1000 behind the player.
			PlayerSlowToStop(() => {
				for(int i=0; i<aiRacers.Length; ++i)
				{
					Racer r = aiRacers[i];
					if(Math.Abs(player.WorldPosition.Z - r.WorldPosition.Z) > 1000)
						r.WorldPosition.Z = player.WorldPosition.Z - 1000;
				}
			});

			Car[] allCars = new Car[aiRacers.Length+1];
			aiRacers.CopyTo(allCars, 0);
			allCars[allCars.Length-1] = player;
			// Sorts by descending Z, so index 0 is the car furthest along. For example, with the
			// player at 5000 and rivals at 5200 and 4800, the player's index is 1: the
			// second-place line plays and the robot enters with false. Only first place passes
			// true.
			Array.Sort(allCars, (i1, i2) => { return i2.WorldPosition.Z.CompareTo(i1.WorldPosition.Z); });
			int index = Array.FindIndex(allCars, w => w is Player);
			switch(index)
			{
				case 0:
					if(Game.Instance.Common.save.playVo)
						Audio.PlayVO("vo_rg_end_094_narrator_01a");
					robotFinish.Enter(true);
					break;
				case 1:
					if(Game.Instance.Common.save.playVo)
						Audio.PlayVO("vo_rg_end_095_narrator_01c");
					robotFinish.Enter(false);
					break;
				case 2: 
					if(Game.Instance.Common.save.playVo)
						Audio.PlayVO("vo_rg_end_096_narrator_01a");
					robotFinish.Enter(false);
					break;
			}

			playerFinished = true;

			int racersFinished = 0;
			for(int i=0; i<aiRacers.Length; ++i)
			{
				if(aiRacers[i].Finished)
					++racersFinished;
				aiRacers[i].StopBoost(false);
			}

			// This covers rivals that had already finished before the player.
			if(racersFinished > 1)
			{
				gameover = true;
				Utils.Delay(2, () => { End(); });
			}

			OnEnd();
			PlayEndSting();
		}

		/// <summary>
		/// Every 12 seconds, ranks the player against the first two rivals by WorldZ and plays a
		/// leading or trailing narrator line at most once each. It reschedules itself after each
		/// check, so the loop only stops when voice playback is found disabled.
		/// </summary>
		private void PlayRacingVO()
		{
			if(!Game.Instance.Common.save.playVo)
				return;

			Utils.Delay(12, () => {
				List<RaceCar> cars = new List<RaceCar>();
				cars.Add((RaceCar)aiRacers[0]);
				cars.Add((RaceCar)aiRacers[1]);
				cars.Add((RaceCar)player);
				cars.Sort((RaceCar a, RaceCar b) => b.WorldZ.CompareTo(a.WorldZ));
				playerRank = -1;

				int rank = cars.IndexOf((RaceCar)player);
				switch (rank)
				{
					case 0:
						if(!voRanks[0])
						{
							Audio.PlayVO("vo_rg_game_071_narrator_02c");
							voRanks[0] = true;
						}
						break;
					case 1:
					case 2:
						if(!voRanks[1] && !voRanks[2])
						{
							Audio.PlayVO(new string[] { "vo_rg_game_075_narrator_01b", "vo_rg_game_076_narrator_01a" });
							voRanks[1] = true;
							voRanks[2] = true;
						}
						break;
				}

				PlayRacingVO();
			});
		}

		public override void End()
		{
			base.End();
		}

		public override void ShowIntroMessage(string message="")
		{
			// The message argument is ignored, and the race-mode title is always shown.
			base.ShowIntroMessage(Game.Instance.GetTranslation("modes.race"));
			if(Game.Instance.Common.save.playVo)
				Audio.PlayVO("vo_rg_game_018_narrator_01b");
		}

		public override void UpdateTutorialState()
		{
			// In ORBS and CRYSTALS two checks can both fire in one frame, and the later call to
			// SetTutorialState decides the state. AMULET and CRYSTALS can switch back and forth
			// between each other.
			switch(tutorialState)
			{
				case TUTORIAL_BEGIN:
					for(int i=0; i<aiRacers.Length; ++i)
						aiRacers[i].velocity.Z = player.velocity.Z * 0.5f;
					break;
				case TUTORIAL_STEER:
					// Moves on once the nearest orb is at most 800 units ahead of the player.
					if(nearest.orb.WorldZ - player.WorldZ <= 800)
						SetTutorialState(TUTORIAL_ORBS);
					break;
				case TUTORIAL_ORBS:
					if(hud.finger.Renderable && player.IsPowerFull)
						SetTutorialState(TUTORIAL_AMULET);

					if(nearest.crystal.WorldZ - player.WorldZ <= 800)
						SetTutorialState(TUTORIAL_CRYSTALS);
					break;
				case TUTORIAL_AMULET:
					if(nearest.crystal.WorldZ - player.WorldZ <= 800)
						SetTutorialState(TUTORIAL_CRYSTALS);
					break;
				case TUTORIAL_CRYSTALS:
					if(hud.finger.Renderable && player.IsPowerFull)
						SetTutorialState(TUTORIAL_AMULET);

					if(nearest.pad.WorldZ - player.WorldZ <= 800)
						SetTutorialState(TUTORIAL_PAD);
					break;
			}
		}

		public override void OnTutorialStateStart()
		{
			switch(tutorialState)
			{
				case TUTORIAL_BEGIN:
					// Gives half of the maximum power, for example 50 when MaxPower is 100, so the
					// amulet step can be reached quickly.
					player.AddPower(Mathf.RoundToInt(player.MaxPower * 0.5f));
					hud.PowerBar.Charge = player.Power;

					checkingPowerFull = true;
					playAnnoyingVO = false;

					Utils.Delay(1.5f, () => {
						SetTutorialState(TUTORIAL_STEER);
					});

					break;

				case TUTORIAL_STEER:
					ShowMessage(Game.Instance.GetTranslation("tutorial.steering" + (Utils.Device.TV ? "_tv" : "")));

					if(Game.Instance.Common.save.playVo)
						Audio.PlayVO("vo_rg_game_027_narrator_01a");

					// The game stays paused until the controller raises steerTutorialComplete. A
					// new Signal with Once makes sure the handler runs a single time.
					isPaused = true;
					hud.PowerBar.Interactive = false;
					gameSignals.steerTutorialComplete = new Signal();
					hud.Controller.Signals = gameSignals;
					gameSignals.steerTutorialComplete.Once((sender, e) => {
						isPaused = false;
						hud.PowerBar.Interactive = true;

						hud.finger.Visible = false;
						hud.fingerTween.Cancel();
						hud.fingerTween = null;
						hud.joyTween.Cancel();
						hud.joyTween = null;

						if(Utils.Device.FireTV)
							hud.tutorialRemote.SetState(TutorialRemote.State.None);

						// The orb signal is created 0.1 seconds after steering completes.
						Utils.Delay(0.1f, () => {
							gameSignals.orbTutorialComplete = new Signal();
							gameSignals.orbTutorialComplete.Once((sender2, e2) => {
								isPaused = false;
							});
						});

					});
					hud.Controller.Visible = true;
					hud.CreateSteerTween();

					if(Utils.Device.FireTV)
						hud.tutorialRemote.SetState(TutorialRemote.State.Steer);

					break;

				case TUTORIAL_ORBS:
					ShowMessage(Game.Instance.GetTranslation("tutorial.power_cells"));
					BulletTime(0.1f, 3.5f);
					if(Game.Instance.Common.save.playVo)
						Audio.PlayVO("vo_rg_game_030_narrator_01c");
					break;

				case TUTORIAL_AMULET:
					ShowMessage(Game.Instance.GetTranslation("tutorial.amulet_power"));
					if(Game.Instance.Common.save.playVo)
						Audio.PlayVO("vo_rg_game_021_narrator_02a");

					// The game is paused until the power bar raises boostTutorialComplete, which
					// means the player has used the amulet.
					isPaused = true;
					gameSignals.boostTutorialComplete = new Signal();
					hud.PowerBar.Signals = gameSignals;
					gameSignals.boostTutorialComplete.Once((sender, e) => {
						isPaused = false;
						hud.finger.Renderable = false;

						if(Utils.Device.FireTV)
							hud.tutorialRemote.SetState(TutorialRemote.State.None);
					});

					if(Utils.Device.FireTV)
						hud.tutorialRemote.SetState(TutorialRemote.State.Fire);
					else
						Remind();

					break;

				case TUTORIAL_CRYSTALS:
					ShowMessage(Game.Instance.GetTranslation("tutorial.gems"));
					BulletTime(0.1f, 2);
					if(Game.Instance.Common.save.playVo)
						Audio.PlayVO("vo_rg_game_063_narrator_02c");
					break;

				case TUTORIAL_PAD:
					ShowMessage(Game.Instance.GetTranslation("tutorial.pads"));
					BulletTime(0.1f, 2);
					if(Game.Instance.Common.save.playVo)
						Audio.PlayVO("vo_rg_game_064_narrator_01b");
					break;
			}
		}
		
	}
}
