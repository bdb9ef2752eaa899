// Stand-in for the Spine runtime's texture atlas (not on NuGet): reads a .atlas text file (pages and named regions) and loads its page images.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Spine
{
    /// <summary>Loads atlas pages as Texture2D from the PNG files beside the .atlas file.</summary>
    public class XnaTextureLoader
    {
        readonly GraphicsDevice device;

        public XnaTextureLoader(GraphicsDevice device)
        {
            this.device = device;
        }

        public void Load(AtlasPage page, string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                page.rendererObject = Texture2D.FromStream(device, stream);
            }
        }
    }

    public class AtlasPage
    {
        public object rendererObject;
    }

    public class AtlasRegion
    {
        public string name;
        public AtlasPage page;
        public int x, y, width, height;
    }

    /// <summary>
    /// The libGDX-style atlas text: a page is a file name line (after a blank line or at the top) followed by
    /// unindented "key: value" lines; each further unindented line names a region of that page, whose
    /// indented "key: value" lines (xy, size) follow.
    /// </summary>
    public class Atlas
    {
        readonly List<AtlasRegion> regions = new List<AtlasRegion>();

        public Atlas(string path, XnaTextureLoader loader)
        {
            string dir = Path.GetDirectoryName(path);
            AtlasPage page = null;
            AtlasRegion region = null;
            bool newPage = true;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                {
                    newPage = true;
                    continue;
                }
                int colon = line.IndexOf(':');
                if (colon < 0)
                {
                    if (newPage)
                    {
                        page = new AtlasPage();
                        loader.Load(page, Path.Combine(dir, line));
                        region = null;
                        newPage = false;
                    }
                    else
                    {
                        if (page == null)
                            throw new FormatException("Region before any page in atlas: " + path);
                        region = new AtlasRegion { name = line, page = page };
                        regions.Add(region);
                    }
                    continue;
                }
                if (region == null)
                    continue; // page settings (size, format, filter, repeat) are taken from the image itself
                string key = line.Substring(0, colon).Trim();
                string[] values = line.Substring(colon + 1).Split(',');
                if (key == "xy")
                {
                    region.x = int.Parse(values[0].Trim());
                    region.y = int.Parse(values[1].Trim());
                }
                else if (key == "size")
                {
                    region.width = int.Parse(values[0].Trim());
                    region.height = int.Parse(values[1].Trim());
                }
            }
        }

        public AtlasRegion FindRegion(string name)
        {
            return regions.Find(r => r.name == name);
        }
    }
}
