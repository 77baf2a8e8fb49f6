/*
 * XAML markup extension that turns Source, also settable as content, into an embedded-resource
 * ImageSource, or null when Source is unset.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Extras.Markups
{
	[ContentProperty("Source")] 
	public class ImageFromResource : IMarkupExtension
	{
		public string Source { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Source == null) return null;

			return ImageSource.FromResource(Source);
		}
	}
}
