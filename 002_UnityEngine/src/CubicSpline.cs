/*
 * Fits a smooth curve through 3D points as one cubic spline per coordinate, each parameterised by
 * cumulative chord length. The constructor measures those distances and builds three Spline2D
 * objects that share one distance array. Each Spline2D fills a tridiagonal system, solves it with
 * SplineFit.Fit for a slope at every point, and keeps two coefficients per segment. GetSplinePoint
 * evaluates all three splines at the same distance. Looping adds three wrapped points and keeps
 * evaluation away from the open ends.
 */
using UnityEngine;

public class CubicSpline
{
    /// <summary>
    /// Tridiagonal matrix of n rows: m_A holds the band below the diagonal, m_B the diagonal, and
    /// m_C the band above. The caller fills all three before calling Fit; m_A[0] and m_C[n-1] do
    /// not affect the result.
    /// </summary>
    public class SplineFit
    {
        public float[] m_A;
        public float[] m_B;
        public float[] m_C;

        public SplineFit(int n)
        {
            m_A = new float[n];
            m_B = new float[n];
            m_C = new float[n];
        }

        /// <summary>
        /// Runs forward elimination, then back substitution, with no pivoting. cPrime and dPrime
        /// hold each row's upper entry and right side after the row above has been used to clear
        /// m_A[i]. A zero pivot gives infinities or NaN rather than an exception.
        /// </summary>
        public float[] Fit(float[] d)
        {
            int n = this.m_A.Length;
            float[] cPrime = new float[n];
            float[] dPrime = new float[n];
            float[] fittedValues = new float[n];
            cPrime[0] = m_C[0] / m_B[0];
            dPrime[0] = d[0] / m_B[0];
            for (int i = 1; i < n; i++)
            {
                cPrime[i] = m_C[i] / (m_B[i] - cPrime[i - 1] * m_A[i]);
            }

            for (int i = 1; i < n; i++)
            {
                dPrime[i] = (d[i] - dPrime[i - 1] * m_A[i]) / (m_B[i] - cPrime[i - 1] * m_A[i]);
            }
            fittedValues[n - 1] = dPrime[n - 1];
            for (int i = n - 2; i >= 0; i--)
            {
                fittedValues[i] = dPrime[i] - cPrime[i] * fittedValues[i + 1];
            }
            return fittedValues;
        }
    }

    public class Spline2D
    {
        private float[] a, b, d, q;
        private int index;

        /// <summary>
        /// Solves for the slope k at each knot. Interior rows make the second derivative continuous
        /// at knot i, and the first and last rows set it to zero at the two ends. Needs at least
        /// two knots with d strictly increasing, because a zero spacing h divides by zero. d and q
        /// are kept by reference, not copied.
        /// </summary>
        public Spline2D(float[] d, float[] q)
        {
            this.d = d;
            this.q = q;

            int n = d.Length;
            float[] rhs = new float[n];
            SplineFit m_curve = new SplineFit(n);
            float h0 = 0.0f, h1 = 0.0f, v0 = 0.0f, v1 = 0.0f;

            h0 = d[1] - d[0];
            m_curve.m_C[0] = 1.0f / h0;
            m_curve.m_B[0] = 2 * m_curve.m_C[0];
            rhs[0] = 3 * (q[1] - q[0]) / (h0 * h0);

            for (int i = 1; i < n - 1; ++i)
            {
                h0 = d[i] - d[i - 1];
                h1 = d[i + 1] - d[i];
                m_curve.m_A[i] = 1.0f / h0;
                m_curve.m_C[i] = 1.0f / h1;
                m_curve.m_B[i] = 2.0f * (m_curve.m_A[i] + m_curve.m_C[i]);
                v0 = q[i] - q[i - 1];
                v1 = q[i + 1] - q[i];
                rhs[i] = 3 * (v0 / (h0 * h0) + v1 / (h1 * h1));
            }

            h0 = d[n - 1] - d[n - 2];
            v0 = q[n - 1] - q[n - 2];
            m_curve.m_A[n - 1] = 1.0f / h0;
            m_curve.m_B[n - 1] = 2 * m_curve.m_A[n - 1];
            rhs[n - 1] = 3 * (v0 / (h0 * h0));

            float[] k = m_curve.Fit(rhs);

            this.a = new float[n - 1];
            this.b = new float[n - 1];
            for (int i = 1; i < n; ++i)
            {
                h0 = d[i] - d[i - 1];
                v0 = q[i] - q[i - 1];
                // a and b bend the chord between knots i-1 and i so that the segment's end slopes
                // equal k[i-1] and k[i]. Both are zero when those slopes match the chord.
                a[i - 1] = k[i - 1] * h0 - v0;
                b[i - 1] = -k[i] * h0 + v0;
            }
        }

        public float GetSplinePoint(float d)
        {
            return GetSplinePoint(d, FindIndex(d));
        }

        /// <summary>
        /// Starts from the segment found by the previous call, so nearby successive queries walk
        /// only a few steps. The result stays in 0..n-2. A d outside the knots therefore uses an
        /// end segment with t outside 0..1, which extends that segment's cubic.
        /// </summary>
        private int FindIndex(float d)
        {
            if (d >= this.d[index])
            {
                while (index < this.d.Length - 2 && d > this.d[index + 1])
                    ++index;
            }
            else
            {
                while (index > 0 && d < this.d[index])
                    --index;
            }
            return index;
        }

        private float GetSplinePoint(float d, int j)
        {
            float t = (d - this.d[j]) / (this.d[j + 1] - this.d[j]);
            return (1 - t) * q[j] + t * q[j + 1] + t * (1 - t) * (a[j] * (1 - t) + b[j] * t);
        }
    }

    Spline2D m_xSpline;
    Spline2D m_ySpline;
    Spline2D m_zSpline;

    float m_distMin;
    float m_distMax;
    bool m_isLooping;

    public CubicSpline(Vector3[] splinePoints, bool isLooping = false)
    {
        m_isLooping = isLooping;
        int size = splinePoints.Length;
        int splineSize = isLooping ? size + 3 : size;
        float[] inputSpline_X = new float[splineSize];
        float[] inputSpline_Y = new float[splineSize];
        float[] inputSpline_Z = new float[splineSize];

        for (int i = 0; i < size; ++i)
        {
            inputSpline_X[i] = splinePoints[i].x;
            inputSpline_Y[i] = splinePoints[i].y;
            inputSpline_Z[i] = splinePoints[i].z;
        }

        if (isLooping)
        {
            for (int i = size; i < splineSize; ++i)
            {
                inputSpline_X[i] = splinePoints[i - size].x;
                inputSpline_Y[i] = splinePoints[i - size].y;
                inputSpline_Z[i] = splinePoints[i - size].z;
            }
        }

        // Running chord length: points (0,0,0), (3,4,0) and (3,4,12) give 0, 5 and 17.
        float[] d = new float[splineSize];
        d[0] = 0.0f;
        float sum = 0;
        for (int i = 1; i < splineSize; i++)
        {
            sum += Mathf.Sqrt(Mathf.Pow(inputSpline_X[i] - inputSpline_X[i - 1], 2) + Mathf.Pow(inputSpline_Y[i] - inputSpline_Y[i - 1], 2) + Mathf.Pow(inputSpline_Z[i] - inputSpline_Z[i - 1], 2));
            d[i] = sum;
        }

        // In a loop d[size] is the distance to the copy of the first point. So m_distMax is one
        // full lap and m_distMin is the length of the first segment.
        m_distMin = isLooping ? d[1] : d[0];
        m_distMax = isLooping ? d[splineSize - 3] : d[splineSize - 1];
        m_xSpline = new Spline2D(d, inputSpline_X);
        m_ySpline = new Spline2D(d, inputSpline_Y);
        m_zSpline = new Spline2D(d, inputSpline_Z);
    }

    public float Dist
    {
        get { return m_distMax; }
    }

    public bool IsLooping
    {
        get { return m_isLooping; }
    }

    public Vector3 GetSplinePoint(float d)
    {
        // Wraps d into one lap, then lifts values below m_distMin by a lap. Evaluation therefore
        // stays between d[1] and d[size+1], clear of the first and last segments' interiors. With
        // a lap of 10 and m_distMin 2, 23 becomes 3 and 1 becomes 11.
        if (m_isLooping)
        {
            while (d > m_distMax)
            {
                d -= m_distMax;
            }
            while (d < 0.0f)
            {
                d += m_distMax;
            }
            if (d < m_distMin)
            {
                d += m_distMax;
            }
        }
        return new Vector3(m_xSpline.GetSplinePoint(d), m_ySpline.GetSplinePoint(d), m_zSpline.GetSplinePoint(d));
    }

    public Vector3[] Interpolate(int N)
    {
        // The samples are evenly spaced by distance from 0 to Dist inclusive; one sample is the
        // point at 0. N ≤ 0 returns null.
        if (N > 0)
        {
            var splinePoints = new Vector3[N];
            for (int i = 0; i < N; ++i)
            {
                splinePoints[i] = GetSplinePoint(m_distMax * ((i * 1.0f) / Mathf.Max(1, N - 1)));
            }
            return splinePoints;
        }
        return null;
    }

    public Vector3[] Interpolate(int N, float start, float end)
    {
        // start and end are fractions of Dist. An end before start is raised by whole laps, so 0.8
        // to 0.2 samples 0.8 to 1.2 across the loop's seam.
        while(end < start)
        {
            ++end;
        }

        if (N > 0)
        {
            var splinePoints = new Vector3[N];
            for (int i = 0; i < N; ++i)
            {
                float d = m_distMax * (start + (end - start) * ((i * 1.0f) / Mathf.Max(1, N - 1)));
                splinePoints[i] = GetSplinePoint(d);
            }
            return splinePoints;
        }
        return null;
    }
}
