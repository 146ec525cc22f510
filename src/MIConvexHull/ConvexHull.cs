namespace MIConvexHull
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// An N-dimensional convex hull.
    /// </summary>
    public static class ConvexHull
    {
        /// <summary>
        /// Creates an N-dimensional convex hull from the supplied data.
        /// </summary>
        /// <typeparam name="TVertex">An instance of a class that defines the vertex type. It must implement MIConvexHull.IVertex</typeparam>
        /// <typeparam name="TFace">An instance of a ConvexFace type. An empty parameterless constructor must exist.</typeparam>
        /// <param name="data">The points from which to compute the convex hull</param>
        /// <param name="PlaneDistanceTolerance">The tolerance for points that lie in the plane of the hull.</param>
        public static ConvexHull<TVertex, TFace> Create<TVertex, TFace>(IList<TVertex> data, double PlaneDistanceTolerance = 1e-10)
            where TVertex : IVertex
            where TFace : ConvexFace<TVertex, TFace>, new()
        {
            // Forwards to the generic class, which throws on a null list.
            return ConvexHull<TVertex, TFace>.Create(data, PlaneDistanceTolerance);
        }

        /// <summary>
        /// Creates an N-dimensional convex hull from the supplied data.
        /// </summary>
        /// <typeparam name="TVertex">An IVertex type.</typeparam>
        /// <param name="data">The points from which to compute the convex hull.</param>
        /// <param name="PlaneDistanceTolerance">The tolerance for points that lie in the plane of the hull.</param>
        public static ConvexHull<TVertex, DefaultConvexFace<TVertex>> Create<TVertex>(IList<TVertex> data, double PlaneDistanceTolerance = 1e-10)
            where TVertex : IVertex
        {
            // Same as above, with DefaultConvexFace as the face type.
            return ConvexHull<TVertex, DefaultConvexFace<TVertex>>.Create(data, PlaneDistanceTolerance);
        }

        /// <summary>
        /// Creates a convex hull from a list of points.
        /// </summary>
        /// <param name="data">The points from which to compute the convex hull.</param>
        /// <param name="PlaneDistanceTolerance">The tolerance for points that lie in the plane of the hull.</param>
        public static ConvexHull<DefaultVertex, DefaultConvexFace<DefaultVertex>> Create(IList<double[]> data, double PlaneDistanceTolerance = 1e-10)
        {
            // Wraps each coordinate array in a DefaultVertex. A null list throws here from Select,
            // before the generic null check is reached.
            var d = data.Select(p => new DefaultVertex { Position = p }).ToList();

            return ConvexHull<DefaultVertex, DefaultConvexFace<DefaultVertex>>.Create(d, PlaneDistanceTolerance);
        }
    }

    /// <summary>
    /// An N-dimensional convex hull. Use the Points property to access the input, transformed data (as returned by ConvexHull.Create()).
    /// </summary>
    /// <typeparam name="TVertex">An instance of a class that defines the vertex type. It must implement MIConvexHull.IVertex.</typeparam>
    /// <typeparam name="TFace">An instance of a ConvexFace type. An empty parameterless constructor must exist.</typeparam>
    public class ConvexHull<TVertex, TFace>

        where TVertex : IVertex
        where TFace : ConvexFace<TVertex, TFace>, new()
    {
        /// <summary>
        /// Internal, so hulls are made only through Create.
        /// </summary>
        internal ConvexHull() { }

        /// <summary>
        /// The vertices of the convex hull.
        /// </summary>
        public IEnumerable<TVertex> Points { get; internal set; }

        /// <summary>
        /// Gets the faces.
        /// </summary>
        /// <value>
        /// The faces.
        /// </value>
        public IEnumerable<TFace> Faces { get; internal set; }

        /// <summary>
        /// Creates an N-dimensional convex hull from the supplied data.
        /// </summary>
        /// <param name="data">The points from which to compute the convex hull.</param>
        /// <param name="PlaneDistanceTolerance">The tolerance for points that lie in the plane of the hull.</param>
        public static ConvexHull<TVertex, TFace> Create(IList<TVertex> data, double PlaneDistanceTolerance)
        {
            // Only a null list is rejected; an empty list goes on to the algorithm.
            if (data == null)
            {
                throw new ArgumentNullException("The supplied data is null.");
            }

            // Points closer to a face plane than PlaneDistanceTolerance count as lying in that
            // plane.
            return ConvexHullAlgorithm.GetConvexHull<TVertex, TFace>(data, PlaneDistanceTolerance);
        }
    }
}
