using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.Utilities;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixtelin.Evnelia.Toolkit.Converters {
	public class ScreenshotImageTypeConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			switch ((ImageType)Enum.Parse(typeof(ImageType), value.ToString())) {
				case ImageType.PngFormat:
					return 0;
				case ImageType.JpgFormat:
					return 1;
				case ImageType.BmpFormat:
					return 2;
			}
			//default
			return 2;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			switch (int.Parse(value.ToString())) {
				case 0:
					return ImageType.PngFormat;
				case 1:
					return ImageType.JpgFormat;
				case 2:
					return ImageType.BmpFormat;
			}
			//default
			return ImageType.PngFormat;
		}
	}
}
