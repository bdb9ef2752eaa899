using System;
using System.IO;
using WELLEVIO.Particles;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using MonoGame.Extended.BitmapFonts;
using Microsoft.Xna.Framework.Content;
using Newtonsoft.Json.Linq;
using Spine;
using System.Collections.Generic;

using Slot = Spine.Slot;
using Attachment = Spine.Attachment;
using AttachmentLoader = Spine.AttachmentLoader;
using Bone = Spine.Bone;
using MathUtils = Spine.MathUtils;
using RegionAttachment = Spine.RegionAttachment;
using AnimationState = Spine.AnimationState;
using AnimationStateData = Spine.AnimationStateData;

namespace WELLEVIO.Core
{
	/// <summary>
	/// Loads assets through a ContentManager. JSON, Spine data and sound effects are kept in
	/// dictionaries here, while textures and atlases go to TextureAtlas.TextureCache. Fonts and
	/// songs are not stored; a later Load call gets them back from the ContentManager's own cache.
	/// </summary>
	public class AssetManager
	{
		/// <summary>
		/// Default effect gets assigned to all Projective Sprites
		/// </summary>
		public Effect ProjectionEffect { get; protected set; }

		public ContentManager Content { get; protected set; }
		public GraphicsDevice GraphicsDevice { get; protected set; }

		protected IDictionary<string, JToken> jsonData = new Dictionary<string, JToken>();
		protected IDictionary<string, SpineData> spineData = new Dictionary<string, SpineData>();
		protected IDictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();

		protected Effect spineEffect;

		public AssetManager( ContentManager content, GraphicsDevice graphicsDevice )
		{
			Content = content;
			GraphicsDevice = graphicsDevice;
			// Both effects are loaded at construction, so the content folder must hold them or the
			// constructor throws.
			ProjectionEffect = Content.Load<Effect>("effects/ProjectiveSpriteEffect");
			spineEffect = Content.Load<Effect>("effects/SpineEffect");
		}

		#region "Loading Assets"
			
		/// <summary>
		/// Loads/Registers an atlas from the given filepath
		/// </summary>
		/// <returns>The <see cref="TextureAtlas"/>.</returns>
		/// <param name="assetName">Filepath.</param>
		/// <param name="atlas". Outputs data containing all the easy-to-access texture assets></param>
		public TextureAtlas Load( string assetName, out TextureAtlas atlas )
		{
			atlas = Content.Load<TextureAtlas>( assetName );
			TextureAtlas.TextureCache.Add( atlas );
			return atlas;
		}

		/// <summary>
		/// Loads/Registers an atlas from the given filepath
		/// </summary>
		/// <returns>The <see cref="TextureAtlas"/>.</returns>
		/// <param name="assetName">Filepath.</param>
		/// <param name="atlas". Outputs data containing all the easy-to-access texture assets></param>
		public TextureAtlas Load( string assetName, out TextureAtlas atlas, ContentManager content)
		{
			atlas = content.Load<TextureAtlas>( assetName );
			TextureAtlas.TextureCache.Add( atlas );
			return atlas;
		}

		/// <summary>
		/// Load the given file path
		/// </summary>
		/// <param name="uri">Uri.</param>
		/// <param name="texture">Texture.</param>
		public Texture2D Load( string uri, out Texture2D texture )
		{
			// The cache key is the last path segment, so "textures/ui/button" is stored as
			// "button". Files with the same name in different folders share that key.
			string[] tokens = uri.Split('/');
			string filename = tokens[tokens.Length-1];

			texture = Content.Load<Texture2D>( uri );
			TextureAtlas.TextureCache.Add( filename, new TextureRegion2D( texture ) );
			return texture;
		}

		/// <summary>
		/// Load the Json data at the specified uri
		/// </summary>
		/// <param name="uri">Uri.</param>
		/// <param name="data">Data.</param>
		public JToken Load( string uri, out JToken data )
		{
			string[] tokens = uri.Split('/');
			string filename = tokens[tokens.Length-1];

			data = Content.Load<JToken>( uri );
			// Dictionary.Add throws ArgumentException on a duplicate key, so the same file name
			// cannot be loaded twice.
			jsonData.Add( filename, data );
			return data;
		}


		/// <summary>
		/// Loads the spine data and apply the relevant readers
		/// </summary>
		/// <param name="uri">Uri.</param>
		/// <param name="spineData">Spine data.</param>
		public SpineData Load( string uri, out SpineData spineData )
		{
			string[] tokens = uri.Split('/');
			string filename = tokens[tokens.Length-1];

			// Each skeleton gets its own copy of the effect, so setting parameters on one does not
			// change the others.
			Effect effect = spineEffect.Clone();
			// Spine reads the files straight from disk rather than through ContentManager. For
			// "spine/hero" it expects "Content/spine/hero.atlas" and "Content/spine/hero.json".
			Atlas atlas = new Atlas(Path.Combine("Content", uri) + ".atlas", new XnaTextureLoader(GraphicsDevice));
			SkeletonJson json = new SkeletonJson(atlas);
			SkeletonData data = json.ReadSkeletonData(Path.Combine("Content", uri) + ".json");

			spineData = new SpineData(data, effect);
			this.spineData.Add (filename, spineData);
			return spineData;
		}


		/// <summary>
		/// Same as the path-keyed Load, but stored under the caller's key, so different paths can't
		/// collide.
		/// </summary>
		public void Load( string key, string uri, out SpineData spineData )
		{
			Effect effect = spineEffect.Clone();
			Atlas atlas = new Atlas(Path.Combine("Content", uri) + ".atlas", new XnaTextureLoader(GraphicsDevice));
			SkeletonJson json = new SkeletonJson(atlas);
			SkeletonData data = json.ReadSkeletonData(Path.Combine("Content", uri) + ".json");

			spineData = new SpineData(data, effect);
			this.spineData.Add (key, spineData);
		}

		/// <summary>
		/// Load a SpriteFont from the specified URI and output the font
		/// </summary>
		/// <param name="uri">Uri.</param>
		/// <param name="font">Font.</param>
		public SpriteFont Load( string uri, out SpriteFont font )
		{
			font = Content.Load<SpriteFont> (uri);
			return font;
		}


		/// <summary>
		/// Load a  BitmapFont from the specified URI and output the font
		/// </summary>
		/// <param name="uri">Uri.</param>
		/// <param name="font">Font.</param>
		public BitmapFont Load( string uri, out BitmapFont font )
		{
			font = Content.Load<BitmapFont> (uri);
			return font;
		}


		/// <summary>
		/// Load a song from the specified URI and output the song
		/// </summary>
		/// <param name="uri">Uri.</param>
		/// <param name="music">Music.</param>
		public Song Load( string uri, out Song music )
		{
			music = Content.Load<Song>( uri );
			return music;
		}

		/// <summary>
		/// Load a sndfx from the specified URI and output the sound
		/// </summary>
		/// <param name="uri">Uri.</param>
		/// <param name="music">Music.</param>
		public SoundEffect Load( string uri, out SoundEffect sound )
		{
			string[] tokens = uri.Split('/');
			string filename = tokens[tokens.Length-1];

			sound = Content.Load<SoundEffect>( uri );
			sounds.Add (filename, sound);
			return sound;
		}

		public SoundEffect Load( string name, string uri, out SoundEffect sound )
		{
			sound = Content.Load<SoundEffect>( uri );
			sounds.Add (name, sound);
			return sound;
		}
		#endregion

		#region "Getters"
		public SpriteFont GetSpriteFont( string name )
		{
			// The name is resolved under "fonts/". Repeat calls return the instance the
			// ContentManager already holds.
			return Content.Load<SpriteFont>("fonts/" + name);
		}

		public BitmapFont GetBitmapFont( string name )
		{
			return Content.Load<BitmapFont>("fonts/" + name);
		}

		public Song GetMusic( string name )
		{
			return Content.Load<Song>("audio/music/" + name);
		}

		public SoundEffect GetSound( string name )
		{
			// Throws KeyNotFoundException unless the sound was loaded first through Load.
			return sounds[name];
		}
			
		public TextureRegion2D GetTextureRegion( string name )
		{
			return TextureAtlas.TextureCache.GetRegion( name );
		}

		public JToken GetJson( string name )
		{
			if ( !jsonData.ContainsKey(name) )
				throw new KeyNotFoundException();
			// Only object roots can be read here; an array root throws InvalidCastException, so
			// use GetJson<JArray> instead.
			return (JObject)jsonData[name];
		}

		public T GetJson<T>( string name ) where T : JArray
		{
			if ( !jsonData.ContainsKey(name) )
				throw new KeyNotFoundException();
			// Throws InvalidCastException when the stored token is not a T.
			return (T)jsonData[name];
		}

		public SpineData GetSpineData( string name )
		{
			if ( !spineData.ContainsKey(name) )
				throw new KeyNotFoundException();
			return spineData[name];
		}
		#endregion
	}
}
