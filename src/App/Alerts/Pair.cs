namespace App.Alerts
{
    /// <summary>
    /// Two values that serialize to JSON by these property names, where a Tuple would write
    /// Item1 and Item2.
    /// </summary>
    internal sealed class Pair<T1, T2>
    {
        public T1 First { get; set; }

        public T2 Second { get; set; }

        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }
}
