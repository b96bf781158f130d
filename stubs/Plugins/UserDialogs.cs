// Stand-in for Acr.UserDialogs: each dialog is one line on the console; an action sheet takes the
// person's answer as a line of the console's input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType { None, Clear, Black, Gradient }

    public interface IUserDialogs
    {
        IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        void ShowSuccess(string message, int timeoutMillis = 2000);
        void ShowError(string message, int timeoutMillis = 2000);
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);
        IDisposable Alert(string message, string title = null, string okText = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleDialogs();
    }

    sealed class ConsoleDialogs : IUserDialogs, IDisposable
    {
        /// <summary>
        /// onCancel, cancelText and maskType are ignored, so no cancel button ever calls onCancel
        /// as the library's loading dialog can; the returned object is this one, and disposing it
        /// does nothing.
        /// </summary>
        public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            if (show)
            {
                Console.WriteLine($"[loading] {title ?? "Loading"}");
            }
            return this;
        }

        public void ShowSuccess(string message, int timeoutMillis = 2000) => Console.WriteLine($"[success] {message}");

        public void ShowError(string message, int timeoutMillis = 2000) => Console.WriteLine($"[error] {message}");

        /// <summary>
        /// dismissTimer is ignored, as are the timeouts of ShowSuccess and ShowError, which the
        /// library uses to hide the message.
        /// </summary>
        public IDisposable Toast(string message, TimeSpan? dismissTimer = null)
        {
            Console.WriteLine($"[toast] {message}");
            return this;
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Console.WriteLine($"[alert] {Head(title)}{message} ({okText ?? "Ok"})");
            return this;
        }

        // Dismissing a printed line leaves nothing to do.
        public void Dispose()
        {
        }

        static string Head(string title) => string.IsNullOrEmpty(title) ? "" : title + ": ";

        // Prints the choices (destructive, buttons, cancel) and answers with the first line of
        // Console.In that names one, by its text or 1-based number; at the end of input, cancel.
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            List<string> choices = new[] { destructive }.Concat(buttons ?? new string[0]).Concat(new[] { cancel })
                .Where(c => c != null).ToList();
            Console.WriteLine($"[actionsheet] {Head(title)}{string.Join(" | ", choices)}");
            var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            cancelToken?.Register(() => answer.TrySetResult(cancel));
            TextReader input = Console.In;
            Task.Run(() =>
            {
                string line;
                while ((line = input.ReadLine()?.Trim()) != null)
                {
                    string chosen = choices.FirstOrDefault(c => string.Equals(c, line, StringComparison.OrdinalIgnoreCase))
                        ?? (int.TryParse(line, out int n) && n >= 1 && n <= choices.Count ? choices[n - 1] : null);
                    if (chosen != null)
                    {
                        return chosen;
                    }
                }
                return cancel;
            }).ContinueWith(read => answer.TrySetResult(read.Status == TaskStatus.RanToCompletion ? read.Result : cancel));
            return answer.Task;
        }
    }
}
