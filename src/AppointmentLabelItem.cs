/*
 * Defines label items with a caption and a color and status items with a caption only, both
 * storing their values by property name through SourceObjectContainer. LabelColorCollection is an
 * observable list of colors.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Scheduler {
    public class AppointmentLabelItem : SourceObjectContainer {
        public string Caption { get => GetValue<string>(nameof(Caption)); set => SetValue(nameof(Caption), value); }
        public Color Color { get => GetValue<Color>(nameof(Color)); set => SetValue(nameof(Color), value); }
    }
    public class AppointmentStatusItem : SourceObjectContainer {
        public string Caption { get => GetValue<string>(nameof(Caption)); set => SetValue(nameof(Caption), value); }
    }
    public class LabelColorCollection : ObservableCollection<Color> {
    }
}
