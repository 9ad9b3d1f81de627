using Xamarin.Forms;

namespace LanroTra.Behaviors
{
    /// <summary>
    /// Marks an entry valid once it holds a value, even an emptied one (the pages tell the user
    /// about empty fields themselves); triggers bind to IsValid.
    /// </summary>
    public class ExpenseValueBehaviour : Behavior<Entry>
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ExpenseValueBehaviour), false);

        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
            IsValid = bindable.Text != null;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            IsValid = e.NewTextValue != null;
        }
    }
}
