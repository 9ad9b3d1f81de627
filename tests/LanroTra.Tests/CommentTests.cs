// Comments and watchers of a ticket: the comment tab lists, adds, edits and deletes comments
// and keeps the ticket's watchers, through the app's own pages on the phone against the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using HeadlessDevice;
using ImageCircle.Forms.Plugin.Abstractions;
using LanroTra.CustomStyles;
using LanroTra.Models;
using LanroTra.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace LanroTra.Tests
{
    /// <summary>
    /// Every class in the "phone" collection shares one PhoneFixture and runs one after another, so
    /// the phone and the server keep their state from test to test.
    /// </summary>
    [Collection("phone")]
    public sealed class CommentTests
    {
        private readonly PhoneFixture f;
        private readonly Phone phone;

        public CommentTests(PhoneFixture fixture)
        {
            f = fixture;
            phone = fixture.Phone;
        }

        private string T(string key) => f.T(key);

        // Starts the app anew, signs in as jan when asked, and opens the comment tab of a ticket.
        private string OpenComments(string ticket)
        {
            string screen = f.SignIn();
            // The ticket is tapped by its number as it appears on the home page list.
            phone.Do("tap " + ticket);
            screen = phone.Do("tap commenttabicon");
            Assert.StartsWith("== TicketCommentPage", screen);
            return screen;
        }

        /// <summary>
        /// The top page is found from the app and the popup stack. The out value is thrown away.
        /// </summary>
        private Page Top() => ScreenText.TopPage(phone.App, PopupNavigation.Instance.PopupStack, out _);

        /// <summary>
        /// The list is read on the UI thread and copied with ToList, so the test gets a snapshot it
        /// can index. The hard cast throws unless the top page is bound to a
        /// TicketCommentpageViewModel.
        /// </summary>
        private List<TicketComment> Comments() =>
            phone.Ui.Invoke(() => ((TicketCommentpageViewModel)Top().BindingContext).TicketCommentListCollection.ToList());

        /// <summary>
        /// This gives the index of the first comment whose text contains the piece, or -1 when none
        /// does. Rows are found by text, so tests need no fixed positions in a list that other
        /// tests may have changed.
        /// </summary>
        private int Row(string text) => Comments().FindIndex(c => c.Comment.Contains(text));

        /// <summary>
        /// This is a depth-first walk over logical children. It yields the element itself first,
        /// then every descendant in turn.
        /// </summary>
        private static IEnumerable<Element> All(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));

        private string NewFile(string name, string text)
        {
            // File.WriteAllText overwrites any earlier file of the same name, so two tests can
            // both use pakbon.txt.
            string path = Path.Combine(f.DataDir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void CommentTabListsAuthorAvatarDateTextPublicMarkAndAttachments()
        {
            string screen = OpenComments("TK1001");
            // First throws when no comment by Petra Jansen is listed. The expected date is taken
            // from the model, so the test does not depend on how dates are formatted.
            var petra = Comments().First(c => c.CommenterName == "Petra Jansen");
            // The row shows the comment's HTML as text, its date and the public mark.
            Assert.Contains("\"Petra Jansen\" | \"Klant meldt dat de oven twee keer per dag uitvalt.\" | \"" + petra.InsertDate
                + "\" | \"" + T("admin.ticketapp.comment.public") + "\"", screen);
            // The whole lookup runs in a single UI-thread call, which returns the avatar address
            // and the icon count as a tuple.
            var (avatar, icons) = phone.Ui.Invoke(() =>
            {
                // The comment list is told apart from the page's other list views by its item
                // type. Single throws if there is no such list or more than one.
                var list = All(Top()).OfType<ListView>().Single(l => l.ItemsSource is IEnumerable<TicketComment>);
                // This is the cell realised for Petra's comment; its position is found by text,
                // not fixed.
                var cell = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[Row("Klant meldt")];
                var wrap = All(cell.View).OfType<WrapGridView>().Single();
                // The avatar address comes from the CircleImage's UriImageSource. The icons are
                // the Image elements inside the row's WrapGridView.
                return (((UriImageSource)All(cell.View).OfType<CircleImage>().Single().Source).Uri.ToString(), All(wrap).OfType<Image>().Count());
            });
            Assert.Equal(petra.AvatarUrl, avatar);
            Assert.Equal("display-oven.png", petra.AttachmentModelList.Single().AttachmentName);
            // There is one icon for the one attachment the model lists.
            Assert.Equal(1, icons);
        }

        [Fact]
        public async Task AddCommentUploadsItsFileFirstAndListsItPublic()
        {
            OpenComments("TK1001");
            // Without text the add button is disabled.
            Assert.StartsWith("disabled", Assert.Throws<CommandException>(() => phone.Do("tap AddCommentBTN")).Problem);

            phone.Do("type commentsEditor Meting gedaan, zie bijlage");
            // The make-public toggle is tapped by its translated text. That is why the new row
            // must carry the public mark at 522.
            phone.Do("tap " + T("admin.ticketapp.comment.makepublic"));
            phone.Do("tap attachmentButton");
            // This answers the choice that the attachment button opens by picking its Document
            // option.
            phone.Do("answer Document");
            // The picked file is listed on the page before the comment is saved.
            Assert.Contains("\"meting.txt\"", phone.Do("attach " + NewFile("meting.txt", "12,5 bar")));
            string screen = phone.Do("tap AddCommentBTN");

            // The row is looked up after the add, so it reflects the refreshed list.
            var added = Comments()[Row("Meting gedaan")];
            Assert.Contains("\"Meting gedaan, zie bijlage\" | \"" + added.InsertDate + "\" | \"" + T("admin.ticketapp.comment.public") + "\"", screen);
            // After a successful add, the editor is cleared and the list of pending files is
            // emptied.
            Assert.Contains("Editor[commentsEditor] placeholder=\"" + T("admin.ticketapp.ticketcomment") + "\" text=\"\"", screen);
            Assert.Contains("ListView[TicketFilesListView] (0 rows)", screen);
            var file = added.AttachmentModelList.Single();
            Assert.Equal("meting.txt", file.AttachmentName);
            // The using declaration disposes the client when the test method ends.
            using var http = new HttpClient();
            // Downloading the attachment's address returns the text written at 518. This shows the
            // file content was uploaded with the comment.
            Assert.Equal("12,5 bar", await http.GetStringAsync(file.Daolnwod));
        }

        [Fact]
        public void EditOwnCommentInPopupWithAttachmentsKeepsTheDraftOfANewOne()
        {
            OpenComments("TK1001");
            // This draft in the new-comment editor is checked again at 553, after the edit is
            // saved.
            phone.Do("type commentsEditor Concept");
            // The index stays valid because this test adds and removes no comment before it is
            // used again.
            int row = Row("Onderdelen besteld");
            // The path form taps the Edit control inside that row of the list.
            string screen = phone.Do($"tap TicketCommentListView[{row}]/Edit");
            Assert.Contains("Editor[commentsEditorPopupInput] placeholder=\"" + T("admin.ticketapp.ticketcomment") + "\" text=\"Onderdelen besteld, ik kom vandaag langs.\"", screen);

            // An empty edit is refused with a toast and the popup stays.
            phone.Do("type commentsEditorPopupInput");
            // The popup's save button is found by its translated label. The popup's presence in
            // the screen text shows the empty edit was refused.
            Assert.Contains("commentsEditorPopup", phone.Do("tap " + T("admin.ticketapp.waitforcustomersaveoptions")));
            // The toast is checked in the phone log, not in the screen text.
            Assert.Contains("toast: " + T("admin.ticketapp.comment.required"), phone.Log);

            phone.Do("type commentsEditorPopupInput Onderdelen geleverd");
            phone.Do("tap editAttachmentButton");
            phone.Do("answer Document");
            phone.Do("attach " + NewFile("pakbon.txt", "2x thermokoppel"));
            // Saving the edit uploads the attached file and closes the popup.
            screen = phone.Do("tap " + T("admin.ticketapp.waitforcustomersaveoptions"));
            Assert.DoesNotContain("commentsEditorPopup", screen);
            Assert.Contains("\"Onderdelen geleverd\"", screen);
            // Saving the edit leaves the text typed for a new comment alone.
            Assert.Contains("Editor[commentsEditor] placeholder=\"" + T("admin.ticketapp.ticketcomment") + "\" text=\"Concept\"", screen);

            // Reopened, the popup lists the uploaded file; its download opens its address.
            var file = Comments()[row].AttachmentModelList.Single();
            Assert.Equal("pakbon.txt", file.AttachmentName);
            // The comment list is re-read after the save, so the file comes from the server's
            // copy.
            phone.Do($"tap TicketCommentListView[{row}]/Edit");
            phone.Do("tap EditTicketFilesListView[0]/" + T("admin.ticketapp.download"));
            // Download goes through Launcher, whose stub writes "open: " and the address into the
            // log.
            Assert.Contains("open: " + file.Daolnwod, phone.Log);
        }

        [Fact]
        public void EditShowsTheSavedTextAndTakesNoFileOfAnEditClosedUnsaved()
        {
            OpenComments("TK1001");
            phone.Do("type commentsEditor Tweede bezoek gepland");
            // This adds a comment owned by the signed-in user, so it can be edited below.
            phone.Do("tap AddCommentBTN");
            // A file picked in an edit that is closed unsaved is not uploaded with the next edit.
            phone.Do($"tap TicketCommentListView[{Row("Onderdelen besteld")}]/Edit");
            phone.Do("tap editAttachmentButton");
            phone.Do("answer Document");
            phone.Do("attach " + NewFile("pakbon.txt", "2x thermokoppel"));
            // Cancel closes the popup without saving, which drops the file picked for Onderdelen
            // besteld.
            phone.Do("tap " + T("admin.ticketapp.cancel"));
            // The row is looked up after the add at 568, so it points at the new comment.
            int row = Row("Tweede bezoek");
            phone.Do($"tap TicketCommentListView[{row}]/Edit");
            phone.Do("type commentsEditorPopupInput Druk 2 & 3 bar; getest");
            phone.Do("tap " + T("admin.ticketapp.waitforcustomersaveoptions"));
            // The saved edit carries no attachment: the file from the cancelled popup did not
            // carry over.
            Assert.Empty(Comments()[row].AttachmentModelList);

            // Reopened, the editor shows the text as it was saved.
            Assert.Contains("text=\"Druk 2 & 3 bar; getest\"", phone.Do($"tap TicketCommentListView[{row}]/Edit"));
        }

        [Fact]
        public void AddCommentWhoseUploadFailsSaysSoEachTime()
        {
            OpenComments("TK1001");
            phone.Do("type commentsEditor Meting gedaan");
            phone.Do("tap attachmentButton");
            phone.Do("answer Document");
            phone.Do("attach " + NewFile("meting.txt", "12,5 bar"));
            // Stopping the fixture's server makes the file upload fail. The blocking wait ensures
            // it is down before the first tap.
            f.Server.StopAsync().GetAwaiter().GetResult();
            // Two taps check that the failure toast appears on every try, not only the first.
            for (int i = 0; i < 2; i++)
                Assert.Equal(T("admin.ticketapp.comment.add"), f.Toast("tap AddCommentBTN"));
            // After the failures, the picked file is still listed, so it can be sent again.
            Assert.Contains("\"meting.txt\"", phone.Screen());
        }

        [Fact]
        public void DeleteOwnCommentAfterConfirmOthersCannotBeEditedOrDeleted()
        {
            OpenComments("TK1001");
            // This comment belongs to Petra Jansen, not to the signed-in user.
            int petra = Row("Klant meldt");
            foreach (string action in new[] { "Edit", "Delete" })
                Assert.StartsWith("nothing called", Assert.Throws<CommandException>(() => phone.Do($"tap TicketCommentListView[{petra}]/{action}")).Problem);

            OpenComments("TK1002");
            // The command is kept in a variable because the delete is tapped twice: once to refuse
            // and once to confirm.
            string row = $"tap TicketCommentListView[{Row("Sleutel ophalen")}]/Delete";
            // Delete first opens a confirmation dialog.
            Assert.Contains("dialog: ", phone.Do(row));
            // Answering no closes the dialog and keeps the comment.
            Assert.Contains("Sleutel ophalen", phone.Do("answer " + T("admin.ticketapp.delete.no")));
            phone.Do(row);
            Assert.DoesNotContain("Sleutel ophalen", phone.Do("answer " + T("admin.ticketapp.delete.yes")));
            // Leaving the ticket and opening it again shows the deletion reached the server, not
            // only the local list.
            phone.Do("back");
            phone.Do("tap TK1002");
            phone.Do("tap commenttabicon");
            Assert.Equal(-1, Row("Sleutel ophalen"));
        }

        [Fact]
        public void WatchersAreListedSearchedAddedAndRemoved()
        {
            OpenComments("TK1001");
            // Expanding shows the current watchers, each with a swipe Delete, and a second list
            // that starts with Peter van Dam.
            string screen = phone.Do("tap expandWatcherButton");
            Assert.Contains("[0] \"Petra Jansen\" | swipe | \"Delete\"", screen);
            Assert.Contains("[0] \"Peter van Dam\"", screen);

            // The search waits 1.5 s after the last keystroke, then asks this server.
            phone.Do("type txtwatcherEmployee Bakker");
            // The loop polls up to 50 times with 100 ms sleeps, so about 5 s covers the 1.5 s
            // delay. WaitIdle lets the UI settle before the screen is read.
            for (int i = 0; i < 50 && !screen.Contains("[0] \"Sanne Bakker\""); i++)
            {
                Thread.Sleep(100);
                phone.WaitIdle();
                screen = phone.Screen();
            }
            Assert.Contains("ListView[ctwatcherListView] (1 rows)", screen);
            // Choosing the result adds Sanne Bakker as the second watcher and closes the search
            // list.
            screen = phone.Do("tap ctwatcherListView[0]");
            Assert.Contains("[1] \"Sanne Bakker\" | swipe | \"Delete\"", screen);
            Assert.DoesNotContain("ctwatcherListView", screen);

            // Removing a watcher first asks for confirmation, as deleting a comment does.
            Assert.Contains("dialog: ", phone.Do("tap CommentWatcherEmployeeListView[1]/Delete"));
            screen = phone.Do("answer " + T("admin.ticketapp.delete.yes"));
            Assert.DoesNotContain("Sanne Bakker", screen);
            Assert.Contains("Petra Jansen", screen);
        }

        [Fact]
        public void TabsOpenTheSiblingPagesAndBackGoesHome()
        {
            // A ticket without work log management shows no work log tab.
            Assert.DoesNotContain("worklogtabbutton", OpenComments("TK1004"));
            // Back from TK1004's comment tab goes straight to the home page.
            Assert.StartsWith("== HomePage", phone.Do("back"));

            Assert.Contains("worklogtabbutton", OpenComments("TK1001"));
            // Each tab tap leaves the comment page, so the comment tab is opened again before the
            // next tab is tried.
            Assert.StartsWith("== TicketWorkLogPage", phone.Do("tap worklogtabbutton"));
            OpenComments("TK1001");
            Assert.StartsWith("== TicketDependPage", phone.Do("tap dependencytabbutton"));
            OpenComments("TK1001");
            Assert.StartsWith("== TicketDetailPage", phone.Do("tap infotabbutton"));
            OpenComments("TK1001");
            // The back icon in the page header also returns to the home page.
            Assert.StartsWith("== HomePage", phone.Do("tap backbuttonicon"));
        }
    }
}
