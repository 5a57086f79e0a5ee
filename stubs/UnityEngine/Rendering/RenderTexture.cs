// Stand-in for UnityEngine.RenderTexture (Unity engine): a render target that keeps its size,
// depth and format (no pixels: nothing is rendered). GetTemporary reuses a released temporary of
// the same size and depth, as the engine's pool does.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_releasedTemporaries = new List<RenderTexture>();

        private readonly int m_depth;
        private readonly RenderTextureFormat m_format;

        public RenderTexture(int a_width, int a_height, int a_depth, RenderTextureFormat a_format)
            : base(a_width, a_height)
        {
            m_depth = a_depth;
            m_format = a_format;
        }

        public RenderTextureFormat format
        {
            get { return m_format; }
        }

        public static RenderTexture GetTemporary(int a_width, int a_height, int a_depthBuffer)
        {
            for (int i = 0; i < s_releasedTemporaries.Count; ++i)
            {
                RenderTexture released = s_releasedTemporaries[i];
                if (released.width == a_width && released.height == a_height && released.m_depth == a_depthBuffer
                    && released.m_format == RenderTextureFormat.Default)
                {
                    s_releasedTemporaries.RemoveAt(i);
                    return released;
                }
            }
            return new RenderTexture(a_width, a_height, a_depthBuffer, RenderTextureFormat.Default);
        }

        public static void ReleaseTemporary(RenderTexture a_temporary)
        {
            if (a_temporary != null && !s_releasedTemporaries.Contains(a_temporary))
            {
                s_releasedTemporaries.Add(a_temporary);
            }
        }
    }
}
