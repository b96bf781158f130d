using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Parse;
using PokeNotifier.Droid;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PokeNotifier.Tests
{
    /// <summary>
    /// The phone a test plays: a storage folder and a position of its own, the app started as
    /// MainActivity starts it, the console's dialog lines kept, and the person's taps.
    /// </summary>
    public class Phone
    {
        public const string Berlin = "52.5200,13.4050";
        readonly StringWriter console = new StringWriter();
        public readonly string Storage = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        public MainActivity Activity { get; private set; }

        public Phone(string position = Berlin, string input = "")
        {
            Environment.SetEnvironmentVariable("PHONE_STORAGE", Storage);
            Environment.SetEnvironmentVariable("PHONE_POSITION", position);
            Console.SetOut(TextWriter.Synchronized(console));
            Console.SetIn(new StringReader(input));
        }

        public static ParseManager Manager => App.ParseManager;
        public Page Page => Activity.VisiblePage;
        public string Output => console.ToString();

        public Phone Start()
        {
            Activity = new MainActivity();
            Activity.OnCreate();
            return this;
        }

        public static string NewName() => "trainer" + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>Signs a new trainer up through ParseManager; the session is stored on this phone.</summary>
        public static async Task<User> SignUp(string team = "Valor")
        {
            var user = new User { username = NewName(), password = "secret", team = team };
            await Manager.SaveUserAsync(user);
            return user;
        }

        public static async Task Until(Func<bool> done, string what, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("waited for " + what);
                await Task.Delay(50);
            }
        }

        public async Task<T> Shows<T>() where T : Page
        {
            await Until(() => Page is T, typeof(T).Name + ", shown: " + Page?.GetType().Name);
            return (T)Page;
        }

        /// <summary>Does act while Parse Server can't be reached, until one more error of that shows; then reaches it again.</summary>
        public async Task WithoutServer(Action act)
        {
            const string error = "[error] Parse Server can't be reached";
            int shown = Output.Split(error).Length;
            ParseClient.Initialize(Constants.ApplicationId, Constants.RestKey, "http://localhost:1/parse");
            try
            {
                act();
                await Until(() => Output.Split(error).Length > shown, "one more " + error + " in:\n" + Output);
            }
            finally
            {
                ParseClient.Initialize(Constants.ApplicationId, Constants.RestKey, Constants.ParseServer);
            }
        }

        public Task Printed(string line) => Until(() => Output.Contains(line), "the line " + line + " in:\n" + Output);

        public static IEnumerable<T> All<T>(Element root)
        {
            if (root is T found)
                yield return found;
            foreach (Element child in ((IElementController)root).LogicalChildren)
                foreach (T t in All<T>(child))
                    yield return t;
        }

        /// <summary>Taps the button or toolbar item of that text on the page shown.</summary>
        public void Tap(string text)
        {
            var item = Page.ToolbarItems.FirstOrDefault(t => t.Text == text);
            if (item != null)
                ((IMenuItemController)item).Activate();
            else
                All<Button>(Page).Single(b => b.Text == text).SendClicked();
        }

        public static void Tap(View view) =>
            view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);

        static HttpClient Master()
        {
            var http = new HttpClient();
            http.DefaultRequestHeaders.Add("X-Parse-Application-Id", Constants.ApplicationId);
            http.DefaultRequestHeaders.Add("X-Parse-Master-Key", "PokeNotifierLocalMasterKey");
            return http;
        }

        /// <summary>The rows of a class on Parse Server that match where, read with the master key.</summary>
        public static async Task<JArray> Rows(string className, object where)
        {
            using var http = Master();
            string url = Constants.ParseServer + "/classes/" + className + "?where=" + Uri.EscapeDataString(JsonConvert.SerializeObject(where));
            return (JArray)JObject.Parse(await http.GetStringAsync(url))["results"];
        }

        /// <summary>Sets fields of a row on Parse Server, with the master key.</summary>
        public static async Task Update(string className, string id, object fields)
        {
            using var http = Master();
            var body = new StringContent(JsonConvert.SerializeObject(fields), System.Text.Encoding.UTF8, "application/json");
            (await http.PutAsync(Constants.ParseServer + "/classes/" + className + "/" + id, body)).EnsureSuccessStatusCode();
        }

        public static object Pointer(string userId) => new { __type = "Pointer", className = "_User", objectId = userId };

        /// <summary>Runs the README's start in a process of its own, on this phone's storage.</summary>
        public string RunStart(string input)
        {
            var start = new ProcessStartInfo("dotnet", typeof(MainActivity).Assembly.Location)
            {
                RedirectStandardInput = true, RedirectStandardOutput = true
            };
            start.Environment["PHONE_STORAGE"] = Storage;
            using var process = Process.Start(start);
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }
}
