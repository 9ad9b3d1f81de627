/*
 * Adds the shared border settings to DatePicker, plus a nullable date that stays null until a date
 * is picked, so a form can tell no choice from the picker's default date.
 */
using System;
using Xamarin.Forms;

namespace LanroTra.CustomStyles
{
    /// <summary>
    /// DatePicker with the app's border (BorderProperties). NullableDate is null until a date is
    /// chosen; the platform renderer shows a null date as an empty picker.
    /// </summary>
    public class DatePickerCtrl : DatePicker
    {
        /// <summary>
        /// These reuse the BorderProperties instances, so the defaults are no border colour, width
        /// 0 and square corners.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BorderProperties.BorderColorProperty;
        public static readonly BindableProperty BorderWidthProperty = BorderProperties.BorderWidthProperty;
        public static readonly BindableProperty CornerRadiusProperty = BorderProperties.CornerRadiusProperty;
        public static readonly BindableProperty IsCurvedCornersEnabledProperty = BorderProperties.IsCurvedCornersEnabledProperty;

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool IsCurvedCornersEnabled { get => (bool)GetValue(IsCurvedCornersEnabledProperty); set => SetValue(IsCurvedCornersEnabledProperty, value); }

        /// <summary>
        /// Defaults to null; nothing here writes it back into Date.
        /// </summary>
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(DatePickerCtrl), null);
        public DateTime? NullableDate { get => (DateTime?)GetValue(NullableDateProperty); set => SetValue(NullableDateProperty, value); }

        public DatePickerCtrl()
        {
            // DateSelected is raised when Date changes, so each newly picked date is copied into
            // NullableDate; confirming the date already shown raises nothing.
            DateSelected += (sender, e) => NullableDate = e.NewDate;
        }
    }
}
