// Stand-in for the Unity engine: UnityEngine.UI.Graphic and MaskableGraphic; the mesh is built on the host's request.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the drawable UI elements: colour, material and the mesh built by OnPopulateMesh.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        protected static Texture2D s_WhiteTexture = null;

        private Color m_Color = Color.white;
        private Material m_Material;
        private bool m_RaycastTarget = true;

        protected bool useLegacyMeshGeneration { get; set; }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (!m_Color.Equals(value))
                {
                    m_Color = value;
                    SetVerticesDirty();
                }
            }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set
            {
                if (m_Material != value)
                {
                    m_Material = value;
                    SetMaterialDirty();
                }
            }
        }

        public virtual Texture mainTexture { get { return s_WhiteTexture; } }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // There is no canvas that rebuilds dirty graphics: the host asks for the mesh (Engine.PopulateMesh).
        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetLayoutDirty()
        {
        }

        // There is no canvas to snap to, so the pixel-adjusted rect is the transform's rect.
        public Rect GetPixelAdjustedRect()
        {
            return rectTransform.rect;
        }

        // Unity's default geometry: one quad over the rect in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Color32 color32 = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color32, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color32, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color32, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color32, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        // The rebuild a canvas would run: fills the mesh.
        internal void Rebuild(VertexHelper vh)
        {
            OnPopulateMesh(vh);
        }
    }

    /// <summary>A graphic that a mask can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
