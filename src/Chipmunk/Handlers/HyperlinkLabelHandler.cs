/*
 * Shows a HyperlinkLabel in an AppCompatTextView and turns parts of its text into tappable links.
 * Whenever RawText is mapped, SetText gets the plain text and the link list from the label and
 * sets the text. For each link it runs Linkify with a literal pattern of the link's text. The
 * match filter keeps only the occurrence at that link's start, and the transform filter swaps in
 * the link's URL.
 */
using AndroidX.AppCompat.Widget;
using Android.Graphics;
using Android.Text.Method;
using Android.Text.Util;
using System;
using Chipmunk.Utilities;
using Ralriren.Apps.Shared.Controls;
using Java.Util.Regex;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace Chipmunk.Handlers
{
    public class HyperlinkLabelHandler : ViewHandler<HyperlinkLabel, AppCompatTextView>
    {
        public HyperlinkLabelHandler() : base(PropertyMapper)
        {

            
        }

        /// <summary>
        /// Only RawText is mapped beyond the base view properties.
        /// </summary>
        public static PropertyMapper<HyperlinkLabel, HyperlinkLabelHandler> PropertyMapper = new PropertyMapper<HyperlinkLabel, HyperlinkLabelHandler>(ViewHandler.ViewMapper)
        {            
            [nameof(HyperlinkLabel.RawText)] = SetText,      
        };

        protected override AppCompatTextView CreatePlatformView()
        {
            return new AppCompatTextView(Context);
        }

        protected override void ConnectHandler(AppCompatTextView platformView)
        {
            base.ConnectHandler(platformView);

            // Text starts at the view's start edge whatever the text direction.
            platformView.TextAlignment = Android.Views.TextAlignment.TextStart;

        }


        protected override void DisconnectHandler(AppCompatTextView platformView)
        {
            // Disposes the native view before the base disconnect.
            platformView.Dispose();
            base.DisconnectHandler(platformView);
        }


        /// <summary>
        /// Does nothing when handler or view is null, and any error is logged rather than thrown.
        /// </summary>
        public static void SetText(HyperlinkLabelHandler handler, HyperlinkLabel view)
        {
            try
            {
                if (handler != null && view != null)
                {
                    // First pass is just to put in the text, then figure out the links.
                    var text =  view.GetText(out List<HyperlinkLabelLink>  links);
                    handler.PlatformView.Text = text;
                    // The link colour is fixed, whatever colours the label has.
                    handler.PlatformView.SetLinkTextColor(Android.Graphics.Color.ParseColor("#0000EE"));

                    if (text != null)
                    {
                        foreach (var link in links)
                        {
                            // Quote makes the link text match literally, so characters such as '.'
                            // or '(' are not read as regex syntax.
                            Pattern pattern = Pattern.Compile(Pattern.Quote(link.Text));
                            // Every occurrence of the link text is a candidate, but the match
                            // filter keeps only the one at link.Start. The empty scheme adds
                            // nothing before the URL.
                            Linkify.AddLinks(handler.PlatformView, pattern, "", new CustomMatchFilter(link.Start), new CustomTransformFilter(link.Link));
                            // LinkMovementMethod makes the link spans respond to taps.
                            handler.PlatformView.MovementMethod = LinkMovementMethod.Instance;
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Util.LogError(ex);
            }
        }

        public class CustomTransformFilter : Java.Lang.Object, Linkify.ITransformFilter
        {
            private readonly string url;

            public CustomTransformFilter(string url)
            {
                this.url = url;
            }
            /// <summary>
            /// Ignores the matched text and returns the stored URL.
            /// </summary>
            public string? TransformUrl(Matcher? match, string? url)
            {
                return this.url;
            }
        }

        public class CustomMatchFilter : Java.Lang.Object, Linkify.IMatchFilter
        {
            private readonly int start;

            public CustomMatchFilter(int start)
            {
                this.start = start;
            }

            /// <summary>
            /// Compares only the start of the match with the link's start. For example, in "Click
            /// here or here" with a start of 6, the match at 6 is linked and the one at 14 is not.
            /// </summary>
            public bool AcceptMatch(Java.Lang.ICharSequence? s, int start, int end)
            {
                return start == this.start;
            }
        }

    }
}
