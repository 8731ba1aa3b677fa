/*
 * Calls welviRel helpers and Android renderers directly, with Forms started through Droid.Start in
 * the constructor. It covers the HTML-to-span converter, the bullet list grid, the secure-storage
 * account store, certificate pinning, image scaling, the XSRF-aware web client, native control
 * styling and the Play Services check. The tests sit in the "App" xUnit collection, so they do not
 * run in parallel with each other. That matters because they touch process-wide state such as
 * ServicePointManager, InitialSettings and StandInSystem.ResourcesFolder, which they restore in
 * finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using SkiaSharp;
using welviRel;
using welviRel.Controls;
using welviRel.Dependencies;
using welviRel.Helpers;
using welviRel.library.Droid;
using welviRel.library.Droid.Controls;
using welviRel.Models;
using welviRel.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using AColor = Android.Graphics.Color;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace Tests
{
    // Parts of welviRel that nothing in the app calls yet, each called as its users would.
    [Collection("App")]
    public class LibraryPartsTests
    {
#pragma warning disable CS0618 // Forms.Context: the activity that ran Forms.Init
        /// <summary>
        /// The activity that Droid.Start passed to Forms.Init; the renderers below are created with
        /// it as their context.
        /// </summary>
        static SolsaTor.Droid.MainActivity Main => (SolsaTor.Droid.MainActivity)Forms.Context;
#pragma warning restore CS0618

        public LibraryPartsTests() => Droid.Start();

        [Fact]
        public void AnchorsBecomeLinkSpansThatOpenTheirLinkWhenTapped()
        {
            var label = new TapLabel();
            // The converter gets a Binding whose Source is a TapLabel, and the HTML splits into
            // text before, inside and after the anchor.
            var text = (FormattedString)new HtmlLabelConverter().Convert("See <a href=\"https://x.example/map\">the map</a> now", typeof(FormattedString), new Binding { Source = label }, null);
            Assert.Equal(new[] { "See ", "the map", " now" }, text.Spans.Select(s => s.Text));
            Assert.Empty(text.Spans[0].GestureRecognizers);
            var link = text.Spans[1];
            Assert.Equal(Color.Blue, link.TextColor);
            Assert.Equal(TextDecorations.Underline, link.TextDecorations);
            // Only the link span has a tap recognizer, and running its command must start exactly
            // one VIEW activity for the href.
            var tap = (TapGestureRecognizer)link.GestureRecognizers.Single();
            var before = StandInSystem.StartedActivities.Count;
            tap.Command.Execute(tap.CommandParameter);
            var intent = StandInSystem.StartedActivities.Skip(before).Single().Intent;
            Assert.Equal(Android.Content.Intent.ActionView, intent.Action);
            Assert.Equal("https://x.example/map", intent.Data.ToString());
            // A link ends at its closing quote, whatever the anchor's text holds.
            var converter = new HtmlLabelConverter();
            // Index 1 is the anchor section: single quotes with an apostrophe in the text, then
            // double quotes with a comma in the text.
            Assert.Equal("https://x.example/p", converter.ProcessString("Read <a href='https://x.example/p'>Jo's list</a>")[1].Link);
            Assert.Equal("https://x.example/p", converter.ProcessString("<a href=\"https://x.example/p\">A,B</a>")[1].Link);
        }

        [Fact]
        public void AnchorsWithoutHrefStayPlainAndPlainTextIsOneSection()
        {
            var converter = new HtmlLabelConverter();
            // Text and anchors alternate, so two anchors give five sections with empty text around
            // them; an anchor without href gets an empty Link, and plain sections keep null.
            var sections = converter.ProcessString("<a name='top'>Top</a><a href='/b'>B</a>");
            Assert.Equal(new[] { "", "Top", "", "B", "" }, sections.Select(s => s.Text));
            Assert.Equal(new[] { null, "", null, "/b", null }, sections.Select(s => s.Link));
            Assert.Equal("no links", converter.ProcessString("no links").Single().Text);
            // Text that is not loaded yet shows as empty.
            Assert.Equal("", ((FormattedString)converter.Convert(null, typeof(FormattedString), new Binding(), null)).ToString());
        }

        [Fact]
        public void BulletListNumbersPointsLettersSubPointsAndPutsNotesLast()
        {
            new App();
            var list = new BulletList { BindingContext = new InterstitialPageViewModel() };
            // String entries become numbered rows and StringArray items become lettered rows under
            // the last number. The empty entry adds no row and no number, so "Pick a page" is 2.
            list.Data = new BulletListData
            {
                Title = "Before you start",
                Notes = "Call us if stuck",
                Entries = new[]
                {
                    new BulletListEntry { String = "Sign in" },
                    new BulletListEntry { StringArray = new[] { "Tap", "Type" } },
                    new BulletListEntry(),
                    new BulletListEntry { String = "Pick a page" },
                    new BulletListEntry { StringArray = new[] { "Home" } },
                },
            };
            // Reads the grid back as text: labels are grouped by row, ordered by row and then
            // column, and a row's labels are joined with a space.
            string[] Rows() => ((Grid)list.Content).Children.Cast<Label>().GroupBy(Grid.GetRow).OrderBy(r => r.Key)
                .Select(r => string.Join(" ", r.OrderBy(Grid.GetColumn).Select(l => l.Text))).ToArray();
            Assert.Equal(new[] { "Before you start", "1. Sign in", "a. Tap", "b. Type", "2. Pick a page", "a. Home", "Call us if stuck" }, Rows());
            // New data replaces the rows; cleared data or a null title leaves the list as it is.
            list.Data = new BulletListData { Title = "Next", Entries = new[] { new BulletListEntry { String = "Go" } } };
            Assert.Equal(new[] { "Next", "1. Go" }, Rows());
            // The row definitions shrink to two, so the old rows are removed rather than hidden.
            Assert.Equal(2, ((Grid)list.Content).RowDefinitions.Count);
            list.Data = null;
            list.TitleText = null;
            // After TitleText is set to null, the title row remains with empty text and the "1.
            // Go" row is untouched.
            Assert.Equal(new[] { "", "1. Go" }, Rows());
        }

        [Fact]
        public async Task AccountsAreSavedFoundAndDeletedAndUnreadableOnesAreNone()
        {
            // A fresh key per run keeps entries from earlier runs out of the check.
            var id = "svc-" + Guid.NewGuid().ToString("N");
            var account = new UserAccount("anna", "tulip42");
            account.Properties["Pin"] = "1234";
            // The user name, password and Properties entries are saved under one SecureStorage key
            // and read back together.
            await SecureStorageAccountStore.SaveAsync(account, id);
            var found = await SecureStorageAccountStore.FindAccount(id);
            Assert.Equal("anna", found.Username);
            Assert.Equal("tulip42", found.Password);
            Assert.Equal("1234", found.Properties["Pin"]);
            Assert.True(SecureStorageAccountStore.Delete(id));
            Assert.Null(await SecureStorageAccountStore.FindAccount(id));
            // Delete reports whether anything was removed: true the first time, false once the key
            // is gone.
            Assert.False(SecureStorageAccountStore.Delete(id));
            // A stored value that is not valid JSON makes FindAccount return null.
            await SecureStorage.SetAsync(id, "{not json");
            Assert.Null(await SecureStorageAccountStore.FindAccount(id));
        }

        [Fact]
        public void WithPinningOnOnlyPinnedKeysPass()
        {
            // The flag is set before App is constructed. The finally block turns it off and clears
            // the global validation callback for the tests that follow.
            InitialSettings.enableCertificatePinning = true;
            try
            {
                new App();
                var check = ServicePointManager.ServerCertificateValidationCallback;
                // Reflection reads App's private static _servicePointConfiguration and its
                // SupportedPublicKeys; the first entry holds a hex-encoded RSA public key.
                var pinning = typeof(App).GetField("_servicePointConfiguration", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                var pinned = ((string[])pinning.GetType().GetField("SupportedPublicKeys", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pinning))[0];
                using var pinnedKey = RSA.Create();
                pinnedKey.ImportRSAPublicKey(Convert.FromHexString(pinned), out _);
                using var otherKey = RSA.Create(2048);
                // The pinned key passes despite a name mismatch and an unknown issuer, while
                // another key or no certificate fails even with no policy errors.
                Assert.True(check(null, Certificate(pinnedKey), null, SslPolicyErrors.RemoteCertificateNameMismatch));
                Assert.False(check(null, Certificate(otherKey), null, SslPolicyErrors.None));
                Assert.False(check(null, null, null, SslPolicyErrors.None));
            }
            finally
            {
                InitialSettings.enableCertificatePinning = false;
                ServicePointManager.ServerCertificateValidationCallback = null;
            }
        }

        // A server certificate for the key, signed by a CA of its own.
        static X509Certificate2 Certificate(RSA key)
        {
            // The issuer key is discarded after signing, so no store knows it. The certificate is
            // valid from one day back to one day ahead, with serial byte 7.
            using var ca = RSA.Create(2048);
            var request = new CertificateRequest("CN=tenant.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return request.Create(new X500DistinguishedName("CN=Some CA"), X509SignatureGenerator.CreateForRSA(ca, RSASignaturePadding.Pkcs1),
                DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1), new byte[] { 7 });
        }

        [Fact]
        public void ImagesScaleToACountAndResizeToTheirAspectRatioBundledFirst()
        {
            var images = DependencyService.Get<IImageHelper>();
            var resources = Path.Combine(Path.GetTempPath(), "solsator-res-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(resources, "drawable"));
            // Blank 40 x 20 and 20 x 40 PNGs go into a drawable folder that becomes the resources
            // folder for the Wide and Tall lookups below.
            using (var wide = new SKBitmap(40, 20))
                File.WriteAllBytes(Path.Combine(resources, "drawable", "wide.png"), wide.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            using (var tall = new SKBitmap(20, 40))
                File.WriteAllBytes(Path.Combine(resources, "drawable", "tall.png"), tall.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            var before = StandInSystem.ResourcesFolder;
            StandInSystem.ResourcesFolder = resources;
            try
            {
                // 24 x 24 pixels, two to the phone's 1080 pixel side: 540 x 540.
                using (var tenant = PhoneSession.Tenant())
                {
                    var home = images.DownloadImageWithData(tenant.BaseUrl + "/images/home.png", 2, true);
                    Assert.Equal((540f, 540f), (home.Width, home.Height));
                    Assert.Equal(540, SKBitmap.Decode(home.Data).Width);
                    // A missing image yields null Data rather than an exception.
                    Assert.Null(images.DownloadImageWithData(tenant.BaseUrl + "/images/none.png", 2, true).Data);
                    tenant.Dispose();
                    // With the tenant disposed, the same URL still returns identical bytes, so the
                    // first download was kept.
                    var again = images.DownloadImageWithData(tenant.BaseUrl + "/images/home.png", 2, true);
                    Assert.Equal(home.Data, again.Data);
                }
                // The bundled wide.png is used without reaching loopback port 1. Fitting 40 x 20
                // into 20 x 50 takes the smaller factor, 0.5 by width, giving 20 x 10.
                var resized = images.DownloadResizeImageWithAspectRatio("http://127.0.0.1:1/img/Wide.png", 20, 50);
                Assert.Equal((20f, 10f), (resized.Width, resized.Height));
                Assert.Equal(10, SKBitmap.Decode(resized.Data).Height);
                // A portrait image is scaled to the height.
                resized = images.DownloadResizeImageWithAspectRatio("http://127.0.0.1:1/img/Tall.png", 50, 20);
                // Fitting 20 x 40 into 50 x 20, the height factor 0.5 is smaller, giving 10 x 20.
                Assert.Equal((10f, 20f), (resized.Width, resized.Height));
                Assert.Equal(20, SKBitmap.Decode(resized.Data).Height);
            }
            finally
            {
                StandInSystem.ResourcesFolder = before;
            }
        }

        [Fact]
        public async Task TheXsrfCookieComesBackAsAHeaderAndPostStringReadsEmptyAnswersAndErrors()
        {
            // A bare HttpListener records the X-XSRF-TOKEN header of the latest request and
            // answers 200 with no body, or 500 for /fail.
            var port = PhoneSession.FreePort();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            string xsrf = null;
            _ = Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var ctx = await server.GetContextAsync();
                    xsrf = ctx.Request.Headers["X-XSRF-TOKEN"];
                    ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/fail" ? 500 : 200;
                    ctx.Response.Close();
                }
            });
            var cookies = new CookieCollection { new Cookie("XSRF-TOKEN", "t0k", "/", "127.0.0.1"), new Cookie("id", "1", "/", "127.0.0.1") };
            var web = DependencyService.Get<IWebClientHelper>();
            // The XSRF-TOKEN cookie's value arrives as the header, and an empty 200 body reads as
            // "{}" with Success.
            var saved = await web.PostStringAsync($"http://127.0.0.1:{port}/save", cookies, "{\"a\":1}");
            Assert.Equal("t0k", xsrf);
            Assert.Equal("{}", saved.responseAsString);
            Assert.Equal(WebExceptionStatus.Success, saved.StatusCode);
            // A 500 becomes ProtocolError with a null response string instead of an exception.
            var failed = await web.PostStringAsync($"http://127.0.0.1:{port}/fail", cookies, "{}");
            Assert.Equal(WebExceptionStatus.ProtocolError, failed.StatusCode);
            Assert.Null(failed.responseAsString);
        }

        [Fact]
        public void RenderersStyleTheirNativeControls()
        {
            // With this setting at "true", the entry and picker renderers get transparent
            // backgrounds.
            Droid.Settings.noUnderlineEntryField = "true";
            var entry = Assert.IsType<welviRel.library.Droid.EntryRenderer>(Platform.CreateRendererWithContext(new Entry(), Main));
            Assert.Equal(GravityFlags.CenterVertical, entry.Control.Gravity);
            Assert.Equal(AColor.Transparent, ((ColorDrawable)entry.Control.Background).Color);
            var picker = Assert.IsType<welviRel.library.Droid.PickerRenderer>(Platform.CreateRendererWithContext(new Picker(), Main));
            Assert.Equal(AColor.Transparent, ((ColorDrawable)picker.Control.Background).Color);

            var editor = Assert.IsType<ICEditorRenderer>(Platform.CreateRendererWithContext(new ICEditorInternal { MaxLength = 5 }, Main));
            // MaxLength 5 also cuts text set on the native control, and the padding is 20 left and
            // 10 top.
            editor.Control.Text = "too long";
            Assert.Equal("too l", editor.Control.Text);
            Assert.Equal((20, 10), (editor.Control.PaddingLeft, editor.Control.PaddingTop));

            var list = Assert.IsType<CustomListViewRenderer>(Platform.CreateRendererWithContext(new Xamarin.Forms.ListView(), Main));
            Assert.Equal(Android.Resource.Color.Transparent, list.Control.SelectorResource);
            Assert.Equal(0, list.Control.CacheColorHint.A);

            var web = Assert.IsType<BasicWebViewRenderer>(Platform.CreateRendererWithContext(new BasicWebView(), Main));
            // The parent layout shows that a touch on the web renderer asks its parent not to
            // intercept touch events.
            var scroller = new FrameLayout(Main);
            scroller.AddView(web);
            web.DispatchTouchEvent(new MotionEvent());
            Assert.True(scroller.DisallowsInterceptTouchEvent);
        }

        [Fact]
        public void ThePhoneHasPlayServices() => Assert.Null(welviRel.library.Droid.Helpers.Utils.IsPlayServicesAvailable(Main));
    }
}
