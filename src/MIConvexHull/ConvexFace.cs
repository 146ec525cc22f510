namespace MIConvexHull
{
    /// <summary>
    /// A face of the hull: a simplex of d vertices in d dimensions. Faces must derive from ConvexFace
    /// and have a parameterless constructor.
    /// </summary>
    public abstract class ConvexFace<TVertex, TFace>
        where TVertex : IVertex
        where TFace : ConvexFace<TVertex, TFace>
    {
        // Adjacency[i] is the neighbouring face across from Vertices[i] (sharing all the other vertices).
        public TFace[] Adjacency { get; set; }

        public TVertex[] Vertices { get; set; }

        // Outward unit normal of the face's plane.
        public double[] Normal { get; set; }
    }

    /// <summary>
    /// The face type used when none is given.
    /// </summary>
    public class DefaultConvexFace<TVertex> : ConvexFace<TVertex, DefaultConvexFace<TVertex>>
        where TVertex : IVertex
    {
    }
}
