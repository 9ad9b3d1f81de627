/*
 * Builds the list cell for each ticket dependency entry. Each cell has a padded vertical stack
 * holding a borderless-shadow frame, and inside it a three-row grid. The rows show a "subject |
 * number" header in the theme colour, the company name in gray, and a line with contact, workflow
 * status and assignee in light gray. The theme colour is looked up first in the elements held in
 * parentValues, then in the application's resources. DependencyOrderTemplate only carries a
 * reference to the owning page.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LanroTra.Views.TicketDetailPages
{
    public partial class TicketDependPage : global::Xamarin.Forms.ContentPage
    {
        private sealed partial class DependencyMappingTemplate
        {
            /// <summary>
            /// Elements searched, in array order, for static resources. They must be set before
            /// LoadDataTemplate runs, because FindStaticResource iterates the array directly and a
            /// null array would throw.
            /// </summary>
            internal object[] parentValues;
    	/// <summary>
    	/// Each call builds a new, independent cell tree, so every list item gets its own views.
    	/// The bindings name no source, so they resolve against the BindingContext the cell
    	/// receives from its item.
    	/// </summary>
    	internal object LoadDataTemplate()
    	{
    		var cell = new global::LanroTra.CustomStyles.CustomViewCell();
    		// A fresh name scope per cell keeps element names in one cell from colliding with
    		// those in other cells built from the same template.
    		global::Xamarin.Forms.Internals.NameScope.SetNameScope(cell, new global::Xamarin.Forms.Internals.NameScope());
    		cell.SelectedItemBackgroundColor = global::Xamarin.Forms.Color.White;
    		var outerLayout = new global::Xamarin.Forms.StackLayout();
    		outerLayout.Padding = new global::Xamarin.Forms.Thickness(20, 10);
    		outerLayout.Orientation = global::Xamarin.Forms.StackOrientation.Vertical;
    		outerLayout.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
    		var frame = new global::Xamarin.Forms.Frame();
    		frame.BorderColor = global::Xamarin.Forms.Color.LightGray;
    		frame.HasShadow = false;
    		frame.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill;
    		frame.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
    		var grid = new global::Xamarin.Forms.Grid();
    		// All three rows are Auto, so each is only as tall as its content. Children choose a
    		// row through Grid.RowProperty: 0 for the header, 1 for the company and 2 for the
    		// details.
    		var firstRow = new global::Xamarin.Forms.RowDefinition();
    		firstRow.Height = global::Xamarin.Forms.GridLength.Auto;
    		grid.RowDefinitions.Add(firstRow);
    		var secondRow = new global::Xamarin.Forms.RowDefinition();
    		secondRow.Height = global::Xamarin.Forms.GridLength.Auto;
    		grid.RowDefinitions.Add(secondRow);
    		var thirdRow = new global::Xamarin.Forms.RowDefinition();
    		thirdRow.Height = global::Xamarin.Forms.GridLength.Auto;
    		grid.RowDefinitions.Add(thirdRow);
    		var headerLayout = new global::Xamarin.Forms.StackLayout();
    		headerLayout.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
    		headerLayout.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
    		var subjectLabel = new global::Xamarin.Forms.Label();
    		var subjectBinding = new global::Xamarin.Forms.Binding("Subject");
    		subjectLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, subjectBinding);
    		// The cast unboxes the looked-up value, so a ThemeColor resource that is not a Color
    		// throws InvalidCastException while the cell is being built.
    		subjectLabel.TextColor = (global::Xamarin.Forms.Color)FindStaticResource("ThemeColor");
    		headerLayout.Children.Add(subjectLabel);
    		var separatorLabel = new global::Xamarin.Forms.Label();
    		// The fixed " | " text sits between the subject and the unique number, so the header
    		// reads, for example, "Printer down | 42".
    		separatorLabel.Text = " | ";
    		separatorLabel.TextColor = (global::Xamarin.Forms.Color)FindStaticResource("ThemeColor");
    		headerLayout.Children.Add(separatorLabel);
    		var numberLabel = new global::Xamarin.Forms.Label();
    		var numberBinding = new global::Xamarin.Forms.Binding("UniqueNumber");
    		numberLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, numberBinding);
    		numberLabel.TextColor = (global::Xamarin.Forms.Color)FindStaticResource("ThemeColor");
    		headerLayout.Children.Add(numberLabel);
    		grid.Children.Add(headerLayout);
    		var companyLabel = new global::Xamarin.Forms.Label();
    		companyLabel.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
    		var companyBinding = new global::Xamarin.Forms.Binding("SearchCompanyName");
    		companyLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, companyBinding);
    		companyLabel.TextColor = global::Xamarin.Forms.Color.Gray;
    		grid.Children.Add(companyLabel);
    		// Contact, status and assignee sit side by side using only the stack's default
    		// spacing, with no separator text between them.
    		var detailsLayout = new global::Xamarin.Forms.StackLayout();
    		detailsLayout.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
    		detailsLayout.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
    		detailsLayout.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
    		var contactLabel = new global::Xamarin.Forms.Label();
    		var contactBinding = new global::Xamarin.Forms.Binding("ContactName");
    		contactLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, contactBinding);
    		contactLabel.TextColor = global::Xamarin.Forms.Color.LightGray;
    		detailsLayout.Children.Add(contactLabel);
    		var statusLabel = new global::Xamarin.Forms.Label();
    		var statusBinding = new global::Xamarin.Forms.Binding("WorkFlowStatus");
    		statusLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, statusBinding);
    		statusLabel.TextColor = global::Xamarin.Forms.Color.LightGray;
    		detailsLayout.Children.Add(statusLabel);
    		var assigneeLabel = new global::Xamarin.Forms.Label();
    		var assigneeBinding = new global::Xamarin.Forms.Binding("AssigneeName");
    		assigneeLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, assigneeBinding);
    		assigneeLabel.TextColor = global::Xamarin.Forms.Color.LightGray;
    		detailsLayout.Children.Add(assigneeLabel);
    		grid.Children.Add(detailsLayout);
    		frame.Content = grid;
    		outerLayout.Children.Add(frame);
    		cell.View = outerLayout;
    		return cell;
    	}
    	/// <summary>
    	/// Returns the value from the first element in parentValues whose resources contain the
    	/// key. For example, if parentValues[0] lacks ThemeColor and parentValues[1] has it,
    	/// parentValues[1]'s value wins. Elements that are not VisualElements are skipped.
    	/// </summary>
    	private object FindStaticResource(string key)
    	{
    		foreach (var parent in parentValues)
    		{
    			// Only elements hold resources here; reading Resources creates an empty dictionary on
    			// a parent that never declared one.
    			if (parent is global::Xamarin.Forms.VisualElement provider && provider.Resources.TryGetValue(key, out var value))
    				return value;
    		}
    		// When no element has the key, the lookup falls back to the application-level
    		// dictionary, which requires Application.Current to be set.
    		return global::Xamarin.Forms.Application.Current.Resources[key];
    	}
        }
        private sealed partial class DependencyOrderTemplate
        {
            /// <summary>
            /// Reference to the owning page instance.
            /// </summary>
            internal global::LanroTra.Views.TicketDetailPages.TicketDependPage root;
            public DependencyOrderTemplate() {}
        }
    }
}
