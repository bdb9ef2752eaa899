// Content builder for WELLEVIO: reads the sources in 002_WELLEVIO/Content and writes the runtime Content folder
// (XNB files as MonoGame 3.8.3's ContentManager and the game's own readers load them). Usage: ContentBuilder SRC OUT
using System.Text;
using StbTrueTypeSharp;

static class Program
{
    static string src, dst;
    static readonly List<string> fontDirs = new() { "/usr/share/fonts", "/usr/local/share/fonts" };
    static string fallbackFont;
    static readonly StringBuilder extraChars = new();

    static int Main(string[] args)
    {
        src = Path.GetFullPath(args[0]);
        dst = Path.GetFullPath(args[1]);
        Directory.CreateDirectory(dst);
        foreach (var file in Directory.EnumerateFiles(src, "*", SearchOption.AllDirectories))
        {
            string rel = Path.GetRelativePath(src, file).Replace('\\', '/');
            string asset = Path.ChangeExtension(rel, null);
            if (rel.StartsWith("spine/"))
                Copy(file, Out(rel));
            else if (rel.EndsWith(".json"))
                Xnb(asset, new[] { "WELLEVIO.JTokenReader, WELLEVIO" }, w => w.Write(File.ReadAllText(file)));
            else if (rel.EndsWith(".regions"))
                Atlas(asset, File.ReadAllLines(file));
        }
        // Every character the strings can show goes into the fonts.
        extraChars.Append(File.ReadAllText(Path.Combine(src, "data/strings.json")));
        var lines = File.ReadAllLines(Path.Combine(src, "content.txt"))
            .Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')).ToList();
        // Settings lines first, so they apply whatever their order in the file.
        foreach (var p in lines.Select(l => l.Split(' ', 2)))
        {
            if (p[0] == "fallback-font") fallbackFont = p[1];
            if (p[0] == "chars") extraChars.Append(p[1]);
        }
        foreach (var p in lines.Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
        {
            switch (p[0])
            {
                case "texture": Texture(p[1], Placeholder(p[1], int.Parse(p[2]), int.Parse(p[3]))); break;
                case "spritefont": SpriteFont(p[1], p[2], int.Parse(p[3])); break;
                case "bitmapfont": BitmapFont(p[1], p[2], int.Parse(p[3])); break;
                case "sound": Sound(p[1]); break;
                case "music": Music(p[1], p[2]); break;
                case "effect": Effect(p[1]); break;
                case "fallback-font": case "chars": break;
                default: throw new InvalidDataException("content.txt: unknown kind " + p[0]);
            }
        }
        return 0;
    }

    static string Out(string rel)
    {
        string path = Path.Combine(dst, rel);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        return path;
    }

    static void Copy(string from, string to)
    {
        if (!File.Exists(to) || File.GetLastWriteTimeUtc(to) < File.GetLastWriteTimeUtc(from))
            File.Copy(from, to, true);
    }

    // XNB: "XNB", platform 'd' (DesktopGL), version 5, LZ4-compressed flag, file size, size uncompressed, then
    // compressed: type readers, no shared resources, the root object read by the first reader.
    static void Xnb(string asset, string[] readers, Action<BinaryWriter> body)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms, Encoding.UTF8);
        w.Write7BitEncodedInt(readers.Length);
        foreach (var r in readers) { w.Write(r); w.Write(0); }
        w.Write7BitEncodedInt(0);
        w.Write7BitEncodedInt(1);
        body(w);
        w.Flush();
        byte[] packed = Lz4(ms.GetBuffer(), (int)ms.Length);
        using var f = new BinaryWriter(File.Create(Out(asset + ".xnb")));
        f.Write("XNBd"u8);
        f.Write((byte)5);
        f.Write((byte)0x40);
        f.Write(packed.Length + 14);
        f.Write((int)ms.Length);
        f.Write(packed);
    }

    // LZ4 block format (greedy, one hash table), as MonoGame's Lz4DecoderStream reads it. Blank art shrinks a lot.
    static byte[] Lz4(byte[] data, int n)
    {
        var o = new MemoryStream();
        var table = new int[1 << 16];
        Array.Fill(table, -1);
        void Length(int len) { for (; len >= 255; len -= 255) o.WriteByte(255); o.WriteByte((byte)len); }
        void Sequence(int anchor, int lits, int offset, int match)
        {
            int m = match - 4;
            o.WriteByte((byte)((Math.Min(lits, 15) << 4) | (match == 0 ? 0 : Math.Min(m, 15))));
            if (lits >= 15) Length(lits - 15);
            o.Write(data, anchor, lits);
            if (match == 0) return;
            o.WriteByte((byte)offset); o.WriteByte((byte)(offset >> 8));
            if (m >= 15) Length(m - 15);
        }
        int i = 0, start = 0;
        while (i + 12 < n)
        {
            int v = BitConverter.ToInt32(data, i), h = (int)((uint)(v * -1640531535) >> 16), c = table[h];
            table[h] = i;
            if (c >= 0 && i - c < 65536 && BitConverter.ToInt32(data, c) == v)
            {
                int len = 4;
                while (i + len < n - 5 && data[c + len] == data[i + len]) len++;
                Sequence(start, i - start, i - c, len);
                i += len;
                start = i;
            }
            else i++;
        }
        Sequence(start, n - start, 0, 0);
        return o.ToArray();
    }

    const string Reader = "Microsoft.Xna.Framework.Content.";

    // An image: width, height and premultiplied RGBA pixels.
    record Image(int W, int H, byte[] Pixels);

    static void Texture(string asset, Image img) =>
        Xnb(asset, new[] { Reader + "Texture2DReader" }, w => WriteTexture(w, img));

    static void WriteTexture(BinaryWriter w, Image img)
    {
        w.Write(0); // SurfaceFormat.Color
        w.Write(img.W);
        w.Write(img.H);
        w.Write(1); // one mip level
        w.Write(img.Pixels.Length);
        w.Write(img.Pixels);
    }

    // Placeholder art: a flat colour picked from the name with a darker 2-pixel border; large images
    // (backgrounds) are a darker mid-tone, so black and white text on them both stay readable.
    static Image Placeholder(string name, int w, int h)
    {
        var img = new Image(w, h, new byte[w * h * 4]);
        Fill(img, new Rect(0, 0, w, h), name);
        return img;
    }

    record Rect(int X, int Y, int W, int H);

    static void Fill(Image img, Rect r, string name)
    {
        uint hash = 2166136261;
        foreach (char c in name) hash = (hash ^ c) * 16777619;
        float hue = hash % 360 / 60f, v = r.W * r.H > 400000 ? 0.55f : 0.85f, s = 0.45f;
        float x = v * s * (1 - Math.Abs(hue % 2 - 1)), m = v - v * s;
        var (cr, cg, cb) = (int)hue switch
        {
            0 => (v * s, x, 0f), 1 => (x, v * s, 0f), 2 => (0f, v * s, x),
            3 => (0f, x, v * s), 4 => (x, 0f, v * s), _ => (v * s, 0f, x)
        };
        for (int y = 0; y < r.H; y++)
            for (int i = 0; i < r.W; i++)
            {
                bool border = i < 2 || y < 2 || i >= r.W - 2 || y >= r.H - 2;
                float k = border ? 0.5f : 1f, a = border ? 1f : 0.8f;
                int p = ((r.Y + y) * img.W + r.X + i) * 4;
                img.Pixels[p] = (byte)((cr + m) * k * a * 255);
                img.Pixels[p + 1] = (byte)((cg + m) * k * a * 255);
                img.Pixels[p + 2] = (byte)((cb + m) * k * a * 255);
                img.Pixels[p + 3] = (byte)(a * 255);
            }
    }

    // Shelf packing, tallest first, with a 2-pixel gap; returns the page size.
    static (int, int) Pack(IList<(string Name, int W, int H)> items, Rect[] places)
    {
        long area = items.Sum(i => (long)(i.W + 2) * (i.H + 2));
        int width = Math.Max(items.Max(i => i.W) + 2, 256);
        while ((long)width * width < area * 1.2) width *= 2;
        int x = 0, y = 0, shelf = 0;
        foreach (int n in Enumerable.Range(0, items.Count).OrderByDescending(n => items[n].H))
        {
            if (x + items[n].W > width) { x = 0; y += shelf + 2; shelf = 0; }
            places[n] = new Rect(x, y, items[n].W, items[n].H);
            x += items[n].W + 2;
            shelf = Math.Max(shelf, items[n].H);
        }
        return (width, y + shelf);
    }

    // TextureAtlas, as the game's TextureAtlasReader reads it: page texture's asset name, region count, then per
    // region its name and rectangle. The page is written as images/pages/NAME.
    static void Atlas(string asset, string[] lines)
    {
        var items = lines.Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(p => p.Length == 3)
            .Select(p => (Name: p[0], W: int.Parse(p[1]), H: int.Parse(p[2]))).ToList();
        var places = new Rect[items.Count];
        var (pw, ph) = Pack(items, places);
        var page = new Image(pw, ph, new byte[pw * ph * 4]);
        for (int i = 0; i < items.Count; i++) Fill(page, places[i], Path.GetFileName(asset) + "/" + items[i].Name);
        string pageAsset = Path.GetDirectoryName(asset) + "/pages/" + Path.GetFileName(asset);
        Texture(pageAsset, page);
        Xnb(asset, new[] { "WELLEVIO.TextureAtlasReader, WELLEVIO" }, w =>
        {
            w.Write(pageAsset);
            w.Write(items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                w.Write(items[i].Name);
                w.Write(places[i].X); w.Write(places[i].Y); w.Write(places[i].W); w.Write(places[i].H);
            }
        });
    }

    // Font rasterising: glyphs from the named font, else from the fallback font (CJK), white on transparent.
    record Glyph(char C, int W, int H, int XOff, int YOff, int Advance, byte[] Alpha);

    static readonly Dictionary<string, StbTrueType.stbtt_fontinfo> fonts = new();

    static unsafe StbTrueType.stbtt_fontinfo LoadFont(string file)
    {
        if (!fonts.TryGetValue(file, out var info))
        {
            string path = fontDirs.Where(Directory.Exists)
                .SelectMany(d => Directory.EnumerateFiles(d, file, SearchOption.AllDirectories)).FirstOrDefault()
                ?? throw new FileNotFoundException("font " + file + " not found under " + string.Join(", ", fontDirs) +
                                                   " (Debian packages fonts-dejavu-core, fonts-wqy-microhei)");
            byte[] data = File.ReadAllBytes(path);
            fixed (byte* p = data) // the first font of a collection (.ttc)
                fonts[file] = info = StbTrueType.CreateFont(data, StbTrueType.stbtt_GetFontOffsetForIndex(p, 0));
        }
        return info;
    }

    static unsafe (List<Glyph> glyphs, int lineHeight, int ascent) Rasterise(string file, int size)
    {
        var chars = new SortedSet<char>(extraChars.ToString().Where(c => c >= ' ' && !char.IsSurrogate(c)));
        for (char c = ' '; c <= '~'; c++) chars.Add(c);
        var main = LoadFont(file);
        int asc, desc, gap;
        StbTrueType.stbtt_GetFontVMetrics(main, &asc, &desc, &gap);
        float mainScale = StbTrueType.stbtt_ScaleForPixelHeight(main, size);
        var glyphs = new List<Glyph>();
        foreach (char c in chars)
        {
            var font = main;
            if (StbTrueType.stbtt_FindGlyphIndex(main, c) == 0)
            {
                font = LoadFont(fallbackFont);
                if (StbTrueType.stbtt_FindGlyphIndex(font, c) == 0) continue;
            }
            float scale = StbTrueType.stbtt_ScaleForPixelHeight(font, size);
            int adv, lsb, w, h, xo, yo;
            StbTrueType.stbtt_GetCodepointHMetrics(font, c, &adv, &lsb);
            byte* bmp = StbTrueType.stbtt_GetCodepointBitmap(font, scale, scale, c, &w, &h, &xo, &yo);
            var alpha = new byte[w * h];
            for (int i = 0; i < alpha.Length; i++) alpha[i] = bmp[i];
            if (bmp != null) StbTrueType.stbtt_FreeBitmap(bmp, null);
            glyphs.Add(new Glyph(c, w, h, xo, yo, (int)Math.Round(adv * scale), alpha));
        }
        return (glyphs, (int)Math.Ceiling((asc - desc + gap) * mainScale), (int)Math.Round(asc * mainScale));
    }

    static Image GlyphPage(List<Glyph> glyphs, Rect[] places)
    {
        var (pw, ph) = Pack(glyphs.Select(g => (g.C.ToString(), g.W, g.H)).ToList(), places);
        var page = new Image(pw, ph, new byte[pw * ph * 4]);
        for (int n = 0; n < glyphs.Count; n++)
            for (int y = 0; y < glyphs[n].H; y++)
                for (int x = 0; x < glyphs[n].W; x++)
                {
                    byte a = glyphs[n].Alpha[y * glyphs[n].W + x];
                    int p = ((places[n].Y + y) * pw + places[n].X + x) * 4;
                    page.Pixels[p] = page.Pixels[p + 1] = page.Pixels[p + 2] = page.Pixels[p + 3] = a;
                }
        return page;
    }

    // SpriteFont as MonoGame's SpriteFontReader reads it: texture, glyph bounds, cropping, characters,
    // line spacing, spacing, kerning (left bearing, width, right bearing) and the default character '?'.
    static void SpriteFont(string asset, string file, int size)
    {
        var (glyphs, lineHeight, ascent) = Rasterise(file, size);
        var places = new Rect[glyphs.Count];
        var page = GlyphPage(glyphs, places);
        string rectList = Reader + "ListReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]";
        Xnb(asset, new[] { Reader + "SpriteFontReader", Reader + "Texture2DReader", rectList, Reader + "RectangleReader",
            Reader + "ListReader`1[[System.Char, mscorlib]]", Reader + "CharReader",
            Reader + "ListReader`1[[Microsoft.Xna.Framework.Vector3, MonoGame.Framework]]", Reader + "Vector3Reader" }, w =>
        {
            w.Write7BitEncodedInt(2);
            WriteTexture(w, page);
            w.Write7BitEncodedInt(3);
            w.Write(glyphs.Count);
            foreach (var r in places) { w.Write(r.X); w.Write(r.Y); w.Write(r.W); w.Write(r.H); }
            w.Write7BitEncodedInt(3);
            w.Write(glyphs.Count);
            foreach (var g in glyphs) { w.Write(0); w.Write(ascent + g.YOff); w.Write(g.W); w.Write(lineHeight); }
            w.Write7BitEncodedInt(5);
            w.Write(glyphs.Count);
            foreach (var g in glyphs) w.Write(g.C);
            w.Write(lineHeight);
            w.Write(0f);
            w.Write7BitEncodedInt(7);
            w.Write(glyphs.Count);
            foreach (var g in glyphs) { w.Write((float)g.XOff); w.Write((float)g.W); w.Write((float)(g.Advance - g.XOff - g.W)); }
            w.Write(true);
            w.Write('?');
        });
    }

    // BitmapFont, as the BitmapFontReader stand-in reads it: one string holding the BMFont text descriptor; its page
    // is written beside it as NAME_0.
    static void BitmapFont(string asset, string file, int size)
    {
        var (glyphs, lineHeight, ascent) = Rasterise(file, size);
        var places = new Rect[glyphs.Count];
        var page = GlyphPage(glyphs, places);
        string name = Path.GetFileName(asset);
        Texture(asset + "_0", page);
        var fnt = new StringBuilder();
        fnt.Append($"info face=\"{Path.GetFileNameWithoutExtension(file)}\" size={size} bold=0 italic=0 charset=\"\" unicode=1 stretchH=100 smooth=1 aa=1 padding=0,0,0,0 spacing=2,2\n");
        fnt.Append($"common lineHeight={lineHeight} base={ascent} scaleW={page.W} scaleH={page.H} pages=1 packed=0\n");
        fnt.Append($"page id=0 file=\"{name}_0.png\"\nchars count={glyphs.Count}\n");
        for (int n = 0; n < glyphs.Count; n++)
            fnt.Append($"char id={(int)glyphs[n].C} x={places[n].X} y={places[n].Y} width={glyphs[n].W} height={glyphs[n].H} " +
                       $"xoffset={glyphs[n].XOff} yoffset={ascent + glyphs[n].YOff} xadvance={glyphs[n].Advance} page=0 chnl=15\n");
        fnt.Append("kernings count=0\n");
        Xnb(asset, new[] { "MonoGame.Extended.BitmapFonts.BitmapFontReader, WELLEVIO" }, w => w.Write(fnt.ToString()));
    }

    // Silent sound: WAVEFORMATEX (PCM, mono, 22050 Hz, 16 bit), 20 ms of zero samples, loop, duration. Kept short so
    // that sounds fired while the game runs faster than real time (the tests) end before they pile up.
    static void Sound(string asset)
    {
        const int rate = 22050, samples = rate / 50;
        Xnb(asset, new[] { Reader + "SoundEffectReader" }, w =>
        {
            w.Write(18);
            w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16); w.Write((short)0);
            w.Write(samples * 2);
            w.Write(new byte[samples * 2]);
            w.Write(0);
            w.Write(samples);
            w.Write(20);
        });
    }

    // Song: the .ogg file's path relative to the XNB, then its duration in ms (read as an Int32 object).
    static void Music(string asset, string ogg)
    {
        string name = Path.GetFileName(asset) + ".ogg";
        Copy(Path.Combine(src, ogg), Out(Path.Combine(Path.GetDirectoryName(asset), name)));
        Xnb(asset, new[] { Reader + "SongReader", Reader + "Int32Reader" }, w =>
        {
            w.Write(name);
            w.Write7BitEncodedInt(2);
            w.Write(1000);
        });
    }

    // Stand-in effect: the shaders can't be compiled here, so every effect is MonoGame's own SpriteEffect
    // (textured, tinted sprites with a MatrixTransform parameter), taken from the MonoGame assembly.
    static void Effect(string asset)
    {
        using var s = typeof(Microsoft.Xna.Framework.Game).Assembly.GetManifestResourceStream(
            "Microsoft.Xna.Framework.Platform.Graphics.Effect.Resources.SpriteEffect.ogl.mgfxo");
        var bytes = new byte[s.Length];
        s.ReadExactly(bytes);
        Xnb(asset, new[] { Reader + "EffectReader" }, w => { w.Write(bytes.Length); w.Write(bytes); });
    }
}
