/*
 * Checks the phone's file cache against a local tenant server. After sign-in, each same-host
 * stylesheet, script, image and handler URL is fetched exactly once and stored under
 * Documents/IXCH/1.0(1). The stored file is named by the lowercase hex MD5 of its full URL. Later
 * pages reuse those copies, a bundled file needs no request, and a start removes other versions'
 * folders. Request counts come from the tenant's RequestLog.
 */
using System.IO;
using System.Linq;
using Tenant;
using Xunit;

namespace Tests
{
    public class CacheTests
    {
        /// <summary>
        /// Rebuilds a cache file name: the MD5 of the UTF-8 URL written as 32 lowercase hex digits.
        /// </summary>
        static string Md5(string text) =>
            string.Concat(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));

        /// <summary>
        /// Counts exact "GET path" lines only, so a query string such as ?d=pier must be part of
        /// path.
        /// </summary>
        static int Count(TenantServer tenant, string path) => tenant.RequestLog.Count(l => l == "GET " + path);

        [Fact]
        public void SameHostFilesAreFetchedOnceThenServedFromTheCache()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = new PhoneSession(tenant.BaseUrl))
            {
                SignInTests.SignIn(phone, "anna", "tulip42");
                var folder = Path.Combine(phone.Data, "Documents", "IXCH", "1.0(1)");
                foreach (var file in new[] { "/lib/site.css", "/lib/site.js", "/images/logo.png", "/lib/WebResource.axd?d=pier" })
                {
                    Assert.Equal(1, Count(tenant, file));
                    Assert.True(File.Exists(Path.Combine(folder, Md5(tenant.BaseUrl + file))), file);
                }
                // The server has no shared.css: its error page is not kept as the file.
                Assert.False(File.Exists(Path.Combine(folder, Md5(tenant.BaseUrl + "/lib/shared.css"))));
                phone.Do("menu");
                Assert.Contains("\"Harbour news\"", phone.Do("tap News"));
                // Opening News costs one request for the page alone, while site.css and site.js
                // still show only their sign-in request.
                Assert.Equal(1, Count(tenant, "/m/news"));
                Assert.Equal(1, Count(tenant, "/lib/site.css"));
                Assert.Equal(1, Count(tenant, "/lib/site.js"));
            }
        }

        [Fact]
        public void ABundledFileIsServedWithoutARequest()
        {
            // On the default port, shared.css comes from a bundled copy with no request, while
            // site.css is still fetched once.
            using (var tenant = PhoneSession.Tenant(port: TenantServer.DefaultPort))
            using (var phone = new PhoneSession(tenant.BaseUrl))
            {
                SignInTests.SignIn(phone, "anna", "tulip42");
                Assert.Equal(1, Count(tenant, "/lib/site.css"));
                Assert.Equal(0, Count(tenant, "/lib/shared.css"));
            }
        }

        [Fact]
        public void AStartClearsOlderVersionsCacheFolders()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = new PhoneSession(tenant.BaseUrl, data =>
            {
                // Seeds an older and the current version folder before the app starts; afterwards
                // only the older folder is gone, and the current folder's file survives.
                foreach (var version in new[] { "0.9(1)", "1.0(1)" })
                {
                    Directory.CreateDirectory(Path.Combine(data, "Documents", "IXCH", version));
                    File.WriteAllText(Path.Combine(data, "Documents", "IXCH", version, "old.css"), "body {}");
                }
            }))
            {
                Assert.False(Directory.Exists(Path.Combine(phone.Data, "Documents", "IXCH", "0.9(1)")));
                Assert.True(File.Exists(Path.Combine(phone.Data, "Documents", "IXCH", "1.0(1)", "old.css")));
            }
        }
    }
}
