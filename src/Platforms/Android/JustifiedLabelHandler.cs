/*
 * Android label handler that turns on inter-word justification when the JustifyText property is
 * mapped.
 */
using _2020Election.Controls;
using Android.Text;
using Microsoft.Maui.Handlers;

namespace _2020Election.Platforms.Android
{
    internal class JustifiedLabelHandler : LabelHandler
    {
        public JustifiedLabelHandler() : base(PropertyMapper)
        { }

        /// <summary>
        /// Built on LabelHandler.Mapper, so every standard label mapping still applies and only the
        /// JustifyText key is added.
        /// </summary>
        private static readonly IPropertyMapper<JustifiedLabel, JustifiedLabelHandler> PropertyMapper = new PropertyMapper<JustifiedLabel, JustifiedLabelHandler>(LabelHandler.Mapper) { [nameof(JustifiedLabel.JustifyText)] = MapJustificationMode };

        public static void MapJustificationMode(ILabelHandler handler, ILabel label)
        {
            // TextView.JustificationMode needs API 26; older devices keep the default alignment.
            if (OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                handler.PlatformView.JustificationMode = JustificationMode.InterWord;
            }
        }
    }
}
