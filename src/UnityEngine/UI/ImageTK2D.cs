/*
 * A canvas graphic that draws one sprite definition from a tk2d sprite collection as a single
 * quad. The collection and sprite id select the definition, mainTexture supplies that definition's
 * material texture, and GenerateSimpleSprite fills the pixel-adjusted rect with the definition's
 * UVs. Setters mark the graphic dirty only when the value actually changes, so the canvas rebuilds
 * only then. Layout sizes come from the definition's untrimmed bounds multiplied by 100.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    ///   Image is a UI (Canvas) component to display a tk2dSpriteCollectionData.
    /// </summary>
    [AddComponentMenu("UI/ImageTK2D", 10)]
    public class ImageTK2D : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
    {
        [SerializeField]
        private tk2dSpriteCollectionData m_Sprite2D;

        [SerializeField]
        private int m_SpriteId;

        [SerializeField]
        private bool m_PreserveAspect;

        /// <summary>
        /// The default of 1 is the value at which IsRaycastLocationValid returns early.
        /// </summary>
        private float m_EventAlphaThreshold = 1;

        protected ImageTK2D()
        {
        }

        /// <summary>
        /// Sprite used to render the graphic.
        /// </summary>
        public tk2dSpriteCollectionData sprite
        {
            get
            {
                return m_Sprite2D;
            }

            set
            {
                if (SetPropertyUtility.SetClass(ref m_Sprite2D, value))
                {
                    SetAllDirty();
                }
            }
        }

        /// <summary>
        /// The id of the sprite in the sprite collection.
        /// </summary>
        public int spriteId
        {
            get
            {
                return m_SpriteId;
            }

            set
            {
                if (SetPropertyUtility.SetStruct(ref m_SpriteId, value))
                {
                    SetAllDirty();
                }
            }
        }

        /// <summary>
        /// The sprite definition in the sprite collection.
        /// </summary>
        public tk2dSpriteDefinition spriteDefinition
        {
            get
            {
                // A missing collection or an out-of-range id yields a fresh definition instead of
                // throwing, so every caller gets an object to read from.
                if (sprite != null && spriteId >= 0 && spriteId < sprite.spriteDefinitions.Length)
                    return sprite.spriteDefinitions[spriteId];
                else
                    return new tk2dSpriteDefinition();
            }
        }

        /// <summary>
        /// Whether the Image should be preserve the original sprite aspect ratio.
        /// </summary>
        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set
            {
                if (SetPropertyUtility.SetStruct(ref m_PreserveAspect, value)) SetVerticesDirty();
            }
        }

        public float eventAlphaThreshold
        {
            get { return m_EventAlphaThreshold; }
            set { m_EventAlphaThreshold = value; }
        }

        /// <summary>
        /// Image's texture comes from the tk2dSpriteCollectionData.
        /// </summary>
        public override Texture mainTexture
        {
            get
            {
                if (m_Sprite2D != null)
                {
                    // Run before reading the definition's material so that a collection assigned
                    // after Awake is also initialised.
                    m_Sprite2D.InitMaterialIds();
                }

                tk2dSpriteDefinition sd = spriteDefinition;
                if (sd != null && sd.materialInst != null && sd.materialInst.mainTexture != null)
                    return sd.materialInst.mainTexture;
                
                // Falls back to the canvas white texture when no material texture is available.
                return s_WhiteTexture;
            }
        }

        public bool hasBorder
        {
            get { return false; }
        }

        public float pixelsPerUnit
        {
            get
            {
                // Both values stay at 100 unless a canvas exists. For example, a canvas reference
                // of 50 gives 100 / 50 = 2.
                float spritePixelsPerUnit = 100;
                float referencePixelsPerUnit = 100;
                if (base.canvas)
                    referencePixelsPerUnit = base.canvas.referencePixelsPerUnit;

                return spritePixelsPerUnit / referencePixelsPerUnit;
            }
        }

        /// <summary>
        /// Resize the rect to the untrimmed size of the sprite.
        /// </summary>
        public override void SetNativeSize()
        {
            tk2dSpriteDefinition def = spriteDefinition;
            if (def != null)
            {
                // Untrimmed bounds times 100. For example, a size of 1.28 × 0.64 becomes a rect of
                // 128 × 64.
                float w = (def.GetUntrimmedBounds().size.x * 100);
                float h = (def.GetUntrimmedBounds().size.y * 100);

                // Collapsing the max anchor onto the min makes sizeDelta the absolute size rather
                // than an offset from stretched anchors.
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = new Vector2(w, h);
                SetAllDirty();
            }
        }

        protected override void OnFillVBO(List<UIVertex> vbo)
        {
            GenerateSimpleSprite(vbo, m_PreserveAspect);
        }

        protected override void Awake()
        {
            if (m_Sprite2D != null)
            {
                m_Sprite2D.InitMaterialIds();
            }

            base.Awake();
        }

        /// <summary>
        /// Maps each corner to a UV slot: corner 0 (bottom-left) takes uvs[0], corner 1 (top-left)
        /// uvs[2], corner 2 (top-right) uvs[3], and corner 3 (bottom-right) uvs[1]. positions is
        /// reused on every rebuild to avoid allocating.
        /// </summary>
        private static int[] indices = new int[] { 0, 2, 3, 1 };
        private Vector3[] positions = new Vector3[4];
        private void GenerateSimpleSprite(List<UIVertex> vbo, bool preserveAspect)
        {
            UIVertex uiVertex = UIVertex.simpleVert;
            // The tint is copied into every vertex, since the same uiVertex is reused for all four
            // corners.
            uiVertex.color = color;

            tk2dSpriteDefinition sd = spriteDefinition;

            var rect = GetPixelAdjustedRect();
            positions[0] = new Vector3(rect.x, rect.y, 0.0f);
            positions[1] = new Vector3(rect.x, rect.y + rect.height, 0.0f);
            positions[2] = new Vector3(rect.x + rect.width, rect.y + rect.height, 0.0f);
            positions[3] = new Vector3(rect.x + rect.width, rect.y, 0.0f);
            
            // The loop covers at most the four corners, so a definition with more vertices (diced
            // or custom geometry) draws as one quad from its first four uvs. When positions is
            // null, no vertices are added and nothing is drawn.
            if (sd.positions != null)
            {
                for (int i = 0; i < sd.positions.Length && i < positions.Length; ++i)
                {
                    int j = indices[i];
                    uiVertex.position = positions[i];
                    uiVertex.uv0 = sd.uvs[j];
                    vbo.Add(uiVertex);
                }
            }
        }

        #region ILayoutElement Interface

        public virtual void CalculateLayoutInputHorizontal() {}
        public virtual void CalculateLayoutInputVertical() {}

        /// <summary>
        /// A minimum of 0 and a flexible size of -1 leave the preferred size, taken from the sprite
        /// bounds, as the only size this element reports.
        /// </summary>
        public virtual float minWidth { get { return 0; } }

        /// <summary>
        /// Return the width of TK2D Sprite
        /// </summary>  
        public virtual float preferredWidth
        {
            get
            {
                tk2dSpriteDefinition sd = spriteDefinition;
                if (sd != null)
                    return (sd.GetUntrimmedBounds().size.x * 100);

                return 0;
            }
        }
        public virtual float flexibleWidth { get { return -1; } }

        public virtual float minHeight { get { return 0; } }

        /// <summary>
        /// Return the height of TK2D Sprite
        /// </summary>
        public virtual float preferredHeight
        {
            get
            {
                tk2dSpriteDefinition sd = spriteDefinition;
                if (sd != null)
                    return (sd.GetUntrimmedBounds().size.y * 100);

                return 0;
            }
        }

        public virtual float flexibleHeight { get { return -1; } }

        public virtual int layoutPriority { get { return 0; } }

        #endregion

        #region IRaycastFilter Interface

        /// <summary>
        /// Raycast filter. Every location is a valid target for raycast (mouse/touch)
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            if (m_EventAlphaThreshold >= 1)
                return true;

            return true;
        }

        /// <summary>
        /// Scales a local point from the rect's size to the sprite region's size. For example, (50,
        /// 25) in a 100×50 rect with a 200×100 region gives (100, 50).
        /// </summary>
        Vector2 MapCoordinate(Vector2 local, Rect rect)
        {
            Rect spriteRect = new Rect(spriteDefinition.regionX, spriteDefinition.regionY, spriteDefinition.regionW, spriteDefinition.regionH);
            return new Vector2(local.x * spriteRect.width / rect.width, local.y * spriteRect.height / rect.height);
        }

        #endregion

        /// <summary>
        /// Image is a UI renderer for tk2dSpriteCollectionData (i.e. tk2dSprites)
        /// 
        /// *************
        /// IMPORTANT : You must add the "UI/GUI 2D Unlit - Transparent Colored" material from tk2dUI into the "materials" array of the tk2dSpriteCollectionData prefab. Otherwise you will receive a strange build error.
        /// 
        /// tk2dSpriteCollectionData > Inspector > Materials > [+] > "UI/GUI 2D Unlit - Transparent Colored"
        /// *************
        /// 
        /// </summary>
    }
}
