using System.Text;

namespace welviRel.Common
{
    public static class MD5
    {
        /// <summary>
        /// Lower-case hex MD5 of the URL's UTF-8 bytes, used as a cache file name.
        /// </summary>
        public static string GetMd5StringFromUrl(string url)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
                var result = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    result.Append(b.ToString("x2"));
                }
                return result.ToString();
            }
        }
    }
}
