/*
 * Draws an outline behind UI text or graphics by stacking eight tinted copies of the mesh, shifted
 * by effectDistance to the four diagonals and the four sides. Each ApplyShadow pass turns the
 * current copy into a shadow and appends the untouched vertices. After eight passes the original
 * mesh sits at the end of the list and is drawn on top. The setters mark the graphic's vertices
 * dirty so the mesh is rebuilt.
 */
namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Nicer Outline")]
    public class NicerOutline : BaseMeshEffect
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        [SerializeField]
        private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        [SerializeField]
        private bool m_UseGraphicAlpha = true;

        public Color effectColor
        {
            get { return m_EffectColor; }
            set
            {
                m_EffectColor = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set
            {
                // Each axis is clamped to ±600, and an unchanged value does not dirty the mesh.
                if (value.x > 600) value.x = 600f;
                if (value.x < -600) value.x = -600f;
                if (value.y > 600) value.y = 600f;
                if (value.y < -600) value.y = -600f;
                if (m_EffectDistance == value)
                    return;
                m_EffectDistance = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public bool useGraphicAlpha
        {
            get { return m_UseGraphicAlpha; }
            set
            {
                m_UseGraphicAlpha = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        protected void ApplyShadow(System.Collections.Generic.List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            // Reserving room for a doubled list avoids repeated growth while the loop appends.
            int count = verts.Count * 2;
            if (verts.Capacity < count)
                verts.Capacity = count;

            
            for (int i = start; i < end; i++)
            {
                UIVertex vt = verts[i];
                // The untouched vertex is appended first; the slot at i is then overwritten with
                // the shifted, tinted copy.
                verts.Add(vt);

                Vector3 v = vt.position;
                v.x += x;
                v.y += y;
                vt.position = v;
                var newColor = color;
                if (m_UseGraphicAlpha)
                    newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
                vt.color = newColor;
                verts[i] = vt;
            }
        }

        public override void ModifyMesh(VertexHelper vertexHelper)
        {
            if (!IsActive())
                return;

            var verts = new System.Collections.Generic.List<UIVertex>();
            vertexHelper.GetUIVertexStream(verts);

            ModifyVertices(verts);

            vertexHelper.Clear();
            vertexHelper.AddUIVertexTriangleStream(verts);
        }

        public void ModifyVertices(System.Collections.Generic.List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            var text = GetComponent<Text>();
            var scaleFactor = 1f;
            // With best fit, the offset shrinks with the chosen font size; size 14 with a maximum
            // of 30 gives 14/29, about 0.48.
            if (text && text.resizeTextForBestFit)

                scaleFactor = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (text.resizeTextMaxSize - 1);

            

            var x = effectDistance.x * scaleFactor;
            var y = effectDistance.y * scaleFactor;
            // With n vertices, the first pass shades 0..n and appends the originals at n..2n. Each
            // later pass starts at the previous end and shades the latest originals, ending with
            // 9n vertices.
            var start = 0;
            var end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, x, y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, x, -y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -x, y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -x, -y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, x, 0);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -x, 0);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, 0, y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, 0, -y);
        }
    }
}
