/*
 * Holds the auto-refresh countdown text and whether the countdown is shown, as bindable properties
 * on one shared instance that ETARefresher reads and writes.
 */
using Microsoft.Maui.Controls;

namespace Chipmunk.ETA
{

    public class ETAProperties : BindableObject
    {
        /// <summary>
        /// Defaults to an empty string, and bindings that set no mode use OneWayToSource.
        /// </summary>
        public static readonly BindableProperty RefreshCountdownProperty = BindableProperty.Create(nameof(RefreshCountdown), typeof(string), typeof(ETAProperties), string.Empty, BindingMode.OneWayToSource);
        /// <summary>
        /// Defaults to true, so the countdown counts as shown until ETARefresher first reads the
        /// auto-refresh setting.
        /// </summary>
        public static readonly BindableProperty ShowRefreshCountdownProperty = BindableProperty.Create(nameof(ShowRefreshCountdown), typeof(bool), typeof(ETAProperties), true, BindingMode.OneWayToSource);
        public string RefreshCountdown
        {
            get { return (string)GetValue(RefreshCountdownProperty); }
            set { SetValue(RefreshCountdownProperty, value); }
        }

        public bool ShowRefreshCountdown
        {
            get { return (bool)GetValue(ShowRefreshCountdownProperty); }
            set { SetValue(ShowRefreshCountdownProperty, value); }
        }

        /// <summary>
        /// The single instance that ETARefresher uses for both values.
        /// </summary>
        public static ETAProperties Instance { get; private set; } = new ETAProperties();

    }

}
