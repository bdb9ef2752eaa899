using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace WELLEVIO
{
    /// <summary>
    /// Named regions of one page texture. Loaded atlases and single images are looked up by region
    /// name through the shared TextureCache.
    /// </summary>
    public class TextureAtlas : IDisposable
    {
        /// <summary>
        /// Region names to regions, across every atlas and image added; a later add of a name wins.
        /// </summary>
        public class TextureCacheT
        {
            readonly Dictionary<string, TextureRegion2D> regions = new Dictionary<string, TextureRegion2D>();

            public void Add(string name, TextureRegion2D region)
            {
                regions[name] = region;
            }

            public void Add(TextureAtlas atlas)
            {
                foreach (var pair in atlas.Regions)
                {
                    regions[pair.Key] = pair.Value;
                }
            }

            /// <summary>
            /// Drops the atlas's names that still point at its own regions.
            /// </summary>
            public void Remove(TextureAtlas atlas)
            {
                foreach (var pair in atlas.Regions)
                {
                    TextureRegion2D region;
                    if (regions.TryGetValue(pair.Key, out region) && region == pair.Value)
                    {
                        regions.Remove(pair.Key);
                    }
                }
            }

            public TextureRegion2D GetRegion(string name)
            {
                TextureRegion2D region;
                if (!regions.TryGetValue(name, out region))
                    throw new KeyNotFoundException("No texture region named \"" + name + "\" is loaded.");
                return region;
            }
        }

        public static readonly TextureCacheT TextureCache = new TextureCacheT();

        readonly Texture2D texture;
        internal Dictionary<string, TextureRegion2D> Regions { get; } = new Dictionary<string, TextureRegion2D>();

        public TextureAtlas(Texture2D texture)
        {
            this.texture = texture;
        }

        public void Dispose()
        {
            texture.Dispose();
        }
    }

    /// <summary>
    /// Reads a TextureAtlas XNB: the page texture's asset name (relative to the content root), the
    /// region count, then per region its name, x, y, width and height.
    /// </summary>
    public class TextureAtlasReader : ContentTypeReader<TextureAtlas>
    {
        protected override TextureAtlas Read(ContentReader input, TextureAtlas existingInstance)
        {
            Texture2D texture = input.ContentManager.Load<Texture2D>(input.ReadString());
            TextureAtlas atlas = new TextureAtlas(texture);
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                int x = input.ReadInt32();
                int y = input.ReadInt32();
                int width = input.ReadInt32();
                int height = input.ReadInt32();
                atlas.Regions[name] = new TextureRegion2D(texture, x, y, width, height);
            }
            return atlas;
        }
    }
}
