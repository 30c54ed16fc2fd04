/*
 * Gathers the character codes of the icon font, the asset file names of the special fonts, and a
 * typeface loader. LoadTypeface creates each typeface from the app's assets. It caches the result
 * by file name in a static dictionary that is shared by all callers and contexts and lives as long
 * as the process. A file that fails to load yields the default typeface and is not cached.
 */
#region Using Directives
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using BackendLibrary.LogFolder;
#endregion

namespace Frontend.Helpers
{
    class FontsLoader
    {
        /// <summary>
        /// Each constant is the character that the icon font draws as the named icon; the constants
        /// only show that icon when text is rendered with the icon font typeface.
        /// </summary>
        public class IconFontSymbols
        {
            /// <summary>
            /// Coin and StarInBox use the same character, so they draw the same glyph.
            /// </summary>
            public const string Coin = "A";
            public const string StarInBox = "A";
            public const string StarFull = "B";
            public const string StarEmpty = "C";
            public const string Home = "D";
            public const string TechSupport = "E";
            public const string Settings = "F";
            public const string Share = "G";
            public const string Info = "H";
            public const string Clock = "I";
            public const string Call = "J";
            public const string Point = "K";
            public const string FoundPosition = "L";
            public const string EmptyPosition = "M";
            public const string Metro = "N";
            public const string Calendar = "O";
            public const string Cart = "P";
            public const string More = "Q";
            public const string Globe = "R";
            public const string Back = "S";
            public const string Vk = "T";
            public const string Facebook = "U";
            public const string Instagram = "V";
            public const string Internet = "W";
            public const string Twitter = "X";
            public const string Sms = "Y";
            /// <summary>
            /// QrCode and QrOrder below both use "Z" and draw the same glyph.
            /// </summary>
            public const string QrCode = "Z";
            public const string Odnoklassniki = "a";
            public const string SettingsLight = "b";
            public const string PointLight = "c";
            public const string Alphabet = "d";
            public const string Pen = "e";
            public const string Headphones = "f";
            public const string HintHandFigures = "g";
            public const string HintHandQr = "h";
            public const string HintTalk = "i";
            public const string HintGift = "j";
            public const string HintGiftCoin = "k";
            public const string Cross = "l";
            public const string Foursquare = "m";
            public const string Tripadvisor = "n";
            public const string EmptyCart = "o";
            public const string Debug = "p";
            public const string SplitOrder = "q";
            public const string LetterI = "r";
            public const string ShowMenu = "s";
            public const string Search = "t";
            public const string AutoOrder = "u";
            public const string SuccessSign = "v";
            public const string Timer = "w";
            public const string SubIndicator = "x";
            public const string BankCard = "y";
            public const string Trash = "z";
            public const string QrOrder = "Z";
            public const string Photo = "1";
            public const string HappySmile = "2";
            public const string SadSmile = "3";
            public const string Vega = "4";
            public const string Hot1 = "5";
            public const string Hot2 = "6";
            public const string Hot3 = "7";
            public const string Instruments = "8";
            public const string Pin = "!";
        }

        /// <summary>
        /// These names are paths relative to the assets folder and are intended as LoadTypeface's
        /// typefaceFilename argument.
        /// </summary>
        public const string IconFontFilename = "icon_fonts.ttf";
        public const string CoinFontFilename = "coin_font.ttf";
        public const string ButtonFontFilename = "button_font.ttf";

        /// <summary>
        /// Keyed by the exact file name string, with no eviction, so each distinct successfully
        /// loaded font stays in memory for the rest of the process.
        /// </summary>
        private static Dictionary<string, Typeface> loadedFonts = new Dictionary<string, Typeface>();

        /// <summary>
        /// On a cache hit, the stored instance is returned without touching the context. On a miss,
        /// the font is created from the given context's assets and then stored.
        /// </summary>
        public static Typeface LoadTypeface(Context context, string typefaceFilename)
        {
            if (loadedFonts.ContainsKey (typefaceFilename)) {
                return loadedFonts [typefaceFilename];
            }

            try {
                Typeface typeFace = Typeface.CreateFromAsset(context.Assets, typefaceFilename);
                loadedFonts.Add (typefaceFilename, typeFace);
                return typeFace;
            } catch (Java.Lang.RuntimeException exc) {
                LpLogger.LOG_E ("For some reason can't make typeface " + exc);
                return Typeface.Default;
            }          
        }
    }
}
