/*
 * A line in the plane, stored as a normal and an offset, made of the points p where Normal·p + D =
 * 0. Constructors take the coefficients directly or reuse the x, y and z (or normal.x, normal.y
 * and distance) of Unity types. Equality, hashing and printing work field by field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

using System.Security.Permissions;

namespace Garvetra.Math
{
    [SerializableAttribute ()]
    public struct Plane2D : IEquatable<Plane2D>
    {
        #region Public Fields
        public float D;
        public UnityEngine.Vector2 Normal;
        #endregion Public Fields

        #region Public Constructors
        public Plane2D (UnityEngine.Vector3 value) : this (new UnityEngine.Vector2 (value.x, value.y), value.z)
        {
        }

        /// <summary>
        /// normal.z is discarded, so a Unity plane is flattened onto the x-y plane with its
        /// distance unchanged.
        /// </summary>
        public Plane2D (UnityEngine.Plane value) : this (new UnityEngine.Vector2 (value.normal.x, value.normal.y), value.distance)
        {
        }

        public Plane2D (UnityEngine.Vector2 normal, float d)
        {
            Normal = normal;
            D = d;
        }

        public Plane2D (float a, float b, float d) : this (new UnityEngine.Vector2 (a, b), d)
        {
        }
        #endregion Public Constructors

        #region Public Methods
        /// <summary>
        /// Returns the signed value of the line equation at a point: zero on the line, with the
        /// sign telling the side. Example: Normal (1, 0), D -2 and point (5, 3) give 5 + 0 - 2 = 3.
        /// It equals a distance only when Normal has length 1.
        /// </summary>
        public float Dot (UnityEngine.Vector2 value)
        {
            return ((Normal.x * value.x) + (Normal.y * value.y)) + D;
        }

        public override bool Equals (object other)
        {
            return ((other is Plane2D) && Equals ((Plane2D)other));
        }

        public bool Equals (Plane2D other)
        {
            // Normal is compared with Vector2's == operator and D with exact float equality.
            return ((Normal == other.Normal) && D == other.D);
        }

        [SuppressMessageAttribute ("Microsoft.Usage", "CA2302:FlagServiceProviderEqualityInvocation", Justification = "Value type has no identity.")]
        public override int GetHashCode ()
        {
            return Normal.GetHashCode () ^ D.GetHashCode ();
        }

        [SuppressMessageAttribute ("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)", Justification = "Not all locales support ','.")]
        public override string ToString ()
        {
            // Doubled braces print literally, so the text comes out wrapped in { }.
            return string.Format ("{{Normal:{0} D:{1}}}", Normal, D);
        }
        #endregion Public Methods

        #region Public Operators
        public static bool operator != (Plane2D plane1, Plane2D plane2)
        {
            return !plane1.Equals (plane2);
        }

        public static bool operator == (Plane2D plane1, Plane2D plane2)
        {
            return plane1.Equals (plane2);
        }
        #endregion Public Operators
    }
}
