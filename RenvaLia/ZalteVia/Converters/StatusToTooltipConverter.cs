/*
 * Builds tooltip text for a conflict collection: "OK" when it is empty or the value is not such a
 * collection, otherwise a "Conflicts: n" header followed by one block per conflict, each headed by
 * the localized label for its status. Blocks are separated by a blank line.
 */
using ObroTia.Alias;
using ZalteVia.ViewModels.Linking;
using SCSettings.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace ZalteVia.Converters
{
	public class StatusToTooltipConverter : IValueConverter
	{
		/// <summary>
		/// Static and filled on the first non-empty Convert, so every instance shares one lookup
		/// built from UIStringsAlias at that moment.
		/// </summary>
		private static Dictionary<ServiceConnectionConflictStatus, string> _messages { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (!(value is ObservableCollection<VmConflict> conflicts) || !conflicts.Any())
				return "OK";

			if(_messages is null)
				_messages = new Dictionary<ServiceConnectionConflictStatus, string>()
				{
					{ServiceConnectionConflictStatus.Gravity, UIStringsAlias.ConflictGravity},
					{ServiceConnectionConflictStatus.Pressure, UIStringsAlias.ConflictPressure},
					{ServiceConnectionConflictStatus.FeatureLine, UIStringsAlias.ConflictFeatureLine},
					{ServiceConnectionConflictStatus.Polyline3d, UIStringsAlias.ConflictPolyline3d}
				};

			var errors = new List<string> { "Conflicts: " + conflicts.Count };
			foreach (var conflict in conflicts)
			{
				// A status with no entry leaves str null, so that block starts with just ":"
				// followed by the message.
				_messages.TryGetValue(conflict.Status, out string str);
				errors.Add(str + ":\n" + conflict.Message);
			}

			return string.Join(Environment.NewLine + Environment.NewLine, errors);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
