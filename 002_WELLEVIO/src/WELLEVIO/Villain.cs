/*
 * A boss racer driven by a string-named state machine that chases, duels or flees relative to the
 * player it targets. The constructor chooses a view by type. "romeo_lab" uses RomeoLabView, and
 * the other names use VillainView subclasses, so nearly every method branches on that type to
 * reach the right view. Each frame, Update runs the base step, then Attack, then the VFX, the
 * lateral steering and the view. UpdateFSM applies entry settings once per state change and then
 * steers on Z to hold a set gap ahead of the player. Throw spawns attack entities into the world,
 * and TakeDamage counts down health and raises the lifeLost and dead signals.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class Villain : AI
    {
        /// <summary>
        /// The state and nextState fields hold these strings. UpdateFSM compares them by value.
        /// </summary>
        public const string STATE_NONE = "none";
        public const string STATE_CHASE = "chase";
        public const string STATE_DUEL = "duel";
        public const string STATE_FLEE = "flee";
        public const string STATE_END = "end";
        public const string STATE_PANIC = "panic";
        public const string STATE_INTRO = "intro";
        public const string STATE_WIN = "win";
        public const string STATE_CLOSEIN = "closein";

        /// <summary>
        /// Keys accepted by Throw. Any other string spawns nothing.
        /// </summary>
        public const string ATTACK_LASER = "laser";
        public const string ATTACK_FIZZLE = "fizzle_bomb";
        public const string ATTACK_SUMMON_ROCK = "summon_rocks";
        public const string ATTACK_ROCK = "rock";
        public const string ATTACK_SUMMON_CRYSTAL = "summon_crystals";
        public const string ATTACK_SLIME = "slime_boulders";

        public string type;
        /// <summary>
        /// The spawn offset the one-argument Throw uses.
        /// </summary>
        public Vector3 BombOffset = new Vector3(-42, 288, 0);

        public int health;
        /// <summary>
        /// TakeDamage refills health as soon as it reaches 0, so IsDead is only briefly true inside
        /// that call.
        /// </summary>
        public bool IsDead { get { return health <= 0; } }

        /// <summary>
        /// Latches the attack, so the view's Attack is triggered once per approach and not every
        /// frame.
        /// </summary>
        private bool isAttacking;
        /// <summary>
        /// All of these are distances or times along Z measured against the target player.
        /// </summary>
        public float AttackRange = 2800f;
        public float DuelDistance = 1400;
        public float TimeToTargetZ = 0.6f;
        public float CloseInDistance = 1600;
        public int maxHealth = 9;

        public VillainView view;
        public RomeoLabView romeoLabView;

        private AnimatedSprite hitVFX;
        private AnimatedSprite lastingVFX;

        public Villain(Player target, string type = "lunagirl") : base(target)
        {
            this.type = type;

            // These two signals are created here because TakeDamage dispatches them without a null
            // check.
            AiSignals.dead = new Signal();
            AiSignals.lifeLost = new Signal();

            // Both start as NONE, so UpdateFSM runs no entry logic until nextState is set to
            // something else.
            state = STATE_NONE;
            nextState = STATE_NONE;

            health = maxHealth;
            // The villain does not drive until Begin is called.
            Driving = false;

            // type is expected to be one of these four names. For any other value, neither view
            // field is set.
            switch (type)
            {
                case "lunagirl":
                    view = new LunagirlView(type, target.racerType, this);
                    view.SetScale(0.46f);
                    AddChild(view);
                    break;
                case "romeo_pod":
                    view = new RomeoPodView(type, target.racerType, this);
                    AddChild(view);
                    break;
                case "romeo_robot":
                    view = new RomeoRobotView(type, target.racerType, this);
                    AddChild(view);
                    break;
                case "romeo_lab":
                    romeoLabView = new RomeoLabView(target.racerType, this);
                    AddChild(romeoLabView);
                    break;
            }

            hitVFX = CreateHitVFX();
            hitVFX.Visible = false;

            // The hit effect hides itself after one play. In STATE_END it is set to loop, so it
            // stays on screen.
            hitVFX.Signals.animationComplete.Add(
                (sender, e) =>
                {
                    if (!hitVFX.Looping)
                    {
                        hitVFX.Visible = false;
                    }
                }, 0
            );
            // Raises the effect 460 units above the view's origin. The lasting effect uses the
            // same height.
            hitVFX.Y = -460;

            if (type != "romeo_lab")
            {
                view.AddChild(hitVFX);
            }
            else
            {
                romeoLabView.AddChild(hitVFX);
            }

            lastingVFX = CreateLastingVFX();
            lastingVFX.Visible = false;
            lastingVFX.Y = -460;

            if (type != "romeo_lab")
            {
                view.AddChild(lastingVFX);
            }
            else
            {
                romeoLabView.AddChild(lastingVFX);
            }
        }

        /// <summary>
        /// Must be called to start the villain. It enables driving, starts the view's intro and
        /// begins delayed steering.
        /// </summary>
        public void Begin()
        {
            Driving = true;

            if (type != "romeo_lab")
            {
                view.Begin();
            }
            else
            {
                romeoLabView.Begin();
            }

            StartDelayedSteer(0.6f, 2f, 0.84f);
        }
        /// <summary>
        /// Removes the handler the constructor added to the hit effect's completion signal.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            hitVFX.Signals.animationComplete.DetachAll();
        }
        public override void Update(float curve, float slope, float deltaTime)
        {
            base.Update(curve, slope, deltaTime);

            // Attack is checked every frame, before the VFX and the view advance.
            Attack();

            hitVFX.Update(deltaTime);
            lastingVFX.Update(deltaTime);

            // Arrive steering on X toward arriveX. Inside arriveRadius the target speed scales
            // with distance. For example, Steering 1000, arriveRadius 200 and distX 100 give 500.
            // The gap from the current velocity is covered over timeToTargetX seconds.
            if (state == STATE_CHASE || state == STATE_DUEL)
            {
                float distX = arriveX - WorldPosition.X;
                float absPosError = Math.Abs(distX);
                float desiredSpeed = (absPosError <= arriveRadius) ? Steering * absPosError / arriveRadius : Steering;
                float desiredVelocity = (Math.Sign(distX) * desiredSpeed - velocity.X) / timeToTargetX;
                velocity.X += desiredVelocity * deltaTime;
            }

            // The lab view's Update also takes curve and slope.
            if (type != "romeo_lab")
            {
                view.Update(deltaTime);
            }else
            {
                romeoLabView.Update(this, curve, slope, deltaTime);
            }
        }
        /// <summary>
        /// The target marker is hidden first each frame. Only the DUEL branch below turns it back
        /// on.
        /// </summary>
        public override void UpdateFSM(float deltaTime)
        {
            if (type != "romeo_lab")
            {
                if (view != null)
                    view.targetView.Visible = false;
            }
            else
            {
                if (romeoLabView != null)
                    romeoLabView.targetView.Visible = false;
            }


            // Entry actions run once, on the frame nextState first differs from state. Leaving
            // nextState unchanged keeps the current state with no repeat.
            if (nextState != null && nextState != state)
            {
                state = nextState;

                switch (state)
                {
                    case STATE_NONE:
                        break;
                    case STATE_INTRO:
                        MaxAcceleration = 2000;
                        break;
                    case STATE_CHASE:
                        MaxAcceleration = 800;
                        // While chasing, top speed follows the player's top speed plus the level's
                        // offset.
                        MaxSpeed = target.MaxSpeed + Game.Instance.Common.level.SpeedOffset;
                        break;
                    case STATE_CLOSEIN:
                        MaxAcceleration = 400;
                        MaxSpeed = target.MaxSpeed + 200;
                        break;
                    case STATE_DUEL:
                        MaxAcceleration = 200;
                        MaxSpeed = 2000f;
                        break;
                    case STATE_FLEE:
                        MaxAcceleration = 2000;
                        // Fleeing allows 1800 above the player's top speed, so the villain pulls
                        // away.
                        MaxSpeed = target.MaxSpeed + 1800f;

                        if (type != "romeo_lab")
                        {
                            view.Flee();
                        }
                        else
                        {
                            romeoLabView.Flee();
                        }
                        break;
                    case STATE_END:
                        // Ending stops steering, plays the lose animation and loops the hit
                        // effect. It then tweens acceleration and speed toward 0.
                        StopDelayedSteer();

                        if (type != "romeo_lab")
                        {
                            view.Lose();
                        }
                        else
                        {
                            romeoLabView.Lose();
                        }
                        hitVFX.Looping = true;
                        hitVFX.Visible = true;
                        hitVFX.GotoAndPlay(0);

                        lastingVFX.Visible = true;
                        lastingVFX.GotoAndPlay(0);

                        tweener.TweenTo(this, a => a.MaxAcceleration, 0, 1000f, 0.0f);

                        if (type != "romeo_lab")
                        {
                            // The view's End runs only when the MaxSpeed tween finishes.
                            tweener.TweenTo(this, a => a.MaxSpeed, 0, 1000f, 0.0f).OnEnd(() => view.End(() => { }, true));
                        }
                        else
                        {
                            tweener.TweenTo(this, a => a.MaxSpeed, 0, 1000f, 0.0f).OnEnd(() => romeoLabView.End());
                        }

                        break;
                    case STATE_WIN:

                        StopDelayedSteer();

                        if (type != "romeo_lab")
                        {
                            view.Taunt();
                        }
                        else
                        {
                            romeoLabView.Taunt();
                        }

                        break;
                    case STATE_PANIC:
                        MaxAcceleration = 800;
                        // Panic keeps the villain 400 faster than the player at most.
                        MaxSpeed = target.MaxSpeed + 400;

                        if (type != "romeo_lab")
                        {
                            view.Panic();
                        }
                        else
                        {
                            romeoLabView.Panic();
                        }
                        break;
                }
            }

            switch (state)
            {
                case Villain.STATE_CLOSEIN:

                    // Holds CloseInDistance ahead of the player. For example, player Z 5000,
                    // villain Z 6000 and distance 1600 give distZ 600. With arriveRadius 800, the
                    // target speed is 0.75 × MaxSpeed, reached over TimeToTargetZ.
                    float distZClose = target.WorldPosition.Z + CloseInDistance - WorldPosition.Z;
                    float absPosErrorClose = Math.Abs(distZClose);

                    float desiredSpeedClose = (absPosErrorClose <= arriveRadius) ? MaxSpeed * absPosErrorClose / arriveRadius : MaxSpeed;
                    float desiredVelocityClose = (Math.Sign(distZClose) * desiredSpeedClose - velocity.Z) / TimeToTargetZ;

                    velocity.Z += desiredVelocityClose * deltaTime;

                    break;
                case Villain.STATE_DUEL:

                    // Same arrive rule, but the gap is DuelDistance, and MaxSpeed was set to 2000
                    // on entry.
                    float distZ = target.WorldPosition.Z + DuelDistance - WorldPosition.Z;
                    float absPosError = Math.Abs(distZ);

                    float desiredSpeed = (absPosError <= arriveRadius) ? MaxSpeed * absPosError / arriveRadius : MaxSpeed;
                    float desiredVelocity = (Math.Sign(distZ) * desiredSpeed - velocity.Z) / TimeToTargetZ;

                    velocity.Z += desiredVelocity * deltaTime;

                    // The marker shows only while the player's power is full and the player's X
                    // lies strictly within targetLockDistance of the villain's X.
                    if (view != null)
                        view.targetView.Visible = target.IsPowerFull && target.WorldPosition.X > WorldPosition.X - target.targetLockDistance && target.WorldPosition.X < WorldPosition.X + target.targetLockDistance;
                    else
                    {
                        if (romeoLabView != null)
                            romeoLabView.targetView.Visible = target.IsPowerFull && target.WorldPosition.X > WorldPosition.X - target.targetLockDistance && target.WorldPosition.X < WorldPosition.X + target.targetLockDistance;
                    }
                    break;
            }
        }

        /// <summary>
        /// Nothing happens until the active view reports canAttack. Within AttackRange in CHASE or
        /// DUEL, the attack starts once. Beyond range, an attack in progress is cleared and the
        /// view goes back to running. At exactly AttackRange, neither branch runs.
        /// </summary>
        public void Attack()
        {
            if (type != "romeo_lab")
            {
                if (view.canAttack)
                {
                    float dist = Math.Abs(target.WorldPosition.Z - WorldPosition.Z);

                    if (dist < AttackRange)
                    {
                        if (state == Villain.STATE_CHASE || state == Villain.STATE_DUEL)
                        {
                            if (!isAttacking)
                            {
                                isAttacking = true;
                                view.Attack();
                            }
                        }
                    }
                    else if (dist > AttackRange && (state != Villain.STATE_CHASE || state != Villain.STATE_DUEL))
                    {
                        if (isAttacking)
                        {
                            isAttacking = false;
                            view.Running();
                        }
                    }
                }
            }else
            {
                if (romeoLabView.canAttack)
                {
                    float dist = Math.Abs(target.WorldPosition.Z - WorldPosition.Z);

                    if (dist < AttackRange)
                    {
                        if (state == Villain.STATE_CHASE || state == Villain.STATE_DUEL)
                        {
                            if (!isAttacking)
                            {
                                isAttacking = true;
                                romeoLabView.Attack();
                            }
                        }
                    }
                    else if (dist > AttackRange && (state != Villain.STATE_CHASE || state != Villain.STATE_DUEL))
                    {
                        if (isAttacking)
                        {
                            isAttacking = false;
                            romeoLabView.Running();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The spawn position is the villain's current world position plus offset, except for the
        /// summon attacks. Those place entities at fixed X or at their own pattern positions.
        /// </summary>
        public void Throw(string type, Vector3 offset)
        {
            switch (type)
            {
                case ATTACK_FIZZLE:
                    FizzleBomb bomb = new FizzleBomb(Game.Instance.Assets.GetTextureRegion("obstacle_fizzle_bomb_airborn_00"));
                    bomb.velocity.X = 0;
                    bomb.velocity.X = 40f;
                    bomb.velocity.Z = velocity.Z;
                    World.AddEntity(bomb, new Vector3(WorldPosition.X + offset.X, WorldPosition.Y + offset.Y, WorldPosition.Z + offset.Z));
                    break;
                case ATTACK_ROCK:
                    Rock rock = new Rock();
                    rock.velocity = new Vector3(0, 800f, -40f);
                    rock.shake = shake;
                    World.AddEntity(rock, new Vector3(WorldX + offset.X, WorldY + offset.Y, WorldZ + offset.Z));
                    break;
                case ATTACK_SUMMON_ROCK:
                    DustCloud dustCloud = new DustCloud(10f);
                    World.AddEntity(dustCloud, new Vector3(WorldX, 0, WorldZ + 200), false);

                    // A coin flip swaps which side's launcher is nearer: the left one at +1600 and
                    // the right at +2000, or the other way round.
                    bool randomOffset = Mathf.Random() < 0.5f;

                    ObstacleLauncher launcher = new ObstacleLauncher();
                    launcher.Repeating = false;
                    launcher.AutoFire = false;
                    launcher.Player = player;

                    World.AddEntity(launcher, new Vector3(-600, 0, randomOffset ? WorldZ + 1600 : WorldZ + 2000));
                    launcher.Launch();

                    ObstacleLauncher launcher2 = new ObstacleLauncher();
                    launcher2.Repeating = false;
                    launcher2.AutoFire = false;
                    launcher2.Player = player;
                    World.AddEntity(launcher2, new Vector3(600, 0, randomOffset ? WorldZ + 2000 : WorldZ + 1600));
                    launcher2.Launch();
                    break;
                case ATTACK_LASER:
                    Laser lazer = new Laser(this, player);
                    lazer.offset = offset;
                    World.AddEntity(lazer, new Vector3(WorldX + offset.X, WorldY + offset.Y, WorldZ + offset.Z));
                    // The laser fires 0.05 s after it is added to the world.
                    Utils.Delay(0.05f, () => lazer.Fire());
                    break;
                case ATTACK_SLIME:
                    for(int i = 0; i < 3;i++)
                    {
                        // Three boulders spawn at 0, 0.2 and 0.4 s. WorldX, WorldY and WorldZ are
                        // read when each delay runs, so later boulders start from where the
                        // villain has moved to.
                        Utils.Delay(i * 0.2f, () =>
                        {
                            SlimeBoulder slime = new SlimeBoulder();
                            slime.player = player;
                            slime.velocity = new Vector3(Mathf.RandomInt(-100, 100), 600, 22000);
                            World.AddEntity(slime, new Vector3(WorldX + offset.X, WorldY + offset.Y, WorldZ + offset.Z));
                        });
                    }
                    break;
                case ATTACK_SUMMON_CRYSTAL:
                    // The pattern id comes from Mathf.RandomInt(0, 1) and is passed to
                    // CreatePopupPattern.
                    Vector3[] positions = CreatePopupPattern(Mathf.RandomInt(0, 1));

                    for (int i = 0; i < positions.Length; i++)
                    {
                        PopupObstacle popup = new PopupObstacle();
                        popup.View = new Sprite(Game.Instance.Assets.GetTextureRegion("moon_cage_01"));
                        popup.View.SetAnchor(0.5f, 1.0f);
                        popup.View.SetScale(2f);
                        popup.View.Y = popup.View.Height;
                        popup.AddChild(popup.View);
                        popup.AutoFire = false;
                        popup.Repeating = false;
                        World.AddEntity(popup, positions[i]);
                        popup.Player = player;
                        popup.Type = "crystal";
                        popup.Appear();
                        popup.Appear();
                    }

                    break;
            }
        }
        /// <summary>
        /// Same attacks as the overload above, with BombOffset as the offset.
        /// </summary>
        public void Throw(string type)
        {
            Vector3 offset = BombOffset;

            switch (type)
            {
                case ATTACK_FIZZLE:
                    FizzleBomb bomb = new FizzleBomb(Game.Instance.Assets.GetTextureRegion("obstacle_fizzle_bomb_airborn_00"));
                    bomb.velocity.X = 0;
                    bomb.velocity.X = 40f;
                    bomb.velocity.Z = velocity.Z;
                    World.AddEntity(bomb, new Vector3(WorldPosition.X + offset.X, WorldPosition.Y + offset.Y, WorldPosition.Z + offset.Z));
                    break;
                case ATTACK_ROCK:
                    Rock rock = new Rock();
                    rock.velocity = new Vector3(0, 800f, -40f);
                    rock.shake = shake;
                    World.AddEntity(rock, new Vector3(WorldX + offset.X, WorldY + offset.Y, WorldZ + offset.Z));
                    break;
                case ATTACK_SUMMON_ROCK:
                    DustCloud dustCloud = new DustCloud(10f);
                    World.AddEntity(dustCloud, new Vector3(WorldX, 0, WorldZ + 200), false);

                    bool randomOffset = Mathf.Random() < 0.5f;

                    ObstacleLauncher launcher = new ObstacleLauncher();
                    launcher.Repeating = false;
                    launcher.AutoFire = false;
                    launcher.Player = player;
                    
                    World.AddEntity(launcher, new Vector3(-600, 0, randomOffset ? WorldZ + 1600 : WorldZ + 2000));
                    launcher.Launch();

                    ObstacleLauncher launcher2 = new ObstacleLauncher();
                    launcher2.Repeating = false;
                    launcher2.AutoFire = false;
                    launcher2.Player = player;
                    World.AddEntity(launcher2, new Vector3(600, 0, randomOffset ? WorldZ + 2000 : WorldZ + 1600));
                    launcher2.Launch();
                    break;
                case ATTACK_LASER:
                    Laser lazer = new Laser(this, player);
                    lazer.offset = offset;
                    World.AddEntity(lazer, new Vector3(WorldX + offset.X, WorldY + offset.Y, WorldZ + offset.Z));
                    Utils.Delay(0.05f, () => lazer.Fire());
                    break;
                case ATTACK_SLIME:
                    for (int i = 0; i < 3; i++)
                    {
                        Utils.Delay(i * 0.2f, () =>
                        {
                            SlimeBoulder slime = new SlimeBoulder();
                            slime.player = player;
                            slime.velocity = new Vector3(Mathf.RandomInt(-100, 100), 600, 22000);
                            World.AddEntity(slime, new Vector3(WorldX + offset.X, WorldY + offset.Y, WorldZ + offset.Z));
                        });
                    }
                    break;
                case ATTACK_SUMMON_CRYSTAL:
                    Vector3[] positions = CreatePopupPattern(Mathf.RandomInt(0, 1));
                    for (int i = 0; i < positions.Length; i++)
                    {
                        PopupObstacle popup = new PopupObstacle();
                        popup.View = new Sprite(Game.Instance.Assets.GetTextureRegion("moon_cage_01"));
                        popup.View.SetAnchor(0.5f, 1.0f);
                        popup.View.SetScale(2f);
                        popup.View.Y = popup.View.Height;
                        popup.AddChild(popup.View);
                        popup.AutoFire = false;
                        popup.Repeating = false;
                        World.AddEntity(popup, positions[i]);
                        popup.Player = player;
                        popup.Type = "crystal";
                        popup.Appear();
                        popup.Appear();
                    }

                    break;
            }
        }
        /// <summary>
        /// Crystal positions start at least 120 from the centre line, plus a random 0 to 80. For
        /// example, a roll of 30 gives X = -150 on the left. Pattern 1 alternates sides every 400
        /// from +400 to +1600 ahead. Any other id returns the same pair as pattern 0.
        /// </summary>
        public Vector3[] CreatePopupPattern(int id)
        {
            switch (id)
            {
                case 0:
                    return new Vector3[]
                    {
                        new Vector3(-120 - Mathf.RandomInt(0, 80), 0, WorldPosition.Z + 400),
                        new Vector3(120 + Mathf.RandomInt(0, 80), 0, WorldPosition.Z + 400),
                    };

                case 1:
                    return new Vector3[]
                    {
                        new Vector3(-120 - Mathf.RandomInt(0, 80), 0, WorldPosition.Z + 400),
                        new Vector3(120 + Mathf.RandomInt(0, 80), 0, WorldPosition.Z + 800),
                        new Vector3(-120 - Mathf.RandomInt(0, 80), 0, WorldPosition.Z + 1200),
                        new Vector3(120 + Mathf.RandomInt(0, 80), 0, WorldPosition.Z + 1600),
                    };
            }

            return new Vector3[]
            {
                new Vector3(-120 - Mathf.RandomInt(0, 80), 0, WorldPosition.Z + 400),
                new Vector3(120 + Mathf.RandomInt(0, 80), 0, WorldPosition.Z + 400),
            };

        }
        /// <summary>
        /// Every hit plays both effects, hides the lasting one after duration seconds and
        /// dispatches lifeLost. With maxHealth 9, the ninth hit also dispatches dead and refills
        /// health to 9.
        /// </summary>
        public override void TakeDamage(float duration = 1.0f)
        {
            hitVFX.Visible = true;
            hitVFX.GotoAndPlay(0);
            lastingVFX.Visible = true;
            lastingVFX.GotoAndPlay(0);
            Utils.Delay(duration, () => { lastingVFX.Visible = false; lastingVFX.Stop(); });

            health--;

            AiSignals.lifeLost.Dispatch(null);

            if (IsDead)
            {
                health = maxHealth;

                AiSignals.dead.Dispatch(null);
            }
        }
        /// <summary>
        /// Frames 0 to 17 give 18 regions, drawn at 4× scale around the centre anchor.
        /// </summary>
        public AnimatedSprite CreateHitVFX()
        {
            AssetManager assets = Game.Instance.Assets;
            List<TextureRegion2D> frames = new List<TextureRegion2D>();

            for (int i = 0; i <= 17; i++)
            {
                frames.Add(assets.GetTextureRegion("fx_emp_hit_011_" + Utils.PadNum(i, 2)));
            }

            AnimatedSprite spark = new AnimatedSprite(frames.ToArray());
            spark.SetScale(4f);
            spark.SetAnchor(0.5f);
            spark.AnimationSpeed = 40;

            return spark;
        }

        /// <summary>
        /// Built like the hit effect but looping. It is hidden by the delayed call in TakeDamage or
        /// left running in STATE_END.
        /// </summary>
        public AnimatedSprite CreateLastingVFX()
        {
            AssetManager assets = Game.Instance.Assets;
            List<TextureRegion2D> frames = new List<TextureRegion2D>();

            for (int i = 0; i <= 17; i++)
            {
                frames.Add(assets.GetTextureRegion("fx_emp_004_" + Utils.PadNum(i, 2)));
            }

            AnimatedSprite spark = new AnimatedSprite(frames.ToArray());
            spark.SetScale(4f);
            spark.SetAnchor(0.5f);
            spark.AnimationSpeed = 40;
            spark.Looping = true;

            return spark;
        }

        /// <summary>
        /// Plays the base ramp sound, then jumps only if the view has a Spine. The lab type, which
        /// has no view, only gets the sound.
        /// </summary>
        public override void OnRampExit()
        {
            base.OnRampExit();

            if (view != null)
            {
                if (view.Spine != null)
                    view.Jump();
            }
        }

        /// <summary>
        /// Left empty, so a collision passed to the villain produces no response from it.
        /// </summary>
        public override void OnCollision(RaceEntity entityA, RaceEntity entityB)
        {
        }
    }
}
