using UnityEngine;

namespace Fentera.Decals
{
    /// <summary>
    /// Projects a material onto the surfaces inside this object's box.
    /// </summary>
    public class Decal : MonoBehaviour
    {
        [SerializeField] private Material m_material;

        private Material m_materialInstance;

        /// <summary>
        /// This decal's own copy of its material, made on first use, so changes to it stay on this
        /// decal.
        /// </summary>
        public Material Material
        {
            get
            {
                if (m_materialInstance == null && m_material != null)
                {
                    m_materialInstance = new Material(m_material);
                }
                return m_materialInstance;
            }
        }

        private void OnDestroy()
        {
            if (m_materialInstance != null)
            {
                Destroy(m_materialInstance);
            }
        }
    }
}
