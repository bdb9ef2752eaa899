using Microsoft.Xna.Framework.Graphics;
using System;

namespace WELLEVIO
{
    public class AnimatedSprite : Sprite
    {
        /// <summary>
        /// Frames per second. At 24 and a 1/60 s step, currentFrame advances 0.4 frames.
        /// </summary>
        public float AnimationSpeed { get; set; } = 24;

        protected SignalsObject signals;

        // Holds our sprite frames
        readonly TextureRegion2D[] frames;

        // Keep track of animations state
        float currentFrame;
        int lastFrameIndex;

        public AnimatedSprite(Texture2D texture)
            : this(new[] { texture }) { }

        public AnimatedSprite(TextureRegion2D texture)
            : this(new[] { texture }) { }


        /// <summary>
        /// The available signals for this object
        /// </summary>
        public SignalsObject Signals
        {
            get { return signals; }
        }


        /// <summary>
        /// Whether to loop the animation when finished
        /// </summary>
        public bool Looping { get; set; }


        /// <summary>
        /// Whether the animation is currently playing
        /// </summary>
        public bool Playing { get; private set; }


        /// <summary>
        /// Create object from individual frames
        /// </summary>
        /// <param name="frames"></param>
        public AnimatedSprite(Texture2D[] frames) : base(frames[0])
        {
            // Define our signals
            signals.animationComplete = new Signal();

            // Expand our frames
            this.frames = new TextureRegion2D[frames.Length];

            // Convert frames
            for (int i = 0; i < frames.Length; i++)
            {
                // The frames array must not be empty, since the base call reads frames[0]. Each
                // texture becomes a region covering the whole texture.
                this.frames[i] = new TextureRegion2D(frames[i]);
            }
        }


        /// <summary>
        /// Create object from texture region
        /// </summary>
        /// <param name="frames"></param>
        public AnimatedSprite(params TextureRegion2D[] frames) : base(frames[0])
        {
            // Define our signals
            signals.animationComplete = new Signal();

            // The array is kept by reference, so later changes to the caller's array show in the
            // animation.
            this.frames = frames;
        }


        /// <summary>
        /// Play animation
        /// </summary>
        public void Play()
        {
            // Flag as playing
            Playing = true;
        }


        /// <summary>
        /// Stop animation
        /// </summary>
        public void Stop()
        {
            // Flag as not playing
            Playing = false;
        }


        /// <summary>
        /// Play and go to frame index
        /// </summary>
        public void GotoAndPlay(int frameIndex)
        {
            // Go to frame
            this.currentFrame = frameIndex;

            // Play animation
            Playing = true;

            // Set texture region
            TextureRegion = frames[frameIndex];
        }


        /// <summary>
        /// Stop and go to frame index
        /// </summary>
        public void GotoAndStop(int frameIndex)
        {
            // Go to frame
            this.currentFrame = frameIndex;

            // Stop animation
            Playing = false;

            // Set texture region
            TextureRegion = frames[frameIndex];
        }


        /// <summary>
        /// Animate frames
        /// </summary>
        /// <param name="deltaTime"></param>
        public void Update(float deltaTime)
        {
            // Check if we not playing
            if (!Playing)
            {
                // A stopped sprite keeps its frame. Completion sets Playing to false, so the
                // complete signal fires once per play.
                return;
            }

            // Advance current frame
            currentFrame += deltaTime * AnimationSpeed;

            // Calculate a resolution that will allow the last frame to complete.
            float resolution = currentFrame + 0.5f;
            // Adding 0.5 rounds to the nearest frame: with 4 frames, currentFrame 2.6 gives
            // resolution 3.1 and index 3. The index ranges from 0 to frames.Length.
            var frameIndex = Mathf.FastFloorToInt(resolution % (frames.Length + 1));

            // Loop
            currentFrame %= frames.Length;

            // Remember the last frame index reached
            if (frameIndex > 0 && frameIndex != lastFrameIndex)
            {
                lastFrameIndex = frameIndex;
            }

            // Loop or we have not reach the last frame
            if (Looping || resolution < frames.Length)
            {
                // Resolution is taken before currentFrame wraps. Non-looping, with 4 frames: once
                // currentFrame reaches 3.5, resolution hits 4 and the else branch stops on frame 3
                // and dispatches; its inner check always holds there.
                TextureRegion = frames[(int)Math.Floor(resolution % frames.Length)];
            }
            else
            {
                // Check that we have fully played through the last frame before stopping
                if (resolution >= frames.Length - 1)
                {
                    // Goto and stop on last frame
                    GotoAndStop(frames.Length - 1);

                    // Dispatch animation complete
                    signals.animationComplete.Dispatch();
                }
            }
        }


        // Our signals object
        public struct SignalsObject
        {
            /// <summary>
            /// Dispatched with null args after the sprite has stopped on its last frame, so a
            /// listener can call GotoAndPlay to restart.
            /// </summary>
            public Signal animationComplete;
        }
    }
}
