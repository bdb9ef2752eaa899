/*
 * A track trap that shrinks the player on contact. The constructor builds a flat glow sprite and
 * an idle slime emitter. Appear starts the emitter and grows the glow, after which the trap can be
 * removed once it is detached. Each Update advances the tween, fits a Quad view to a band of the
 * current segment, checks the player's collision box and steps the emitter.
 */
using Microsoft.Xna.Framework;
using WELLEVIO.Particles;

namespace WELLEVIO
{
    public class ShrinkTrap : RaceEntity
    {
        Sprite glow;
        /// <summary>
        /// Must be set for the collision check in Update to run.
        /// </summary>
        public Player player;
        /// <summary>
        /// Set when the Appear tween ends; it allows removal once the trap has no parent.
        /// </summary>
        bool isDestroyable;
        Emitter emitter;
        Tweener tweener = new Tweener();

        public ShrinkTrap()
        {
            Active = true;
            glow = new Sprite(Game.Instance.Assets.GetTextureRegion("fx_fire_splat_glow_00"));
            // A Y scale of 0 keeps the glow flat until Appear grows it.
            glow.SetScale(1.4f, 0);
            glow.Y = 80;
            glow.SetAnchor(0.5f, 1);
            AddChild(glow);

            Container c = new Container();
            AddChild(c);
            c.SetScale(2f);
            c.Y = -200;

            EmitterConfig config = new EmitterConfig(Game.Instance.Assets.GetJson("particle_slime_burst_00"));
            emitter = new Emitter(c, 
                new TextureRegion2D[]{
                    Game.Instance.Assets.GetTextureRegion("slime_blob_00"),
                    Game.Instance.Assets.GetTextureRegion("slime_blob_01"),
                }, 
                config
            );
            // Particles stay off until Appear.
            emitter.Emit = false;
        }

        public void Appear()
        {
            float length = 220f;
            emitter.Emit = true;

            // Tweens the glow scale from the constructor's (1.4, 0) to (1.4, 2.8).
            tweener.TweenTo(glow, sprite => sprite.Scale, new Vector2(glow.Scale.X, glow.Scale.X * 2), length, 0).Easing(EasingFunctions.CubicInOut).OnEnd(() =>
            {
                isDestroyable = true;
            });
        }

        public override void Update(float curve, float slope, float deltaTime)
        {
            base.Update(curve, slope, deltaTime);

            tweener.Update(deltaTime);
            if (CurrentSegment != null)
            {
                Quad m_Quad = View as Quad;
                if (m_Quad != null)
                {
                    // Maps X to a lerp position with a 0.2-wide band: X = -RoadWidth gives 0.1, so
                    // the edges fall at 0 and 0.2 of the segment's width.
                    float percent = WorldPosition.X / World.Track.RoadWidth + 1.1f;

                    m_Quad.topLeft.X = Mathf.Lerp(CurrentSegment.View.topLeft.X, CurrentSegment.View.topRight.X, percent - 0.1f);
                    m_Quad.topLeft.Y = CurrentSegment.View.topLeft.Y;

                    m_Quad.topRight.X = Mathf.Lerp(CurrentSegment.View.topLeft.X, CurrentSegment.View.topRight.X, percent + 0.1f);
                    m_Quad.topRight.Y = CurrentSegment.View.topRight.Y;

                    m_Quad.bottomLeft.X = Mathf.Lerp(CurrentSegment.View.bottomLeft.X, CurrentSegment.View.bottomRight.X, percent - 0.1f);
                    m_Quad.bottomLeft.Y = CurrentSegment.View.bottomLeft.Y;

                    m_Quad.bottomRight.X = Mathf.Lerp(CurrentSegment.View.bottomLeft.X, CurrentSegment.View.bottomRight.X, percent + 0.1f);
                    m_Quad.bottomRight.Y = CurrentSegment.View.bottomRight.Y;
                }
            }

            // The trap fires once: it deactivates and queues its destruction right after shrinking
            // the player.
            if (Active && player != null && !player.shrunk && CollideWith(player))
            {
                player.Shrink();
                Active = false;
                DestroyNextFrame = true;
            }
            if (isDestroyable)
            {
                if (this.parent == null)
                {
                    DestroyNextFrame = true;
                    Active = false;
                }
            }

            // The emitter is stepped every frame, including after the trap deactivates.
            emitter.Update(deltaTime);
        }

        public override bool CollideWith(RaceEntity entity)
        {
            Player m_Player = entity as Player;
            if (m_Player != null)
            {
                int entityWidth = 40;
                int entityLength = 40;

                // Invulnerable players never collide.
                if (m_Player.invunerable)
                {
                    return false;
                }

                // The bounds are strict: ±40 in X, ±20 in Y and ±40 in LocalZ. With the trap at X
                // 100, a player at X 139 hits but one at 140 does not.
                return m_Player.WorldPosition.X > WorldPosition.X - entityWidth && m_Player.WorldPosition.X < WorldPosition.X + entityWidth
                    && m_Player.WorldPosition.Y > WorldPosition.Y - 20 && m_Player.WorldPosition.Y < WorldPosition.Y + 20
                    && m_Player.LocalZ > LocalZ - entityLength && m_Player.LocalZ < LocalZ + entityLength;
            }
            return false;
        }
    }
}
