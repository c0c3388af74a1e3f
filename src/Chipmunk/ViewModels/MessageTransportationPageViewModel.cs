using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Microsoft.Maui.Controls;

namespace Chipmunk.ViewModels
{
    /// <summary>
    /// Represents the view model for sending and receiving messages to/from a Bus Driver
    /// </summary>
    public class MessageTransportationPageViewModel : PageViewModel
    {
        /// <summary>
        /// The list of students possible in the consent + spinner
        /// </summary>
        public ObservableCollection<string> StudentList
        {
            // Bound properties go through Get/Set so that replacing the whole collection raises a
            // change notification; LoadStudents relies on this when it builds a new list on each
            // appearance.
            get { return Get<ObservableCollection<string>>(); }
            set { Set(value); }
        }

        /// <summary>
        /// A list of messages to be shown to the concenter
        /// </summary>
        public ObservableCollection<ChipmunkMessage> Messages
        {
            get { return Get<ObservableCollection<ChipmunkMessage>>(); }
            set { Set(value); }
        }

        /// <summary>
        /// The message to be sent to the Bus Driver
        /// </summary>
        public string TextToSend
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// The currently selected student in the spinner
        /// </summary>
        public string Student
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Handler for when the page appears
        /// </summary>
        public ICommand MessageAppearingCommand { get; set; }

        /// <summary>
        /// Handler for when the page disappears
        /// </summary>
        public ICommand MessageDisappearingCommand { get; set; }

        public ICommand Help { get; set; }

        /// <summary>
        /// The list of subscriberChildren this view has access to
        /// </summary>
        private List<SubscriberChild> subscriberChildren { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public MessageTransportationPageViewModel()
        {
            StartCommand();

            try
            {
                // Messages starts out empty rather than null so that the page can bind to it, and
                // a demo-mode send can insert into it, before OnAppearing has loaded anything.
                Messages = new ObservableCollection<ChipmunkMessage>();
                // The list starts out empty so that the demo branches in LoadStudents can Add to
                // it. The live branch replaces it with whatever the service returns.
                subscriberChildren = new List<SubscriberChild>();

                Help = new Command(HelpCommand);
            }
            catch (Exception e)
            {
                Util.LogError(e);
            }
            finally
            {
                EndCommand();
            }
        }

        /// <summary>
        /// Called when the page appears
        /// </summary>
        public async Task OnAppearing()
        {
            StartCommand();
            // Load the list of Students attached to this account (Will include 'Select' and 'All Students' option always)
            try
            {
                // Students are loaded before messages. Any exception from either call is logged
                // here, and EndCommand still runs because it is outside the try.
                await LoadStudents();
                // We can get any messages that were already exchanged
                await GetMessages();
            }
            catch (Exception e)
            {
                Util.LogError(e);
            }

            EndCommand();
        }

        /// <summary>
        /// Utility function to load all students on the Subscriber
        /// </summary>
        private async Task LoadStudents()
        {
            StartCommand();
            // Load the list of Students attached to this account (Will include 'Select' and 'All Students' option always)
            try
            {
                // The list is rebuilt on every appearance. Entries 0 and 1 are always the two
                // placeholders, so the student names start at index 2.
                StudentList = new ObservableCollection<string>();
                StudentList.Add(Translations.SelectPlaceholder);
                StudentList.Add(Translations.MultipleStudents);

                // Get all subscriber Children
                subscriberChildren = new List<SubscriberChild>();
                if (!(bool)XamSettings.DemoMode)
                {
                    // The service result replaces the list; it is not merged into it. In demo mode
                    // the three samples fill the list emptied above, so it does not grow each time
                    // the page appears.
                    subscriberChildren = await App.BPInfoService.GetStudents();
                }
                else if (XamSettings.QuickCode.Value.Equals("Demo", StringComparison.OrdinalIgnoreCase))
                {
                    // Simulated. Would have been pulled from UserLogin
                    subscriberChildren.Add(new SubscriberChild() { StudentGuid = new Guid("AFBC0325-F670-E911-96A4-00155D1D7170"), LastName = "Smith", FirstName = "Rebecca", Grade = "10", School = "Central High School", District = "Northbrook District School Board", StudentID = "532576293" });
                    subscriberChildren.Add(new SubscriberChild() { StudentGuid = new Guid("AFBC0326-F670-E911-96A4-00155D1D7170"), LastName = "Smith", FirstName = "Nick", Grade = "8", School = "Southwood Middle School", District = "Northbrook District School Board", StudentID = "7348576293" });
                    subscriberChildren.Add(new SubscriberChild() { StudentGuid = new Guid("AFBC0327-F670-E911-96A4-00155D1D7170"), LastName = "Smith", FirstName = "Albert", Grade = "5", School = "West Heights Elementary", District = "Northbrook District School Board", StudentID = "3523598345" });
                }
                else
                {
                    subscriberChildren.Add(new SubscriberChild() { StudentGuid = new Guid("AFBC0325-F670-E911-96A4-00155D1D7170"), LastName = "Jones", FirstName = "Noah", Grade = "10", School = "Sunset Hills Senior High School", District = "Lakeview County Public Schools", StudentID = "532576293" });
                    subscriberChildren.Add(new SubscriberChild() { StudentGuid = new Guid("AFBC0326-F670-E911-96A4-00155D1D7170"), LastName = "Jones", FirstName = "Lucas", Grade = "8", School = "Westland Middle School", District = "Lakeview County Public Schools", StudentID = "7348576293" });
                    subscriberChildren.Add(new SubscriberChild() { StudentGuid = new Guid("AFBC0327-F670-E911-96A4-00155D1D7170"), LastName = "Jones", FirstName = "Olivia", Grade = "5", School = "Oakcrest Elementary School", District = "Lakeview County Public Schools", StudentID = "3523598345" });
                }

                // sort
                subscriberChildren.Sort((a, b) => { return a.BirthDate.CompareTo(b.BirthDate); });

                // Visually add students to list
                foreach (SubscriberChild sc in subscriberChildren)
                {
                    // The display name is the only link back to the child. SendCommand finds the
                    // child by comparing against "First Last", so two children with the same name
                    // resolve to the first match.
                    StudentList.Add(sc.FirstName + " " + sc.LastName);
                }

                // Smart Select
                if (subscriberChildren.Count == 1)
                {
                    // With exactly one child there is nothing to choose, so that child is
                    // preselected. With zero or several children the placeholder is selected, and
                    // it blocks sending.
                    Student = subscriberChildren[0].FirstName + " " + subscriberChildren[0].LastName;
                }
                else
                {
                    Student = Translations.SelectPlaceholder;
                }
            }
            catch (Exception e)
            {
                Util.LogError(e);
            }

            EndCommand();
        }

        /// <summary>
        /// Util function to retrieve messages from the database
        /// </summary>
        private async Task GetMessages()
        {
            // Get the messages
            List<ChipmunkMessage> messages = new List<ChipmunkMessage>();
            // Get Messages from the server
            if (!(bool)XamSettings.DemoMode)
            {
                // Only live mode calls the server. In demo mode the sample messages are built
                // again on every call.
                messages = await App.BPInfoService.GetChipmunkMessages();
            }
            else
            {
                // Create some fake messages
                var time = DateTime.Now - new TimeSpan(30, 0, 0, 0);
                // Demo dates are offsets from today (30, 22, 17, 11 and 4 days back), with fixed
                // morning times, so the samples always look recent. For example, on the 31st this
                // first message falls on the 1st at 07:05:15, acknowledged ten minutes later.
                messages.Add(new ChipmunkMessage() { Message = "I will be driving my children to school today", SentTime = new DateTime(time.Year, time.Month, time.Day, 7, 5, 15), AcknowledgeTime = new DateTime(time.Year, time.Month, time.Day, 7, 15, 15) });

                time = DateTime.Now - new TimeSpan(22, 0, 0, 0);
                messages.Add(new ChipmunkMessage() { Message = "My children won't be on the bus today", SentTime = new DateTime(time.Year, time.Month, time.Day, 6, 55, 15), AcknowledgeTime = new DateTime(time.Year, time.Month, time.Day, 7, 3, 15) });

                time = DateTime.Now - new TimeSpan(17, 0, 0, 0);
                messages.Add(new ChipmunkMessage() { Message = "We are on vacation for the next 3 days", SentTime = new DateTime(time.Year, time.Month, time.Day, 7, 13, 15), AcknowledgeTime = new DateTime(time.Year, time.Month, time.Day, 7, 16, 15) });

                time = DateTime.Now - new TimeSpan(11, 0, 0, 0);
                messages.Add(new ChipmunkMessage() { Message = "My child will be bringing a friend on the bus today", SentTime = new DateTime(time.Year, time.Month, time.Day, 7, 17, 15), AcknowledgeTime = new DateTime(time.Year, time.Month, time.Day, 7, 22, 15) });

                time = DateTime.Now - new TimeSpan(4, 0, 0, 0);
                messages.Add(new ChipmunkMessage() { Message = "I will be driving my children to school today", SentTime = new DateTime(time.Year, time.Month, time.Day, 7, 2, 15), AcknowledgeTime = new DateTime(time.Year, time.Month, time.Day, 7, 25, 15) });
            }

            // Sort them
            messages.Sort((lhs, rhs) => { return rhs.SentTime.CompareTo(lhs.SentTime); });

            // The messages are sorted newest first, and the sorted copy replaces Messages in a new
            // collection, so the binding sees a single property change instead of one change per
            // item.
            Messages = new ObservableCollection<ChipmunkMessage>(messages);
        }

        /// <summary>
        /// Command for when a parent sends a message to a transportation office
        /// </summary>
        public async void OnSendCommand()
        {
            // SendCommand runs on the calling (UI) thread without blocking it during the server
            // round trip, so its property setters, the Messages.Insert and its alerts stay on the
            // UI thread.
            await SendCommand();
        }

        /// <summary>
        /// Command for when a parent sends a message to a transportation office
        /// </summary>
        private async Task SendCommand()
        {
            StartCommand();
            try
            {
                // Resolve their Student GUID
                Guid studentGuid = Guid.Empty;
                // When "all students" is chosen, or no name matches, Guid.Empty and this literal
                // are sent unchanged.
                string studentId = "empty";
                DateTime messageSendTime = DateTime.Now;

                // The placeholder means no student is chosen. The alert is posted to the main
                // thread, and the return still passes through finally, so EndCommand runs.
                if (Student == Translations.SelectPlaceholder)
                {
                    // They haven't selected a student
                    Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SelectStudent, Translations.PleaseSelectStudent, Translations.Ok);
                    });
                    return;
                }

                // In this case we will send the same message to all children in subscriberChildren, but it will be separate messages in the database
                if (Student != Translations.MultipleStudents)
                {
                    foreach (SubscriberChild sc in subscriberChildren)
                    {
                        if (Student == sc.FirstName + " " + sc.LastName)
                        {
                            studentGuid = sc.StudentGuid;
                            studentId = sc.StudentID;
                            break;
                        }
                    }
                }

                // Empty text is silently ignored, with no alert shown.
                if (!string.IsNullOrEmpty(TextToSend))
                {
                    // If we're logged in, great - send the message
                    // Otherwise add it to the local ObservableCollection and don't clear it
                    if (!(bool)XamSettings.DemoMode)
                    {
                        // The text box is cleared only after the server confirms the save. On
                        // failure the text stays so the user can retry.
                        if (await App.BPInfoService.SaveChipmunkMessage(studentGuid, studentId, messageSendTime, TextToSend))
                        {
                            // Update the list of messages sent + received
                            await GetMessages();

                            // Clear
                            TextToSend = string.Empty;
                        }
                        else
                        {
                            Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.FailedToSendMessage, Translations.FailedToSendMessageBlurb, Translations.Ok);
                            });
                        }
                    }
                    else
                    {
                        // Demo mode
                        Messages.Insert(0, new ChipmunkMessage() { Message = TextToSend, SentTime = messageSendTime });

                        // Clear
                        TextToSend = string.Empty;
                    }
                }
            }
            catch (Exception e)
            {
                Util.LogError(e);
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.FailedToSendMessage, Translations.FailedToSendMessageBlurb, Translations.Ok);
            }
            finally
            {
                EndCommand();
            }
        }

        /// <summary>
        /// Launch the help page
        /// </summary>
        protected async void HelpCommand()
        {
            await Util.LaunchHelp("MessageTransportationPage");
        }
    }
}
