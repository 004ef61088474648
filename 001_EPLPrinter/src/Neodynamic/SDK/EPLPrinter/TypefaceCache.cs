/*
 * Keeps SKTypeface objects by name in a thread-safe dictionary. Typefaces come from font bytes,
 * are added directly, or are resolved from a system family and style. A typeface handed out by Get
 * is owned by the cache and is disposed when its name is removed or the cache is cleared.
 * GetFromFamily builds its key from the family name and a style suffix, so each family and style
 * pair is resolved once.
 */
namespace Neodynamic.SDK.EPLPrinter
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using SkiaSharp;
    
    internal class TypefaceCache
    {
        /// <summary>
        /// Uses the default string comparer, so names are case-sensitive.
        /// </summary>
        private ConcurrentDictionary<string, SKTypeface> typefaces = new ConcurrentDictionary<string, SKTypeface>();

        public TypefaceCache()
        {
        }

        /// <summary>
        /// A name already present is left unchanged and the new bytes are ignored. A failed add,
        /// including one lost to another thread between the check and TryAdd, throws
        /// ArgumentException, and the catch wraps that message once more.
        /// </summary>
        public void AddFromBytes(string name, byte[] data)
        {
            if (!this.Contains(name))
            {
                try
                {
                    // The stream is not disposed here, because Skia may read from it for as long
                    // as the typeface is in use. Bytes Skia cannot read (FromStream gives null)
                    // get the default typeface.
                    if (!this.typefaces.TryAdd(name, SKTypeface.FromStream(new MemoryStream(data), 0) ?? SKTypeface.Default))
                    {
                        throw new ArgumentException("Specified typeface '" + name + "' could not be added.");
                    }
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("Specified typeface '" + name + "' could not be added. " + ex.Message + ". Make sure the specified TTF or OTF file is valid TrueType or OpenType ");
                }
            }
        }
        
        public bool Contains(string name)
        {
            return this.typefaces.ContainsKey(name);
        }

        /// <summary>
        /// An unknown name throws ArgumentException rather than KeyNotFoundException.
        /// </summary>
        public SKTypeface Get(string name)
        {
            if (this.typefaces.TryGetValue(name, out var typeface))
            {
                return typeface;
            }

            throw new ArgumentException("Specified typeface '" + name + "' is not registered.");
        }

        /// <summary>
        /// Unknown names are ignored. The typeface is disposed after removal, so any caller still
        /// holding it now holds a disposed object.
        /// </summary>
        public void Remove(string name)
        {
            if (this.Contains(name))
            {
                SKTypeface typeface;
                if (this.typefaces.TryRemove(name, out typeface))
                {
                    if (typeface != null)
                    {
                        typeface.Dispose();
                        typeface = null;
                    }
                }
            }
        }

        /// <summary>
        /// The keys are copied first so Remove can change the dictionary during the loop. If
        /// anything throws, the dictionary is emptied without disposing the typefaces still in it.
        /// </summary>
        public void Clear()
        {
            try
            {
                var keys = new string[this.typefaces.Keys.Count];
                this.typefaces.Keys.CopyTo(keys, 0);
                for (var i = 0; i < keys.Length; i++)
                {
                    this.Remove(keys[i]);
                }
            }
            catch
            {
                this.typefaces.Clear();
            }
        }

        /// <summary>
        /// Unlike AddFromBytes, stores the given instance itself, which the cache then disposes on
        /// Remove or Clear. A name already present keeps its old typeface.
        /// </summary>
        internal void Add(string name, SKTypeface typeface)
        {
            if (!this.Contains(name))
            {
                try
                {
                    if (!this.typefaces.TryAdd(name, typeface))
                    {
                        throw new ArgumentException("Specified typeface '" + name + "' could not be added.");
                    }
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("Specified typeface '" + name + "' could not be added. " + ex.Message + ". Make sure the specified TTF or OTF file is valid TrueType or OpenType ");
                }
            }
        }

        internal SKTypeface GetFromFamily(string familyName, SKFontStyle style)
        {
            // The key suffix is empty for Normal, B for Bold, I for Italic, BI for BoldItalic, and
            // the weight, width and slant values for any other style. A leading ~DevFont prefix of
            // 8 characters is stripped from the family name.
            var suffix = GetStyleSuffix(style);
            var key = (familyName.StartsWith("~DevFont") ? familyName.Substring(8) : familyName) + suffix;

            // Example: family ~DevFontArial in Bold gives the key ArialB, while the Skia lookup
            // below still uses the full name ~DevFontArial.
            if (this.Contains(key))
            {
                return this.Get(key);
            }

            // If another thread stored this key first, the new instance is disposed unless it is
            // the stored one, and the stored typeface is returned.
            var typeface = SKTypeface.FromFamilyName(familyName, style);
            if (!this.typefaces.TryAdd(key, typeface) && typeface != null && typeface != this.Get(key))
            {
                typeface.Dispose();
            }

            return this.Get(key);
        }

        /// <summary>
        /// Example: weight 600 with normal width 5 and upright slant 0 matches none of the four
        /// named cases and gives _600_5_0. A width other than normal always takes this path, even
        /// for plain bold.
        /// </summary>
        private static string GetStyleSuffix(SKFontStyle style)
        {
            var normalWeight = style.Weight == (int)SKFontStyleWeight.Normal;
            var bold = style.Weight == (int)SKFontStyleWeight.Bold;
            var upright = style.Slant == SKFontStyleSlant.Upright;
            var italic = style.Slant == SKFontStyleSlant.Italic;
            if (style.Width == (int)SKFontStyleWidth.Normal)
            {
                if (normalWeight && upright) return string.Empty;
                if (bold && upright) return "B";
                if (normalWeight && italic) return "I";
                if (bold && italic) return "BI";
            }

            return "_" + style.Weight + "_" + style.Width + "_" + (int)style.Slant;
        }
    }
}
