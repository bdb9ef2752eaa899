/*
 * Builds and queries the looping road, an array of RaceRoadSegments each SegmentLength deep, so
 * WorldLength equals the segment count × SegmentLength. GenerateTrack makes random sine-shaped
 * hills and curves. LoadTrack reads per-segment curve and height pairs from JSON, loads a theme,
 * and adds entities built from that theme to World. World must be set before LoadTrack, and
 * CreateEntity depends on the theme that LoadTrack stores. GetSegment maps any Z, including
 * negative values or values past the end, to a segment by wrapping.
 */
using System;

namespace WELLEVIO
{
    using Microsoft.Xna.Framework;
    using Newtonsoft.Json.Linq;

    public class RaceTrack
    {
        public RaceRoadSegment[] Segments;

        public int WorldLength;

        public RaceWorld World { get; set; }

        public float RoadWidth { get; }

        public int SegmentLength { get; }

        public int TotalSegments = 200;

        JObject theme;

        public RaceTrack(int roadWidth = 384, int segmentLength = 192)
        {
            RoadWidth = roadWidth;
            SegmentLength = segmentLength;

            // With the defaults this is 200 × 192 = 38400, even though no segments exist yet; both
            // load paths recompute it.
            WorldLength = TotalSegments * segmentLength;
        }

        public void GenerateTrack(TextureRegion2D[] roadTextures, TextureRegion2D[] edgeTextures, int totalSegments = 200)
        {
            TotalSegments = totalSegments;
            WorldLength = TotalSegments * SegmentLength;
            Segments = new RaceRoadSegment[totalSegments];

            System.Random rand = new System.Random();
            // Random values between -20 and 20. g controls hill frequency and amplitude, and f
            // controls curve shape.
            float f = (float)(rand.NextDouble() * 2 - 1) * 20;
            float g = (float)(rand.NextDouble() * 2 - 1) * 20;

            for (int i = 0; i < totalSegments; ++i)
            {
                var texture = Utils.SelectRandom(roadTextures);
                var edgeTexture = Utils.SelectRandom(edgeTextures);

                RaceRoadSegment segment = CreateSegment(texture, edgeTexture,3, 2);
                segment.Index      = i;
                // Segments start fully transparent.
                segment.Alpha = 0;
                Segments[i] = segment;

                var a = (float)i / totalSegments;
                var b = (float)(i + 1) / totalSegments;
                var ap = a * MathHelper.Pi;
                var bp = b * MathHelper.Pi;
                // Multiplying by sin(ap) makes height 0 at the first point and close to 0 at the
                // last point, where ap = π. The track therefore starts and ends at ground level,
                // so the loop joins.
                segment.Point0.World.Y = (float)(System.Math.Sin(ap * g) * g * 12 * System.Math.Sin(ap));
                segment.Point0.World.Z = i * SegmentLength;

                segment.Point1.World.Y = (float)(System.Math.Sin(bp * g) * g * 12 * System.Math.Sin(bp));
                segment.Point1.World.Z = (i + 1) * SegmentLength;
                segment.Curve = Mathf.Sin(ap * f) * f * Mathf.Sin(bp * f * .5f);
            }
        }

        public virtual void LoadTrack(JObject data, TextureRegion2D[] roadTextures, TextureRegion2D[] edgeTextures, int edgeCount = 3, int edgeScale = 2)
        {
            var segments = (JArray)data["segments"];
            var entities = (JArray)data["entities"];

            theme = (JObject)Game.Instance.Assets.GetJson((string)data["theme"]);

            TotalSegments = segments.Count;
            WorldLength = TotalSegments * SegmentLength;
            Segments = new RaceRoadSegment[TotalSegments];

            // e carries each segment's end height into the next segment's start, so heights join
            // up; the first segment starts at 0.
            float e = 0;

            for (int i = 0; i < TotalSegments; ++i)
            {
                var texture = Utils.SelectRandom(roadTextures);
                var edgeTexture = Utils.SelectRandom(edgeTextures);

                JToken segment_data = segments[i];

                RaceRoadSegment segment = CreateSegment(texture, edgeTexture, edgeCount, edgeScale);
                segment.Index = i;
                segment.Alpha = 0;

                segment.Point0.World.Y = e;
                segment.Point0.World.Z = i * SegmentLength;

                // Each segment entry is read as [curve, end height].
                segment.Point1.World.Y = e = (float)segment_data[1];
                segment.Point1.World.Z = (i + 1) * SegmentLength;

                segment.Curve = (float)segment_data[0];

                Segments[i] = segment;
            }

            for (int i = 0; i < entities.Count; ++i)
            {
                JObject entity_data = (JObject)entities[i];
                RaceEntity entity = CreateEntity(entity_data);
                // Loaded entities are made non-colliding before being added to the world.
                entity.Collides = false;
                World.AddEntity(entity, new Vector3((float)entity_data["x"], (float)entity_data["y"], (float)entity_data["z"]), false);
            }
        }

        public RaceEntity CreateEntity(JObject data)
        {
            JToken scale = data["scale"];
            JObject theme_entities = (JObject)theme["entities"];
            string entityID = (string)data["id"];
            // Linear search of the theme's entities by id; the first match is used.
            foreach (var pair in theme_entities)
            {
                JToken entity = pair.Value;
                if ((string)entity["id"] == entityID)
                {
                    string image = (string)entity["image"];
                    var sprite = new Sprite(Game.Instance.Assets.GetTextureRegion(image));
                    var raceEntity = new RaceEntity { View = sprite };
                    sprite.Y = 20;
                    sprite.Scale = new Vector2((float)scale["x"], (float)scale["y"]);
                    // Anchors the sprite at its bottom centre, so it stands on its position,
                    // shifted 20 units by Y.
                    sprite.Anchor = new Vector2(.5f, 1);
                    raceEntity.AddChild(sprite);
                    return raceEntity;
                }
            }
            // An unknown id produces an entity with no View or sprite.
            return new RaceEntity { };
        }

        public RaceRoadSegment CreateSegment(TextureRegion2D texture, TextureRegion2D edgeTexture, int edgeCount = 3, int edgeScale = 2)
        {
            return new RaceRoadSegment(texture, edgeTexture, edgeCount, edgeScale);
        }

        public RaceRoadSegment GetSegment(float z)
        {
            int trackLength = WorldLength;

            // Wraps z into one track length. For example, with WorldLength 38400, z = -100 becomes
            // 38300, which gives index 199.
            while (z >= trackLength)
                z = z - trackLength;

            while (z < 0)
                z = z + trackLength;

            int index = (int)System.Math.Floor(z / SegmentLength);

            // Keeps the index inside the array when the division lands on or past the count.
            if (index > Segments.Length - 1)
                index = Segments.Length - 1;

            return Segments[index];
        }

        public virtual void Populate(){}
    }
}
