/*
 * Vertex contract: a vertex's coordinates are read as an array of doubles.
 */
namespace MIConvexHull
{
	public interface IVertex
	{
		double[] Position { get; }
	}
}
