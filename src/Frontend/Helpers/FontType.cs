/*
 * Turns a font name used in markup into an asset file name. The factory picks a file-name prefix
 * and records which style variants the family ships. GetAssetsFileName then appends "Bold",
 * "Italic" or "Regular" and the ".ttf" extension to that prefix. Unknown names fall back to the
 * standard family.
 */
#region Using Directives
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Java.Lang;
#endregion

namespace Frontend.Helpers
{
    class FontType
    {
        private string assetsRepresentation;
        private string markupRepresentation;
        /// <summary>
        /// Each has- flag allows its suffix to be appended; a false flag makes the matching style
        /// request have no effect on the name.
        /// </summary>
        private bool hasItalic;
        private bool hasBold;
        private bool hasBoldItalic;
        /// <summary>
        /// When true, the prefix alone is a complete file name for the plain style, so "Regular" is
        /// never appended.
        /// </summary>
        private bool hasStandAlone;

        private FontType(string assetsRepresentation, string markupRepresentation
            , bool hasItalic, bool hasBold, bool hasBoldItalic, bool hasStandAlone)
        {
            this.assetsRepresentation = assetsRepresentation;
            this.markupRepresentation = markupRepresentation;
            this.hasItalic = hasItalic;
            this.hasBold = hasBold;
            this.hasBoldItalic = hasBoldItalic;
            this.hasStandAlone = hasStandAlone;
        }

        /// <summary>
        /// A name with no matching case, including null, gets the same result as "standard".
        /// </summary>
        public static FontType GetByMarkupRepresentation(string markupRepresentation)
        {
            switch (markupRepresentation)
            {
                case "buttons":
                    return new FontType("button_font", "buttons", false, false, false, true);
                case "delimiters":
                    return new FontType("delimiter_font", "delimiters", false, false, false, true);
                case "black":
                    return new FontType("Roboto-Black", "black", true, false, false, true);
                case "standard":
                    return new FontType("Roboto-", "standard", true, true, true, false);
                case "light":
                    return new FontType("Roboto-Light", "light", true, false, false, true);
                case "medium":
                    return new FontType("Roboto-Medium", "medium", true, false, false, true);
                case "regular":
                    return new FontType("Roboto-Regular", "regular", false, false, false, true);
                case "thin":
                    return new FontType("Roboto-Thin", "thin", true, false, false, true);
                case "condensed":
                    return new FontType("RobotoCondensed-", "condensed", true, true, true, false);
                case "condensed-light":
                    return new FontType("RobotoCondensed-Light", "condensed-light", true, false, false, true);
                case "condensed-regular":
                    return new FontType("RobotoCondensed-Regular", "condensed-regular", false, false, false, true);
                default:
                    return new FontType("Roboto-", "standard", true, true, true, false);
            }
        }

        /// <summary>
        /// Suffixes are appended in the order Bold then Italic. For "standard", a bold italic
        /// request gives the prefix plus "BoldItalic.ttf", and a plain request gives the prefix
        /// plus "Regular.ttf". For "regular", which has no variants, any request gives the prefix
        /// plus ".ttf".
        /// </summary>
        public string GetAssetsFileName(bool isBold, bool isItalic)
        {
            var res = assetsRepresentation;
            if (isBold && hasBold)
            {
                res += "Bold";
            }

            if (isItalic && hasItalic)
            {
                res += "Italic";
            }

            // "Regular" is added only for a plain request on a family without a stand-alone file.
            // A standalone family asked for an unsupported bold style keeps the bare prefix.
            if (!isItalic && !isBold && !hasStandAlone)
            {
                res += "Regular";
            }

            res += ".ttf";
            return res;
        }
    }
}
