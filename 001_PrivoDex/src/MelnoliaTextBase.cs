using System;
using System.Collections.Generic;
using PrivoDex.Font;
using PrivoDex.Support;
using PrivoDex.TextMesh;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoDex {
    /// <summary>
    /// A uGUI graphic that lays out m_rawText with the font from m_FontSpec and the style in
    /// m_FontStyle. It keeps the split lines, wrapped lines and vertex list between fills, and
    /// rebuilds only the stage whose inputs changed.
    /// </summary>
    public class MelnoliaTextBase : MaskableGraphic {
        // From here on we present the editable fields.
        [SerializeField] protected PrivoDexSpec  m_FontSpec = null;
        [SerializeField] protected MelnoliaTextStyle m_FontStyle = null;
        [Multiline]
        [SerializeField] protected string       m_rawText = string.Empty;
        [SerializeField] protected bool         m_DebugDraw;


        // From here we define type-private fields, not cached text space.
        protected struct EditorShadowProperties {
            /// <summary>
            /// Last-applied copies of the serialized inputs. Inspector edits write the fields
            /// directly and bypass the setters, so Refresh compares each field with its copy here
            /// to notice those edits.
            /// </summary>
            public string                               m_rawText;
            public PrivoDexSpec                          m_FontSpec;
            public MelnoliaTextStyle.LayoutProperties        m_Layout;
            public MelnoliaTextStyle.EffectProperties        m_Effect;
            public MelnoliaTextStyle.GradientTilingProperties m_GradientTiling;
        }
        protected EditorShadowProperties m_EditorShadow;

        // From here cached text space takes residence.
        // Position, bounding box, color:
        protected Rect                  m_CachedRect = Rect.MinMaxRect(0, 0, 0, 0);
        protected Color32               m_CachedColor = Color.white;
        // Main information hosted here.
        private Multiline               m_multi = null;
        private MultilineMeshProvider   m_meshProvider = null;
        // What needs to change. InitPrivateData sets m_needRebuild for the first _OnFillVBO call.
        protected bool                  m_needRecolor = false;
        protected bool                  m_needEffectRebuild = false;
        protected bool                  m_needRebuild = false;
        // Line Splitter at work
        private List<Substring>         m_textLineList = null;
        private List<Substring>         m_wrappedLineList = null;


        // This is defined in scope, because OnDisable zeros it.
        protected bool                  m_IsInitialized = false;
        protected List<UIVertex>        m_CachedVbo = null;


        // Public API

        /// Primary texture for the font
        public override Texture mainTexture {
            // Falls back to the white texture so the graphic still has a texture to bind before a
            // font is assigned.
            get { return (m_FontSpec != null && m_FontSpec.texture != null) ?
                                             m_FontSpec.texture : Graphic.s_WhiteTexture; }
        }
        

        // Unity API

        // Releases the cached text data; it is rebuilt on the next fill.
        protected override void OnDisable() {
            // Dropping m_multi and the line lists and clearing m_IsInitialized makes the next fill
            // or text set run InitPrivateData. That call recreates them and forces a full rebuild.
            base.OnDisable();
            m_CachedVbo = null;
            m_meshProvider = null;
            m_multi = null;
            m_textLineList = null;
            m_wrappedLineList = null;
            m_IsInitialized = false;
        }

        // These are called on a Vertex Updating phase (cache updates).
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Vertices come in groups of four, one quad each. A list whose count is not a multiple
            // of four makes CopyTo throw on the last group.
            var vboList = new List<UIVertex>();

            _OnFillVBO(vboList);

            // The following is an adaptation of the code of uGUI's QuadMesh.
            vh.Clear();
            UIVertex[] tempList = new UIVertex[4];
            // Loop through VBO taking 4 verts at a time.
            for (var i = 0; i < vboList.Count; i += 4)
            {
                vboList.CopyTo(i, tempList, 0, 4);
                vh.AddUIVertexQuad(tempList);
            }
        }

        // Fills the handed vertex list, refreshing the cached geometry as needed.
        protected void _OnFillVBO(List<UIVertex> vbo)
        {
            // Refresh and the rebuilds dereference m_multi and the line lists, so they must exist
            // first.
            if (!m_IsInitialized)
            {
                InitPrivateData();
            }

            // Refresh sets the flags tested below, so it must run before a path is chosen.
            Refresh();

            // Only one branch runs. RebuildMesh clears all three flags, because a full build
            // already applies effects and the cached colour.
            if (m_needRebuild)
            {
                // Regenerate font mesh.
                RebuildMesh();
            }
            else if (m_needEffectRebuild)
            {
                // Alter properties of cached geometry.
                RebuildEffects();
            }
            else if (m_needRecolor)
            {
                // Update the colors of cached vertex properties.
                RecolorMesh();
            }

            // m_meshProvider is non-null here because initialization ran above.
            if (m_FontSpec != null && m_DebugDraw)
            {
                var worldMatrix = transform.localToWorldMatrix;

                // Use the latest transformation (which also accounts for Canvas scale)
                // to draw debug rectangle
                m_meshProvider.DrawDebugMesh(worldMatrix, m_CachedVbo);
                DrawBoundingBox(worldMatrix);
            }

            // Update the VBO we're handed.
            if (m_CachedVbo != null) {
                // m_CachedVbo stays null when there is no style, which leaves the handed list
                // empty.
                vbo.AddRange(m_CachedVbo);
            }
        }

        // Gathers the pending changes; called from _OnFillVBO.
        protected bool Refresh() {
            // Each update is stored before being combined, so || short-circuiting skips none of
            // them and every shadow copy is refreshed in one pass. Order matters: wrapping uses
            // m_multi.FontInfo and m_CachedRect, so the font and rect updates run before the
            // layout update.
            var updateFontInfoResult   = this.UpdateFontInfo();
            var updateRawTextResult    = this.UpdateTextLinesFromInspector();
            var updateRectResult       = this.UpdateRectTransform();
            var updateLayoutResult     = this.UpdateLayout(false);
            var updateTilingResult     = this.UpdateGradientTiling();
            var updateEffectResult     = this.UpdateEffects(false);
            var updateColorResult      = this.UpdateMeshColor();

            // m_needRebuild is sticky: a value set earlier by a setter or by InitPrivateData
            // survives until RebuildMesh clears it.
            m_needRebuild              = m_needRebuild || updateFontInfoResult 
                                                       || updateRawTextResult
                                                       || updateRectResult
                                                       || updateLayoutResult;
            if (m_needRebuild) {
                // Wrap and line count are recomputed with the current rect and font, even if
                // UpdateLayout already did so.
                this.MakeWrappedTextLines(true);
                this.UpdateMultilineText();
            }
            // Tiling needs a full rebuild but does not alter wrapping, so it is applied after the
            // line work above.
            if (updateTilingResult) {
                m_needRebuild = true;
            }
            if (updateEffectResult) {
                m_needEffectRebuild = true;
            }
            if (updateColorResult) {
                m_needRecolor = true;
            }

            return m_needRebuild || m_needEffectRebuild || m_needRecolor;
        }

        /// <summary>
        /// Reports whether m_multi exists. This is separate from m_IsInitialized, although
        /// OnDisable resets both.
        /// </summary>
        protected bool IsInitialized() {
            return m_multi != null;
        }


        /// Font containing glyphs to be rendered.
        /// Setting triggers an automatic rebuild of the text.
        public PrivoDexSpec FontSpec {
            get { return m_FontSpec; }
            set {
                // Before the rebuild, we must make sure that the state of the font is not the
                // initial state, or we'll break when referencing null font controls and styles.
                // This is of particular concern when the user makes this call prematurely.
                if (!m_IsInitialized) {
                    InitPrivateData();
                }
                m_FontSpec = value;
                m_EditorShadow.m_FontSpec = value;
                if (UpdateFontInfo()) {
                    MakeWrappedTextLines(false);
                    UpdateMultilineText();

                    m_needRebuild = true;
                    // mainTexture is taken from the font spec, so the material is marked dirty;
                    // the glyphs change too, so the vertices are rebuilt on the next fill.
                    this.SetMaterialDirty();
                    this.SetVerticesDirty();
                }
            }
        }

        /// Controls what style properties are applied when rendering the text.
        /// Both the structure and the data change over time,
        ///  so we keep a copy of the data with the shadow.
        public MelnoliaTextStyle FontStyle {
            get { return m_FontStyle; }
            set {
                if (!m_IsInitialized) {
                    InitPrivateData();
                }
                m_FontStyle = value;
                // All three updates run, so their shadow copies are all refreshed whichever one
                // changed.
                var updateLayoutResult = this.UpdateLayout(false);
                var updateTilingResult = this.UpdateGradientTiling();
                var updateEffectResult = this.UpdateEffects(false);

                if (updateLayoutResult) {
                    // Wrapping and line count depend on the layout, so both are redone before the
                    // rebuild is requested.
                    this.MakeWrappedTextLines(true);
                    this.UpdateMultilineText();
                }
                if (updateLayoutResult || updateTilingResult) {
                    m_needRebuild = true;
                    this.SetVerticesDirty();
                }
                if (updateEffectResult) {
                    m_needEffectRebuild = true;
                    this.SetVerticesDirty();
                }
            }
        }

        /// Text to be drawn.
        public string text {
            get { return m_rawText; }
            set { SetRawText(value); }
        }

        // Implementation of the text setting routine. See the property.
        private void SetRawText(string s) {
            if (!m_IsInitialized) {
                InitPrivateData();
            }

            // Compared by reference, not by value. The lines are Substrings tied to the string
            // instance and IsIdentical checks that instance, so an equal but distinct string still
            // needs its own split.
            if (!ReferenceEquals(m_rawText, s)) {
                m_rawText = s;
                // Updating the shadow copy keeps UpdateTextLinesFromInspector from splitting the
                // same text again on the next Refresh.
                m_EditorShadow.m_rawText = s;
                MakeTextLines();
                MakeWrappedTextLines(true);
                UpdateMultilineText();

                m_needRebuild = true;
                this.SetVerticesDirty();
            }
        }


        /// <summary>
        /// Compute the bounding rectangle of the displayed text.
        /// </summary>
        /// <returns>The rectangle contained in a Rect value.</returns>
        public Rect ComputeLocalBoundingRectangle() {
            // Requires m_multi, which exists only between InitPrivateData and OnDisable.
            return m_multi.ComputeMeshBoundingRect(m_FontStyle, m_CachedRect, float.NaN);
        }


        // Implementation
        protected void MakeTextLines() {
            // No blank-line skipping or trimming, so every source line, empty ones included,
            // becomes an entry. The lines are Substrings over m_rawText, so no per-line strings
            // are allocated. Counting first lets capacity be reserved once.
            var inputReader = new TextLineReader(m_rawText, false, false);
            var numLines = inputReader.ComputeNumLines();

            m_textLineList.EnsureCapacity(numLines);
            m_textLineList.Clear();

            for (var index = 0; index < numLines; ++index) {
                m_textLineList.Add(inputReader.GetNextLineAsSubstring());
            }
        }

        /// <summary>
        /// Returns true when the wrapped list differs from before. Lines compare with IsIdentical,
        /// meaning the same string instance and range. assumeChanged forces a true result and, in
        /// the unwrapped path, a full copy.
        /// </summary>
        protected bool MakeWrappedTextLines(bool assumeChanged = false) {
            var changed = assumeChanged;

            if (m_FontStyle != null) {
                if (m_FontStyle.m_WrapMode != HorizontalWrapMode.Wrap) {
                    changed |= m_textLineList.Count != m_wrappedLineList.Count;
                    if (changed) {
                        m_wrappedLineList.Clear();
                        m_wrappedLineList.AddRange(m_textLineList);
                    }
                    else
                    {
                        var index = m_textLineList.Count;
                        for (; !changed && index-- > 0; ) {
                            var lineData = m_wrappedLineList[index];
                            changed = !lineData.IsIdentical(m_textLineList[index]);
                        }
                        for (; index >= 0; index--) {
                            m_wrappedLineList[index] = m_textLineList[index];
                        }
                    }
                }
                else {
                    var textWidthCalculator = new TextWidthTextMesh(m_multi.FontInfo, m_FontStyle);
                    var breaker = new WordBreaker(textWidthCalculator);
                    // Widths are measured in font units, so the rect width is divided by the
                    // character size. Example: 200 pixels at size 2 allows 100 units per line.
                    var fontWidth = m_CachedRect.width;
                    if (m_FontStyle != null) {
                        fontWidth /= m_FontStyle.m_CharacterSize;
                    }
                    var newList = new List<Substring>(Math.Max(m_wrappedLineList.Count + 1, m_textLineList.Count));

                    foreach (var sourceLine in m_textLineList) {
                        newList.AddRange(breaker.BreakIntoLines(sourceLine, fontWidth));
                    }

                    // The list is replaced only on a change, so an unchanged wrap keeps the
                    // earlier list instance.
                    changed |= m_wrappedLineList.Count != newList.Count;
                    for (var index = newList.Count - 1; !changed && index >= 0; index--) {
                        changed = !m_wrappedLineList[index].IsIdentical(newList[index]);
                    }
                    if (changed) {
                        m_wrappedLineList = newList;
                    }
                }
            }
            else {
                // Without a style, no lines are shown.
                m_wrappedLineList.Clear();
            }

            return changed;
        }

        // Run the OnEnable procedure manually, for when OnEnable doesn't get called.
        // Primarily used when we get called before OnEnable (happens during editor forced update).
        protected void InitPrivateData() {
            // m_multi starts without font info; the next Refresh sets it through UpdateFontInfo.
            if ((m_multi == null) || (m_meshProvider == null)) {
                m_multi = new Multiline(null, m_FontStyle);
                m_meshProvider = new MultilineMeshProvider(Application.isEditor);
            }
            // Clearing the shadow text makes the next Refresh split m_rawText again.
            m_EditorShadow.m_rawText = null;
            m_EditorShadow.m_FontSpec = null;
            // Ensure necessary operations get fired off when the draw callback is called, but only once.
            if (m_textLineList == null) {
                m_textLineList = new List<Substring>();
                m_wrappedLineList = new List<Substring>();
            }
            // Forces a full build on the first fill after initialization.
            m_needRebuild = true;
            m_needRecolor = false;
            m_IsInitialized = true;
        }

        protected bool UpdateRectTransform() {
            var rect = this.GetPixelAdjustedRect();
            bool changed = m_CachedRect != rect;
            if (changed) {
                m_CachedRect = rect;
            }
            return changed;
        }

        protected bool UpdateFontInfo() {
            // Change is detected on m_multi.FontInfo rather than on this shadow copy, which is
            // only kept in step.
            if (m_EditorShadow.m_FontSpec != m_FontSpec) {
                m_EditorShadow.m_FontSpec = m_FontSpec;
            }

            FontInfo fontInfo = (m_FontSpec != null) ? m_FontSpec.GetFontInfo() : null;
            bool changed = m_multi.FontInfo != fontInfo;
            if (changed) {
                m_multi.FontInfo = fontInfo;
            }

            return changed;
        }

        protected bool UpdateTextLinesFromInspector() {
            bool changed = false;
            // string != compares contents, so an inspector edit that leaves the text the same does
            // not re-split. SetRawText compares instances instead.
            if (m_rawText != m_EditorShadow.m_rawText)
            {
                MakeTextLines();

                m_EditorShadow.m_rawText = m_rawText;
                changed = true;
            }
            return changed;
        }
        
        protected bool UpdateLayout(bool assumeChanged) {
            // A missing style counts as a change on every call. Each Refresh then requests a
            // rebuild, and RebuildMesh leaves no geometry.
            var changed = assumeChanged || m_FontStyle == null || !m_EditorShadow.m_Layout.EqualsLayoutOf(m_FontStyle);

            if (changed) {
                if (m_FontStyle == null) {
                    m_wrappedLineList.Clear();
                }
                else {
                    bool changedWrap = false;
                    // Rewrapping is needed only when the wrapping settings differ from the
                    // snapshot.
                    if (!m_EditorShadow.m_Layout.EqualsWrappingOf(m_FontStyle)) {
                        changedWrap = MakeWrappedTextLines(assumeChanged);
                    }
                    // The visible line count depends on the wrapped lines and on the line height,
                    // so a change in either refreshes it.
                    if (changedWrap || !m_EditorShadow.m_Layout.EqualsLineHeightOf(m_FontStyle)) {
                        UpdateMultilineText();
                    }

                    // The snapshot is taken after applying, so the next comparison sees these
                    // settings as current.
                    m_EditorShadow.m_Layout = new MelnoliaTextStyle.LayoutProperties(m_FontStyle);
                }
                // Assigned even when null, so m_multi never keeps a style this element no longer
                // has.
                m_multi.FontStyle = m_FontStyle;
            }

            return changed;
        }

        protected bool UpdateEffects(bool assumeChanged) {
            var changed = assumeChanged || m_FontStyle == null || !m_EditorShadow.m_Effect.EqualsEffectOf(m_FontStyle);
            
            if (changed && m_FontStyle != null) {
                m_EditorShadow.m_Effect = new MelnoliaTextStyle.EffectProperties(m_FontStyle); 
                m_multi.FontStyle = m_FontStyle;
            }

            return changed;
        }

        protected void UpdateMultilineText() {
            // Visible lines = floor(height / (character size * line spacing)). Example: height
            // 100, size 10 and spacing 1.2 give 8 lines; a text wrapped into 10 lines shows its
            // first 8 and drops the rest.
            var geometryHeight = m_CachedRect.height;
            if (m_FontStyle != null) {
                geometryHeight /= m_FontStyle.m_CharacterSize * m_FontStyle.m_LineSpacing;
            }
            // Clamping to zero keeps negative heights from yielding lines.
            var maxLines = Mathf.Max(0, Mathf.FloorToInt(geometryHeight));
            var numLines = Mathf.Min(m_wrappedLineList.Count, maxLines);

            // The line count is resized first, so ReplaceLine writes only indices below numLines.
            m_multi.SetNumberOfLines(numLines);
            for (var index = 0; index < numLines; index++) {
                m_multi.ReplaceLine(index, m_wrappedLineList[index]);
            }
        }

        protected bool UpdateGradientTiling() {
            // A missing style counts as a change, which sets m_needRebuild in Refresh.
            var changed = m_FontStyle == null || !m_EditorShadow.m_GradientTiling.EqualsGradientTilingOf(m_FontStyle);

            if (changed && m_FontStyle != null) {
                m_EditorShadow.m_GradientTiling = new MelnoliaTextStyle.GradientTilingProperties(m_FontStyle);
                m_multi.FontStyle = m_FontStyle;
            }

            return changed;
        }

        protected bool ColorsEqual(Color32 a, Color32 b) {
            return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
        }

        protected bool UpdateMeshColor() {
            if (m_FontStyle != null) {
                // The graphic colour is multiplied per channel by the style colour. Only a result
                // that differs from the cached one reports a change.
                var color = this.color * m_FontStyle.m_Color;
                if (m_CachedColor != color) {
                    m_CachedColor = color;
                    return true;
                }
            }
            return false;
        }

        protected void RebuildMesh() {
            // Cleared first, so that without a style the element draws nothing.
            m_CachedVbo = null;
            // Without a style there is nothing to build.
            if (m_FontStyle != null) {
                // Build vertex buffer
                m_meshProvider.Build(m_multi, m_FontStyle, m_CachedRect, m_CachedColor, out m_CachedVbo);
                // The snapshots are taken here too, so Refresh does not report the just-built
                // settings as changed.
                m_EditorShadow.m_Layout = new MelnoliaTextStyle.LayoutProperties(m_FontStyle);
                m_EditorShadow.m_Effect = new MelnoliaTextStyle.EffectProperties(m_FontStyle);
                // A full build includes effects and the cached colour, so all pending flags are
                // met.
                m_needRebuild = false;
                m_needEffectRebuild = false;
                m_needRecolor = false;
            }
        }

        protected void RebuildEffects() {
            // Effects alter existing geometry. Without geometry, the flag stays set until a full
            // build clears it.
            if (m_CachedVbo != null && m_FontStyle != null) {
                m_meshProvider.RebuildEffects(m_FontStyle, ref m_CachedVbo);
                m_needEffectRebuild = false;
            }
        }

        protected void RecolorMesh() {
            if (m_CachedVbo != null) {
                m_meshProvider.Recolor(m_CachedColor, ref m_CachedVbo);
            }
            // Cleared even with no geometry, because the next full build uses m_CachedColor
            // anyway.
            m_needRecolor = false;
        }

        protected void DrawBoundingBox(Matrix4x4 worldMatrix)
        {
            // And draw the local space bounding rect, taking into account scaling & such
            DrawWorldBoundingRect(ComputeLocalBoundingRectangle(), worldMatrix,
                0xFF00FFFFu); // Cyan

            // Also draw a rect showing bounding box (not children bounding box)
            DrawWorldBoundingRect(
                Rect.MinMaxRect(m_CachedRect.x, m_CachedRect.y, m_CachedRect.xMax, m_CachedRect.y - m_CachedRect.height),
                worldMatrix,
                0xFF0000FFu); // Blue
        }

        // Swapped the y parameters because rects are rendered flipped here.
        protected void DrawWorldBoundingRect(Rect boundingRect, Matrix4x4 worldMatrix, uint argb)
        {
            // Get the corners of the rectangle transformed by the current local to
            // world transform
            var v = new Vector3[4];
            // Corners go in the order DrawBox expects: bottom-left, top-left, bottom-right,
            // top-right, with the bottom at yMin - height.
            v[0] = new Vector3(boundingRect.xMin, boundingRect.yMin - boundingRect.height);
            v[1] = new Vector3(boundingRect.xMin, boundingRect.yMin);
            v[2] = new Vector3(boundingRect.xMax, boundingRect.yMin - boundingRect.height);
            v[3] = new Vector3(boundingRect.xMax, boundingRect.yMin);

            // Debug.DrawLine works in world space, so the local corners are transformed first.
            v[0] = worldMatrix.MultiplyPoint3x4(v[0]);
            v[1] = worldMatrix.MultiplyPoint3x4(v[1]);
            v[2] = worldMatrix.MultiplyPoint3x4(v[2]);
            v[3] = worldMatrix.MultiplyPoint3x4(v[3]);

            // Draw rectangle
            var debugLine = new DebugLine(argb);
            debugLine.DrawBox(v[0], v[1], v[2], v[3]);
        }


        // Editor support goes under here.
        public void OnMelnoliaTextStyleInspectorChange() {
            // Runs when the style asset is edited in the inspector. SetVerticesDirty makes uGUI
            // call OnPopulateMesh again.
            this.UpdateLayout(false);
            this.UpdateGradientTiling();
            this.UpdateEffects(false);
            this.SetVerticesDirty();
        }
    }
}
