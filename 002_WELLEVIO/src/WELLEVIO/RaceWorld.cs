/*
 * Renders a looping pseudo-3D road. Each Update clears the container's children, walks the next
 * forty track segments from the camera, and projects road points, attached scenery and entities to
 * screen coordinates. It re-adds, each with a depth, whatever lies beyond the camera depth.
 * Dynamic entities then move, entities sharing an active segment collide in pairs, and children
 * are sorted by descending depth. RaceTrack supplies the segments and lengths, RaceCamera supplies
 * position, height and projection depth, and AddEntity and RemoveEntity keep the world, segment
 * and dynamic lists in step.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame.Extended.BitmapFonts;

namespace WELLEVIO
{
    public class RaceWorld : Container
    {
        public RaceTrack Track { get; }
        public RaceCamera Camera { get; set; } = new RaceCamera();

        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Holds every registered entity. DynamicEntities is the subset that UpdateEntities moves
        /// each frame, while UpdateSegments rebuilds ActiveEntities and ActiveSegments from what
        /// lies within draw distance.
        /// </summary>
        public List<RaceEntity> Entities { get; private set; } = new List<RaceEntity>();
        public List<RaceEntity> DynamicEntities { get; private set; } = new List<RaceEntity>();
        public List<RaceEntity> ActiveEntities { get; private set; } = new List<RaceEntity>();
        /// <summary>
        /// Collects entities flagged for destruction during the segment walk; they are removed
        /// after the walk ends.
        /// </summary>
        private List<RaceEntity> GarbageEntities { get; set; } = new List<RaceEntity>();
        public List<RaceRoadSegment> ActiveSegments { get; private set; } = new List<RaceRoadSegment>();

        /// <summary>
        /// drawDistance is the number of segments projected per frame, the last fadeDistance of
        /// them fade out, and entityScaleFactor multiplies each entity's projected scale.
        /// </summary>
        private readonly int drawDistance = 40;
        private readonly int fadeDistance = 10;
        private readonly int entityScaleFactor = 480;

        public RaceWorld(int width, int height, RaceTrack track)
        {
            Width = width;
            Height = height;
            Track = track;
            // Gives the track a back-reference to this world.
            track.World = this;
        }

        /// <summary>
        /// Sorts in place by descending Depth using insertion sort and returns the same list. The
        /// strict comparison keeps children of equal depth in their order, so depths 2, 5, 5, 1
        /// become 5, 5, 2, 1.
        /// </summary>
        public List<Node> SortChildren(List<Node> children)
        {
            for (int i = 1; i < children.Count; ++i)
            {
                Node selected = children[i];
                int j = i - 1;

                while ((j >= 0 && children[j].Depth < selected.Depth))
                {
                    children[j + 1] = children[j];
                    j = j - 1;
                }

                children[j + 1] = selected;
            }
            return children;
        }

        /// <summary>
        /// Order matters here. Clearing the children means only this frame's visible pieces are
        /// re-added, and UpdateSegments projects entities at their current positions before
        /// UpdateEntities moves the dynamic ones. CollideEntities reads the ActiveSegments that
        /// UpdateSegments fills, and the sort runs last so the highest (farthest) depth comes
        /// first.
        /// </summary>
        public virtual void Update(float deltaTime)
        {
            RemoveAllChildren();
            UpdateSegments(deltaTime);
            UpdateEntities(deltaTime);
            CollideEntities(deltaTime);
            Children.Sort((a, b) => b.Depth.CompareTo(a.Depth));
        }

        public virtual void UpdateSegments(float deltaTime)
        {
            // With no segments the method returns before clearing, so ActiveEntities and
            // ActiveSegments keep their previous contents.
            if (Track.Segments.Length == 0) { return; }
            ActiveEntities.Clear();
            ActiveSegments.Clear();

            float clampHeight = Height;
            float baseSegmentPositionZ = Camera.Position.Z;
            // The player's road point lies Camera.Height * Camera.Depth ahead of the camera. The
            // road height there, interpolated across its segment, plus Camera.Height becomes the
            // camera height used for every projection, so the view follows the terrain.
            float playerCameraDistance = Camera.Height * Camera.Depth;
            RaceRoadSegment baseSegment = Track.GetSegment(baseSegmentPositionZ);
            RaceRoadSegment playerSegment = Track.GetSegment(baseSegmentPositionZ + playerCameraDistance);
            float playerSegmentY = Mathf.Lerp(playerSegment.Point0.World.Y, playerSegment.Point1.World.Y, ((baseSegmentPositionZ + playerCameraDistance) % Track.SegmentLength) / Track.SegmentLength);
            // Gives the fraction travelled through the camera's segment; with a segment length of
            // 200 and a camera Z of 1050, it is 50 / 200 = 0.25. It shifts the start of the curve
            // accumulation so that bends move smoothly within a segment.
            float segmentPercent = (baseSegmentPositionZ % Track.SegmentLength) / Track.SegmentLength;
            float segmentOffsetX = baseSegment.Curve * segmentPercent;
            float segmentOffsetYDX = -baseSegment.Curve * segmentPercent;

            for (int segmentIndex = 0; segmentIndex < drawDistance; ++segmentIndex) {
                // Indices wrap with the modulo. A wrapped segment is marked Looped and projected
                // with the camera Z reduced by WorldLength, which places it ahead; with 100
                // segments and the camera on segment 95, step 10 reads segment 5, which is looped.
                RaceRoadSegment currentSegment = Track.Segments[(baseSegment.Index + segmentIndex) % Track.TotalSegments];
                currentSegment.Looped = currentSegment.Index < baseSegment.Index;
                ActiveSegments.Add(currentSegment);
                ProjectSegment(currentSegment.Point0, Camera.Position.X - segmentOffsetX, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                ProjectSegment(currentSegment.Point1, Camera.Position.X - segmentOffsetX - segmentOffsetYDX, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                int fadeStart = drawDistance - fadeDistance;
                // Alpha stays 1 up to step 31 and then falls linearly. With fadeStart at 30, step
                // 36 gives 1 - (35 - 30) / 10 = 0.5, and the last step, 39, gives 0.2.
                currentSegment.Alpha = (float)Math.Max(0.0, Math.Min(1.0, 1.0 - (((segmentIndex - 1) - fadeStart) / (double)(drawDistance - fadeStart))));
                currentSegment.Depth = segmentIndex;

                // clampHeight is the highest screen row the road has reached so far. A road piece
                // is added only if its far edge is above both its near edge and that row, so road
                // behind a crest is skipped.
                if (currentSegment.Point0.Camera.Z > Camera.Depth &&
                    currentSegment.Point1.Screen.Y < currentSegment.Point0.Screen.Y &&
                    currentSegment.Point1.Screen.Y < clampHeight)
                {
                    clampHeight = currentSegment.Point1.Screen.Y;
                    currentSegment.Update();
                    AddChild(currentSegment);
                }

                // Walls, tunnel entrances and slopes take the segment's alpha and a depth of step
                // - 1 plus segmentPercent, which is smaller than the road's depth at that step.
                // Each is added only when its near point lies beyond the camera depth.
                if (currentSegment.walls != null)
                {
                    for (int k = 0; k < currentSegment.walls.Length; ++k)
                    {
                        WallSegment wallSegment = currentSegment.walls[k];
                        ProjectSegment(wallSegment.Point0, Camera.Position.X - segmentOffsetX - wallSegment.Point0.World.X, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                        ProjectSegment(wallSegment.Point1, Camera.Position.X - segmentOffsetX - segmentOffsetYDX - wallSegment.Point1.World.X, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                        wallSegment.Alpha = currentSegment.Alpha;
                        wallSegment.Depth = (segmentIndex - 1) + segmentPercent;

                        if (wallSegment.Point0.Camera.Z > Camera.Depth)
                        {
                            wallSegment.Update(currentSegment, k);
                            AddChild(wallSegment);
                        }
                    }
                }

                if (currentSegment.TunnelEntrance != null)
                {
                    TunnelEntranceSegment tunnelSegment = currentSegment.TunnelEntrance;
                    ProjectSegment(tunnelSegment.Point0, Camera.Position.X - segmentOffsetX - tunnelSegment.Point0.World.X, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                    ProjectSegment(tunnelSegment.Point1, Camera.Position.X - segmentOffsetX - segmentOffsetYDX - tunnelSegment.Point1.World.X, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                    tunnelSegment.Alpha = currentSegment.Alpha;
                    tunnelSegment.Depth = (segmentIndex - 1) + segmentPercent;

                    if (tunnelSegment.Point0.Camera.Z > Camera.Depth)
                    {
                        tunnelSegment.Update(currentSegment);
                        AddChild(tunnelSegment);
                    }
                }

                if (currentSegment.slopes != null)
                {
                    for (int k = 0; k < currentSegment.slopes.Length; ++k)
                    {
                        SlopeSegment slopeSegment = currentSegment.slopes[k];
                        ProjectSegment(slopeSegment.Point0, Camera.Position.X - segmentOffsetX - slopeSegment.Point0.World.X, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                        ProjectSegment(slopeSegment.Point1, Camera.Position.X - segmentOffsetX - segmentOffsetYDX - slopeSegment.Point1.World.X, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                        slopeSegment.Alpha = currentSegment.Alpha;
                        slopeSegment.Depth = (segmentIndex - 1) + segmentPercent;

                        if (slopeSegment.Point0.Camera.Z > Camera.Depth)
                        {
                            slopeSegment.Update(currentSegment);
                            AddChild(slopeSegment);
                        }
                    }
                }

                // Roofs use a depth of step - 0.1 plus segmentPercent. Ramps and boost pads use
                // step - 0.1 and also advance their own animation on every frame they are added.
                if (currentSegment.Roof != null)
                {
                    ProjectSegment(currentSegment.Roof.Point0, Camera.Position.X - segmentOffsetX, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                    ProjectSegment(currentSegment.Roof.Point1, Camera.Position.X - segmentOffsetX - segmentOffsetYDX, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                    currentSegment.Roof.Alpha = currentSegment.Alpha;
                    currentSegment.Roof.Depth = (segmentIndex - (0.1f)) + segmentPercent;

                    if (currentSegment.Roof.Point0.Camera.Z > Camera.Depth)
                    {
                        currentSegment.Roof.Update();
                        AddChild(currentSegment.Roof);
                    }
                }

                if (currentSegment.Ramp != null)
                {
                    ProjectSegment(currentSegment.Ramp.Point0, Camera.Position.X - segmentOffsetX, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                    ProjectSegment(currentSegment.Ramp.Point1, Camera.Position.X - segmentOffsetX - segmentOffsetYDX, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                    currentSegment.Ramp.Alpha = currentSegment.Alpha;
                    currentSegment.Ramp.Depth = (segmentIndex - 0.1f);

                    if (currentSegment.Ramp.Point0.Camera.Z > Camera.Depth)
                    {
                        currentSegment.Ramp.Update();
                        currentSegment.Ramp.UpdateAnimation(deltaTime);
                        AddChild(currentSegment.Ramp);
                    }
                }

                if (currentSegment.boostSegment != null)
                {
                    ProjectSegment(currentSegment.boostSegment.Point0, Camera.Position.X - segmentOffsetX, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                    ProjectSegment(currentSegment.boostSegment.Point1, Camera.Position.X - segmentOffsetX - segmentOffsetYDX, playerSegmentY + Camera.Height, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, Track.RoadWidth);
                    currentSegment.boostSegment.Alpha = currentSegment.Alpha;
                    currentSegment.boostSegment.Depth = (segmentIndex - 0.1f);

                    if (currentSegment.boostSegment.Point0.Camera.Z > Camera.Depth)
                    {
                        currentSegment.boostSegment.Update();
                        currentSegment.boostSegment.UpdateAnimation(deltaTime);
                        AddChild(currentSegment.boostSegment);
                    }
                }

                for (int k = 0; k < currentSegment.Entities.Count; ++k)
                {
                    RaceEntity entity = currentSegment.Entities[k];


                    // Entities flagged for destruction are skipped and collected here, then
                    // removed from the world once all segments are done.
                    if (entity.DestroyNextFrame)
                    {
                        GarbageEntities.Add(entity);
                        continue;
                    }

                    // The curve and mean height of the entity's own segment are what the Update
                    // call for static entities below receives.
                    float slopeAngle = entity.CurrentSegment.Curve;
                    float slopeOffset = ((entity.CurrentSegment.Point0.World.Y + entity.CurrentSegment.Point1.World.Y) * 0.5f);
                    // An entity is placed only when its LocalZ, measured from the camera Z
                    // (adjusted for looping), is past the camera depth.
                    if (entity.LocalZ - (baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0)) > Camera.Depth)
                    {
                        entity.Alpha = entity.Fadable ? currentSegment.Alpha : 1;
                        float entityPercent = (entity.WorldPosition.Z % Track.SegmentLength) / Track.SegmentLength;
                        // Interpolating the lateral offset, and the height difference from the
                        // player's road, across the entity's fraction of its segment keeps the
                        // entity on the curved, sloped surface.
                        float entityOffsetX = Mathf.Lerp(segmentOffsetX, segmentOffsetX + segmentOffsetYDX, entityPercent);
                        float entityOffsetY = Mathf.Lerp(playerSegmentY - entity.CurrentSegment.Point0.World.Y, playerSegmentY - entity.CurrentSegment.Point1.World.Y, entityPercent);
                        ProjectEntity(entity, Camera.Position.X - entityOffsetX, entityOffsetY + Camera.Height - entity.WorldPosition.Y, baseSegmentPositionZ - (currentSegment.Looped ? Track.WorldLength : 0), Width, Height, Camera.Depth, entityScaleFactor);

                        // The previous depth is saved in LastSortDepth before the new one, step -
                        // 1 plus the entity's fraction, replaces it.
                        entity.LastSortDepth = entity.Depth;
                        entity.Depth = (segmentIndex - 1) + entityPercent;
                        AddChild(entity);

                        ActiveEntities.Add(entity);
                        // Static entities are updated here only while visible; dynamic ones are
                        // updated every frame in UpdateEntities instead.
                        if (!entity.Dynamic) { entity.Update(slopeAngle, slopeOffset, deltaTime); }
                    }
                }
                // The offset grows by the running delta, and the delta grows by each segment's
                // curve. With the camera at a segment start and a constant curve c, the near edges
                // of segments 0 to 4 are offset by 0, 0, c, 3c and 6c, which bends the road
                // progressively.
                segmentOffsetX += segmentOffsetYDX;
                segmentOffsetYDX += currentSegment.Curve;
            }
            // Removal waits until the walk ends because RemoveEntity takes entities out of their
            // segment's Entities list, which the inner loop indexes.
            for (int g = 0; g < GarbageEntities.Count; ++g) { RemoveEntity(GarbageEntities[g]); }
            GarbageEntities.Clear();
        }

        /// <summary>
        /// Runs for every dynamic entity regardless of distance, passing the curve and mean height
        /// of its current segment, then calls UpdateSegment after the move.
        /// </summary>
        public void UpdateEntities(float deltaTime)
        {
            for (int i = 0; i < DynamicEntities.Count; ++i)
            {
                RaceEntity entity = DynamicEntities[i];
                float slopeAngle = entity.CurrentSegment.Curve;
                float slopeOffset = ((entity.CurrentSegment.Point0.World.Y + entity.CurrentSegment.Point1.World.Y) * 0.5f);
                entity.Update(slopeAngle, slopeOffset, deltaTime);
                entity.UpdateSegment();
            }
        }

        /// <summary>
        /// Only entities in the same active segment are tested. Each unordered pair is visited once
        /// and both sides get CollideWith, so four collidables give 6 pairs and 12 calls.
        /// </summary>
        public void CollideEntities(float deltaTime)
        {
            for (int i = 0; i < ActiveSegments.Count; ++i)
            {
                RaceRoadSegment segment = ActiveSegments[i];
                for (int j = 0; j < segment.Collidables.Count; ++j)
                {
                    RaceEntity entityA = segment.Collidables[j];
                    for (int k = j + 1; k < segment.Collidables.Count; ++k)
                    {
                        RaceEntity entityB = segment.Collidables[k];
                        entityA.CollideWith(entityB);
                        entityB.CollideWith(entityA);
                    }
                }
            }
        }

        /// <summary>
        /// A duplicate returns null and changes nothing. Alpha starts at 0 until UpdateSegments
        /// projects the entity, UpdateSegment runs before the entity joins the lists, and
        /// Initiliaze runs last, after registration.
        /// </summary>
        public RaceEntity AddEntity(RaceEntity entity, Vector3 position = new Vector3(), bool dynamic = false)
        {
            if (Entities.Contains(entity)) { return null; }
            entity.WorldPosition.X = position.X;
            entity.WorldPosition.Y = position.Y;
            entity.WorldPosition.Z = position.Z;
            entity.Dynamic = dynamic;
            entity.World = this;
            entity.Alpha = 0;
            entity.UpdateSegment();
            Entities.Add(entity);
            if (dynamic) { DynamicEntities.Add(entity); }
            entity.Initiliaze();
            return entity;
        }

        /// <summary>
        /// Entities not in the world are ignored. A known one is removed from the world, from its
        /// current segment's entity and collidable lists, from the dynamic list and from its
        /// parent's children.
        /// </summary>
        public void RemoveEntity(RaceEntity entity)
        {
            if (Entities.Contains(entity))
            {
                Entities.Remove(entity);
                if (entity.CurrentSegment.Entities.Contains(entity)) { entity.CurrentSegment.Entities.Remove(entity); }
                if (entity.CurrentSegment.Collidables.Contains(entity)) { entity.CurrentSegment.Collidables.Remove(entity); }
                if (DynamicEntities.Contains(entity)) { DynamicEntities.Remove(entity); }
                if (entity.parent != null) { entity.parent.RemoveChild(entity); }
            }
        }

        /// <summary>
        /// Applies perspective projection with scale = cameraDepth / camera Z, centring X on half
        /// the width and flipping Y. With width 800, depth 0.84, camera Z 840 and camera X 200, the
        /// scale is 0.001 and the screen X is 400 + 80 = 480, and a road width of 2000 gives a
        /// Screen.Z of 800.
        /// </summary>
        private static void ProjectSegment(RacePoint point, float cameraX, float cameraY, float cameraZ, int width, int height, float cameraDepth, float roadWidth)
        {
            point.Camera.X = point.World.X - cameraX;
            point.Camera.Y = point.World.Y - cameraY;
            point.Camera.Z = point.World.Z - cameraZ;
            point.ScreenScale = cameraDepth / point.Camera.Z;
            point.Screen.X = Mathf.Round((width * 0.5f) + (point.ScreenScale * point.Camera.X * width * 0.5f));
            point.Screen.Y = Mathf.Round((height * 0.5f) - (point.ScreenScale * point.Camera.Y * height * 0.5f));
            point.Screen.Z = Mathf.Round(point.ScreenScale * roadWidth * width * 0.5f);
        }

        /// <summary>
        /// Uses the same projection but takes depth from LocalZ, rounds the position to whole
        /// pixels and multiplies the scale by scaleFactor. UpdateSegments passes 480, so a scale of
        /// 0.001 gives 0.48.
        /// </summary>
        private static void ProjectEntity(RaceEntity entity, float cameraX, float cameraY, float cameraZ, int width, int height, float cameraDepth, float scaleFactor = 1)
        {
            float x = entity.WorldPosition.X - cameraX;
            float y = entity.WorldPosition.Y - cameraY;
            float z = entity.LocalZ - cameraZ;
            float scale = cameraDepth / z;
            entity.X = Mathf.RoundToInt((width * 0.5f) + (scale * x * width * 0.5f));
            entity.Y = Mathf.RoundToInt((height * 0.5f) - (scale * y * height * 0.5f));
            entity.Scale = new Vector2(scale * scaleFactor, scale * scaleFactor);
        }
    }
}
