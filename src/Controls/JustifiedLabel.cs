/*
 * Label subclass that adds a bindable JustifyText flag, false by default; AddParagraph uses this
 * control without setting the flag.
 */
using Microsoft.Maui.Controls;

namespace _2020Election.Controls
{
    public class JustifiedLabel : Label
    {
        public bool JustifyText
        {
            set { SetValue(JustifyTextProperty, value); }
            get { return (bool)GetValue(JustifyTextProperty); }
        }
        public static readonly BindableProperty JustifyTextProperty =
                    BindableProperty.Create("JustifyText", typeof(bool),
                                            typeof(JustifiedLabel), false);
    }
}
