// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshPro, TextMeshProUGUI; texts hold what is set.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected Material m_sharedMaterial;
        protected Material m_fontMaterial;
        public bool havePropertiesChanged;

        public virtual string text
        {
            get { return m_text; }
            // Unlike TextMesh Pro, no mesh is rebuilt: setting text only stores it and flags
            // havePropertiesChanged, so no layout or render data follows.
            set
            {
                string v = value ?? "";
                if (m_text == v) return;
                m_text = v;
                havePropertiesChanged = true;
            }
        }

        public virtual Material fontMaterial
        {
            get
            {
                if (m_fontMaterial == null)
                {
                    m_fontMaterial = m_sharedMaterial != null ? new Material(m_sharedMaterial) : new Material();
                    m_sharedMaterial = m_fontMaterial;
                }
                return m_fontMaterial;
            }
            set { m_fontMaterial = value; m_sharedMaterial = value; havePropertiesChanged = true; }
        }

        public override string ToString() { return m_text; }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        public Renderer renderer { get { return GetComponent<MeshRenderer>(); } }

        public int sortingLayerID
        {
            get { var r = renderer; return r != null ? r.sortingLayerID : 0; }
            set { var r = renderer; if (r != null) r.sortingLayerID = value; }
        }

        public int sortingOrder
        {
            get { var r = renderer; return r != null ? r.sortingOrder : 0; }
            set { var r = renderer; if (r != null) r.sortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { var r = renderer; return r != null ? r.sortingLayerName : ""; }
            set { var r = renderer; if (r != null) r.sortingLayerName = value; }
        }
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public class TextMeshProUGUI : TMP_Text { }
}
