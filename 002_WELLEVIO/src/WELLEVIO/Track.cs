/*
 * Race track that fills its segments with gameplay sections chosen from a Seed. LoadTrack must run
 * first: it builds the base track and creates the Seed from the data's "seed" value, which
 * Populate, GenerateWalls, AddTunnel and CreateWallSegment all use. Populate splits the usable
 * world length into sections of 8 to 20 segments, picks a type for each from a pool of default and
 * drawn names, and creates the matching Section. GenerateWalls lines every segment with cliff
 * walls. AddRamp places ramp pieces, and AddTunnel swaps walls for slopes and a roof. A tunnel
 * entrance only forms where the preceding segment still has walls, so walls must exist before
 * AddTunnel runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Newtonsoft.Json.Linq;

using WELLEVIO.Core;

namespace WELLEVIO
{

    public class Track : RaceTrack {

        /// <summary>
        /// Created in LoadTrack, so every member that draws from it needs LoadTrack to have run.
        /// </summary>
        private Seed seed;

        /// <summary>
        /// Holds the raw track data, which AddTunnel reads for its "theme" lookup.
        /// </summary>
        private JObject Data;

        /// <summary>
        /// Provides DefaultSections, each used once, and DrawSections, from which extra section
        /// types are drawn.
        /// </summary>
        private readonly Pool pool;

        public Track( Pool pool, int roadWidth = 384, int segmentLength = 192) : base(roadWidth, segmentLength) {
            this.pool = pool;
        }

        public override void LoadTrack(JObject data, TextureRegion2D[] roadTextures, TextureRegion2D[] edgeTextures, int edgeCount = 3, int edgeScale = 2 ) {

            // The base load runs first; the seed and data are stored afterwards.
            base.LoadTrack( data, roadTextures, edgeTextures, edgeCount, edgeScale );

            seed = new Seed((string)data["seed"]);
            
            Data = data;

        }
    
        public override void Populate() {

            var sectionLengths = new List<int>();

            // Chase and fight levels use the whole length; other modes keep the last 12600 units
            // free of sections.
            int burnLength = (Game.Instance.Common.level.Mode == "chase" || Game.Instance.Common.level.Mode == "fight") ? 0 : 12600;
            int offset = 0;

            while (true) {

                // Each section is 8 to 20 segments long, drawn with a key that follows the running
                // offset. A section that would carry the total past the usable length ends the
                // loop and is not added, so the listed lengths never sum past WorldLength -
                // burnLength. For example, with SegmentLength 192, a draw of 10 gives 1920 units.
                int dist = seed.RandomInt( offset * 0.84743f, 8, 20) * SegmentLength;
                offset += dist;

                if (offset > WorldLength- burnLength) {
                    break;
                } else {
                    sectionLengths.Add(dist);
                }

            }

            int sectionIndex = 0;
            int segmentIndex = 0;

            string lastSectionType = "";

            // The pool starts with every default section plus eight drawn ones, and entries are
            // removed as they are used.
            var sectionPool = new List<string>();

            for( int i = 0; i < pool.DefaultSections.Length; i++ ) {
                sectionPool.Add( pool.DefaultSections[i] );
            }

            for (int i = 0; i < 8; i++)
            {
                sectionPool.Add( (string)seed.SelectRandom(i, pool.DrawSections ) );
            }

            int recursionCount = 0;

            // GenerateSection calls itself once per attempt, accepted or not, until there is a
            // section for each length, so the call depth equals the number of attempts.
            GenerateSection();

            void GenerateSection() {

                recursionCount++;

                // When the pool is empty, it refills with 3 to 6 new draws keyed on the attempt
                // count and the current segment.
                if (sectionPool.Count == 0)
                {

                    int drawSectionCount = seed.RandomInt(recursionCount + segmentIndex * 0.243243f, 3, 6);

                    for (int i = 0; i < drawSectionCount; i++)
                    {
                        sectionPool.Add((string)seed.SelectRandom(recursionCount + segmentIndex + i, pool.DrawSections));
                    }

                }

                // The key includes the attempt count, so a rejected attempt retries with a
                // different pick.
                int ri = seed.RandomInt(recursionCount + segmentIndex, 0, sectionPool.Count - 1);

                // The first two sections are empty and take nothing from the pool. From the third
                // on, the drawn entry is removed even if the section is rejected below.
                string type = sectionIndex < 2 ? "empty" : sectionPool[ri];

                if( sectionIndex >= 2 )
                    sectionPool.RemoveAt(ri);

                // Lengths are whole multiples of SegmentLength, so this recovers the segment
                // count; 1920 / 192 gives 10.
                int sectionSegmentLength = Mathf.RoundToInt( sectionLengths[sectionIndex] / SegmentLength );

                Section section = null;
                Section subSection = null;

                // Each name maps to a section class. The "_wide" variants set RampScale to 0.5 and
                // the "_straight" variants set Amplitude to 0. A name not listed leaves section
                // null, which counts as a rejected attempt.
                switch ( type ) {

                    case "ramp":

                        section = new RampSection( segmentIndex, sectionSegmentLength, this.World, this, seed );

                        break;
                    case "ramp_wide":
                        
                        section = new RampSection(segmentIndex, sectionSegmentLength, World, this, seed);
                        (section as RampSection).RampScale = 0.5f;
                        
                        break;
                    case "mini_ramps":
                        
                        section = new MiniRampsSection(segmentIndex, sectionSegmentLength, this.World, this, seed);
                        
                        break;
                    case "orbs":
                        
                        section = new OrbSection( segmentIndex, sectionSegmentLength, this.World, this, seed );
                        
                        break;
                    case "orbs_straight":

                        section = new OrbSection(segmentIndex, sectionSegmentLength, World, this, seed);
                        (section as OrbSection).Amplitude = 0;
                        
                        break;
                    case "orb_barrier":
                        
                        section = new OrbBarrier(segmentIndex, sectionSegmentLength, World, this, seed);

                        break;
                    case "scattered_orbs":
                        
                        section = new ScatteredOrbsSection(segmentIndex, sectionSegmentLength, this.World, this, seed);
                        
                        break;
                    case "bridge_crystals":
                        
                        section = new BridgeCrystalSection(segmentIndex, sectionSegmentLength, this.World, this, seed);
                        
                        break;
                    case "bridge_orbs":
                        
                        section = new BridgeOrbSection(segmentIndex, sectionSegmentLength, this.World, this, seed);
                        
                        break;
                    case "bridge_orbs_wide":
                        
                        section = new BridgeOrbSection(segmentIndex, sectionSegmentLength, this.World, this, seed);
                        (section as BridgeOrbSection).RampScale = 0.5f;
                        
                        break;
                    case "bridge_wide":
                        
                        section = new BridgeSection(segmentIndex, sectionSegmentLength, World, this, seed);
                        (section as BridgeSection).RampScale = 0.5f;
                        
                        break;
                    case "bridge_obstacles":
                        
                        section = new BridgeObstacleSection(segmentIndex, sectionSegmentLength, this.World, this, seed);
                        
                        break;
                    case "bridge_amulet":

                        section = new BridgeAmuletSection(segmentIndex, sectionSegmentLength, this.World, this, seed);
                    
                        break;
                    case "crystals":
                        
                        section = new CrystalSection( segmentIndex, sectionSegmentLength, this.World, this, seed );
                        
                        break;
                    case "crystals_straight":
                        
                        section = new CrystalSection( segmentIndex, sectionSegmentLength, this.World, this, seed );
                        (section as CrystalSection).Amplitude = 0;
                        
                        break;
                    case "crystal_barrier":

                        section = new CrystalBarrier(segmentIndex, sectionSegmentLength, World, this, seed);

                        break;
                    case "boost_line":
                    
                        section = new BoostLineSection( segmentIndex, sectionSegmentLength, this.World, this, seed );
                        
                        break;
                    case "boost_pads":

                        section = new BoostSection( segmentIndex, sectionSegmentLength, this.World, this, seed );
                        
                        break;
                    case "launchers":
                    
                        section = new LauncherSection( segmentIndex, sectionSegmentLength, this.World, this, seed );
                        
                        break;
                    case "arches":

                        section = new ArchesSection(segmentIndex, sectionSegmentLength, this.World, this, seed );
                        
                        break;
                    case "obstacles":
                        
                        section = new ObstacleSection(segmentIndex, sectionSegmentLength, this.World, this, seed );
                        
                        break;
                    case "asteroids":
                        
                        section = new AsteroidSection(segmentIndex, sectionSegmentLength, this.World, this, seed );
                        
                        break;
                    case "hoops":

                        section = new HoopSection( segmentIndex, sectionSegmentLength, this.World, this, seed );

                        break;
                    case "tunnel":
                    
                        section = new TunnelSection( segmentIndex, sectionSegmentLength, this.World, this, seed );

                        break;
                    // The tunnel variants pair a TunnelSection with a second section over the same
                    // segment range.
                    case "tunnel_crystals":
                        
                        section = new TunnelSection(segmentIndex, sectionSegmentLength, this.World, this, seed );
                        subSection = new CrystalSection( segmentIndex, sectionSegmentLength, this.World, this, seed );

                        break;
                    case "tunnel_orbs":
                        section = new TunnelSection(segmentIndex, sectionSegmentLength, World, this, seed);
                        subSection = new OrbSection(segmentIndex, sectionSegmentLength, World, this, seed);

                        break;
                    case "empty":

                        section = new Section( segmentIndex, sectionSegmentLength, this.World, this, seed );

                        break;

                }

                // A section is accepted only if its own IsValid check passes for this position and
                // it differs from the previous type, except that "empty" may repeat. Only an
                // accepted section advances segmentIndex and sectionIndex, and its subsection is
                // created after the main section.
                if ( section != null && section.IsValid( sectionIndex, lastSectionType ) ) {

                    if (lastSectionType != type || type == "empty") {

                        section.Create();

                        segmentIndex += sectionSegmentLength;

                        sectionIndex++;

                        lastSectionType = type;

                        subSection?.Create();

                    }

                }

                if ( sectionIndex < sectionLengths.Count )
                    GenerateSection();
            }

        }

        /// <summary>
        /// Places one ramp piece on each segment from start up to, but not including, end, all at
        /// worldX. Each piece starts at road height plus the climb so far and, while its 1-based
        /// count is below inclineEnd, ends incline higher. For example, incline 180 with inclineEnd
        /// 3 gives pieces rising 0→180 and 180→360, and the rest stay flat at 360.
        /// </summary>
        public void AddRamp(int worldX, int start, int end, int incline = 180, int inclineEnd = 9999, float scale = 0.25f) {

            int i = 0;
            int up = 0;

            TextureRegion2D[] rampTextures = new TextureRegion2D[] {
            
                Game.Instance.Assets.GetTextureRegion("track_holoplatform_01"), Game.Instance.Assets.GetTextureRegion("track_holoplatform_01"), Game.Instance.Assets.GetTextureRegion("track_holoplatform_01"),
                Game.Instance.Assets.GetTextureRegion("track_holoplatform_01"), Game.Instance.Assets.GetTextureRegion("track_holoplatform_01"), Game.Instance.Assets.GetTextureRegion("track_holoplatform_02"),
                Game.Instance.Assets.GetTextureRegion("track_holoplatform_00")

            };

            for (int j = start; j < end; j++) {

                RaceRoadSegment segment = Segments[j];
                RampSegment ramp = new RampSegment(rampTextures, i * 0.2f, scale);
                ramp.Index = i++;
                // Every piece records its position in the ramp and the ramp's total length in
                // segments.
                ramp.RampLength = end - start;

                ramp.Point0.World.X = worldX;
                ramp.Point0.World.Y = segment.Point0.World.Y + up;
                ramp.Point0.World.Z = j * SegmentLength;

                if (i < inclineEnd) {
                    up += incline;
                }

                ramp.Point1.World.X = worldX;
                ramp.Point1.World.Y = segment.Point1.World.Y + up;
                ramp.Point1.World.Z = (j + 1) * SegmentLength;

                // Pieces are drawn at 0.8 alpha and hang off the road segment they cover.
                ramp.View.Alpha = 0.8f;

                segment.Ramp = ramp;

            }

        }

        /// <summary>
        /// Turns segments start up to end into a tunnel 800 units above the road. It clears their
        /// entities, adds side slopes and a roof, may hang theme decorations, and greys the
        /// preceding segment. Where a tunnel begins, it builds an entrance from the preceding
        /// segment's walls.
        /// </summary>
        public void AddTunnel(int start, int end) {

            float height = 800f;
            float prevWidth = RoadWidth;

            for (int i = start; i < end; i++) {

                var segment = Segments[i];
                // Width varies by seed noise times 200 around RoadWidth. Each slope runs from the
                // previous segment's width to this one's, so adjacent pieces meet.
                var width = RoadWidth + seed.Noise(i) * 200;

                segment.Entities.Clear();

                segment.slopes = new SlopeSegment[2];

                segment.slopes[0] = CreateSlopeSegment();

                segment.slopes[0].Point0.World.X = -prevWidth;
                segment.slopes[0].Point0.World.Y = segment.Point0.World.Y + height;
                segment.slopes[0].Point0.World.Z = i * SegmentLength - 0.1f;

                segment.slopes[0].Point1.World.X = -width;
                segment.slopes[0].Point1.World.Y = segment.Point1.World.Y + height;
                segment.slopes[0].Point1.World.Z = (i + 1) * SegmentLength - 0.1f;

                segment.slopes[0].Dir = -1;

                segment.slopes[1] = CreateSlopeSegment();

                segment.slopes[1].Point0.World.X = prevWidth;
                segment.slopes[1].Point0.World.Y = segment.Point0.World.Y + height;
                segment.slopes[1].Point0.World.Z = i * SegmentLength - 0.1f;

                segment.slopes[1].Point1.World.X = width;
                segment.slopes[1].Point1.World.Y = segment.Point1.World.Y + height;
                segment.slopes[1].Point1.World.Z = (i + 1) * SegmentLength - 0.1f;

                segment.slopes[1].Dir = 1;

                // Slope and roof tints alternate with segment parity, giving the tunnel bands.
                segment.slopes[0].View.Tint = i % 2 == 0 ? default(Color).FromHex("7c7c7c") : default(Color).FromHex("606060");
                segment.slopes[1].View.Tint = segment.slopes[0].View.Tint;

                segment.Roof = CreateRoofSegment();

                segment.Roof.Point0.World.X = segment.Point0.World.X;
                segment.Roof.Point0.World.Y = segment.Point0.World.Y + height;
                // The first roof piece starts 100 units earlier so it begins before the tunnel
                // mouth.
                segment.Roof.Point0.World.Z = i == start ? segment.Point0.World.Z - 100 : segment.Point0.World.Z;

                segment.Roof.Point1.World.X = segment.Point1.World.X;
                segment.Roof.Point1.World.Y = segment.Point1.World.Y + height;
                segment.Roof.Point1.World.Z = segment.Point1.World.Z;

                segment.Roof.View.Tint = i % 2 == 0 ? default(Color).FromHex("636363") : default(Color).FromHex("444444");

                string[] decorations = null;

                // Only the two listed themes get decorations; any other theme leaves decorations
                // null and skips this step.
                switch ( (string)Data["theme"] ) {
                    case "theme_crystal":
                        decorations = new string[] { "moon_crystals_01", "moon_crystals_02", "moon_crystals_03", "moon_crystals_04" };
                    break;
                    case "theme_lunar":
                        decorations = new string[] { "moon_crystal_ceiling_01", "moon_crystal_ceiling_02", "moon_crystal_ceiling_03", "moon_crystal_ceiling_04" };
                    break;
                }

                if (decorations != null) {

                    var view = new RaceEntity() {
                        View = new Sprite( Game.Instance.Assets.GetTextureRegion( (string)seed.SelectRandom(i, decorations ) ) )
                    };

                    // The decoration is anchored at its bottom centre, turned by pi so it hangs
                    // downward, and placed at half the tunnel height, offset sideways by noise
                    // times RoadWidth.
                    view.View.SetAnchor( 0.5f, 1 );

                    view.Rotation = MathHelper.Pi;

                    view.AddChild(view.View);

                    World.AddEntity(view, new Vector3( seed.Noise( i ) * RoadWidth, height * 0.5f, segment.Point0.World.Z ) );

                }

                prevWidth = width;

                var prevSegment = Segments[i - 1];

                if (prevSegment != null) {

                    prevSegment.View.Tint = default(Color).FromHex("a8a8a8");

                    for (int j = 0; j < prevSegment.leftEdges.Length; j++) {
                        prevSegment.leftEdges[j].Tint = prevSegment.View.Tint;
                    }

                    for (int j = 0; j < prevSegment.rightEdges.Length; j++) {
                        prevSegment.rightEdges[j].Tint = prevSegment.View.Tint;
                    }

                }

                // The entrance is built when the preceding segment has no slopes of its own and
                // still has walls. Its walls collapse to zero length with their ends at -0.67 and
                // 1.67 road widths (about -257 and 641 for RoadWidth 384). Its entities are
                // cleared, and a 7.5× entrance sprite stands at its start.
                if ( prevSegment != null
                     && prevSegment.slopes == null
                     && prevSegment.walls != null && prevSegment.walls.Length > 0 ) {

                    prevSegment.walls[ 0 ].Point1.World.Z = prevSegment.Point0.World.Z;
                    prevSegment.walls[ 1 ].Point1.World.Z = prevSegment.Point0.World.Z;

                    prevSegment.walls[ 0 ].Point1.World.X = -1 * RoadWidth * 0.67f;
                    prevSegment.walls[ 1 ].Point1.World.X =  1 * RoadWidth * 1.67f;

                    prevSegment.Entities.Clear();

                    var tunnel = new RaceEntity() {
                        View = new Sprite( Game.Instance.Assets.GetTextureRegion( "moon_tunnel_entrance_01" ) )
                    };

                    tunnel.View.SetAnchor( 0.5f, 1 );
                    tunnel.View.SetScale( 7.5f );

                    tunnel.AddChild( tunnel.View );

                    World.AddEntity( tunnel, new Vector3(0, 0, prevSegment.Point0.World.Z ) );

                    // A cliff strip spans from two road widths beyond the left slope to two beyond
                    // the right, at the preceding segment's start.
                    segment.TunnelEntrance = new TunnelEntranceSegment( Game.Instance.Assets.GetTextureRegion( "trackside_cliff_00" ) );

                    segment.TunnelEntrance.Point1.World.X = segment.slopes[ 0 ].Point1.World.X - RoadWidth * 2;
                    segment.TunnelEntrance.Point1.World.Y = prevSegment.Point1.World.Y + height;
                    segment.TunnelEntrance.Point1.World.Z = prevSegment.Point0.World.Z;

                    segment.TunnelEntrance.Point0.World.X = segment.slopes[ 1 ].Point1.World.X + RoadWidth * 2;
                    segment.TunnelEntrance.Point0.World.Y = prevSegment.walls[ 0 ].Point1.World.Y;
                    segment.TunnelEntrance.Point0.World.Z = prevSegment.Point0.World.Z;

                } else {

                    // Tunnel segments past the entrance lose their walls, leaving only slopes and
                    // roof.
                    segment.walls = new WallSegment[ 0 ];

                }

            }

        }

        /// <summary>
        /// Gives every non-null segment a left wall at -distance and a right wall at 2 × distance,
        /// both raised by height. Distance and height vary per segment by seed noise (× step and ×
        /// 2 × step). Each wall starts where the previous one ended, so each side forms a
        /// continuous strip. For example, with the defaults, noise of 0.5 gives a distance of 1441,
        /// putting the right wall at 2882.
        /// </summary>
        public void GenerateWalls(float distance = 1400f, float height = 2200f, float step = 82f) {

            float prevDistance = distance;
            float prevHeight = height;

            for (int i = 0; i < Segments.Length; i++) {

                var segment = Segments[i];

                if (segment != null) {

                    segment.walls = new WallSegment[2];

                    float nextDistance = distance + step * seed.Noise( i * 0.472f );
                    float nextHeight = height + step * 2f * seed.Noise( i * 0.322f );

                    segment.walls[0] = CreateWallSegment( i * 0.103f );

                    segment.walls[0].Point0.World.X = -prevDistance;
                    segment.walls[0].Point0.World.Y = segment.Point0.World.Y + prevHeight;
                    segment.walls[0].Point0.World.Z = segment.Point0.World.Z;

                    segment.walls[0].Point1.World.X = -nextDistance;
                    segment.walls[0].Point1.World.Y = segment.Point1.World.Y + nextHeight;
                    segment.walls[0].Point1.World.Z = segment.Point1.World.Z;

                    segment.walls[1] = CreateWallSegment( i * 0.234f );

                    segment.walls[1].Point0.World.X = prevDistance * 2;
                    segment.walls[1].Point0.World.Y = segment.Point0.World.Y + prevHeight;
                    segment.walls[1].Point0.World.Z = segment.Point0.World.Z;

                    segment.walls[1].Point1.World.X = nextDistance * 2;
                    segment.walls[1].Point1.World.Y = segment.Point1.World.Y + nextHeight;
                    segment.walls[1].Point1.World.Z = segment.Point1.World.Z;

                    prevDistance = nextDistance;
                    prevHeight = nextHeight;

                    // The last segment's walls end at the first segment's wall starts, so the end
                    // joins the start.
                    if ( i == Segments.Length - 1 ) {

                        var s = Segments[0];

                        if (s != null) {

                            segment.walls[0].Point1.World.X = s.walls[0].Point0.World.X;
                            segment.walls[0].Point1.World.Y = s.walls[0].Point0.World.Y;

                            segment.walls[1].Point1.World.X = s.walls[1].Point0.World.X;
                            segment.walls[1].Point1.World.Y = s.walls[1].Point0.World.Y;

                        }

                    }

                }

            }

        }

        /// <summary>
        /// Picks a tunnel wall texture with Mathf.RandomInt rather than the track seed, unlike
        /// CreateWallSegment; the roof uses the same texture set.
        /// </summary>
        public SlopeSegment CreateSlopeSegment() {
        
            return new SlopeSegment(Game.Instance.Assets.GetTextureRegion("trackside_tunnel_wall_0" + Mathf.RandomInt(0, 3)));
        
        }

        public RoofSegment CreateRoofSegment() {
        
            return new RoofSegment(Game.Instance.Assets.GetTextureRegion("trackside_tunnel_wall_0" + Mathf.RandomInt(0, 3)));
        
        }

        /// <summary>
        /// x is the key passed to seed.SelectRandom; GenerateWalls scales the segment index by a
        /// different factor for each side.
        /// </summary>
        public WallSegment CreateWallSegment(float x ) {

            string[] textures = new string[] { "trackside_cliff_00", "trackside_cliff_01", "trackside_cliff_02", "trackside_cliff_03" };

            return new WallSegment( Game.Instance.Assets.GetTextureRegion( (string)seed.SelectRandom( x, textures ) ) );
        }

    }

}
