/*
 * Holds two values of any two types together; the constructor sets both, and outside code can only
 * read them.
 */
namespace Quest.PowerGUI
{
    /// <summary>
    /// Two values returned together.
    /// </summary>
    public class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; private set; }
        public TSecond Second { get; private set; }
    }
}
