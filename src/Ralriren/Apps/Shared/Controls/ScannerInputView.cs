/*
 * A view that holds scanned text; when RaiseCodeScanned receives a code, it stores the code in the
 * two-way bound Text, then raises Completed.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Ralriren.Apps.Shared.Controls
{
    public class ScannerInputView : View
    {
        /// <summary>Bindable property for <see cref="Text" />.</summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create( "Text", typeof(string), typeof(ScannerInputView), string.Empty, BindingMode.TwoWay );
        /// <summary>Gets or sets the text</summary>
        public string Text { get => (string)GetValue( TextProperty ); set => SetValue( TextProperty, value ); }

        public event EventHandler? Completed;

        internal void RaiseCodeScanned( string code )
        {
            Text = code;
            // Raised only after Text is set, so handlers and bindings already see the new code.
            Completed?.Invoke( this, EventArgs.Empty );
        }
    }
}
