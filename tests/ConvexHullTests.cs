using System.Collections.Generic;
using System.Linq;
using MIConvexHull;
using Xunit;

public class ConvexHullTests
{
    [Fact]
    public void HullOfSquareAndCubeLeavesInnerPointsOut()
    {
        var square = ConvexHull.Create(new List<double[]> { new[] { 0.0, 0 }, new[] { 2.0, 0 }, new[] { 1.0, 1 }, new[] { 2.0, 2 }, new[] { 0.0, 2 } });
        Assert.Equal(4, square.Points.Count());
        Assert.Equal(4, square.Faces.Count());
        Assert.DoesNotContain(square.Points, v => v.Position[0] == 1);
        // A point on a side is left out wherever it stands in the input.
        var side = ConvexHull.Create(new List<double[]> { new[] { 1.0, 0 }, new[] { 0.0, 0 }, new[] { 2.0, 0 }, new[] { 2.0, 2 }, new[] { 0.0, 2 } });
        Assert.Equal(4, side.Points.Count());
        Assert.Equal(4, side.Faces.Count());

        var cube = new List<double[]> { new[] { 0.5, 0.5, 0.5 }, new[] { 0.2, 0.7, 0.4 } };
        for (int i = 0; i < 8; i++) cube.Add(new double[] { i & 1, (i >> 1) & 1, (i >> 2) & 1 });
        var hull = ConvexHull.Create(cube);
        Assert.Equal(8, hull.Points.Count());
        Assert.Equal(12, hull.Faces.Count());
        foreach (var f in hull.Faces)
        {
            Assert.Equal(3, f.Vertices.Length);
            // A unit normal along an axis with every point behind the face, and a neighbour across each vertex
            // that shares the other two.
            Assert.Equal(1, f.Normal.Sum(x => x * x), 9);
            Assert.Equal(1, f.Normal.Count(x => System.Math.Abs(x) > 1e-9));
            Assert.All(cube, q => Assert.True(f.Normal.Select((n, k) => n * (q[k] - f.Vertices[0].Position[k])).Sum() < 1e-9));
            for (int j = 0; j < 3; j++)
                Assert.Equal(2, f.Adjacency[j].Vertices.Intersect(f.Vertices.Where((_, k) => k != j)).Count());
        }
    }
}
