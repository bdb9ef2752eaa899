using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELLEVIO.Particles
{
	/// <summary>
	/// Spawns particles as sprites into a parent container and moves them over their life.
	/// The owner calls Update every frame (seconds) and places it with UpdateOwnerPos.
	/// </summary>
	public class Emitter
	{
		class Particle : Sprite
		{
			public float age, life, spin;
			public Vector2 direction, velocity;
			public Particle( TextureRegion2D region ) : base( region ) { }
		}

		/// <summary>
		/// Area particles spawn in when the config's spawnType is "rect", relative to the owner position.
		/// </summary>
		public Rectangle spawnRect;

		Container parent;
		TextureRegion2D[] textures;
		EmitterConfig config;
		List<Particle> particles = new List<Particle>();
		Stack<Particle> pool = new Stack<Particle>();
		Vector2 ownerPos;
		bool emit;
		float emitTime, spawnTimer;
		bool playOnce, destroyed;
		Action onDone;

		public Emitter( Container parent, TextureRegion2D[] textures, EmitterConfig config )
		{
			this.parent = parent;
			this.textures = textures;
			this.config = config;
			emit = config.emit;
		}

		/// <summary>
		/// Whether new particles spawn; turning it on restarts the emitter's lifetime.
		/// </summary>
		public bool Emit
		{
			get { return emit; }
			set
			{
				if ( value && !emit )
				{
					emitTime = 0;
					spawnTimer = 0;
				}
				emit = value;
			}
		}

		public void UpdateOwnerPos( float x, float y )
		{
			ownerPos = new Vector2( x, y );
		}

		/// <summary>
		/// Emits for the config's emitterLifetime (one wave if it has none), then removes itself
		/// once the last particle dies and calls back.
		/// </summary>
		public void PlayOnceAndDestroy( Action callback = null )
		{
			playOnce = true;
			onDone = callback;
			emit = false;
			Emit = true;
		}

		public void Update( float dt )
		{
			if ( destroyed )
				return;

			for ( int i = particles.Count - 1; i >= 0; i-- )
			{
				Particle p = particles[i];
				if ( !Advance( p, dt ) )
				{
					particles.RemoveAt( i );
					parent.RemoveChild( p );
					pool.Push( p );
				}
			}

			if ( emit )
			{
				float end = config.emitterLifetime > 0 ? config.emitterLifetime : playOnce ? 0 : float.MaxValue;
				spawnTimer -= dt;
				while ( spawnTimer <= 0 )
				{
					// A wave due part-way through this step starts already aged by the rest of it.
					float waveAge = -spawnTimer;
					if ( emitTime + dt - waveAge > end )
						break;
					for ( int i = 0; i < config.particlesPerWave; i++ )
						Spawn( waveAge );
					spawnTimer += config.frequency;
				}
				emitTime += dt;
				if ( emitTime >= end )
					emit = false;
			}

			if ( playOnce && !emit && particles.Count == 0 )
			{
				Destroy();
				if ( onDone != null )
					onDone();
			}
		}

		public void Destroy()
		{
			foreach ( Particle p in particles )
				parent.RemoveChild( p );
			particles.Clear();
			pool.Clear();
			emit = false;
			destroyed = true;
		}

		void Spawn( float age )
		{
			if ( particles.Count >= config.maxParticles )
				return;
			float life = Range( config.lifetime );
			if ( age >= life )
				return;

			TextureRegion2D region = Utils.SelectRandom( textures );
			Particle p;
			if ( pool.Count > 0 )
			{
				p = pool.Pop();
				p.TextureRegion = region;
			}
			else
			{
				p = new Particle( region );
				p.SetAnchor( 0.5f );
				if ( config.additive )
					p.Material.blendState = BlendState.Additive;
			}

			Vector2 position = ownerPos + config.pos;
			if ( config.spawnType == "rect" )
			{
				position.X += spawnRect.X + Mathf.Random() * spawnRect.Width;
				position.Y += spawnRect.Y + Mathf.Random() * spawnRect.Height;
			}
			else if ( config.spawnType == "circle" )
			{
				float a = Mathf.Random( 0, Mathf.PI * 2 );
				float d = config.spawnCircle.Z * Mathf.Sqrt( Mathf.Random() );
				position.X += config.spawnCircle.X + (float)Math.Cos( a ) * d;
				position.Y += config.spawnCircle.Y + (float)Math.Sin( a ) * d;
			}
			p.Position = position;

			float angle = MathHelper.ToRadians( Range( config.startRotation ) );
			p.Rotation = angle;
			p.direction = new Vector2( (float)Math.Cos( angle ), (float)Math.Sin( angle ) );
			p.velocity = p.direction * config.speed.value;
			p.spin = MathHelper.ToRadians( Range( config.rotationSpeed ) );
			p.age = 0;
			p.life = life;

			Advance( p, age );
			particles.Add( p );
			if ( config.addAtBack )
				parent.AddChildAt( p, 0 );
			else
				parent.AddChild( p );
		}

		/// <summary>
		/// Ages a particle by dt and applies its config at the new age; false once its life is over.
		/// </summary>
		bool Advance( Particle p, float dt )
		{
			p.age += dt;
			if ( p.age >= p.life )
				return false;
			float t = p.age / p.life;

			if ( config.acceleration != Vector2.Zero )
				p.velocity += config.acceleration * dt;
			else
				p.velocity = p.direction * Value( config.speed, t );
			p.Position += p.velocity * dt;
			p.Rotation += p.spin * dt;
			p.Alpha = Value( config.alpha, t );
			p.SetScale( Value( config.scale, t ) );
			p.Tint = Value( config.color, t );
			return true;
		}

		static float Range( Vector2 minMax )
		{
			return Mathf.Random( minMax.X, minMax.Y );
		}

		static float Value( PropertyNode<float> head, float t )
		{
			PropertyNode<float> n = Find( head, t );
			if ( n.next == null || head.isStepped )
				return n.value;
			return MathHelper.Lerp( n.value, n.next.value, (t - n.time) / (n.next.time - n.time) );
		}

		static Color Value( PropertyNode<Color> head, float t )
		{
			PropertyNode<Color> n = Find( head, t );
			if ( n.next == null || head.isStepped )
				return n.value;
			return Color.Lerp( n.value, n.next.value, (t - n.time) / (n.next.time - n.time) );
		}

		/// <summary>
		/// The last node whose time is not after t.
		/// </summary>
		static PropertyNode<V> Find<V>( PropertyNode<V> head, float t )
		{
			while ( head.next != null && head.next.time <= t )
				head = head.next;
			return head;
		}
	}
}
