using WELLEVIO.Rendering;
using Spine;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public struct SpineData
    {
        public SkeletonData SkeletonData;
        public Effect SpineEffect;

        public SpineData(SkeletonData skeletonData, Effect spineEffect)
        {
            this.SkeletonData = skeletonData;
            this.SpineEffect = spineEffect;
        }
    }

    public class Spine : Drawable
    {
        public Effect Shader { get; set; }

        // Access to core components
        public SkeletonData SkeletonData {get; protected set;}
        public Skeleton Skeleton { get; protected set; }
        public AnimationState State { get; protected set; }
        public AnimationStateData StateData { get; protected set; }

        SkeletonBounds bounds = new SkeletonBounds();

        public Spine(SkeletonData skeletonData, Effect effect)
        {
            // Assign components
            this.SkeletonData = skeletonData;
            // Cloned so parameters set on Shader affect only this instance, not the effect passed
            // in.
            var spineEffect = effect.Clone();
            this.Shader = spineEffect;

            // Setup our skeleton
            this.Skeleton = new Skeleton(skeletonData);

            // Setup our animation data
            this.StateData = new AnimationStateData(Skeleton.Data);

            // Setup animation tracks
            this.State = new AnimationState(StateData);

            // Invert y axis to nicely scale with our rendering space
            Skeleton.ScaleY = -1;
            // Y is flipped to match the rendering space. The world transform is computed once so
            // bones have positions before the first Update.
            Skeleton.UpdateWorldTransform();
        }

        public Spine(SpineData data)
        {
            // Setup our skeleton
            this.SkeletonData = data.SkeletonData;
            this.Skeleton = new Skeleton(data.SkeletonData);
            var spineEffect = data.SpineEffect.Clone();
            this.Shader = spineEffect;

            // Setup our animation data
            this.StateData = new AnimationStateData(Skeleton.Data);

            // Setup animation tracks
            this.State = new AnimationState(StateData);

            // Invert y axis to nicely scale with our rendering space
            Skeleton.ScaleY = -1;
            Skeleton.UpdateWorldTransform();
        }

        public void Update(float deltaTime)
        {
            // While hidden, State isn't updated, so animation time pauses and resumes where it
            // left. The order is: advance time, pose the skeleton, compute world transforms, then
            // refresh bounds from them.
            if (!Visible)
                return;

            // Update our state
            State.Update(deltaTime);

            // Apply state to skeleton
            State.Apply(Skeleton);

            // Update world position per frame
            Skeleton.UpdateWorldTransform();

            // Update bounds
            bounds.Update(Skeleton, true);
        }

        public override void Draw(Renderer renderer)
        {
            renderer.Render(this);
        }
    }
}
