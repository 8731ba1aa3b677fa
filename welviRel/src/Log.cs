/*
 * A static logging facade that tags each message with a tag and a one-letter level, such as
 * "[PNS]/D", and hands it to the platform service's Log. The service is looked up through
 * DependencyService on the first log call and reused after that.
 */
using System;
using System.Runtime.CompilerServices;
using welviRel.Dependencies;
using Xamarin.Forms;

namespace welviRel
{
	public static class Log
	{
		static readonly Lazy<IPlatformService> instanceHolder =
			new Lazy<IPlatformService>(() => DependencyService.Get<IPlatformService>());

		static IPlatformService LogInstance => instanceHolder.Value;

		public static void d(string tag, string msg) => execute(tag, 'D', msg);

		public static void d(string tag, string msg, string caller) => execute(tag, 'D', $"{caller}: {msg}");

		public static void e(string tag, string msg) => execute(tag, 'E', msg);

		/// <summary>
		/// CallerMemberName fills caller with the calling method's name when it is omitted.
		/// </summary>
		public static void e(string tag, Exception ex, [CallerMemberName] string caller = null) =>
			execute(tag, 'E', $"{caller} failed with {ex}");

		public static void em(string tag, Exception ex, string msg) => execute(tag, 'E', $"{msg}: {ex}");

		static void execute(string tag, char level, string msg) =>
			LogInstance.Log($"[{tag}]/{level}", msg);
	}
}
