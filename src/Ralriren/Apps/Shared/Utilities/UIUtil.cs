#if ANDROID
using Android.Content.PM;
#endif
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Microsoft.Maui.ApplicationModel;
using Application = Microsoft.Maui.Controls.Application;
using Page = Microsoft.Maui.Controls.Page;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;
using FlyoutPage = Microsoft.Maui.Controls.FlyoutPage;
using System.Runtime.CompilerServices;

namespace Ralriren.Apps.Shared.Utilities
{
    /// <summary>
    /// Helpers that act on Application.Current.MainPage and the current Android activity. Most of
    /// them return early and do nothing when either one is missing.
    /// </summary>
    public static class UIUtil
    {
        public static async Task<bool> QuestionPrompt(string title, string message, string yesText,string noText)
        {
            if(Application.Current?.MainPage == null)
            {
                Logger.Error("UIUtil.QuestionPrompt - Application.Current.MainPage is null - called from non-UI thread?");
                return false;
            }
            return await Application.Current.MainPage.DisplayAlert(title, message, yesText, noText);
        }
        public static async Task InfoPrompt(string title, string message, string buttonText = null)
        {
            if(Application.Current?.MainPage == null)
            {
                Logger.Error("UIUtil.InfoPrompt - Application.Current.MainPage is null - called from non-UI thread?");
                return;
            }
            await Application.Current.MainPage.DisplayAlert(title, message, buttonText ?? Translations.Ok);
        }
        
        public static async Task ExpandableInfoPrompt(string title, string message, string AdditionalContext, string buttonText = null)
        {
            if(Application.Current?.MainPage == null)
            {
                Logger.Error("UIUtil.ExpandableInfoPrompt - Application.Current.MainPage is null - called from non-UI thread?");
                return;    
            }
            
            // The first dialog offers "More" as the accept button and the caller's text as cancel,
            // so true means the user asked for the additional context.
            bool resp = await Application.Current.MainPage.DisplayAlert(title, message, Translations.More, buttonText ?? Translations.Ok);
            if(resp == true)
            {
                // The second dialog repeats the original message with the additional context
                // appended after a blank line, and offers only a single button.
                await Application.Current.MainPage.DisplayAlert(title, message + "\n\n" + AdditionalContext, buttonText ?? Translations.Ok);

            }
        }

        /// <summary>
        /// When no title is passed, CallerMemberName fills it with the calling member's name, so
        /// "error" is used only if null is passed explicitly.
        /// </summary>
        public static async Task DebugPrompt(Exception ex, [CallerMemberName] string title = null)
        {
            await DebugPrompt(title ?? "error", ex.Message);
        }
        public static async Task DebugPrompt(string message)
        {
            await DebugPrompt("debug", message);
        }
        public static async Task DebugPrompt(string title, string message)
        {
        }

        public static async Task LaunchPage(Page page, bool WipeNavigationStack = false)
        {
            if(page == null)
            {
                return;
            }
            
            if(Application.Current?.MainPage == null)
            {
                return;
            }
            
            if(Application.Current.MainPage != null && Application.Current.MainPage is FlyoutPage)
            {
                FlyoutPage flyout = (FlyoutPage)Application.Current.MainPage;
                Page detail = flyout.Detail;
                if(WipeNavigationStack == true)
                {
                    // Fully replace main page
                    Application.Current.MainPage = page;
                    // MainPage is replaced before this pop, so the old detail's history is cleared
                    // after the new page is already showing and is no longer reachable.
                    await detail.Navigation.PopToRootAsync();
                } 
                else
                {
                    await detail.Navigation.PushAsync(page);
                }
            }
            else
            {
             
                // The page is wrapped in a new NavigationPage whenever the current root cannot
                // push pages or the caller asked to discard history, giving a stack that holds
                // only this page.
                if(Application.Current.MainPage == null || Application.Current.MainPage is not NavigationPage || WipeNavigationStack)
                {
                    NavigationPage.SetHasNavigationBar(page, true);
                    Application.Current.MainPage = new NavigationPage(page);
                    // The NavigationPage was just created around this page, so the stack holds one
                    // page and this pop leaves it unchanged.
                    await Application.Current.MainPage.Navigation.PopToRootAsync();
                }
                else    
                {
                    await Application.Current.MainPage.Navigation.PushAsync(page);
                }
            }
        }
        
        /// <summary>
        /// Pops the current page and then pushes the specified page onto the navigation stack.
        /// </summary>
        public static async Task RemoveCurrentPageAndLaunchAsync(Page newPage)
        {
            // This uses MainPage's own navigation without the FlyoutPage branching that LaunchPage
            // applies, so with a flyout root it acts on a different stack than LaunchPage pushes
            // to.
            var currentNav = Application.Current?.MainPage?.Navigation;
            if (currentNav != null)
            {
                // Pop the current page
                if (currentNav.NavigationStack.Count > 0)
                {
                    // The pop is not animated, so the swap shows only the push of the new page.
                    await currentNav.PopAsync(false);
                }
                
                // Now push the new page directly
                await currentNav.PushAsync(newPage);
            }
        }

        /// <summary>
        /// Pops the current page from the navigation stack.
        /// For pages launched via LaunchPage, use this when deleting records.
        /// </summary>
        public static async Task PopCurrentPageAsync()
        {
            var currentNav = Application.Current?.MainPage?.Navigation;
            if (currentNav != null)
            {
                // Pop one page from the stack
                if (currentNav.NavigationStack.Count > 1)
                {
                    await currentNav.PopAsync(false);
                }
            }
        }
        
        public static async Task LaunchModal(Page page,bool animated=true)
        {
            if(page == null)
            {
                return;
            }
            
            if(Application.Current?.MainPage == null)
            {
                return;    
            }
            
            if(Application.Current?.MainPage != null && Application.Current.MainPage is FlyoutPage)
            {
                FlyoutPage flyout = (FlyoutPage)Application.Current.MainPage;
                Page detail = flyout.Detail;
                await detail.Navigation.PushModalAsync(page, animated);
            } else {
                await Application.Current.MainPage.Navigation.PushModalAsync(page, animated);
            }
        }
        
        public static async Task CloseModal()
        {
            if(Application.Current?.MainPage == null)
            {
                return;
            }
            
            // With a flyout root, modals are closed through the detail page's navigation, the same
            // one LaunchModal pushes to.
            if(Application.Current?.MainPage != null && Application.Current.MainPage is FlyoutPage)
            {
                FlyoutPage flyout = (FlyoutPage)Application.Current.MainPage;
                Page detail = flyout.Detail;
                await detail.Navigation.PopModalAsync(animated: false);
            } else {
                await Application.Current.MainPage.Navigation.PopModalAsync(animated: false);
            }
        }
        
        /// <summary>
        /// Removes all pages except for this one, from the navigation queue
        /// </summary>
        /// <param name="currentPage"></param>
        public static void WipeNavigationStack(Page currentPage)
        {
            if(Application.Current?.MainPage == null)
            {
                return;
            }
            
            // The stack is copied to an array first so RemovePage does not change the collection
            // while it is being iterated.
            var pagesToRemove = Application.Current.MainPage.Navigation.NavigationStack.ToArray();
            foreach (var page in pagesToRemove) {
                if(page == null)
                {
                    continue;
                }
                // If currentPage is not on the stack, every page is passed to RemovePage,
                // including the visible top page.
                if(currentPage != page)
                    Application.Current.MainPage.Navigation.RemovePage(page);
            }
        }
        
        /// <summary>
        /// Removes all pages except for the top one, from the navigation queue
        /// </summary>
        public static void RemovePriorPagesFromNavigationStack()
        {
            if(Application.Current?.MainPage == null)
            {
                return;
            }
            
            var pagesToRemove = Application.Current.MainPage.Navigation.NavigationStack.ToArray();
            foreach (Page page in pagesToRemove) {
                if(page == null)
                {
                    continue;
                }
                // This compares by reference against the top page. On a one-page stack the loop
                // breaks at once and nothing is removed.
                if(page == pagesToRemove.Last())
                {
                    break; //don't remove last
                }

                Application.Current.MainPage.Navigation.RemovePage(page);
            }
        }
        
#if ANDROID
        public static void LockPortraitOrientation()
        {
            if(Platform.CurrentActivity == null)
            {
                return;
            }
            
            // The lock stays on the current activity until another of these methods changes it.
            Platform.CurrentActivity.RequestedOrientation = ScreenOrientation.Portrait;
        }
        
        public static void LockLandscapeOrientation()
        {
            if(Platform.CurrentActivity == null)
            {
                return;
            }
            
            Platform.CurrentActivity.RequestedOrientation = ScreenOrientation.Landscape;
        }
        
        public static void RestoreFreeOrientation()
        {
            if(Platform.CurrentActivity == null)
            {
                return;
            }

            // Unspecified lets the system pick the orientation again, which undoes either lock.
            Platform.CurrentActivity.RequestedOrientation = ScreenOrientation.Unspecified;
        }
#endif
    }
}
