/*
 * Stores, as a Unity asset, fonts and font sizes for each script alphabet and answers lookups by
 * alphabet or by game language. The FontConfigList constructor builds one FontConfig per
 * FontAlphabet value, and each FontConfig's FontSizeChart holds one FontSizing per
 * FontSizeCategory value, so a freshly built object covers every combination. Language-based calls
 * first map the language to an alphabet with GetAlphabet, then go down through FontConfigList to
 * FontConfig and FontSizeChart. A lookup that finds no matching entry returns null for a font or
 * DEFAULT_FONTSIZE for a size, and the setters skip alphabets that have no entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameFonts : ScriptableObject
{
    [System.Serializable]
    public class FontSizing
    {
        /// <summary>
        /// This is the size returned wherever a category or alphabet has no entry, and the starting
        /// size for every category except DYNAMIC.
        /// </summary>
        public const int DEFAULT_FONTSIZE = 24;

        [SerializeField]
        public FontSizeCategory sizeCategory;
        [SerializeField]
        public int fontSize;

        public FontSizing( FontSizeCategory categ )
        {
            this.sizeCategory = categ;
            // DYNAMIC starts at -1 and every other category at 24. Because GetMaxFontSize begins
            // at 0, the -1 never raises its result.
            this.fontSize = (categ != FontSizeCategory.DYNAMIC) ? DEFAULT_FONTSIZE : -1;
        }
    }

    [System.Serializable]
    public class FontSizeChart
    {
        [SerializeField]
        public System.Collections.Generic.List< FontSizing > sizes;

        public FontSizeChart()
        {
            FontSizeCategory[] categs = GetSizeCategories();
            this.sizes = new System.Collections.Generic.List< FontSizing >( categs.Length );
            for ( int iter = 0; iter < categs.Length; ++iter )
            {
                this.sizes.Add( new FontSizing( categs[iter] ) );
            }
        }

        public int GetFontSize( FontSizeCategory sizeCat )
        {
            // Find returns the first FontSizing with a matching category, so with duplicates the
            // earlier one wins. A found DYNAMIC entry yields its stored size, -1 by default, not
            // the fallback.
            FontSizing fsz = this.sizes.Find(delegate(FontSizing f) {
                return f.sizeCategory == sizeCat;
            });
            return ( fsz != null ) ? fsz.fontSize : FontSizing.DEFAULT_FONTSIZE;
        }
    }

    [System.Serializable]
    public class FontConfig
    {
        [SerializeField]
        public FontAlphabet alphabet;
        [SerializeField]
        public Font font;
        [SerializeField]
        public Font HUDFont;
        [SerializeField]
        public Font dynamicFont;
        [SerializeField]
        public FontSizeChart sizeChart = new FontSizeChart();

        public FontConfig( FontAlphabet ab ) { this.alphabet = ab; }

        /// <summary>
        /// When dynamic is true this picks dynamicFont, otherwise font; HUDFont is reached only
        /// through its own getter.
        /// </summary>
        public Font GetFont( bool dynamic = false )
        {
            return dynamic ? this.dynamicFont : this.font;
        }
        public int GetFontSize( FontSizeCategory sizeCat )
        {
            return this.sizeChart.GetFontSize( sizeCat );
        }
    }

    [System.Serializable]
    public class FontConfigList
    {
        [SerializeField]
        public System.Collections.Generic.List< FontConfig > fonts;

        /// <summary>
        /// Creates one entry per enum value in declaration order. A list loaded from an asset may
        /// hold fewer, which is why every getter below checks for a null config.
        /// </summary>
        public FontConfigList()
        {
            FontAlphabet[] ab = GetAlphabets();
            this.fonts = new System.Collections.Generic.List<FontConfig>( ab.Length );
            for ( int iter = 0; iter < ab.Length; ++iter )
            {
                this.fonts.Add( new FontConfig( ab[iter] ) );
            }
        }

        public FontConfig GetFontConfig( FontAlphabet alphabet )
        {
            // Returns null when no config has this alphabet; with duplicates the first one wins.
            return this.fonts.Find(delegate(FontConfig c) { return c.alphabet == alphabet; });
        }

        public Font GetFont( FontAlphabet alphabet, bool dynamic = false )
        {
            FontConfig f = GetFontConfig( alphabet );
            if ( f == null ) return null;
            return f.GetFont( dynamic );
        }
        public Font GetHUDFont(FontAlphabet alphabet)
        {
            FontConfig f = GetFontConfig(alphabet);
            if (f == null) return null;
            return f.HUDFont;
        }
        public int GetFontSize( FontAlphabet alphabet, FontSizeCategory size )
        {
            FontConfig f = GetFontConfig( alphabet );
            return ( f != null ) ? f.GetFontSize( size ) : FontSizing.DEFAULT_FONTSIZE;
        }
    }

    [SerializeField]
    public FontConfigList fonts = new FontConfigList();

    public static FontAlphabet[] GetAlphabets()
    {
        return ((FontAlphabet[])Enum.GetValues(typeof(FontAlphabet)));
    }
    public static FontSizeCategory[] GetSizeCategories()
    {
        return ((FontSizeCategory[])Enum.GetValues(typeof(FontSizeCategory)));
    }

    public static FontAlphabet GetAlphabet( e_Languages language )
    {
        // The switch has no default case, so languages it does not list keep this Latin value.
        FontAlphabet result = FontAlphabet.Latin;

        switch ( language )
        {
            case e_Languages.eL_English:
            case e_Languages.eL_French:
            case e_Languages.eL_Italian:
            case e_Languages.eL_German:
            case e_Languages.eL_Spanish:
            case e_Languages.eL_Portuguese:
            case e_Languages.eL_Dutch:
            case e_Languages.eL_Portuguese_br:
                result = FontAlphabet.Latin;
                break;
            case e_Languages.eL_Chinese:
                result = FontAlphabet.Chinese;
                break;
            case e_Languages.eL_Korean:
                result = FontAlphabet.Korean;
                break;
            case e_Languages.eL_Japanese:
                result = FontAlphabet.Japanese;
                break;
            case e_Languages.eL_Russian:
                result = FontAlphabet.Cyrillic;
                break;
        }

        return result;
    }

    /// <summary>
    /// Maps an alphabet to the languages listed for it; an alphabet with no case gets an empty
    /// array.
    /// </summary>
    public static e_Languages[] GetLanguages( FontAlphabet alphabet )
    {
        switch ( alphabet )
        {
            case FontAlphabet.Latin:
                return new e_Languages[] { e_Languages.eL_French, e_Languages.eL_Italian, e_Languages.eL_German, e_Languages.eL_Spanish, e_Languages.eL_Portuguese, e_Languages.eL_Portuguese_br, e_Languages.eL_Dutch };
            case FontAlphabet.Chinese:
                return new e_Languages[] { e_Languages.eL_Chinese };
            case FontAlphabet.Korean:
                return new e_Languages[] { e_Languages.eL_Korean };
            case FontAlphabet.Japanese:
                return new e_Languages[] { e_Languages.eL_Japanese };
            case FontAlphabet.Cyrillic:
                return new e_Languages[] { e_Languages.eL_Russian };
            default:
                return new e_Languages[0];
        }
    }

    /*
     * HUD fonts
     */

    public Font GetHUDFont(FontAlphabet alphabet)
    {
        return this.fonts.GetHUDFont(alphabet);
    }
    public Font GetHUDFont(e_Languages language)
    {
        // Goes through GetAlphabet, so an unlisted language gets the Latin HUD font.
        FontAlphabet ab = GetAlphabet(language);
        return GetHUDFont(ab);
    }
    public void SetHUDFont(FontAlphabet alphabet, Font f)
    {
        // If the alphabet has no config, the call does nothing and reports nothing.
        FontConfig fc = this.fonts.GetFontConfig(alphabet);
        if (fc != null)
        {
            fc.HUDFont = f;
        }
    }

    /*
     * Fonts
     */

    public Font GetFont( FontAlphabet alphabet, bool dynamic = false )
    {
        return this.fonts.GetFont( alphabet, dynamic );
    }
    public Font GetFont( e_Languages language, bool dynamic = false )
    {
        FontAlphabet ab = GetAlphabet( language );
        return GetFont( ab, dynamic );
    }
    public void SetFont( FontAlphabet alphabet, Font f, bool dynamic = false )
    {
        // As with SetHUDFont, an alphabet without a config is ignored. The dynamic flag decides
        // which of the two font slots is replaced.
        FontConfig fc = this.fonts.GetFontConfig( alphabet );
        if ( fc != null )
        {
            if ( dynamic ) fc.dynamicFont = f;
            else fc.font = f;
        }
    }

    /*
     * Sizes
     */

    public int GetFontSize( FontAlphabet alphabet, FontSizeCategory size )
    {
        return this.fonts.GetFontSize( alphabet, size );
    }
    public int GetFontSize( e_Languages language, FontSizeCategory size )
    {
        FontAlphabet ab = GetAlphabet( language );
        return GetFontSize( ab, size );
    }
    /// <summary>
    /// Takes the largest size over all categories, starting from 0. For example, sizes 24, 32 and
    /// -1 give 32; if every category yields -1, the result is 0.
    /// </summary>
    public int GetMaxFontSize( FontAlphabet alphabet )
    {
        FontSizeCategory[] cats = GetSizeCategories();
        int maxFS = 0;
        foreach ( FontSizeCategory cat in cats )
        {
            maxFS = Mathf.Max( maxFS, GetFontSize( alphabet, cat ) );
        }
        return maxFS;
    }
    public int GetMaxFontSize( e_Languages language )
    {
        FontAlphabet ab = GetAlphabet( language );
        return GetMaxFontSize( ab );
    }

    public FontAlphabet[] GetAllSupportedAlphabets()
    {
        FontAlphabet[] allAb = GetAlphabets();
        // Keeps only alphabets whose non-dynamic font is set, since dynamic and HUD fonts are not
        // checked. The != null test on a Unity Font also counts a destroyed object as missing.
        return Array.FindAll( allAb, delegate( FontAlphabet a ) { return GetFont( a ) != null; } );
    }
}
