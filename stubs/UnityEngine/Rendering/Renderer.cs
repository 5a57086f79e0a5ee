// Stand-in for UnityEngine.Renderer (Unity engine): a renderer that keeps its materials, enabled
// flag, shadow casting mode and property block. As in the engine, material/materials hand back
// this renderer's own copies of its materials (made on first use), while sharedMaterial(s) are
// the assigned materials themselves. Nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_enabled = true;
        // Replaced, never changed in place, so a copied renderer can't change the original's array.
        private Material[] m_materials = new Material[0];
        private UnityEngine.Rendering.ShadowCastingMode m_shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        private ShaderPropertyValues m_propertyBlock;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode
        {
            get { return m_shadowCastingMode; }
            set { m_shadowCastingMode = value; }
        }

        /// <summary>The first assigned material; setting it replaces the first slot.</summary>
        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { SetSlot(0, value); }
        }

        /// <summary>A copy of the assigned materials array; assign an array to change them.</summary>
        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>
        /// The first material as this renderer's own instance: the first read copies a material
        /// that this renderer did not make, and puts the copy in its place.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_materials.Length == 0)
                {
                    return null;
                }
                return OwnInstance(0);
            }
            set { SetSlot(0, value); }
        }

        /// <summary>All materials as this renderer's own instances (a new array each time).</summary>
        public Material[] materials
        {
            get
            {
                Material[] instances = new Material[m_materials.Length];
                for (int i = 0; i < instances.Length; ++i)
                {
                    instances[i] = OwnInstance(i);
                }
                return instances;
            }
        }

        /// <summary>Keeps a copy of the block's values as this renderer's overrides.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock a_properties)
        {
            m_propertyBlock = a_properties == null ? null : new ShaderPropertyValues(a_properties.Values);
        }

        private Material OwnInstance(int a_index)
        {
            Material current = m_materials[a_index];
            if (current == null || ReferenceEquals(current.m_instanceOwner, this))
            {
                return current;
            }

            Material instance = new Material(current);
            instance.name = current.name + " (Instance)";
            instance.m_instanceOwner = this;
            SetSlot(a_index, instance);
            return instance;
        }

        private void SetSlot(int a_index, Material a_material)
        {
            Material[] materials = new Material[System.Math.Max(m_materials.Length, a_index + 1)];
            System.Array.Copy(m_materials, materials, m_materials.Length);
            materials[a_index] = a_material;
            m_materials = materials;
        }
    }
}
