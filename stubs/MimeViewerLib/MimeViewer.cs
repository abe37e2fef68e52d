// Stand-in for the reader plug-in MimeViewerLib: shows an .eml file parsed by MimeKit.
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CryptoGateway.FileSystem.VShell;
using CryptoGateway.FileSystem.VShell.Interfaces;
using MimeKit;

namespace MimeViewerLib
{
    [Export(typeof(IEMailReader))]
    public class MimeViewer : UserControl, IEMailReader
    {
        private readonly TextBox text = new TextBox { IsReadOnly = true, TextWrapping = TextWrapping.Wrap, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private readonly Button save = new Button { Content = "Save Attachments...", IsEnabled = false, HorizontalAlignment = HorizontalAlignment.Left };
        private Uri sourceUri;
        private MimeMessage message;

        public MimeViewer()
        {
            save.Click += OnSaveAttachments;
            DockPanel.SetDock(save, Dock.Bottom);
            var panel = new DockPanel();
            panel.Children.Add(save);
            panel.Children.Add(text);
            Content = panel;
        }

        public QueryMessageThreadHanlder QueryThread { get; set; }

        public Uri SourceUri
        {
            get { return sourceUri; }
            set
            {
                sourceUri = value;
                message = MimeMessage.Load(value.LocalPath);
                ThreadedMessage startMsg;
                bool threaded = QueryThread != null && QueryThread(message.MessageId, out startMsg);
                text.Text = "From: " + message.From + "\nTo: " + message.To + "\nDate: " + message.Date + "\nSubject: " + message.Subject
                    + (threaded ? "\nThis message belongs to a thread." : "")
                    + "\nAttachments: " + string.Join(", ", message.Attachments.Select(FileName))
                    + "\n\n" + (message.TextBody ?? message.HtmlBody);
                save.IsEnabled = message.Attachments.Any();
            }
        }

        private void OnSaveAttachments(object sender, RoutedEventArgs e)
        {
            var args = new TransCompSelectFolderEventArgs(ComponentEvents.TransCompSelectFolderEvent, this)
            {
                EventTitle = "Select the folder to save the attachments in",
                InitialFolderPath = Path.GetDirectoryName(sourceUri.LocalPath)
            };
            RaiseEvent(args);
            if (!args.IsSelectionMade)
                return;

            foreach (var attachment in message.Attachments)
            {
                using (var stream = File.Create(Path.Combine(args.SelectedFolderPath, FileName(attachment))))
                {
                    if (attachment is MessagePart)
                        ((MessagePart)attachment).Message.WriteTo(stream);
                    else
                        ((MimePart)attachment).Content.DecodeTo(stream);
                }
            }
        }

        private static string FileName(MimeEntity attachment)
        {
            return attachment.ContentDisposition?.FileName ?? attachment.ContentType.Name ?? "attachment";
        }
    }
}
