/*
 * Maps an ImageType to a selection index and back, in the order PNG = 0, JPEG = 1, BMP = 2.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.Utilities;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixtelin.Evnelia.Toolkit.Converters {
	public class ScreenshotImageTypeConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// The value's string form is parsed as an ImageType name. Any member outside these
			// three falls through to index 2.
			switch ((ImageType)Enum.Parse(typeof(ImageType), value.ToString())) {
				case ImageType.PNG:
					return 0;
				case ImageType.JPEG:
					return 1;
				case ImageType.BMP:
					return 2;
			}
			//default
			return 2;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			// Going back, an index other than 0, 1 or 2 becomes PNG.
			switch (int.Parse(value.ToString())) {
				case 0:
					return ImageType.PNG;
				case 1:
					return ImageType.JPEG;
				case 2:
					return ImageType.BMP;
			}
			//default
			return ImageType.PNG;
		}
	}
}
