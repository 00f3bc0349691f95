/*
 * Produces numbers in 0..1 that fill the range more finely over time, and stops once a step would
 * fall below a minimum.
 */
namespace Quest.PowerGUI.ViewModel.Charts
{
    class NumGenerator
    {
        #region constructors/destructors
        internal NumGenerator(double fStart, double fDistance, double fMinDistance)
        {
            _Start = fStart;
            _Distance = _OriginalDistance = fDistance;
            _MinDistance = fMinDistance;
            Reset();
        }
        #endregion

        #region properties
        internal double Current { get { return _CurrentNumber; } }
        #endregion

        #region public methods
        internal void Reset()
        {
            _CurrentNumber = _Start;
            _Distance = _OriginalDistance;
        }

        /// <summary>
        /// Steps up by the distance, and reaching 1.0 halves the distance and restarts at it. With
        /// start 0.5, distance 0.5 and minimum 0.03 the values are 0.5, 0.25, 0.5, 0.75, 0.125, and
        /// so on. It returns false, leaving Current unchanged, once a halved step would drop below
        /// 0.03.
        /// </summary>
        internal bool Next()
        {
            double dCurrent = _CurrentNumber + _Distance;
            if (dCurrent >= 1.0)
            {
                if (_Distance / 2.0 < _MinDistance) // use max precision instead of failure
                    return false;
                _Distance /= 2.0;
                dCurrent = _Distance;
            }
            _CurrentNumber = dCurrent;
            return true;
        }
        #endregion

        #region members
        double _Distance;           // Distance between each generated for equal distribution
        double _OriginalDistance;
        double _MinDistance;        // Minimal distance between the generated numbers
        double _Start;
        double _CurrentNumber;
        #endregion
    }
}
