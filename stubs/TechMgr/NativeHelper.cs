// Stand-in for the phone's native dialogs and share sheet behind TechMgr.NativeHelper: prints them.
// An alert stays open until AnswerAlert (the host's `alert N` command, or a test); as on iOS, an
// alert asked for while another is open is not shown.
using System;

namespace TechMgr
{
    public static class NativeHelper
    {
        static Action<int> pendingAlert;
        static bool isAlertOpen;

        /// <summary>The last alert shown: "title | message | negative[ | positive]". Stand-in only.</summary>
        public static string LastAlert { get; private set; }

        /// <summary>The image path of the last share. Stand-in only.</summary>
        public static string LastSharedImage { get; private set; }

        /// <summary>Buttons: 0 = negative, 1 = positive.</summary>
        public static void ShowAlert(string title, string message, string negative, string positive = null, Action<int> onDismiss = null)
        {
            if (isAlertOpen)
            {
                Console.WriteLine($"[alert] not shown, another is open: {title}");
                return;
            }
            isAlertOpen = true;
            LastAlert = positive == null ? $"{title} | {message} | {negative}" : $"{title} | {message} | {negative} | {positive}";
            Console.WriteLine($"[alert] {title}: {message.Replace("\n", " ")} [0: {negative}]" + (positive == null ? "" : $" [1: {positive}]"));
            pendingAlert = onDismiss;
        }

        /// <summary>Answers the open alert with that button (0 negative, 1 positive): calls its
        /// callback once. False when no alert waits. Stand-in only.</summary>
        public static bool AnswerAlert(int button)
        {
            if (!isAlertOpen) return false;
            var callback = pendingAlert;
            pendingAlert = null;
            isAlertOpen = false;
            callback?.Invoke(button);
            return true;
        }

        public static void ShareCustomImage(string text, string url, string imagePath)
        {
            LastSharedImage = imagePath;
            Console.WriteLine($"[share] {text.Replace("\n", " ")} {url} ({imagePath})");
        }

        public static void ShowViralSurvey() => Console.WriteLine("[survey] viral survey shown");
    }
}
