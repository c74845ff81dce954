// Stand-in for the Unity engine: Transform and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position and hierarchy of a GameObject; world position is the parent's plus the local one.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        internal Transform()
        {
            localRotation = Quaternion.identity;
            localScale = Vector3.one;
        }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; }

        public Vector3 localScale { get; set; }

        public Vector3 position
        {
            // World position adds localPosition to the parent's position and ignores the parent's
            // rotation and scale, which Unity applies.
            get { return (object)m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set
            {
                Vector3 p = (object)m_Parent == null ? Vector3.zero : m_Parent.position;
                localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
            }
        }

        /// <summary>
        /// Returns localRotation, not the product of parent rotations that Unity returns.
        /// </summary>
        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        /// <summary>
        /// Uses the z angle alone, so it equals Unity's rotation * Vector3.right only for rotations
        /// about z.
        /// </summary>
        public Vector3 right
        {
            get
            {
                double a = eulerAngles.z * Math.PI / 180.0;
                return new Vector3((float)Math.Cos(a), (float)Math.Sin(a), 0f);
            }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get { return Matrix4x4.TRS(position, rotation, localScale); }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.m_Children.Find(c => c.name == part);
                if ((object)t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// Only position is kept when worldPositionStays is true, while Unity also keeps world
        /// rotation and scale.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent))
            {
                return;
            }
            Vector3 world = position;
            bool was = m_GameObject.activeInHierarchy;
            if ((object)m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = parent;
            if ((object)parent != null)
            {
                parent.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            if (was != m_GameObject.activeInHierarchy)
            {
                Engine.ChangeActive(m_GameObject, !was);
            }
        }

        public void SetSiblingIndex(int index)
        {
            if ((object)m_Parent == null)
            {
                return;
            }
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(m_Children).GetEnumerator();
        }
    }

    /// <summary>A transform with a rectangle of sizeDelta around its pivot, for UI.</summary>
    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
            pivot = new Vector2(0.5f, 0.5f);
            sizeDelta = new Vector2(100f, 100f);
        }

        public Vector2 pivot { get; set; }

        public Vector2 sizeDelta { get; set; }

        public Rect rect
        {
            get
            {
                float x = -pivot.x * sizeDelta.x, y = -pivot.y * sizeDelta.y;
                return Rect.MinMaxRect(x, y, x + sizeDelta.x, y + sizeDelta.y);
            }
        }

        /// <summary>
        /// Corners add the rect to world position, without the rotation and scale that Unity
        /// applies.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 p = position;
            fourCornersArray[0] = new Vector3(p.x + r.xMin, p.y + r.yMin, p.z);
            fourCornersArray[1] = new Vector3(p.x + r.xMin, p.y + r.yMax, p.z);
            fourCornersArray[2] = new Vector3(p.x + r.xMax, p.y + r.yMax, p.z);
            fourCornersArray[3] = new Vector3(p.x + r.xMax, p.y + r.yMin, p.z);
        }
    }
}
