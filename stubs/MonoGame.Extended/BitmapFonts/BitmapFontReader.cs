// Stand-in for MonoGame.Extended's bitmap font content reader (not on NuGet): the XNB holds one string, a BMFont text descriptor, whose pages are textures beside the font asset.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WELLEVIO;

namespace MonoGame.Extended.BitmapFonts
{
    public class BitmapFontReader : ContentTypeReader<BitmapFont>
    {
        protected override BitmapFont Read(ContentReader reader, BitmapFont existingInstance)
        {
            string descriptor = reader.ReadString();
            string assetName = reader.AssetName.Replace('\\', '/');
            int slash = assetName.LastIndexOf('/');
            string directory = slash < 0 ? "" : assetName.Substring(0, slash + 1);

            var pages = new Dictionary<int, Texture2D>();
            var regions = new Dictionary<int, BitmapFontRegion>();
            int lineHeight = 0;
            foreach (string line in descriptor.Split('\n'))
            {
                string tag;
                Dictionary<string, string> values = ParseLine(line, out tag);
                switch (tag)
                {
                    case "common":
                        lineHeight = Int(values, "lineHeight");
                        break;
                    case "page":
                        string file = values["file"];
                        int dot = file.LastIndexOf('.');
                        pages[Int(values, "id")] = reader.ContentManager.Load<Texture2D>(directory + (dot < 0 ? file : file.Substring(0, dot)));
                        break;
                    case "char":
                        int id = Int(values, "id");
                        var region = new TextureRegion2D(pages[Int(values, "page")],
                            Int(values, "x"), Int(values, "y"), Int(values, "width"), Int(values, "height"));
                        regions[id] = new BitmapFontRegion(region, id, Int(values, "xoffset"), Int(values, "yoffset"), Int(values, "xadvance"));
                        break;
                    case "kerning":
                        BitmapFontRegion first;
                        if (regions.TryGetValue(Int(values, "first"), out first))
                            first.Kernings[Int(values, "second")] = Int(values, "amount");
                        break;
                }
            }
            return new BitmapFont(regions.Values, lineHeight);
        }

        static int Int(Dictionary<string, string> values, string key)
        {
            return int.Parse(values[key], CultureInfo.InvariantCulture);
        }

        /// <summary>Splits `tag key=value key="quoted value" ...` into the tag and its values.</summary>
        static Dictionary<string, string> ParseLine(string line, out string tag)
        {
            var values = new Dictionary<string, string>();
            int i = 0, n = line.Length;
            while (i < n && char.IsWhiteSpace(line[i])) i++;
            int start = i;
            while (i < n && !char.IsWhiteSpace(line[i])) i++;
            tag = line.Substring(start, i - start);
            while (i < n)
            {
                while (i < n && char.IsWhiteSpace(line[i])) i++;
                start = i;
                while (i < n && line[i] != '=' && !char.IsWhiteSpace(line[i])) i++;
                string key = line.Substring(start, i - start);
                if (i >= n || line[i] != '=')
                    continue;
                i++;
                string value;
                if (i < n && line[i] == '"')
                {
                    int close = line.IndexOf('"', i + 1);
                    if (close < 0) close = n;
                    value = line.Substring(i + 1, close - i - 1);
                    i = Math.Min(n, close + 1);
                }
                else
                {
                    start = i;
                    while (i < n && !char.IsWhiteSpace(line[i])) i++;
                    value = line.Substring(start, i - start);
                }
                values[key] = value;
            }
            return values;
        }
    }
}
