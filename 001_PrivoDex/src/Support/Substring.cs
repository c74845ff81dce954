using System;

namespace PrivoDex.Support {
    /// <summary>
    /// A (hopefully) lightweight substring class.
    /// <para>Other substring classes in C# allocate new underlying strings and work on them.
    /// Since this substring class keeps the underlying string around, it offers the ability to
    /// work without additional allocations.</para>
    /// </summary>
    internal struct Substring {
        #region Instance Constructors
        /// <summary>
        /// Initializes a new instance of Substring.
        /// </summary>
        /// <param name="s">The underlying string.</param>
        public Substring(string s) {
            // s must not be null, because its Length is read here.
            m_realString = s;
            m_substringParameters = new SubstringParameters(0, m_realString.Length);
        }

        /// <summary>
        /// Initializes a new instance of Substring.
        /// </summary>
        /// <param name="s">The underlying string.</param>
        /// <param name="startIndex">The substring start offset relative to the underlying string.</param>
        /// <param name="length">The length of the substring.</param>
        public Substring(string s, int startIndex, int length) {
            // The range is not checked here; an out-of-range start or length surfaces on indexing
            // or in CreateString.
            m_realString = s;
            m_substringParameters = new SubstringParameters(startIndex, length);
        }

        public Substring(Substring ss, int startIndex, int length) {
            m_realString = ss.m_realString;
            // startIndex is relative to ss and becomes absolute here. Example: with ss starting at
            // 10 and startIndex 3, the result starts at 13 of the real string. It is not checked
            // against ss.length.
            m_substringParameters = new SubstringParameters(ss.realStartIndex + startIndex, length);
        }
        #endregion

        public static Substring Empty = new Substring(string.Empty, 0, 0);


        /// <summary>
        /// The string on which the substring is based on.
        /// </summary>
        public string realString { get { return m_realString; } }

        /// <summary>
        /// The index of the substring start relative to the underlying string.
        /// </summary>
        public int realStartIndex { get { return m_substringParameters.startIndex; } }

        /// <summary>
        /// The length of this substring segment.
        /// </summary>
        public int length { get { return m_substringParameters.length; } }

        /// <summary>
        /// Accesses the substring like an array.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public char this[int index] {
            get {
                // The uint cast turns a negative index into a large value, so one comparison
                // checks both bounds. Example: -1 becomes 0xFFFFFFFF and fails.
                if ((uint) index < (uint) m_substringParameters.length) {
                    return m_realString[m_substringParameters.startIndex + index];
                }

                throw new ArgumentOutOfRangeException("index");
            }
        }

        public string CreateString() {
            // Allocates a new string; the other members avoid that.
            return m_realString.Substring(realStartIndex, length);
        }

        public override string ToString() {
            return string.Format("[Substring: \"{0}\"]", CreateString());
        }

        public bool IsIdentical(Substring other) {
            // Requires the same string instance, not equal contents, so equal text taken from two
            // different strings is not identical.
            return ReferenceEquals(m_realString, other.m_realString) &&
                   m_substringParameters.Equals(other.m_substringParameters);
        }

        #region Data Members
        // Substrings refer to a source string; string data is immutable once made
        private string m_realString;
        private SubstringParameters m_substringParameters;
        #endregion
    }

    internal struct SubstringParameters : IEquatable<SubstringParameters> {
        #region Instance Constructors
        /// <summary>
        /// Initializes a new instance of SubstringParameters
        /// with the information provided.
        /// </summary>
        /// <param name="startIndex">Start index relative to the source string.</param>
        /// <param name="length">Length of this substring.</param>
        public SubstringParameters(int startIndex, int length) {
            m_startIndex = startIndex;
            m_length = length;
        }
        #endregion

        #region Public Instance Properties
        /// <summary>
        /// Start index of the substring (absolute).
        /// </summary>
        public int startIndex {
            get { return m_startIndex; }
        }

        /// <summary>
        /// Length of the substring.
        /// </summary>
        public int length {
            get { return m_length; }
        }
        #endregion

        #region Public Methods
        public bool Equals(SubstringParameters other) {
            return m_startIndex == other.m_startIndex && m_length == other.m_length;
        }

        public override bool Equals(object obj) {
            // Returns false for null and for any boxed type other than SubstringParameters.
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }

            var a = (SubstringParameters) obj;
            return m_startIndex == a.m_startIndex && m_length == a.m_length;
        }

        public override int GetHashCode() {
            unchecked {
                // unchecked lets the products wrap. Both fields use the same multiplier, so
                // swapped values such as (3, 5) and (5, 3) hash alike.
                return m_startIndex*(int) 0x9E3779B1u ^ m_length*(int) 0x9E3779B1u;
            }
        }
        #endregion

        #region Data Members
        // The parameters are constructed once, assigned once, and then read from.
        private int m_startIndex;
        private int m_length;
        #endregion
    }
}
