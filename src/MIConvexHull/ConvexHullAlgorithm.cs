namespace MIConvexHull
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Incremental convex hull in any dimension d >= 2: starts from a simplex of d + 1 of the points, then adds each
    /// point lying beyond some face, replacing the faces it sees by new faces joining it to their horizon ridges.
    /// Every step tests every face, so it suits small inputs.
    /// </summary>
    internal static class ConvexHullAlgorithm
    {
        class Facet { public int[] V; public double[] N; public double Offset; }

        internal static ConvexHull<TVertex, TFace> GetConvexHull<TVertex, TFace>(IList<TVertex> data, double PlaneDistanceTolerance)
            where TVertex : IVertex
            where TFace : ConvexFace<TVertex, TFace>, new()
        {
            if (data.Count == 0) return new ConvexHull<TVertex, TFace> { Points = new List<TVertex>(), Faces = new List<TFace>() };
            var p = data.Select(v => v.Position).ToList();
            int d = p[0].Length;

            // The first simplex: from point 0, each time the point farthest from the span of those chosen.
            var s = new List<int> { 0 };
            var basis = new List<double[]>();
            while (s.Count <= d)
            {
                int best = -1; double bestLength = PlaneDistanceTolerance; double[] bestR = null;
                for (int i = 0; i < p.Count; i++)
                {
                    var r = Residual(Sub(p[i], p[s[0]]), basis);
                    if (Norm(r) > bestLength) { best = i; bestLength = Norm(r); bestR = r; }
                }
                if (best < 0) throw new ArgumentException("The points span fewer than " + d + " dimensions.");
                s.Add(best);
                basis.Add(bestR.Select(x => x / bestLength).ToArray());
            }
            // Its centroid stays inside the hull as it grows, so it orients every normal.
            var c = new double[d];
            foreach (var i in s) for (int k = 0; k < d; k++) c[k] += p[i][k] / (d + 1);

            var faces = s.Select(j => MakeFacet(s.Where(i => i != j).ToArray(), p, c)).ToList();
            for (int i = 0; i < p.Count; i++)
            {
                // A face the point lies in the plane of goes too, so that no hull point is left within a side.
                var seen = faces.Where(f => Dot(f.N, p[i]) - f.Offset > -PlaneDistanceTolerance).ToList();
                if (!seen.Any(f => Dot(f.N, p[i]) - f.Offset > PlaneDistanceTolerance)) continue;
                // Ridges of the seen faces that only one of them has are the horizon.
                var horizon = seen.SelectMany(f => Enumerable.Range(0, d).Select(j => f.V.Where((_, k) => k != j).ToArray()))
                    .GroupBy(r => Key(r)).Where(g => g.Count() == 1).Select(g => g.First()).ToList();
                faces.RemoveAll(seen.Contains);
                faces.AddRange(horizon.Select(r => MakeFacet(r.Concat(new[] { i }).ToArray(), p, c)));
            }

            var made = faces.Select(f => new TFace { Vertices = f.V.Select(i => data[i]).ToArray(), Normal = f.N, Adjacency = new TFace[d] }).ToList();
            // Two faces sharing the ridge without vertex j of one are neighbours across j.
            foreach (var g in Enumerable.Range(0, faces.Count).SelectMany(n => Enumerable.Range(0, d).Select(j => new { n, j }))
                .GroupBy(t => Key(faces[t.n].V.Where((_, k) => k != t.j))))
            {
                var a = g.ToArray();
                made[a[0].n].Adjacency[a[0].j] = made[a[1].n];
                made[a[1].n].Adjacency[a[1].j] = made[a[0].n];
            }
            return new ConvexHull<TVertex, TFace>
            {
                Points = faces.SelectMany(f => f.V).Distinct().OrderBy(i => i).Select(i => data[i]).ToList(),
                Faces = made
            };
        }

        // The plane through the d points v: its normal is the axis direction least in their span, pointing away from c.
        static Facet MakeFacet(int[] v, List<double[]> p, double[] c)
        {
            var b = new List<double[]>();
            for (int j = 1; j < v.Length; j++)
            {
                var r = Residual(Sub(p[v[j]], p[v[0]]), b);
                b.Add(r.Select(x => x / Norm(r)).ToArray());
            }
            var n = Enumerable.Range(0, c.Length).Select(k => Residual(c.Select((_, m) => m == k ? 1.0 : 0.0).ToArray(), b))
                .OrderByDescending(Norm).First();
            double length = Norm(n);
            n = n.Select(x => x / length).ToArray();
            if (Dot(n, c) > Dot(n, p[v[0]])) n = n.Select(x => -x).ToArray();
            return new Facet { V = v, N = n, Offset = Dot(n, p[v[0]]) };
        }

        static string Key(IEnumerable<int> ridge) { return string.Join(",", ridge.OrderBy(i => i)); }

        static double[] Sub(double[] a, double[] b) { return a.Select((x, k) => x - b[k]).ToArray(); }

        static double Dot(double[] a, double[] b) { return a.Select((x, k) => x * b[k]).Sum(); }

        static double Norm(double[] a) { return Math.Sqrt(Dot(a, a)); }

        // a less its components along the orthonormal vectors b.
        static double[] Residual(double[] a, List<double[]> b)
        {
            foreach (var e in b) { double t = Dot(a, e); a = a.Select((x, k) => x - t * e[k]).ToArray(); }
            return a;
        }
    }
}
