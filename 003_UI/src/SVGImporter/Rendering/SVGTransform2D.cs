/*
 * Holds a 2D position, a rotation about z in degrees and a 2D scale as Unity-serialised fields,
 * and converts them to and from a 4x4 matrix. The matrix property builds a TRS with zero z
 * translation and z scale 1. DecomposeMatrix reads translation from the last column, scale from
 * the lengths of the first two columns, and rotation from a look rotation along the third column
 * with the second as up. The clone, copy constructor and SetTransform copy all three fields, and
 * property setters skip the write when the value is unchanged.
 */
using UnityEngine;

namespace SVGImporter.Rendering
{
    [System.Serializable]
    public class SVGTransform2D : System.ICloneable
    {
        #region static methods
        public static SVGTransform2D DecomposeMatrix(Matrix4x4 matrix)
        {
            Vector2 dPosition = new Vector2(matrix[0, 3], matrix[1, 3]);
            // eulerAngles gives degrees in 0 to 360, so a rotation of -90 comes back as 270.
            float dRotation = Quaternion.LookRotation(new Vector3(matrix[0, 2], matrix[1, 2], matrix[2, 2]), new Vector3(matrix[0, 1], matrix[1, 1], matrix[2, 1])).eulerAngles.z;
            // Column lengths are never negative, so a mirrored axis comes back with positive
            // scale.
            float dScaleX = (new Vector2(matrix[0, 0], matrix[1, 0])).magnitude;
            float dScaleY = (new Vector2(matrix[0, 1], matrix[1, 1])).magnitude;
            Vector2 dScale = new Vector2(dScaleX, dScaleY);

            SVGTransform2D transform = new SVGTransform2D(dPosition, dRotation, dScale);
            return transform;
        }
        #endregion

        #region member variables
        [SerializeField]
        protected Vector2 _position;
        [SerializeField]
        protected float _rotation;
        [SerializeField]
        protected Vector2 _scale = Vector2.one;
        #endregion

        #region constructors
        public SVGTransform2D()
        {

            _position = Vector2.zero;
            _rotation = 0.0f;
            _scale = Vector2.one;
        }

        public SVGTransform2D(Vector2 position, float rotation, Vector2 scale)
        {
            _position = position;
            _rotation = rotation;
            _scale = scale;
            

        }

        public SVGTransform2D(SVGTransform2D transform)
        {
            SetTransform(transform);
        }
        #endregion

        #region properties
        [HideInInspector]
        public Vector2 position
        {
            get { return _position; }
            set
            {
                // Unity's Vector2 equality is approximate, so a change smaller than its tolerance
                // is dropped here and also counts as equal in Compare.
                if (_position == value)
                    return;

                _position = value;
            }
        }

        public float rotation
        {
            get { return _rotation; }
            set
            {
                // Unlike position and scale, rotation is compared exactly.
                if (_rotation == value)
                    return;

                _rotation = value;
                
            }
        }

        public Vector2 scale
        {
            get { return _scale; }
            set
            {
                if (_scale == value)
                    return;

                _scale = value;
                
            }
        }

        public Matrix4x4 matrix
        {
            get
            {
                // Built anew on each read from the current fields.
                return Matrix4x4.TRS(new Vector3(_position.x, _position.y, 0.0f), Quaternion.Euler(0.0f, 0.0f, _rotation), new Vector3(_scale.x, _scale.y, 1f));
            }
        }
        #endregion

        #region methods
        public object Clone()
        {
            return new SVGTransform2D(_position, _rotation, _scale);
        }

        public void SetTransform(SVGTransform2D transform)
        {
            if (transform == null)
                return;

            _position = transform._position;
            _rotation = transform._rotation;
            _scale = transform._scale;
        }

        public void Reset()
        {
            _position = Vector2.zero;
            _rotation = 0.0f;
            _scale = Vector2.one;
        }

        public void TRS(Vector2 position, float rotation, Vector2 scale)
        {
            _position = position;
            _rotation = rotation;
            _scale = scale;
        }

        /// <summary>
        /// Returns false for null; position and scale match approximately, rotation exactly.
        /// </summary>
        public bool Compare (SVGTransform2D transform)
        {
            if (transform == null)
                return false;

            return _position == transform._position && _rotation == transform._rotation && _scale == transform._scale;
        }
        #endregion
    } //class
}
