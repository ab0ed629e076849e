// Stand-in for the shader compiler (mgfxc): writes blank pass-through placeholder effects.
// The program's .fx sources are not in the project and mgfxc cannot run on these machines, so for
// every effect listed in the data file (effects.txt beside this file) this tool writes NAME.xnb: an
// XNB holding an MGFX version 10 OpenGL effect. Its one pixel shader draws the texture times the
// vertex colour, as MonoGame's SpriteEffect does; its passes have no vertex shader of their own, so
// SpriteBatch's vertex shader stays in use. The effect carries the listed parameters (with their
// class, type, size and array elements, values zero) and techniques, so that the code finds every
// parameter and technique it sets, reads or looks up, and SetValue accepts the value type it gives.
//
// Usage: EffectPlaceholders <effects.txt> <output folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace EffectPlaceholders
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: EffectPlaceholders <effects.txt> <output folder>");
                return 2;
            }

            List<EffectDesc> effects;
            try
            {
                effects = EffectList.Parse(args[0]);
            }
            catch (FormatException e)
            {
                // "file(line): error CODE: text" is the form MSBuild's Exec reports as a build error.
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            Directory.CreateDirectory(args[1]);
            foreach (EffectDesc effect in effects)
                File.WriteAllBytes(Path.Combine(args[1], effect.Name + ".xnb"), Xnb.Wrap(Mgfx.Write(effect)));

            Console.WriteLine($"EffectPlaceholders: {effects.Count} placeholder effects written to {args[1]}");
            return 0;
        }
    }

    // MonoGame's EffectParameterClass and EffectParameterType values, as MGFX stores them.
    internal enum ParamClass : byte { Scalar = 0, Vector = 1, Matrix = 2, Object = 3 }
    internal enum ParamType : byte { Bool = 1, Int32 = 2, Single = 3, Texture = 5, Texture1D = 6, Texture2D = 7, Texture3D = 8, TextureCube = 9 }

    internal sealed class ParamDesc
    {
        public string Name;
        public ParamClass Class;
        public ParamType Type;
        public int Rows, Columns;
        public int Elements; // 0: not an array
    }

    internal sealed class TechniqueDesc
    {
        public string Name;
        public List<string> Passes = new List<string>();
    }

    internal sealed class EffectDesc
    {
        public string Name;
        public List<ParamDesc> Parameters = new List<ParamDesc>();
        public List<TechniqueDesc> Techniques = new List<TechniqueDesc>();
    }

    /// <summary>Reads the data file; its format is described at the top of effects.txt.</summary>
    internal static class EffectList
    {
        public const string SpriteTextureName = "SpriteTexture";

        private static readonly Regex ValueType = new Regex(@"^(bool|int|float)(?:([1-4])(?:x([1-4]))?)?$");
        private static readonly Regex ParamName = new Regex(@"^([A-Za-z_][A-Za-z0-9_]*)(?:\[([0-9]+)\])?$");
        private static readonly Dictionary<string, ParamType> TextureTypes = new Dictionary<string, ParamType>
        {
            ["texture"] = ParamType.Texture,
            ["texture1D"] = ParamType.Texture1D,
            ["texture2D"] = ParamType.Texture2D,
            ["texture3D"] = ParamType.Texture3D,
            ["textureCube"] = ParamType.TextureCube,
        };

        public static List<EffectDesc> Parse(string path)
        {
            var effects = new List<EffectDesc>();
            var effectNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            EffectDesc current = null;
            string[] lines = File.ReadAllLines(path);

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                int hash = line.IndexOf('#');
                if (hash >= 0) line = line.Substring(0, hash);
                line = line.Trim();
                if (line.Length == 0) continue;

                FormatException Error(string message) => new FormatException($"{path}({i + 1}): error EFFECTPLACEHOLDERS: {message}");

                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "effect")
                {
                    if (words.Length != 2 || !Regex.IsMatch(words[1], @"^[A-Za-z0-9_.\-]+$"))
                        throw Error("expected 'effect NAME' (letters, digits, '_', '.', '-')");
                    if (!effectNames.Add(words[1]))
                        throw Error($"effect '{words[1]}' is listed twice");
                    current = new EffectDesc { Name = words[1] };
                    effects.Add(current);
                    continue;
                }

                if (current == null)
                    throw Error("expected 'effect NAME' before anything else");

                if (words[0] == "technique")
                {
                    string rest = line.Substring("technique".Length);
                    int colon = rest.IndexOf(':');
                    string name = colon < 0 ? "" : rest.Substring(0, colon).Trim();
                    string[] passes = colon < 0 ? new string[0] : rest.Substring(colon + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (name.Length == 0 || passes.Length == 0)
                        throw Error("expected 'technique NAME: PASS ...' with at least one pass");
                    if (current.Techniques.Exists(t => t.Name == name))
                        throw Error($"technique '{name}' is listed twice in effect '{current.Name}'");
                    var technique = new TechniqueDesc { Name = name };
                    technique.Passes.AddRange(passes);
                    current.Techniques.Add(technique);
                    continue;
                }

                if (words.Length != 2)
                    throw Error("expected 'TYPE NAME', 'TYPE NAME[COUNT]', 'technique NAME: PASS ...' or 'effect NAME'");

                var param = new ParamDesc();
                Match type = ValueType.Match(words[0]);
                if (type.Success)
                {
                    param.Type = type.Groups[1].Value == "bool" ? ParamType.Bool : type.Groups[1].Value == "int" ? ParamType.Int32 : ParamType.Single;
                    if (!type.Groups[2].Success)
                    {
                        param.Class = ParamClass.Scalar;
                        param.Rows = param.Columns = 1;
                    }
                    else if (!type.Groups[3].Success)
                    {
                        param.Class = ParamClass.Vector;
                        param.Rows = 1;
                        param.Columns = int.Parse(type.Groups[2].Value);
                    }
                    else
                    {
                        param.Class = ParamClass.Matrix;
                        param.Rows = int.Parse(type.Groups[2].Value);
                        param.Columns = int.Parse(type.Groups[3].Value);
                    }
                }
                else if (TextureTypes.TryGetValue(words[0], out ParamType textureType))
                {
                    param.Class = ParamClass.Object;
                    param.Type = textureType;
                }
                else
                {
                    throw Error($"unknown type '{words[0]}'");
                }

                Match nameMatch = ParamName.Match(words[1]);
                if (!nameMatch.Success)
                    throw Error($"bad parameter name '{words[1]}'");
                param.Name = nameMatch.Groups[1].Value;
                if (nameMatch.Groups[2].Success)
                {
                    param.Elements = int.Parse(nameMatch.Groups[2].Value);
                    if (param.Elements < 1 || param.Elements > 255 || param.Class == ParamClass.Object)
                        throw Error("an array needs 1 to 255 elements of a bool, int or float type");
                }
                if (current.Parameters.Exists(p => p.Name == param.Name))
                    throw Error($"parameter '{param.Name}' is listed twice in effect '{current.Name}'");
                current.Parameters.Add(param);
            }

            foreach (EffectDesc effect in effects)
            {
                if (effect.Techniques.Count == 0)
                    effect.Techniques.Add(new TechniqueDesc { Name = "Placeholder", Passes = { "P0" } });
                ParamDesc sprite = effect.Parameters.Find(p => p.Name == SpriteTextureName);
                if (sprite == null)
                    effect.Parameters.Insert(0, new ParamDesc { Name = SpriteTextureName, Class = ParamClass.Object, Type = ParamType.Texture2D });
                else if (sprite.Type != ParamType.Texture2D)
                    throw new FormatException($"{path}: error EFFECTPLACEHOLDERS: '{SpriteTextureName}' of effect '{effect.Name}' must be a texture2D");
                if (effect.Parameters.Count > 255)
                    throw new FormatException($"{path}: error EFFECTPLACEHOLDERS: effect '{effect.Name}' has more than 255 parameters");
            }
            return effects;
        }
    }

    /// <summary>
    /// Writes an MGFX effect as MonoGame's Effect(GraphicsDevice, byte[]) reads it: version 10,
    /// profile 0 (OpenGL, GLSL source as the shader code).
    /// </summary>
    internal static class Mgfx
    {
        private const int Version = 10;
        private const int OpenGLProfile = 0;
        private static readonly byte[] Signature = Encoding.ASCII.GetBytes("MGFX");

        // Texture (unit 0, SpriteBatch's texture) times vertex colour, the pixel shader of SpriteEffect.
        // The varyings are the ones SpriteEffect's vertex shader writes.
        private const string PixelShader =
            "#ifdef GL_ES\n" +
            "precision mediump float;\n" +
            "precision mediump int;\n" +
            "#endif\n" +
            "\n" +
            "uniform sampler2D ps_s0;\n" +
            "varying vec4 vFrontColor;\n" +
            "varying vec4 vTexCoord0;\n" +
            "\n" +
            "void main()\n" +
            "{\n" +
            "\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n" +
            "}\n";

        public static byte[] Write(EffectDesc effect)
        {
            var body = new MemoryStream();
            using (var w = new BinaryWriter(body, Encoding.UTF8, leaveOpen: true))
            {
                // Constant buffers: none. Parameter values live in the parameters themselves; the
                // placeholder shader reads none of them.
                w.Write(0);

                // Shaders: the one pixel shader.
                w.Write(1);
                byte[] glsl = Encoding.ASCII.GetBytes(PixelShader);
                w.Write(false);             // not a vertex shader
                w.Write(glsl.Length);
                w.Write(glsl);
                w.Write((byte)1);           // samplers
                w.Write((byte)0);           //   type: 2D
                w.Write((byte)0);           //   texture slot
                w.Write((byte)0);           //   sampler slot
                w.Write(false);             //   no sampler state of its own: SpriteBatch's applies
                w.Write("ps_s0");           //   GLSL name
                w.Write((byte)effect.Parameters.FindIndex(p => p.Name == EffectList.SpriteTextureName));
                w.Write((byte)0);           // constant buffers used
                w.Write((byte)0);           // vertex attributes (pixel shader: none)

                WriteParameters(w, effect.Parameters);

                w.Write(effect.Techniques.Count);
                foreach (TechniqueDesc technique in effect.Techniques)
                {
                    w.Write(technique.Name);
                    w.Write(0);             // annotations
                    w.Write(technique.Passes.Count);
                    foreach (string pass in technique.Passes)
                    {
                        w.Write(pass);
                        w.Write(0);         // annotations
                        w.Write(-1);        // vertex shader: none, SpriteBatch's stays
                        w.Write(0);         // pixel shader: shader 0
                        w.Write(false);     // blend state: none
                        w.Write(false);     // depth-stencil state: none
                        w.Write(false);     // rasterizer state: none
                    }
                }
                w.Write(Signature);         // the reader checks for it after the effect
            }

            byte[] bodyBytes = body.ToArray();
            var file = new MemoryStream();
            using (var w = new BinaryWriter(file, Encoding.UTF8, leaveOpen: true))
            {
                w.Write(Signature);
                w.Write((byte)Version);
                w.Write((byte)OpenGLProfile);
                // MonoGame caches effects per device by this key, so different effects need different
                // keys; a hash of the content gives that (equal content may share one).
                w.Write(Fnv1a(bodyBytes));
                w.Write(bodyBytes);
            }
            return file.ToArray();
        }

        private static void WriteParameters(BinaryWriter w, List<ParamDesc> parameters)
        {
            w.Write(parameters.Count);
            foreach (ParamDesc p in parameters)
            {
                WriteParameter(w, p, p.Name, p.Elements);
            }
        }

        private static void WriteParameter(BinaryWriter w, ParamDesc p, string name, int elements)
        {
            w.Write((byte)p.Class);
            w.Write((byte)p.Type);
            w.Write(name);
            w.Write("");                    // semantic
            w.Write(0);                     // annotations
            w.Write((byte)p.Rows);
            w.Write((byte)p.Columns);
            w.Write(elements);              // array elements: unnamed parameters of the element type
            for (int i = 0; i < elements; i++)
                WriteParameter(w, p, "", 0);
            w.Write(0);                     // structure members
            // A bool, int or float parameter that is not an array stores its value, rows x columns
            // floats (MonoGame keeps even bools and ints as floats on OpenGL); all start at zero.
            if (elements == 0 && (p.Type == ParamType.Bool || p.Type == ParamType.Int32 || p.Type == ParamType.Single))
            {
                for (int i = 0; i < p.Rows * p.Columns; i++)
                    w.Write(0f);
            }
        }

        private static int Fnv1a(byte[] data)
        {
            uint h = 2166136261;
            foreach (byte b in data)
            {
                h ^= b;
                h *= 16777619;
            }
            return unchecked((int)h);
        }
    }

    /// <summary>
    /// Wraps an effect as ContentManager.Load&lt;Effect&gt; reads it: an uncompressed XNB (version 5,
    /// platform 'd' for DesktopGL) with one type reader, EffectReader, which reads an Int32 length
    /// and then the MGFX bytes.
    /// </summary>
    internal static class Xnb
    {
        private const string EffectReader = "Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework";

        public static byte[] Wrap(byte[] mgfx)
        {
            var content = new MemoryStream();
            using (var w = new BinaryWriter(content, Encoding.UTF8, leaveOpen: true))
            {
                w.Write7BitEncodedInt(1);   // type readers
                w.Write(EffectReader);
                w.Write(0);                 //   reader version
                w.Write7BitEncodedInt(0);   // shared resources
                w.Write7BitEncodedInt(1);   // the asset: type reader 1
                w.Write(mgfx.Length);
                w.Write(mgfx);
            }

            const int headerSize = 10;
            var file = new MemoryStream();
            using (var w = new BinaryWriter(file, Encoding.UTF8, leaveOpen: true))
            {
                w.Write(Encoding.ASCII.GetBytes("XNBd"));
                w.Write((byte)5);           // XNB version
                w.Write((byte)0);           // flags: not compressed, not HiDef-only
                w.Write(headerSize + (int)content.Length);
                content.Position = 0;
                content.CopyTo(file);
            }
            return file.ToArray();
        }
    }
}
