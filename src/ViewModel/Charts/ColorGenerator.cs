/*
 * Hands out chart colours one at a time by walking hue, then luminance, then saturation through
 * three NumGenerators. Any colour too close to one already handed out is skipped. Every returned
 * colour joins a set that UsedColors can read or replace, so colours already in use are avoided.
 */
using System.Drawing;
using System.Collections.Generic;
using System;
using System.Linq;


namespace Quest.PowerGUI.ViewModel.Charts
{
    class ColorGenerator
    {
        #region constructors/destructors
        /// <summary>
        /// Advances by generating nCount colours and discarding them; they still enter the used
        /// set.
        /// </summary>
        public void Skip(int nCount)
        {
            Next(nCount);
        }
        #endregion

        #region properties
        public IEnumerable<Color> UsedColors
        {
            get
            {
                return _Visited;
            }
            set
            {
                _Visited = new HashSet<Color>(value);
            }
        }

        #endregion
        #region public methods
        public Color[] Next(int nCount)
        {
            Color[] ccResult = new Color[nCount];

            for (int i = 0; i < nCount; ++i)
            {
                ccResult[i] = Next();
            }

            return ccResult;
        }


        public Color Next()
        {
            return GenerateNextColor();
        }
        #endregion

        #region private methods
        bool ColorExists(Color clr)
        {
            // Close means every RGB channel differs by less than 15 from some used colour, so
            // 100,0,0 and 110,10,5 count as the same.
            return _Visited.Any(c =>
                Math.Abs(c.R - clr.R) < 15 &&
                Math.Abs(c.G - clr.G) < 15 &&
                Math.Abs(c.B - clr.B) < 15);
        }

        Color GenerateNextColor()
        {
            Color clrResult;

            // Generate as many colors as we want
            while (true)
            {
                double hue = _genHue.Current;
                double lum = _genLum.Current * 0.6 + 0.2; // Normalize luminance from 0.2 to 0.8
                double sat = 1.0 - _genSat.Current;

                clrResult = ColorConverter.FromHSL(hue, sat, lum);
                // Hue varies fastest. When it runs out, luminance steps and hue restarts; when
                // luminance runs out, saturation steps and both restart.
                if (!_genHue.Next())
                {
                    if (!_genLum.Next())
                    {
                        if (!_genSat.Next())
                        {
                            // Once all three generators are exhausted, the loop ends and returns
                            // this colour even if it is close to a used one.
                            break;
                        }
                        _genLum.Reset();
                    }
                    _genHue.Reset();
                }
                if (!ColorExists(clrResult))
                    break;
            }

            _Visited.Add(clrResult);
            return clrResult;
        }
        #endregion

        #region private members
        NumGenerator _genHue = new NumGenerator(0.0, 0.333333333, 0.03);
        NumGenerator _genLum = new NumGenerator(0.5, 0.5, 0.03);
        NumGenerator _genSat = new NumGenerator(0.0, 0.5, 0.03);

        HashSet<Color> _Visited = new HashSet<Color>();
        #endregion
    }
}
