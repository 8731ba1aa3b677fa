/*
 * Host contract for starting an activity and getting its result through a callback.
 */
using System;
using Android.App;
using Android.Content;

namespace welviRel.library.Droid.Renderers
{
    public interface IStartActivityWithResult
    {
        void StartActivityWithResult(Intent intent, int requestCode, Action<int, Result, Intent> resultCallback);
    }
}
