namespace MIConvexHull
{
    /// <summary>
    /// A vertex that is just its coordinates.
    /// </summary>
    public class DefaultVertex : IVertex
    {
        public double[] Position { get; set; }
    }
}
