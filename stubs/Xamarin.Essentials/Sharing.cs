// Stands in for Xamarin.Essentials, which only throws off a phone: what is shared, mailed, dialled or copied is written to $MELRIZO_DATA/outbox.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Each item handed to another app becomes one file, named by time and order of sending and by kind.
    /// </summary>
    internal static class Outbox
    {
        private static int count;

        private static string NewName(string kind, string name) =>
            Path.Combine(DataFolder.Sub("outbox"), $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Interlocked.Increment(ref count):D4}-{kind}-{name}");

        internal static void Write(string kind, string text) => File.WriteAllText(NewName(kind, "message.txt"), text);

        internal static void Copy(string kind, string path) => File.Copy(path, NewName(kind, Path.GetFileName(path)));
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Outbox.Write("share", request.Title + Environment.NewLine + request.Text);
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            Outbox.Copy("share", request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Outbox.Write("email", "To: " + string.Join("; ", message.To ?? new List<string>()) + Environment.NewLine
                + "Subject: " + message.Subject + Environment.NewLine + Environment.NewLine + message.Body);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// The number is written as given: null or blank gives an empty outbox item here, whereas
        /// Xamarin.Essentials throws ArgumentNullException for such a number.
        /// </summary>
        public static void Open(string number) => Outbox.Write("dial", number);
    }

    public static class Clipboard
    {
        public static string Text { get; private set; }

        public static Task SetTextAsync(string text)
        {
            Text = text;
            Outbox.Write("clipboard", text);
            return Task.CompletedTask;
        }
    }
}
