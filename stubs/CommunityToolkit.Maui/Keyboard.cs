// Stand-in for CommunityToolkit.Maui's KeyboardExtensions: the device's keyboard is its text input, so there is nothing on screen to hide.
using Microsoft.Maui;

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class KeyboardExtensions
    {
        public static Task<bool> HideKeyboardAsync(this ITextInput targetView, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            return Task.FromResult(true);
        }
    }
}
