// Stand-in for the Spine runtime's skeleton instance (not on NuGet): bones with world transforms, slots showing the current skin's region attachments, and their bounds.
using System;
using System.Collections.Generic;

namespace Spine
{
    public static class MathUtils
    {
        public const float DegRad = (float)(Math.PI / 180);

        public static float CosDeg(float degrees) { return (float)Math.Cos(degrees * DegRad); }
        public static float SinDeg(float degrees) { return (float)Math.Sin(degrees * DegRad); }
    }

    public class Bone
    {
        public BoneData Data { get; private set; }
        public Bone Parent { get; private set; }
        readonly Skeleton skeleton;

        // Local pose (setup pose plus animation).
        public float x, y, rotation, scaleX, scaleY;
        // World transform: [a b; c d] plus translation.
        public float a, b, c, d, worldX, worldY;

        public Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            Data = data;
            this.skeleton = skeleton;
            Parent = parent;
            SetToSetupPose();
        }

        public void SetToSetupPose()
        {
            x = Data.x;
            y = Data.y;
            rotation = Data.rotation;
            scaleX = Data.scaleX;
            scaleY = Data.scaleY;
        }

        /// <summary>Parents must be updated first; the root takes the skeleton's scale (ScaleY -1 flips y).</summary>
        public void UpdateWorldTransform()
        {
            float cos = MathUtils.CosDeg(rotation), sin = MathUtils.SinDeg(rotation);
            // Only rotation and scale make up the local matrix; unlike the Spine runtime's bones,
            // there is no shear and no transform mode.
            float la = cos * scaleX, lb = -sin * scaleY, lc = sin * scaleX, ld = cos * scaleY;
            float pa, pb, pc, pd, px, py;
            if (Parent == null)
            {
                // The root's parent transform is only the skeleton's scale, placed at the origin;
                // unlike the Spine runtime, this stub's skeleton has no X and Y position for the
                // root to add.
                pa = skeleton.ScaleX; pb = 0; pc = 0; pd = skeleton.ScaleY; px = 0; py = 0;
            }
            else
            {
                pa = Parent.a; pb = Parent.b; pc = Parent.c; pd = Parent.d; px = Parent.worldX; py = Parent.worldY;
            }
            a = pa * la + pb * lc;
            b = pa * lb + pb * ld;
            c = pc * la + pd * lc;
            d = pc * lb + pd * ld;
            worldX = pa * x + pb * y + px;
            worldY = pc * x + pd * y + py;
        }
    }

    public class Slot
    {
        public SlotData Data { get; private set; }
        public Bone Bone { get; private set; }
        public Attachment Attachment { get; internal set; }

        public Slot(SlotData data, Bone bone)
        {
            Data = data;
            Bone = bone;
        }
    }

    public abstract class Attachment
    {
        public string Name { get; private set; }

        protected Attachment(string name)
        {
            Name = name;
        }
    }

    /// <summary>A textured quad from an atlas region, placed relative to its slot's bone.</summary>
    public class RegionAttachment : Attachment
    {
        public AtlasRegion region;
        public float x, y, rotation, width, height;

        public RegionAttachment(string name) : base(name)
        {
        }

        /// <summary>Writes the four corners (x, y pairs) in skeleton space.</summary>
        public void ComputeWorldVertices(Bone bone, float[] vertices)
        {
            // Unlike the Spine runtime's region attachment, this one has no scaleX or scaleY, so
            // width and height are used unscaled.
            float cos = MathUtils.CosDeg(rotation), sin = MathUtils.SinDeg(rotation);
            float hw = width / 2, hh = height / 2;
            float[] corners = { -hw, -hh, -hw, hh, hw, hh, hw, -hh };
            for (int i = 0; i < 8; i += 2)
            {
                float lx = x + corners[i] * cos - corners[i + 1] * sin;
                float ly = y + corners[i] * sin + corners[i + 1] * cos;
                vertices[i] = bone.a * lx + bone.b * ly + bone.worldX;
                vertices[i + 1] = bone.c * lx + bone.d * ly + bone.worldY;
            }
        }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; private set; }
        public List<Bone> Bones { get; } = new List<Bone>();
        public List<Slot> Slots { get; } = new List<Slot>();
        Skin skin;
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;

        public Skeleton(SkeletonData data)
        {
            Data = data;
            foreach (BoneData boneData in data.bones)
            {
                Bone parent = boneData.parent == null ? null : Bones[data.bones.IndexOf(boneData.parent)];
                Bones.Add(new Bone(boneData, this, parent));
            }
            foreach (SlotData slotData in data.slots)
                Slots.Add(new Slot(slotData, Bones[data.bones.IndexOf(slotData.boneData)]));
            SetSlotsToSetupPose();
        }

        public void SetSkin(string skinName)
        {
            Skin found = Data.FindSkin(skinName);
            if (found == null)
                throw new ArgumentException("Skin not found: " + skinName, "skinName");
            skin = found;
            SetSlotsToSetupPose();
        }

        /// <summary>Each slot shows its setup attachment, taken from the current skin, else the default skin.</summary>
        void SetSlotsToSetupPose()
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                string name = Slots[i].Data.attachmentName;
                Attachment attachment = null;
                if (name != null)
                {
                    if (skin != null)
                        attachment = skin.GetAttachment(i, name);
                    if (attachment == null && Data.defaultSkin != null)
                        attachment = Data.defaultSkin.GetAttachment(i, name);
                }
                Slots[i].Attachment = attachment;
            }
        }

        internal void SetBonesToSetupPose()
        {
            foreach (Bone bone in Bones)
                bone.SetToSetupPose();
        }

        /// <summary>
        /// No constraints run here, unlike the Spine runtime, which updates bones and constraints
        /// together in its update cache order.
        /// </summary>
        public void UpdateWorldTransform()
        {
            // Bones are listed parents first, so each parent is current when its children read it.
            foreach (Bone bone in Bones)
                bone.UpdateWorldTransform();
        }
    }

    /// <summary>The axis-aligned box around the skeleton's visible region attachments.</summary>
    public class SkeletonBounds
    {
        public float MinX, MinY, MaxX, MaxY;
        readonly float[] vertices = new float[8];

        /// <summary>
        /// The Spine runtime's SkeletonBounds builds its box from bounding box attachments; this
        /// stub uses the corners of every region attachment instead.
        /// </summary>
        public void Update(Skeleton skeleton, bool updateAabb)
        {
            if (!updateAabb)
                return;
            MinX = MinY = float.MaxValue;
            MaxX = MaxY = float.MinValue;
            bool any = false;
            foreach (Slot slot in skeleton.Slots)
            {
                var region = slot.Attachment as RegionAttachment;
                if (region == null)
                    continue;
                any = true;
                region.ComputeWorldVertices(slot.Bone, vertices);
                for (int i = 0; i < 8; i += 2)
                {
                    MinX = Math.Min(MinX, vertices[i]);
                    MaxX = Math.Max(MaxX, vertices[i]);
                    MinY = Math.Min(MinY, vertices[i + 1]);
                    MaxY = Math.Max(MaxY, vertices[i + 1]);
                }
            }
            if (!any)
                MinX = MinY = MaxX = MaxY = 0;
        }
    }
}
