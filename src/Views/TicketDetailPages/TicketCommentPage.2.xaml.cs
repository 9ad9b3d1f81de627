using LanroTra.CustomStyles;
using LanroTra.Localization;
using LanroTra.Models;
using LanroTra.Services;
using FFImageLoading.Svg.Forms;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views.TicketDetailPages
{
    public partial class TicketCommentPage : ContentPage
    {
        /// <summary>
        /// Builds the row template for the watcher suggestion list: one gray label bound to the
        /// item's "label" member, with a one-pixel separator.
        /// </summary>
        private static DataTemplate CreateWatcherItemTemplate()
        {
            return new DataTemplate(() =>
            {
                Label watcherLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Color.Gray,
                    VerticalOptions = LayoutOptions.Center
                };
                watcherLabel.SetBinding(Label.TextProperty, "label");

                StackLayout separator = new StackLayout
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.Fill
                };

                StackLayout container = new StackLayout
                {
                    Padding = new Thickness(5),
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                container.Children.Add(watcherLabel);
                container.Children.Add(separator);

                CustomViewCell cell = new CustomViewCell();
                cell.SetValue(CustomViewCell.SelectedItemBackgroundColorProperty, Color.FromHex("#D3D3D3"));
                cell.View = container;
                return cell;
            });
        }

        private async void GetWatcherModels(string keyword)
        {
            try
            {
                RestClient<WatcherListModel> restClient = new RestClient<WatcherListModel>();
                // The keyword is appended to the query string unencoded, so spaces or '&' in a
                // name reach the server as typed.
                string uri = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/" + "AutoCompleteEmployeeWatcher/?searchEmployeeName=" + keyword;
                var response = await restClient.Get(uri);

                // A null response is ignored silently, leaving any earlier suggestions visible.
                if (response != null)
                {
                    WatcherListModel results = response.Data;

                    if (results != null)
                    {
                        if (results.Item.Count > 0)
                        {
                            watcherEmlpoyees = new System.Collections.Generic.List<Obj>();

                            foreach (SelectListItem single in results.Item)
                            {
                                // int.Parse throws on a non-numeric Value; the empty catch below
                                // then drops the whole result, leaving the list as it was.
                                Obj item = new Obj() { label = single.Label, value = int.Parse(single.Value) };
                                watcherEmlpoyees.Add(item);
                            }

                            int noOfItems = watcherEmlpoyees.Count;

                            // Each row is given 30 units, so five matches make the list 150 high.
                            ctwatcherListView.HeightRequest = noOfItems * Convert.ToDouble(30);

                            ctwatcherListView.ItemsSource = watcherEmlpoyees;
                            ctwatcherListView.IsVisible = true;
                            // Pushes the watcher section down by the list's height so the
                            // suggestions overlay no input; this margin is not reset when the list
                            // is hidden.
                            WatcherSection.Margin = new Thickness(0, ctwatcherListView.HeightRequest, 0, 0);
                        }
                        else
                        {
                            // Clearing with an empty string leaves an enumerable of zero
                            // characters, so the list shows no rows.
                            ctwatcherListView.ItemsSource = "";
                            ctwatcherListView.IsVisible = false;
                            // With no matches the server's own message is shown to the user.
                            DependencyService.Get<IMessage>().ShortAlert(results.Message);
                        }
                    }
                    else
                    {
                        ctwatcherListView.ItemsSource = "";
                        ctwatcherListView.IsVisible = false;
                        DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
                    }
                }
            }
            catch(Exception)
            {
            }
        }
    }
}
