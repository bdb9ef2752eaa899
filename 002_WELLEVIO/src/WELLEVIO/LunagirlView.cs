/*
 * Drives a boss character's Spine animations, position tweens and attack timing through the phases
 * of a fight. A pending attack timer (fireDelay) is stopped at the start of each state method, so
 * a scheduled Attack cannot replace the state being entered. Attack reschedules itself, and the
 * actual projectile is thrown only when an animation emits an "attack" event. FightIntro and End
 * move the villain's world position with tweens and run the caller's callback when they finish.
 */
using System;
using System.Linq.Expressions;

using Microsoft.Xna.Framework;
using WELLEVIO;
using WELLEVIO.Core;
using Spine;

namespace WELLEVIO
{
	public class LunagirlView : VillainView, IVillainView
	{
		public LunagirlView(string type, string targetType, Villain villain) : base(type, targetType, villain)
		{
			this.Spine.State.SetAnimation(0, "idle", true);
			// The character idles 300 above its origin and bobs a further 100 up and back,
			// forever.
			this.Spine.SetPosition(0, -300);
			this.tweener.TweenTo(this.Spine, it => it.Position, new Vector2(this.Spine.Position.X, this.Spine.Position.Y - 100), 800, 0).Easing(EasingFunctions.QuadraticInOut)
				.AutoReverse().RepeatForever(0);

			// Stays hidden until FightIntro or ChaseIntro shows it.
			Visible = false;

			// Order matters: OnAnimationEvent reads index 0 as the default attack and index 1 as
			// the rarer one.
			this.attackList.Add("fizzle_bomb");
			this.attackList.Add("summon_crystals");

			this.exclamation.Y = -1600;
		}

		public override void Running()
		{
			if (this.fireDelay != null)
			{
				this.fireDelay.Stop();
				this.fireDelay = null;
			}
			this.Spine.State.SetAnimation(0, "idle", true);
		}

		public override void Attack()
		{
			if (this.fireDelay != null)
			{
				this.fireDelay.Stop();
				this.fireDelay = null;
			}
			// Plays one random attack clip, then queues a looping idle behind it on the same
			// track.
			this.Spine.State.SetAnimation(0, Utils.SelectRandom(new string[] {"attack", "attack2", "attack3", "attack4"}), false);
			this.Spine.State.AddAnimation(0, "idle", true, 0);

			// Attack reschedules itself every fireRate, so attacks repeat until Running, Taunt,
			// Panic, Lose or End stops fireDelay.
			this.fireDelay = Utils.Delay((float)this.fireRate, delegate {  this.Attack(); });
		}

		public override void Taunt()
		{
			if (this.fireDelay != null)
			{
				this.fireDelay.Stop();
				this.fireDelay = null;
			}

			this.Spine.State.SetAnimation(0, "laugh", false);
			this.Spine.State.AddAnimation(0, "idle", true, 0);
			Audio.PlayOneShot("vo_lunagirl_hahaha_00", "vo_lunagirl_hahaha_01", "vo_lunagirl_hahaha_02", "vo_lunagirl_hahaha_03");
		}

		public override void Panic()
		{
			if (this.fireDelay != null)
			{
				this.fireDelay.Stop();
				this.fireDelay = null;
			}

			this.Spine.State.SetAnimation(0, "panic", false);
			// The queued "attack" clip loops after the panic clip.
			this.Spine.State.AddAnimation(0, "attack", true, 0);
		}

		public override void Lose()
		{
			// Stops any pending attack so the lose animation is not replaced.
			if (this.fireDelay != null)
			{
				this.fireDelay.Stop();
				this.fireDelay = null;
			}
			// The loop is also stopped through canAttack.
			this.canAttack = false;
			this.Spine.State.SetAnimation(0, "lose", true);
		}

		public override void End(Action callback, bool win)
		{
			if (this.fireDelay != null)
			{
				this.fireDelay.Stop();
				this.fireDelay = null;
			}
			// Stops falling so the exit tweens below control the villain's position alone.
			this.villain.falling = false;
			if (win)
			{
				this.Spine.State.SetAnimation(0, "defeat", true);
			}

			// Flies out 2000 to a random side, 600 back in Z and up to 800 in Y. All three tweens
			// use the same 2000 duration.
			float dest = 2000 * Mathf.RandomSign();
			tweener.TweenTo(this.villain, it => it.WorldX, dest, 2000).Easing(EasingFunctions.QuadraticInOut);

			dest = this.villain.WorldZ - 600;
			tweener.TweenTo(this.villain, it => it.WorldZ, dest, 2000).Easing(EasingFunctions.CubicInOut);

			tweener.TweenTo(this.villain, it => it.WorldY, 800, 2000).Easing(EasingFunctions.CubicInOut)
				.OnBegin(()=> {
					if(win && Game.Instance.Common.save.playVo)
					{
						Audio.PlayVO("vo_lunagirl_notfair_00", 1, false);
					}
				})
				.OnEnd(() => {
				// The callback runs before the 300-long fade to zero alpha starts.
				if (callback != null)
					callback();
				tweener.TweenTo(this, it => it.Alpha, 0, 300).Easing(EasingFunctions.QuadraticInOut);
			});
		}

		public override void FightIntro(Action callback)
		{
			Visible = true;
			this.Spine.State.SetAnimation(0, "enter", false);
			this.Spine.State.AddAnimation(0, "idle", true, 0);

			this.villain.falling = false;
			// Enters from 1000 to a random side and 600 above, then eases to the origin.
			villain.WorldX = 1000 * Mathf.RandomSign();
			this.tweener.TweenTo(this.villain, it => it.WorldX, 0, 1000).Easing(EasingFunctions.QuadraticInOut);

			villain.WorldY = 600;
			this.tweener.TweenTo(this.villain, it => it.WorldY, 0, 1000).Easing(EasingFunctions.CubicInOut)
				.OnEnd(() => {
					// Falling is re-enabled only once the villain has landed. Taunt follows after
					// a delay of 1, and the callback after a delay of 2.
					this.villain.falling = true;

					Utils.Delay(1, ()=> {  Taunt(); });
					Utils.Delay(2, ()=> { if (callback != null) callback(); });
				});
		}

		public override void ChaseIntro()
		{
			Visible = true;
		}

		protected override void OnAnimationEvent(TrackEntry trackEntry, global::Spine.Event e)
		{
			// Only animation events carrying the string "attack" throw a projectile and play the
			// fire sound.
			if (e.stringValue == "attack")
			{
				// Above 80% health it always throws attackList[0]. Below that, about 34% of throws
				// use attackList[1]. For example, health 70 of 100 gives a ratio of 0.7, so the
				// roll applies.
				if (this.villain.health / this.villain.maxHealth < 0.8f)
				{
					if (Mathf.Random() < 0.34f)
					{
						this.villain.Throw(this.attackList[1]);
					}
					else
					{
						this.villain.Throw(this.attackList[0]);
					}
				}
				else
				{
					this.villain.Throw(this.attackList[0]);
				}

				Audio.PlayOneShot("sfx_lunagirl_fire_fizzleball_00");
			}
		}
	}
}
