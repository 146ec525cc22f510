namespace MIConvexHull
{
    /// <summary>
    /// A cell of a triangulation: a simplex with its vertices and the neighbouring cells, like a hull face.
    /// </summary>
    public abstract class TriangulationCell<TVertex, TCell> : ConvexFace<TVertex, TCell>
        where TVertex : IVertex
        where TCell : ConvexFace<TVertex, TCell>
    {
    }
}
