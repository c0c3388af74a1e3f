using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;

namespace Ralriren.Apps.Shared.Controls
{
    /// <inheritdoc cref="Label" />
    public class HyperlinkLabel : Label
    {
        /// <summary>
        /// Bindable property for <see cref="RawText" />.
        /// </summary>
        public static readonly BindableProperty RawTextProperty = BindableProperty.Create( "RawText", typeof(string), typeof(HyperlinkLabel), null, BindingMode.OneWay );
        /// <summary>Gets or sets the raw text to format</summary>
        public string RawText { get => (string)GetValue( RawTextProperty ); set => SetValue( RawTextProperty, value ); }

        /// <summary>Get the final formattet text and its links</summary>
        public string? GetText( out List<HyperlinkLabelLink> links )
        {
            links = new List<HyperlinkLabelLink>();
            // With no raw text, the method returns null and the link list is empty.
            if (RawText == null) return null;
            // This matches [text](link). The text may be empty. The link stops at whitespace, ')'
            // or '^', because '^' after the first position in a character class is literal.
            string linkPattern = @"\[([^]]*)\]\(([^\s^\)]*)\)";
            MatchCollection matches = Regex.Matches( RawText, linkPattern, RegexOptions.IgnoreCase );
            string final = RawText;
            if (RawText.Length > 0)
            {
                for (int i = 0; i < matches.Count; i++)
                {
                    // Get link
                    string match = matches[i].Groups[0].Value;
                    string text = matches[i].Groups[1].Value;
                    string link = matches[i].Groups[2].Value;

                    // Get index
                    int start = final.IndexOf( match );

                    // Check if found
                    if (start > -1)
                    {
                        // Remove reference
                        final = final.Substring( 0, start ) + text + final.Substring( start + match.Length );

                        // Add link
                        links.Add( new HyperlinkLabelLink( text, link, start ) );
                    }
                }
            }
            return final;
        }
    }

    /// <summary>Single formatted link</summary>
    public class HyperlinkLabelLink
    {
        /// <inheritdoc />
        internal HyperlinkLabelLink( string text, string link, int start )
        {
            Text = text;
            Link = link;
            Start = start;
        }

        /// <summary>Gets the clickable text</summary>
        public string Text { get; }
        /// <summary>Gets the link which could be a scheme or a URL</summary>
        public string Link { get; }
        /// <summary>Gets the text index where the link starts</summary>
        public int Start { get; }
    }
}
