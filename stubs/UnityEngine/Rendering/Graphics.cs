// Stand-in for UnityEngine.Graphics (Unity engine): the GPU copy calls of the image effects. The
// stand-in renders nothing, so a render texture has no pixels to copy and these change nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture a_source, RenderTexture a_dest)
        {
        }

        public static void Blit(Texture a_source, RenderTexture a_dest, Material a_mat)
        {
        }

        public static void Blit(Texture a_source, RenderTexture a_dest, Material a_mat, int a_pass)
        {
        }

        public static void BlitMultiTap(Texture a_source, RenderTexture a_dest, Material a_mat, params Vector2[] a_offsets)
        {
        }
    }
}
