/*
 * Lets the user create a ticket. Typing three or more characters into the company entry searches
 * the company endpoint and lists the matches. Choosing a match stores its id on the entry and
 * reloads the contact, internal company and delivery address pickers from the ticket info
 * endpoint. Submitting checks the inputs and sends every value as query parameters of a GET
 * request to the create endpoint, returning to the root page on success. Every endpoint URL starts
 * with the "host" value from the application properties.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanroTra.Models;
using System.Text;
using LanroTra.Views;

namespace LanroTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTicketPage : ContentPage
    {
        #region fields
        CustomStyles.CustomEntry ctcompany;
        ListView ctcompanyListView;
        /// <summary>
        /// Pickers whose ItemsSource is rebuilt by LoadTicketInfo each time a company is loaded.
        /// </summary>
        CustomStyles.CustomPicker ctcontact, ctinternalcompany, ctaddress;
        CustomStyles.CustomEditor ctsubject, ctinternalDescription, ctexternalDescription;
        Button AddTicketBTN;
        BoxView ctcompanyBottomLine, ctcontactBottomLine, ctinternalcompanyBottomLine, ctaddressBottomLine,
            ctsubjectBottomLine, ctinternalDescriptionBottomLine, ctexternalDescriptionBottomLine;
        #endregion

        #region properties
        /// <summary>
        /// Picker and list sources, replaced with new lists on each search or load rather than
        /// cleared.
        /// </summary>
        public List<Obj> companies { get; set; }
        public List<ContactList> contactList { get; set; }
        public List<InternalCompanyList> internalCompanyList { get; set; }
        public List<DelieveryAddressList> delieveryAddressList { get; set; }
        #endregion 

        #region constructor
        public AddTicketPage()
        {
            InitializeComponent();
            // Fills the pickers with companyId=0 before any company is chosen. The call is not
            // awaited, so the page shows before the data arrives.
            LoadTicketInfo(0);
        }
        #endregion 

        #region event
        /// <summary>
        /// ReturnCommandParameter is used here to hold the chosen company id, not as a command
        /// argument.
        /// </summary>
        private async void ctcompany_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typed text is no longer the chosen company, so its id is dropped until one is chosen again.
            ctcompany.ReturnCommandParameter = null;
            // Searches only from three characters on. For example, "ab" sends nothing, while "abc"
            // sends "ABC" as the term.
            if(!string.IsNullOrEmpty(((CustomStyles.CustomEntry)sender).Text) && ((CustomStyles.CustomEntry)sender).Text.Length > 2)
            {
                string domain = Application.Current.Properties["host"].ToString() + "iVision_api/api/Company/GetAllCompanies";
                string term = Uri.EscapeDataString(((CustomStyles.CustomEntry)sender).Text.ToUpper());
                // The same uppercased, escaped term is matched against the ID, NAME and COMPANY
                // fields in one query.
                string regex = $"?regex[ID]={term}&regex[NAME]={term}&regex[COMPANY]={term}";

                var companyApi = new Services.RestClient<CompanyList>();
                var result = await companyApi.Get(domain + regex);
                var companyList = result.Data;

                // Only a non-empty result replaces and shows the suggestions. Otherwise the list
                // keeps its current items and visibility.
                if(companyList != null && companyList.TotalCount > 0)
                {
                    companies = new List<Obj>();
                    foreach (var item in companyList.Data)
                    {
                        companies.Add(item);
                    }
                    ctcompanyListView.ItemsSource = companies;
                    ctcompanyListView.IsVisible = true;
                }
            }
        }
        /// <summary>
        /// Reloads the pickers for the chosen company, then puts its label into the entry.
        /// </summary>
        private void CtcompanyListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedItem = (Obj)e.SelectedItem;
            LoadTicketInfo(selectedItem.value);
            ctcompany.ReturnCommandParameter = selectedItem.value;
            // The handler is detached while Text is set. Otherwise ctcompany_TextChanged would run
            // and clear the id stored just above. It is attached again afterwards, so later typing
            // still searches and clears.
            ctcompany.TextChanged -= ctcompany_TextChanged;
            ctcompany.Text = selectedItem.label;
            ctcompanyListView.IsVisible = false;
            ctcompany.TextChanged += ctcompany_TextChanged;
        }

        /// <summary>
        /// Copies each API item into a new model object for the pickers. A null response shows a
        /// server error alert and leaves the pickers unchanged.
        /// </summary>
        public async void LoadTicketInfo(int id)
        {
            var api = new Services.RestClient<GetTicketInfoModel>();
            string domain = Application.Current.Properties["host"].ToString() + "iVision_api/Ticket/GetTicketInfoByCompany/?companyId="+ id.ToString();
            var apiResult = await api.Get(domain);
            var apiList = apiResult.Data;
            
            if (apiList != null)
            {
                contactList = new List<ContactList>();
                foreach (var item in apiList.ContactList)
                {
                    var contact = new ContactList() { Disabled = item.Disabled, Group = item.Group, Selected = item.Selected, Text = item.Text, Value = item.Value };
                    contactList.Add(contact);
                }
               
                ctcontact.ItemsSource = contactList;
                ctcontact.SelectedIndex = 0;

                internalCompanyList = new List<InternalCompanyList>();
                foreach (var item in apiList.InternalCompanyList)
                {
                    var internalCompany = new InternalCompanyList() { Disabled = item.Disabled, Group = item.Group, Selected = item.Selected, Text = item.Text, Value = item.Value };
                    internalCompanyList.Add(internalCompany);
                }
                ctinternalcompany.ItemsSource = internalCompanyList;
                // FirstOrDefault gives null when no item is marked Selected, and IndexOf then
                // returns -1.
                int positionIndex = apiList.InternalCompanyList.IndexOf(apiList.InternalCompanyList.Where(x => x.Selected).FirstOrDefault());
                // -1 and 0 both fall back to the first item. For example, a Selected item at index
                // 2 gives SelectedIndex 2. The contact and address pickers always start at index
                // 0.
                ctinternalcompany.SelectedIndex = positionIndex > 0 ? positionIndex : 0;
                
                delieveryAddressList = new List<DelieveryAddressList>();
                foreach (var item in apiList.DelieveryAddressList)
                {
                    var address = new DelieveryAddressList() { Disabled = item.Disabled, Group = item.Group, Selected = item.Selected, Text = item.Text, Value = item.Value };
                    delieveryAddressList.Add(address);
                }
                ctaddress.ItemsSource= delieveryAddressList;
                ctaddress.SelectedIndex = 0;
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
            }
        }
        private async void addTicket_Button_Clicked(object sender, EventArgs e)
        {
            // Only checks that some text and three picker items exist. Whether the text came from
            // a chosen company is checked through CompanyID below.
            if ( string.IsNullOrEmpty(ctcompany.Text) || 
                ctcontact.SelectedItem == null || 
                ctinternalcompany.SelectedItem == null||
                ctaddress.SelectedItem == null)
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.required.internalcompanyid"));
            }
            else
            {
                // Null when the user typed a name without picking it from the list, because typing
                // clears the stored id.
                string CompanyID = ctcompany.ReturnCommandParameter?.ToString();
                ContactList Contact = (ContactList)ctcontact.SelectedItem;
                InternalCompanyList InternalCompany = (InternalCompanyList)ctinternalcompany.SelectedItem;
                DelieveryAddressList Address = (DelieveryAddressList)ctaddress.SelectedItem;
                string Subject = ctsubject.Text;
                string DescriptionInternal = ctinternalDescription.Text;
                string DescriptionExternal = ctexternalDescription.Text;

                // Checks run in this order and stop at the first failure: company id, then
                // internal company value, then subject. An internal company Value such as "0"
                // converts to 0 and is rejected. Both descriptions are optional.
                if (string.IsNullOrEmpty(CompanyID))
                {
                    DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.required.internalcompanyid"));
                }
                else if (Convert.ToInt32(InternalCompany.Value) <= 0)
                {
                    DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.required.internalcompanyid"));
                }
                else if (string.IsNullOrEmpty(Subject))
                {
                    DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.required.subject"));
                }
                else
                {
                    var api = new Services.RestClient<BaseModel>();
                    // Subject and descriptions are escaped, and null descriptions become empty
                    // first, since Uri.EscapeDataString does not accept null. The ids are appended
                    // as they are.
                    string domain = Application.Current.Properties["host"].ToString() + "iVision_api/Ticket/CreateTicket?CompanyId=" + CompanyID + "&ContactId=" + Contact.Value + "&InternalCompanyId=" + InternalCompany.Value + "&AddressId=" + Address.Value + "&Subject=" + Uri.EscapeDataString(Subject) + "&DescriptionInternal=" + Uri.EscapeDataString(DescriptionInternal ?? string.Empty) + "&DescriptionExternal=" + Uri.EscapeDataString(DescriptionExternal ?? string.Empty);
                    var apiResult = await api.Get(domain);
                    var apiModel = apiResult.Data;
                    // Success needs both the request itself and the returned model to report
                    // success. The model's Message or the result's Description is then used as a
                    // localization key for the alert.
                    if (apiResult.Success)
                    {
                        if (apiResult.Data != null)
                        {
                            if (apiResult.Data.Success)
                            {
                                // Leaves the page and everything above the root. No state is reset
                                // here.
                                await Navigation.PopToRootAsync();
                            }
                            else 
                            {
                                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString(apiResult.Data.Message));
                            }
                        }
                        else { DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString(apiResult.Description)); }
                    }
                    else { DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString(apiResult.Description)); }
                }
            }
        }
        /// <summary>
        /// Only recolors the button and does not enable or disable it. Submitting is still guarded
        /// by addTicket_Button_Clicked.
        /// </summary>
        private async void credential_TextChange(object sender, EventArgs e)
        {
            string Subject = ctsubject.Text;
            string DescriptionInternal = ctinternalDescription.Text;
            string DescriptionExternal = ctexternalDescription.Text;
            
            if (string.IsNullOrEmpty(ctcompany.Text))
            {
                AddTicketBTN.BackgroundColor = Color.LightGray;
            }
            if (string.IsNullOrEmpty(Subject))
            {
                AddTicketBTN.BackgroundColor = Color.LightGray;
            }
            if (!string.IsNullOrEmpty(Subject))
            {
                AddTicketBTN.BackgroundColor = Color.LightGray;
            }
            if (string.IsNullOrEmpty(DescriptionInternal))
            {
                AddTicketBTN.BackgroundColor = Color.LightGray;
            }
            if (!string.IsNullOrEmpty(DescriptionInternal))
            {
                AddTicketBTN.BackgroundColor = Color.LightGray;
            }
            if (string.IsNullOrEmpty(DescriptionExternal))
            {
                AddTicketBTN.BackgroundColor = Color.LightGray;
            }
            if (!string.IsNullOrEmpty(DescriptionExternal))
            {
                AddTicketBTN.BackgroundColor = Color.LightGray;
            }
            // The button ends light gray unless company text, subject and both descriptions are
            // all non-empty. In that case it takes the ThemeColor resource.
            if (!string.IsNullOrEmpty(ctcompany.Text) && 
                !string.IsNullOrEmpty(Subject) && 
                !string.IsNullOrEmpty(DescriptionInternal) && 
                !string.IsNullOrEmpty(DescriptionExternal))
            {
                AddTicketBTN.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            }
        }
        #endregion
    }
}
