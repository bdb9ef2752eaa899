/*
 * Turns a parsed particle JSON object into emitter settings. Each animated property becomes a
 * PropertyNode: a constant fallback when its key is absent, a stepped or smooth value list when it
 * holds "list", otherwise a start/end pair. Two-number settings are read through Pair, and most
 * scalars get defaults, but frequency has none.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;

namespace WELLEVIO.Particles
{
	/// <summary>
	/// Emitter settings read from a particle configuration file (Content/particles/*.json).
	/// Times are in seconds, angles in degrees; alpha, scale, speed and color are either
	/// {"start", "end"} or {"list": [{"value", "time"}], "isStepped"} over a particle's life.
	/// </summary>
	public class EmitterConfig
	{
		public PropertyNode<float> alpha;
		public PropertyNode<float> scale;
		public PropertyNode<float> speed;
		public PropertyNode<Color> color;
		public Vector2 acceleration;
		public Vector2 startRotation;	// min, max
		public Vector2 rotationSpeed;	// min, max
		public Vector2 lifetime;		// min, max
		public bool additive;
		public float frequency;
		public float emitterLifetime;	// <= 0: emits until told to stop
		public int maxParticles;
		public int particlesPerWave;
		public Vector2 pos;
		public bool addAtBack;
		public bool emit;
		public string spawnType;		// "point", "rect" or "circle"
		public Vector3 spawnCircle;		// x, y, radius

		public EmitterConfig( JToken json )
		{
			// When the key is absent, alpha and scale stay at a constant 1 and speed stays at 0.
			alpha = FloatList( json["alpha"], 1 );
			scale = FloatList( json["scale"], 1 );
			speed = FloatList( json["speed"], 0 );
			// Colour values are hex strings. List entries are converted here, a start/end pair is
			// passed on as strings, and no colour at all gives constant white.
			JToken c = json["color"];
			if ( c == null )
				color = new PropertyNode<Color>( Color.White, 0 );
			else if ( c["list"] != null )
				color = PropertyNode<Color>.CreateList( new ValueList<Color> {
					List = c["list"].Select( s => new ValueStep<Color> { Value = ParticleUtils.HexToRGB( (string)s["value"] ), Time = (float)s["time"] } ).ToArray(),
					IsStepped = (bool?)c["isStepped"] ?? false } );
			else
				color = PropertyNode<Color>.CreateList( new BasicTweenable<string> { start = (string)c["start"], end = (string)c["end"] } );

			acceleration = Pair( json["acceleration"], "x", "y" );
			startRotation = Pair( json["startRotation"], "min", "max" );
			rotationSpeed = Pair( json["rotationSpeed"], "min", "max" );
			lifetime = Pair( json["lifetime"], "min", "max" );
			// Any other blendMode, or none, leaves additive false.
			additive = (string)json["blendMode"] == "add";
			frequency = (float)json["frequency"];
			emitterLifetime = (float?)json["emitterLifetime"] ?? -1;
			maxParticles = (int?)json["maxParticles"] ?? 1000;
			particlesPerWave = (int?)json["particlesPerWave"] ?? 1;
			pos = Pair( json["pos"], "x", "y" );
			emit = (bool?)json["emit"] ?? true;
			spawnType = (string)json["spawnType"] ?? "point";
			// Without spawnCircle, the field keeps its zero default.
			JToken circle = json["spawnCircle"];
			if ( circle != null )
				spawnCircle = new Vector3( (float)circle["x"], (float)circle["y"], (float)circle["r"] );
		}

		/// <summary>
		/// A list's isStepped defaults to false; without a list, both start and end are read.
		/// </summary>
		static PropertyNode<float> FloatList( JToken t, float fallback )
		{
			if ( t == null )
				return new PropertyNode<float>( fallback, 0 );
			if ( t["list"] != null )
				return PropertyNode<float>.CreateList( new ValueList<float> {
					List = t["list"].Select( s => new ValueStep<float> { Value = (float)s["value"], Time = (float)s["time"] } ).ToArray(),
					IsStepped = (bool?)t["isStepped"] ?? false } );
			return PropertyNode<float>.CreateList( new BasicTweenable<float> { start = (float)t["start"], end = (float)t["end"] } );
		}

		/// <summary>
		/// For example, {"min": 1, "max": 3} read with "min" and "max" gives (1, 3); an absent
		/// token gives zero.
		/// </summary>
		static Vector2 Pair( JToken t, string a, string b )
		{
			return t == null ? Vector2.Zero : new Vector2( (float)t[a], (float)t[b] );
		}
	}
}
