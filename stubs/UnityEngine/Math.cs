// Stand-in for Unity's math types: vectors, quaternions (Unity's Euler order Z, X, Y), matrices,
// Mathf, colours, rectangles, bounds, rays and Random.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        /// <summary>
        /// In this stub any index other than 0, negative ones included, reads or writes y, while
        /// Unity's Vector2 indexer throws IndexOutOfRangeException for an index outside 0 and 1.
        /// </summary>
        public float this[int i] { get { return i == 0 ? x : y; } set { if (i == 0) x = value; else y = value; } }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 up { get { return new Vector2(0, 1); } }
        public static Vector2 down { get { return new Vector2(0, -1); } }
        public static Vector2 left { get { return new Vector2(-1, 0); } }
        public static Vector2 right { get { return new Vector2(1, 0); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public float sqrMagnitude { get { return x * x + y * y; } }
        public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public void Normalize() { this = normalized; }
        public void Set(float nx, float ny) { x = nx; y = ny; }
        public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
        public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
        public static Vector2 MoveTowards(Vector2 cur, Vector2 target, float maxDelta)
        {
            Vector2 d = target - cur; float m = d.magnitude;
            return m <= maxDelta || m == 0 ? target : cur + d / m * maxDelta;
        }
        public static float Angle(Vector2 from, Vector2 to)
        {
            float den = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (den < 1e-15f) return 0;
            return (float)Math.Acos(Mathf.Clamp(Dot(from, to) / den, -1, 1)) * Mathf.Rad2Deg;
        }
        public static float SignedAngle(Vector2 from, Vector2 to) { return Angle(from, to) * Mathf.Sign(from.x * to.y - from.y * to.x); }
        public static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
        public static Vector2 Min(Vector2 a, Vector2 b) { return new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y)); }
        public static Vector2 Max(Vector2 a, Vector2 b) { return new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y)); }
        public static Vector2 ClampMagnitude(Vector2 v, float max) { return v.sqrMagnitude > max * max ? v.normalized * max : v; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.x / b.x, a.y / b.y); }
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public bool Equals(Vector2 o) { return x == o.x && y == o.y; }
        public override bool Equals(object o) { return o is Vector2 v && Equals(v); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public static Vector2Int zero { get { return new Vector2Int(0, 0); } }
        public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x + b.x, a.y + b.y); }
        public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x - b.x, a.y - b.y); }
        public static bool operator ==(Vector2Int a, Vector2Int b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2Int a, Vector2Int b) { return !(a == b); }
        public static implicit operator Vector2(Vector2Int v) { return new Vector2(v.x, v.y); }
        public bool Equals(Vector2Int o) { return this == o; }
        public override bool Equals(object o) { return o is Vector2Int v && Equals(v); }
        public override int GetHashCode() { return x ^ (y << 2); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
        public float this[int i]
        {
            // In this stub every index other than 0 and 1, negative ones included, maps to z for
            // both reading and writing, while Unity throws IndexOutOfRangeException for an index
            // outside 0 to 2.
            get { return i == 0 ? x : i == 1 ? y : z; }
            set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
        }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 back { get { return new Vector3(0, 0, -1); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public Vector3 normalized { get { return Normalize(this); } }
        public void Normalize() { this = Normalize(this); }
        public void Set(float nx, float ny, float nz) { x = nx; y = ny; z = nz; }
        public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
        public static float Magnitude(Vector3 v) { return v.magnitude; }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        /// <summary>
        /// This stub uses plain clamped Lerp, so the result cuts straight between a and b, while
        /// Unity's Slerp turns along the arc between the two directions and interpolates their
        /// lengths separately. Example: from (1,0,0) to (0,1,0) at t = 0.5 this gives (0.5,0.5,0),
        /// length about 0.707, where Unity gives a vector of length 1.
        /// </summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t) { return Lerp(a, b, t); }
        public static Vector3 MoveTowards(Vector3 cur, Vector3 target, float maxDelta)
        {
            Vector3 d = target - cur; float m = d.magnitude;
            return m <= maxDelta || m == 0 ? target : cur + d / m * maxDelta;
        }
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, float.PositiveInfinity, Time.deltaTime);
        }
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            float vx = currentVelocity.x, vy = currentVelocity.y, vz = currentVelocity.z;
            var r = new Vector3(Mathf.SmoothDamp(current.x, target.x, ref vx, smoothTime, maxSpeed, deltaTime),
                                Mathf.SmoothDamp(current.y, target.y, ref vy, smoothTime, maxSpeed, deltaTime),
                                Mathf.SmoothDamp(current.z, target.z, ref vz, smoothTime, maxSpeed, deltaTime));
            currentVelocity = new Vector3(vx, vy, vz);
            return r;
        }
        public static float Angle(Vector3 from, Vector3 to)
        {
            float den = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (den < 1e-15f) return 0;
            return (float)Math.Acos(Mathf.Clamp(Dot(from, to) / den, -1, 1)) * Mathf.Rad2Deg;
        }
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            return Angle(from, to) * Mathf.Sign(Dot(axis, Cross(from, to)));
        }
        public static Vector3 Project(Vector3 v, Vector3 n) { float d = Dot(n, n); return d < 1e-15f ? zero : n * Dot(v, n) / d; }
        public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) { return v - Project(v, n); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public void Scale(Vector3 s) { x *= s.x; y *= s.y; z *= s.z; }
        public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
        public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
        public static Vector3 ClampMagnitude(Vector3 v, float max) { return v.sqrMagnitude > max * max ? v.normalized * max : v; }
        public static Vector3 Reflect(Vector3 d, Vector3 n) { return -2f * Dot(n, d) * n + d; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public bool Equals(Vector3 o) { return x == o.x && y == o.y && z == o.z; }
        public override bool Equals(object o) { return o is Vector3 v && Equals(v); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
        public string ToString(string format) { return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x.ToString(format), y.ToString(format), z.ToString(format)); }
    }

    public struct Vector4 : IEquatable<Vector4>
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public Vector4(float x, float y, float z) : this(x, y, z, 0) { }
        public float this[int i]
        {
            // In this stub every index past 2, and any negative index, maps to w, while Unity
            // throws IndexOutOfRangeException for an index outside 0 to 3.
            get { return i == 0 ? x : i == 1 ? y : i == 2 ? z : w; }
            set { if (i == 0) x = value; else if (i == 1) y = value; else if (i == 2) z = value; else w = value; }
        }
        public static Vector4 zero { get { return new Vector4(0, 0, 0, 0); } }
        public static Vector4 one { get { return new Vector4(1, 1, 1, 1); } }
        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w); }
        public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w); }
        public static Vector4 operator *(Vector4 a, float d) { return new Vector4(a.x * d, a.y * d, a.z * d, a.w * d); }
        public static Vector4 operator /(Vector4 a, float d) { return new Vector4(a.x / d, a.y / d, a.z / d, a.w / d); }
        /// <summary>
        /// This stub compares components exactly through Equals, so vectors that differ only by
        /// float rounding are unequal. Unity's Vector4 == counts two vectors as equal when the
        /// squared length of their difference is below a small epsilon.
        /// </summary>
        public static bool operator ==(Vector4 a, Vector4 b) { return a.Equals(b); }
        public static bool operator !=(Vector4 a, Vector4 b) { return !a.Equals(b); }
        public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0); }
        public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
        public static implicit operator Vector4(Vector2 v) { return new Vector4(v.x, v.y, 0, 0); }
        public static implicit operator Vector2(Vector4 v) { return new Vector2(v.x, v.y); }
        public bool Equals(Vector4 o) { return x == o.x && y == o.y && z == o.z && w == o.w; }
        public override bool Equals(object o) { return o is Vector4 v && Equals(v); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
    }

    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis = axis.normalized;
            double h = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }

        /// <summary>Unity's order: rotate about z, then x, then y (worked in double, so whole angles read back whole).</summary>
        public static Quaternion Euler(float ex, float ey, float ez)
        {
            double hx = ex * Math.PI / 360, hy = ey * Math.PI / 360, hz = ez * Math.PI / 360;
            double cx = Math.Cos(hx), sx = Math.Sin(hx), cy = Math.Cos(hy), sy = Math.Sin(hy), cz = Math.Cos(hz), sz = Math.Sin(hz);
            return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
        }
        public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

        public Vector3 eulerAngles
        {
            get
            {
                // R = Ry * Rx * Rz; m12 = -sin(x)
                double qx = x, qy = y, qz = z, qw = w;
                double xx = qx * qx, yy = qy * qy, zz = qz * qz;
                double sx = Math.Max(-1, Math.Min(1, -2 * (qy * qz - qw * qx)));
                double ax, ay, az;
                if (Math.Abs(sx) < 0.99999)
                {
                    ax = Math.Asin(sx);
                    ay = Math.Atan2(2 * (qx * qz + qw * qy), 1 - 2 * (xx + yy));
                    az = Math.Atan2(2 * (qx * qy + qw * qz), 1 - 2 * (xx + zz));
                }
                else
                {
                    ax = Math.PI / 2 * Math.Sign(sx);
                    ay = 0;
                    az = Math.Atan2(-2 * (qx * qy - qw * qz), 1 - 2 * (yy + zz));
                    if (sx < 0) az = -az;
                }
                return new Vector3(Norm(ax), Norm(ay), Norm(az));
            }
            set { this = Euler(value); }
        }
        static float Norm(double radians)
        {
            float a = (float)(radians * 180 / Math.PI) % 360f;
            if (a < 0) a += 360f;
            return a >= 359.9999f ? 0 : a + 0f; // + 0f turns -0 into 0
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float x2 = q.x * 2, y2 = q.y * 2, z2 = q.z * 2;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                (1 - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
                (xy + wz) * v.x + (1 - (xx + zz)) * v.y + (yz - wx) * v.z,
                (xz - wy) * v.x + (yz + wx) * v.y + (1 - (xx + yy)) * v.z);
        }
        public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
        public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n); }
        public static float Angle(Quaternion a, Quaternion b)
        {
            float d = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return d > 0.999999f ? 0 : (float)Math.Acos(d) * 2f * Mathf.Rad2Deg;
        }
        public Quaternion normalized
        {
            get
            {
                double m = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
                return m < 1e-6 ? identity : new Quaternion((float)(x / m), (float)(y / m), (float)(z / m), (float)(w / m));
            }
        }
        public static Quaternion Normalize(Quaternion q) { return q.normalized; }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }
        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float d = Dot(a, b);
            if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
            if (d > 0.9995f) return Lerp(a, b, t);
            double th = Math.Acos(d), s = Math.Sin(th);
            float wa = (float)(Math.Sin((1 - t) * th) / s), wb = (float)(Math.Sin(t * th) / s);
            return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
        }
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (Dot(a, b) < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
        }
        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            return angle == 0 ? to : SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
        }
        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            forward = forward.normalized;
            if (forward.sqrMagnitude < 1e-10f) return identity;
            Vector3 right = Vector3.Cross(up, forward).normalized;
            if (right.sqrMagnitude < 1e-10f) right = Vector3.Cross(Vector3.forward, forward).normalized;
            up = Vector3.Cross(forward, right);
            return FromBasis(right, up, forward);
        }
        internal static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
        {
            float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
            float tr = m00 + m11 + m22;
            Quaternion q;
            if (tr > 0) { float s = (float)Math.Sqrt(tr + 1) * 2; q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
            else if (m00 > m11 && m00 > m22) { float s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2; q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
            else if (m11 > m22) { float s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2; q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
            else { float s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2; q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
            return q.normalized;
        }
        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 axis = Vector3.Cross(from, to);
            float angle = Vector3.Angle(from, to);
            if (axis.sqrMagnitude < 1e-10f)
            {
                if (angle < 90) return identity;
                axis = Vector3.Cross(from, Vector3.right);
                if (axis.sqrMagnitude < 1e-10f) axis = Vector3.Cross(from, Vector3.up);
            }
            return AngleAxis(angle, axis);
        }
        public void ToAngleAxis(out float angle, out Vector3 axis)
        {
            var q = normalized;
            angle = 2f * (float)Math.Acos(Mathf.Clamp(q.w, -1, 1)) * Mathf.Rad2Deg;
            float s = (float)Math.Sqrt(1 - q.w * q.w);
            axis = s < 1e-4f ? Vector3.right : new Vector3(q.x / s, q.y / s, q.z / s);
        }
        public bool Equals(Quaternion o) { return x == o.x && y == o.y && z == o.z && w == o.w; }
        public override bool Equals(object o) { return o is Quaternion q && Equals(q); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
    }

    public struct Matrix4x4
    {
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

        public float this[int row, int col]
        {
            get { return this[row + col * 4]; }
            set { this[row + col * 4] = value; }
        }
        public float this[int i]
        {
            // The flat index is column-major (row + column * 4). In this stub any index outside 0
            // to 15 falls to m33 in both get and set, while Unity throws IndexOutOfRangeException
            // for such an index.
            get
            {
                switch (i)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; default: return m33;
                }
            }
            set
            {
                switch (i)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; default: m33 = value; break;
                }
            }
        }
        public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 }; } }
        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 r = q * new Vector3(s.x, 0, 0), u = q * new Vector3(0, s.y, 0), f = q * new Vector3(0, 0, s.z);
            return new Matrix4x4
            {
                m00 = r.x, m10 = r.y, m20 = r.z,
                m01 = u.x, m11 = u.y, m21 = u.z,
                m02 = f.x, m12 = f.y, m22 = f.z,
                m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1
            };
        }
        public static Matrix4x4 Translate(Vector3 v) { return TRS(v, Quaternion.identity, Vector3.one); }
        public static Matrix4x4 Rotate(Quaternion q) { return TRS(Vector3.zero, q, Vector3.one); }
        public static Matrix4x4 Scale(Vector3 s) { return TRS(Vector3.zero, Quaternion.identity, s); }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            var r = MultiplyPoint3x4(p);
            return w != 0 && w != 1 ? r / w : r;
        }
        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }
        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
        }
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    float s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i, j] = s;
                }
            return r;
        }
        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            return new Vector4(m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w, m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
                               m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w, m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
        }
        public Matrix4x4 inverse
        {
            get
            {
                var a = new double[4, 8];
                for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) a[i, j] = this[i, j]; a[i, 4 + i] = 1; }
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                    if (Math.Abs(a[p, c]) < 1e-12) return zero;
                    for (int j = 0; j < 8; j++) { var t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                    double d = a[c, c];
                    for (int j = 0; j < 8; j++) a[c, j] /= d;
                    for (int r = 0; r < 4; r++)
                        if (r != c) { double f = a[r, c]; for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j]; }
                }
                var m = new Matrix4x4();
                for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) m[i, j] = (float)a[i, 4 + j];
                return m;
            }
        }
        public Vector4 GetColumn(int i) { return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]); }
        public Vector4 GetRow(int i) { return new Vector4(this[i, 0], this[i, 1], this[i, 2], this[i, 3]); }
        public void SetColumn(int i, Vector4 v) { this[0, i] = v.x; this[1, i] = v.y; this[2, i] = v.z; this[3, i] = v.w; }
        public void SetRow(int i, Vector4 v) { this[i, 0] = v.x; this[i, 1] = v.y; this[i, 2] = v.z; this[i, 3] = v.w; }
        public static Matrix4x4 Perspective(float fov, float aspect, float near, float far)
        {
            float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad / 2);
            return new Matrix4x4 { m00 = f / aspect, m11 = f, m22 = (far + near) / (near - far), m23 = 2 * far * near / (near - far), m32 = -1 };
        }
        public static Matrix4x4 Ortho(float l, float r, float b, float t, float n, float f)
        {
            return new Matrix4x4 { m00 = 2 / (r - l), m11 = 2 / (t - b), m22 = -2 / (f - n), m03 = -(r + l) / (r - l), m13 = -(t + b) / (t - b), m23 = -(f + n) / (f - n), m33 = 1 };
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Asin(float f) { return (float)Math.Asin(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Atan(float f) { return (float)Math.Atan(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int v) { return Math.Abs(v); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        /// <summary>
        /// In this stub an empty array throws IndexOutOfRangeException at v[0], and the other three
        /// params overloads of Min and Max do the same. Unity returns 0 for an empty argument list.
        /// </summary>
        public static float Min(params float[] v) { float m = v[0]; foreach (var x in v) if (x < m) m = x; return m; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static int Min(params int[] v) { int m = v[0]; foreach (var x in v) if (x < m) m = x; return m; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Max(params float[] v) { float m = v[0]; foreach (var x in v) if (x > m) m = x; return m; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static int Max(params int[] v) { int m = v[0]; foreach (var x in v) if (x > m) m = x; return m; }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Exp(float p) { return (float)Math.Exp(p); }
        public static float Log(float f) { return (float)Math.Log(f); }
        public static float Log(float f, float p) { return (float)Math.Log(f, p); }
        public static float Log10(float f) { return (float)Math.Log10(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
        public static float InverseLerp(float a, float b, float v) { return a != b ? Clamp01((v - a) / (b - a)) : 0f; }
        public static float LerpAngle(float a, float b, float t) { float d = Repeat(b - a, 360); if (d > 180) d -= 360; return a + d * Clamp01(t); }
        public static float MoveTowards(float cur, float target, float maxDelta) { return Math.Abs(target - cur) <= maxDelta ? target : cur + Sign(target - cur) * maxDelta; }
        public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0, length); }
        public static float PingPong(float t, float length) { t = Repeat(t, length * 2); return length - Math.Abs(t - length); }
        public static float DeltaAngle(float cur, float target) { float d = Repeat(target - cur, 360); if (d > 180) d -= 360; return d; }
        public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f); }
        public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2f * t * t * t + 3f * t * t; return to * t + from * (1f - t); }
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
        }
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Max(0.0001f, smoothTime);
            float stiffness = 2f / smoothTime, step = stiffness * deltaTime;
            float decay = 1f / (1f + step + 0.48f * step * step + 0.235f * step * step * step);
            float offset = current - target, goal = target, maxOffset = maxSpeed * smoothTime;
            offset = Clamp(offset, -maxOffset, maxOffset);
            target = current - offset;
            float pull = (currentVelocity + stiffness * offset) * deltaTime;
            currentVelocity = (currentVelocity - stiffness * pull) * decay;
            float result = target + (offset + pull) * decay;
            if (goal - current > 0f == result > goal) { result = goal; currentVelocity = (result - goal) / deltaTime; }
            return result;
        }
        public static bool IsPowerOfTwo(int v) { return v > 0 && (v & (v - 1)) == 0; }
        /// <summary>
        /// This stub returns a constant 0.5 for every input, so nothing built on it varies with x
        /// or y. Unity returns a smooth pseudo-random value that changes with both coordinates.
        /// </summary>
        public static float PerlinNoise(float x, float y) { return 0.5f; }
    }

    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }
        public static Color blue { get { return new Color(0, 0, 1, 1); } }
        public static Color yellow { get { return new Color(1, 0.921568632f, 0.0156862754f, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
        public static Color grey { get { return gray; } }
        public static Color cyan { get { return new Color(0, 1, 1, 1); } }
        public static Color magenta { get { return new Color(1, 0, 1, 1); } }
        public float this[int i]
        {
            // In this stub every index past 2, and any negative index, goes to a, while Unity
            // throws IndexOutOfRangeException for an index outside 0 to 3.
            get { return i == 0 ? r : i == 1 ? g : i == 2 ? b : a; }
            set { if (i == 0) r = value; else if (i == 1) g = value; else if (i == 2) b = value; else a = value; }
        }
        public float grayscale { get { return 0.299f * r + 0.587f * g + 0.114f * b; } }
        public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
        public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
        public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
        public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
        public static Color operator *(Color x, float f) { return new Color(x.r * f, x.g * f, x.b * f, x.a * f); }
        public static Color operator *(float f, Color x) { return x * f; }
        public static Color operator /(Color x, float f) { return new Color(x.r / f, x.g / f, x.b / f, x.a / f); }
        /// <summary>
        /// This goes through the exact Vector4 comparison above, so colours that differ only by
        /// float rounding are unequal in this stub, while Unity's Color == tolerates such
        /// differences.
        /// </summary>
        public static bool operator ==(Color x, Color y) { return ((Vector4)x) == ((Vector4)y); }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
        public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }
        public bool Equals(Color o) { return r == o.r && g == o.g && b == o.b && a == o.a; }
        public override bool Equals(object o) { return o is Color c && Equals(c); }
        public override int GetHashCode() { return ((Vector4)this).GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
        public static implicit operator Color32(Color c)
        {
            return new Color32((byte)Math.Round(Mathf.Clamp01(c.r) * 255f), (byte)Math.Round(Mathf.Clamp01(c.g) * 255f),
                               (byte)Math.Round(Mathf.Clamp01(c.b) * 255f), (byte)Math.Round(Mathf.Clamp01(c.a) * 255f));
        }
        public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
    }

    public struct Rect : IEquatable<Rect>
    {
        float mX, mY, mW, mH;
        public Rect(float x, float y, float width, float height) { mX = x; mY = y; mW = width; mH = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public static Rect zero { get { return new Rect(0, 0, 0, 0); } }
        public float x { get { return mX; } set { mX = value; } }
        public float y { get { return mY; } set { mY = value; } }
        public float width { get { return mW; } set { mW = value; } }
        public float height { get { return mH; } set { mH = value; } }
        public float xMin { get { return mX; } set { float xm = xMax; mX = value; mW = xm - mX; } }
        public float yMin { get { return mY; } set { float ym = yMax; mY = value; mH = ym - mY; } }
        public float xMax { get { return mX + mW; } set { mW = value - mX; } }
        public float yMax { get { return mY + mH; } set { mH = value - mY; } }
        public Vector2 position { get { return new Vector2(mX, mY); } set { mX = value.x; mY = value.y; } }
        public Vector2 size { get { return new Vector2(mW, mH); } set { mW = value.x; mH = value.y; } }
        public Vector2 center { get { return new Vector2(mX + mW / 2f, mY + mH / 2f); } set { mX = value.x - mW / 2f; mY = value.y - mH / 2f; } }
        public Vector2 min { get { return new Vector2(xMin, yMin); } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } }
        public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
        public bool Contains(Vector3 p) { return Contains((Vector2)p); }
        public bool Overlaps(Rect o) { return o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax; }
        public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
        public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }
        public bool Equals(Rect o) { return mX == o.mX && mY == o.mY && mW == o.mW && mH == o.mH; }
        public override bool Equals(object o) { return o is Rect r && Equals(r); }
        public override int GetHashCode() { return mX.GetHashCode() ^ mY.GetHashCode() ^ mW.GetHashCode() ^ mH.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mW, mH); }
    }

    public struct RectInt
    {
        int mX, mY, mW, mH;
        public RectInt(int x, int y, int width, int height) { mX = x; mY = y; mW = width; mH = height; }
        public int x { get { return mX; } set { mX = value; } }
        public int y { get { return mY; } set { mY = value; } }
        public int width { get { return mW; } set { mW = value; } }
        public int height { get { return mH; } set { mH = value; } }
        public int xMin { get { return Math.Min(mX, mX + mW); } set { int xm = xMax; mX = value; mW = xm - mX; } }
        public int yMin { get { return Math.Min(mY, mY + mH); } set { int ym = yMax; mY = value; mH = ym - mY; } }
        public int xMax { get { return Math.Max(mX, mX + mW); } set { mW = value - mX; } }
        public int yMax { get { return Math.Max(mY, mY + mH); } set { mH = value - mY; } }
        public override string ToString() { return string.Format("(x:{0}, y:{1}, width:{2}, height:{3})", mX, mY, mW, mH); }
    }

    public struct Bounds
    {
        Vector3 mCenter, mExtents;
        public Bounds(Vector3 center, Vector3 size) { mCenter = center; mExtents = size * 0.5f; }
        public Vector3 center { get { return mCenter; } set { mCenter = value; } }
        public Vector3 size { get { return mExtents * 2f; } set { mExtents = value * 0.5f; } }
        public Vector3 extents { get { return mExtents; } set { mExtents = value; } }
        public Vector3 min { get { return mCenter - mExtents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return mCenter + mExtents; } set { SetMinMax(min, value); } }
        public void SetMinMax(Vector3 mn, Vector3 mx) { mExtents = (mx - mn) * 0.5f; mCenter = mn + mExtents; }
        public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
        public void Encapsulate(Bounds b) { Encapsulate(b.center - b.extents); Encapsulate(b.center + b.extents); }
        public bool Contains(Vector3 p)
        {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.y >= a.y && p.z >= a.z && p.x <= b.x && p.y <= b.y && p.z <= b.z;
        }
        public bool Intersects(Bounds o)
        {
            return min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
        }
        internal bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 mn = min, mx = max;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-8f) { if (o < mn[i] || o > mx[i]) return false; continue; }
                float t1 = (mn[i] - o) / d, t2 = (mx[i] - o) / d;
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            distance = tmin < 0 ? 0 : tmin;
            return true;
        }
        public bool IntersectRay(Ray ray) { return IntersectRay(ray, out _); }
        public override string ToString() { return "Center: " + mCenter + ", Extents: " + mExtents; }
    }

    public struct Ray
    {
        Vector3 mOrigin, mDirection;
        public Ray(Vector3 origin, Vector3 direction) { mOrigin = origin; mDirection = direction.normalized; }
        public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
        public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }
        public Vector3 GetPoint(float d) { return mOrigin + mDirection * d; }
        public override string ToString() { return "Origin: " + mOrigin + ", Dir: " + mDirection; }
    }

    public struct Plane
    {
        Vector3 mNormal; float mDistance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { mNormal = inNormal.normalized; mDistance = -Vector3.Dot(mNormal, inPoint); }
        public Vector3 normal { get { return mNormal; } }
        public float distance { get { return mDistance; } }
        public bool Raycast(Ray ray, out float enter)
        {
            float a = Vector3.Dot(ray.direction, mNormal), num = -Vector3.Dot(ray.origin, mNormal) - mDistance;
            if (Mathf.Approximately(a, 0f)) { enter = 0f; return false; }
            enter = num / a;
            return enter > 0f;
        }
    }

    public static class Random
    {
        static System.Random sRandom = new System.Random();
        public static void InitState(int seed) { sRandom = new System.Random(seed); }
        public static float value { get { return (float)sRandom.NextDouble(); } }
        /// <summary>Float range: min and max inclusive.</summary>
        public static float Range(float min, float max) { return min + (float)sRandom.NextDouble() * (max - min); }
        /// <summary>Int range: max exclusive (min when max &lt;= min).</summary>
        public static int Range(int min, int max) { return max <= min ? min : sRandom.Next(min, max); }
        public static Vector2 insideUnitCircle { get { double a = sRandom.NextDouble() * Math.PI * 2, r = Math.Sqrt(sRandom.NextDouble()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); } }
        public static Vector3 insideUnitSphere { get { Vector3 v; do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1); return v; } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
        /// <summary>
        /// This stub draws red, green and blue directly and independently from value. Unity draws
        /// hue, saturation and value and converts them to RGB with Color.HSVToRGB.
        /// </summary>
        public static Color ColorHSV() { return new Color(value, value, value, 1); }
    }
}
