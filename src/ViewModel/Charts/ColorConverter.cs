/*
 * Converts a hue, saturation and lightness colour to an opaque System.Drawing.Color. It takes
 * either bytes, which are scaled to 0..1, or doubles already in that range.
 */
using System;
using System.Drawing;

namespace Quest.PowerGUI.ViewModel.Charts
{
    class ColorConverter
    {
        #region Public Methods
        public static Color FromHSL(byte h, byte sl, byte l)
        {
            return FromHSL(h / 255.0, sl / 255.0, l / 255.0);
        }

        /// <summary>
        /// v is the brightest channel and m the dimmest. The hue, scaled to 0..6, picks one of six
        /// sextants, and fract places the middle channel between them. Example: h 0, sl 1, l 0.5
        /// gives v 1, m 0, sextant 0 and fract 0, so RGB is 255, 0, 0.
        /// </summary>
        public static Color FromHSL(double h, double sl, double l)
        {
            double v;
            double r, g, b;

            r = l;   // default to gray
            g = l;
            b = l;

            v = (l <= 0.5) ? (l * (1.0 + sl)) : (l + sl - l * sl);

            // Zero lightness gives a v of zero and keeps the gray default, which is black.
            if (v > 0)
            {
                double m;
                double sv;
                int sextant;
                double fract, vsf, mid1, mid2;
                
                m = l + l - v;
                sv = (v - m) / v;
                h *= 6.0;
                sextant = (int)h;
                fract = h - sextant;
                vsf = v * sv * fract;
                mid1 = m + vsf;
                mid2 = v - vsf;

                switch (sextant)
                {
                    case 0:
                    // Sextant 6 is reached only when h is exactly 1.0, and it gives the same red
                    // edge as 0.
                    case 6:
                        r = v;
                        g = mid1;
                        b = m;
                        break;
                    case 1:
                        r = mid2;
                        g = v;
                        b = m;
                        break;
                    case 2:
                        r = m;
                        g = v;
                        b = mid1;
                        break;
                    case 3:
                        r = m;
                        g = mid2;
                        b = v;
                        break;
                    case 4:
                        r = mid1;
                        g = m;
                        b = v;
                        break;
                    case 5:
                        r = v;
                        g = m;
                        b = mid2;
                        break;
                }
            }
            return Color.FromArgb(Convert.ToByte(r * 255.0f), Convert.ToByte(g * 255.0f), Convert.ToByte(b * 255.0f));
        }
        #endregion
    }
}
