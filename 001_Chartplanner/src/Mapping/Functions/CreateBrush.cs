/*
 * Builds frozen solid-colour brushes, one per visual state, from a single colour and a separate
 * opacity for each state. Get looks up the brush for a state. Each opacity is expected as a
 * fraction and is scaled to the colour's alpha byte.
 */
using System.Windows.Media;

namespace Chartplanner.Mapping.Functions
{
    public struct SolidColorBrushs
    {
        public SolidColorBrush Transparant;
        public SolidColorBrush Normal;
        public SolidColorBrush Highlighted;
        public SolidColorBrush Selected;
        public SolidColorBrush Attention;

        public SolidColorBrush Get(VisualState brushState)
        {
            switch (brushState)
            {
                case VisualState.Transparant: return Transparant;
                case VisualState.Normal: return Normal;
                case VisualState.Highlighted: return Highlighted;
                case VisualState.Selected: return Selected;
                case VisualState.Attention: return Attention;
            }

            // Any state value that no case matches falls back to the Normal brush.
            return Normal;
        }
    }

    public static class CreateBrush
    {
        public static SolidColorBrushs Create(Color color, double nomalOpacity, double highlightedOpacity, double selectedOpacity, double attentionOpacity)
        {
            // Every field is assigned before the return, which C# definite assignment requires for
            // an uninitialised struct local.
            SolidColorBrushs result;
            // The transparent brush ignores the given colour and its opacities.
            var transparant = new SolidColorBrush(Colors.Transparent);
            transparant.Freeze();
            result.Transparant = transparant;

            // The Color parameter is a struct copy, so changing its alpha here does not affect the
            // caller. The cast truncates, so an opacity of 0.5 gives alpha 127.
            color.A = (byte)(nomalOpacity * 255);
            var normal = new SolidColorBrush(color);
            // Freezing makes each brush immutable, so the same instance can be shared by many
            // visuals and used across threads.
            normal.Freeze();
            result.Normal = normal;

            color.A = (byte)(highlightedOpacity * 255);
            var highlighted = new SolidColorBrush(color);
            highlighted.Freeze();
            result.Highlighted = highlighted;

            color.A = (byte)(selectedOpacity * 255);
            var selected = new SolidColorBrush(color);
            selected.Freeze();
            result.Selected = selected;

            color.A = (byte)(attentionOpacity * 255);
            var attention = new SolidColorBrush(color);
            attention.Freeze();
            result.Attention = attention;

            return result;
        }
    }
}
