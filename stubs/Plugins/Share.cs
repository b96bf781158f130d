// Stand-in for Plugin.Share: the phone's share sheet, printed as the one line that is shared.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public interface IShare
    {
        Task<bool> ShareLink(string url, string message = null, string title = null);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static IShare Current { get; } = new ConsoleShare();
    }

    sealed class ConsoleShare : IShare
    {
        public Task<bool> ShareLink(string url, string message = null, string title = null)
        {
            string head = string.IsNullOrEmpty(title) ? "" : title + ": ";
            string text = string.IsNullOrEmpty(message) ? "" : message + " ";
            Console.WriteLine($"[share] {head}{text}{url ?? throw new ArgumentNullException(nameof(url))}");
            return Task.FromResult(true);
        }
    }
}
